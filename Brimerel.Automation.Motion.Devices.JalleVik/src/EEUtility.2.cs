using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace Brimerel.Automation.Motion.Devices.JalleVik
{
    /// <summary>
    /// A static class that can be used to get and put EEPROM data to and from a storage file, as well
    /// as manipulate data in the EEPROM.
    /// </summary>
    /// <remarks>
    /// <para>Thermotor modules provide a minimal configuration data interface through the
    /// low-level Thermotor protocol. This makes supporting multiple modules and multiple data
    /// configurations easy, since it's all handled in the host.</para>
    /// <para>The Thermotor API has separate EERead and EEWrite calls that allow up to 32 bytes
    /// to be read or written at a time to any page/offset address in the EEPROM (which is slightly
    /// larger than the amount provided in any module, to insure compatibility with future modules).
    /// This allows the entire image to be upload and/or download with a series of EES (set pointer),
    /// EER (read data), EEW (write data), and EEF (flush data to EEPROM) calls.</para>
    /// </remarks>
    public static class EEUtility
    {
        /// <summary>
        /// Header marker for a data file with a 24-byte name. Each entry starts with this 4-byte
        /// marker, then a 4-byte length, both written with BitConverter in host byte order.
        /// </summary>
        private const uint eeDataFileMagic = 0xDA1AC001;
        /// <summary>
        /// Header marker for the older single-archive entry, which has no name field and is read
        /// back as "files.zip".
        /// </summary>
        private const uint eeDataFileOldMagic = 0xC001DA1A;
        /// <summary>
        /// Written after the last entry so that GetDataFiles stops at an unknown marker instead of
        /// parsing leftover bytes.
        /// </summary>
        private const uint eeDataNoMagic = 0x00000000;              // "nodata"

		/// <summary>
		/// Store an EEPROM image from an array of bytes.
		/// </summary>
		/// <param name="module">Module to write EEPROM image to.</param>
		/// <param name="image">Byte array containing the image.</param>
        public static void ImagePut(Thermotor module, byte[] image)
        {
            int localEEPROMSize, deviceEEPROMSize;

            // Only the local size bounds the image. The device size is not used here.
            module.EEInfo(out localEEPROMSize, out deviceEEPROMSize);

            // Refuse images larger than the EEPROM
            if (image.Length > localEEPROMSize)
            {
                // The module error code is set on the exception as well as the message, so callers
                // can tell this case apart from other failures.
                ThermotorException ex = new ThermotorException(Thermotor.ModuleErrorCodesToString(Thermotor.ModuleErrorCodes.EEPROMEndOfMedia));
                ex.ModuleErrorCode = (int) Thermotor.ModuleErrorCodes.EEPROMEndOfMedia;
                throw ex;
            }
            else
            {
                module.EESeek(0);

                int imageIndex = 0;
                int eepromIndex;

                do
                {
                    byte[] eepromData = new byte[32];

                    for (eepromIndex = 0; eepromIndex < eepromData.Length && imageIndex < image.Length; eepromIndex++)
                    {
                        eepromData[eepromIndex] = image[imageIndex++];
                    }

                    if (eepromIndex > 0)
                    {
                        module.EEWrite((ushort)eepromIndex, eepromData);
                    }
                }
                while (eepromIndex == 32);

                module.EEFlush(); 
            }
            
        }

		/// <summary>
		/// Store an EEPROM image from an Stream.
		/// </summary>
		/// <param name="module">Modulee to read data from.</param>
		/// <param name="file">Stream containg the image.</param>
		public static void ImagePut(Thermotor module, Stream file)
        {
            // Stream.Length requires a seekable stream. The image is taken from the current
            // position with a single Read.
            long length = file.Length;
            byte[] image = new byte[length];

            length = file.Read(image, 0, image.Length);
            // A single Read may return fewer bytes than asked for. Any shortfall is reported as
            // end of stream rather than writing a partial image.
            if (length != image.Length)
            {
                throw new System.IO.EndOfStreamException();
            }

            ImagePut(module, image);
        }

		/// <summary>
		/// Get an EEPROM image into an array of bytes.
		/// </summary>
		/// <param name="module">Module to read data from.</param>
		/// <returns>Byte array containing data.</returns>
        public static byte[] ImageGet(Thermotor module)
        {
            int localEEPROMSize, deviceEEPROMSize;

            module.EEInfo(out localEEPROMSize, out deviceEEPROMSize);

            module.EESeek(0);

            // Read as much of the image as we can
            byte[] image = new byte[localEEPROMSize];
            for (int j = 0; j < localEEPROMSize; j += 32)
            {
                byte[] data;
                // The last read is shorter when the size is not a multiple of 32. For example,
                // 1000 bytes gives 31 reads of 32 and one of 8; EERead always hands back 32 bytes.
                int count = Math.Min(32, localEEPROMSize - j);
                module.EERead((ushort)count, out data);
                Array.Copy(data, 0, image, j, count);
            }

            return image;
        }

        internal static int RoundLengthUp(int length)
        {
            // Pads to the next 32-byte block. For example, 45 becomes 64, while 64 stays 64.
            int pad = length % 32;
            return length + (pad == 0 ? 0 : 32 - pad);
        }

        private static byte[] GetEEBytes(Thermotor module, int length)
        {
            byte[] bytes = new byte[length];
            byte[] block;

            int index = 0;
            while (length != 0)
            {
                // The final chunk may be shorter than 32. The loop always reads exactly length
                // bytes in total.
                int blockSize = (length < 32) ? length : 32;
                module.EERead((ushort)blockSize, out block);

                Array.Copy(block, 0, bytes, index, blockSize);

                index += blockSize;
                length -= blockSize;
            }

            return bytes;
        }

        private static void PutEEBytes(Thermotor module, byte[] data)
        {
            // The block buffer is reused. Only the first blockSize bytes are passed as the count
            // for each write.
            byte[] block = new byte[32];

            int length = data.Length;
            int index = 0;
            while (length != 0)
            {
                int blockSize = (length < 32) ? length : 32;
                Array.Copy(data, index, block, 0, blockSize);

                module.EEWrite((ushort)blockSize, block);

                index += blockSize;
                length -= blockSize;
            }
        }

		/// <summary>
		/// Get all data files found in a module.
		/// </summary>
		/// <param name="module">Module to read data from.</param>
		/// <returns>Collection of data files.</returns>
        public static Collection<DataFile> GetDataFiles(Thermotor module)
        {
            Collection<DataFile> dataFiles = new Collection<DataFile>();
            
            // Get EEPROM dimensions
            int localEEPROMSize, deviceEEPROMSize;
            module.EEInfo(out localEEPROMSize, out deviceEEPROMSize);

            // At most there will be localEEPROMSize/32 data files
            int eeAddress = 0;
            // Each pass reads an 8-byte header at eeAddress. The loop stops at an unknown marker,
            // a negative length, a length past the end of EEPROM, or when fewer than 32 bytes
            // remain.
            while (eeAddress < localEEPROMSize - 32)
            {
                // Seek explicitly because the next entry begins at the previous address plus that
                // entry's TotalBytesUsed, not where the last read left off.
                module.EESeek(eeAddress);

                byte[] data;
                module.EERead(8, out data);
                uint magic = BitConverter.ToUInt32(data, 0);
                int length = BitConverter.ToInt32(data, 4);

                // Verify the address is in range
                if (length < 0 || length > (localEEPROMSize - eeAddress))
                {
                    break;
                }

                // This data file format uses a 24 byte length filename
                if (magic == eeDataFileMagic)
                {
                    // Get the name
                    module.EERead(24, out data);
                    StringBuilder name = new StringBuilder();
                    // The name is taken byte by byte as characters and ends at the first zero. A
                    // name filling all 24 bytes has no terminator.
                    for (int i = 0; i < 24; ++i)
                    {
                        char c = (char)data[i];
                        if (c == '\0')
                        {
                            break;
                        }
                        else
                        {
                            name.Append(c);
                        }
                    }

                    // Get the data
                    data = GetEEBytes(module, length);

                    DataFile newDataFile = new DataFile(name.ToString(), data);
                    dataFiles.Add(newDataFile);
                    eeAddress += newDataFile.TotalBytesUsed;
                }
                else if (magic == eeDataFileOldMagic)
                {
                    // Get the data
                    data = GetEEBytes(module, length);

                    DataFile newDataFile = new DataFile("files.zip", data, true);
                    dataFiles.Add(newDataFile);
                    eeAddress += newDataFile.TotalBytesUsed;
                }
                else
                {
                    break;
                }
            }

            return dataFiles;
        }

		/// <summary>
		/// Store a set of data files to a module.
		/// </summary>
		/// <param name="module">Module to write data to.</param>
		/// <param name="dataFiles">Collection of data files.</param>
        public static void PutDataFiles(Thermotor module, Collection<DataFile> dataFiles)
        {
            // Get EEPROM dimensions
            int localEEPROMSize, deviceEEPROMSize;
            module.EEInfo(out localEEPROMSize, out deviceEEPROMSize);


            // Note the old BFC data file that exist in the data files
            DataFile dataFileOld = null;
            // If several files are marked OldFormat, only the last one found is written. It always
            // goes first, at address 0.
            foreach (DataFile dataFile in dataFiles)
            {
                if (dataFile.OldFormat)
                {
                    dataFileOld = dataFile;
                }
            }

            // Write data files ,starting with the old BfC file
            int eeAddress = 0;

            if (dataFileOld != null)
            {
                module.EESeek(eeAddress);

                PutEEBytes(module, BitConverter.GetBytes(eeDataFileOldMagic));
                PutEEBytes(module, BitConverter.GetBytes(dataFileOld.Length));
                PutEEBytes(module, dataFileOld.Data);
                module.EEFlush();

                eeAddress += dataFileOld.TotalBytesUsed;
            }

            foreach (DataFile dataFile in dataFiles)
            {
                if (dataFile.OldFormat)
                    continue;

                module.EESeek(eeAddress);

                PutEEBytes(module, BitConverter.GetBytes(eeDataFileMagic));
                PutEEBytes(module, BitConverter.GetBytes(dataFile.Length));
                byte[] name = new byte[24];
                // Names longer than 24 characters are cut. Shorter ones keep the zero fill of the
                // new array, which GetDataFiles treats as the end of the name. Each character is
                // cast to a single byte.
                for (int i = 0; i < Math.Min(name.Length, dataFile.Name.Length); ++i)
                {
                    name[i] = (byte)dataFile.Name[i];
                }
                PutEEBytes(module, name);
                PutEEBytes(module, dataFile.Data);
                module.EEFlush();

                eeAddress += dataFile.TotalBytesUsed;
            }

            // Make sure anything written after these data files will not look like data files
            if (eeAddress < localEEPROMSize)
            {
                module.EESeek(eeAddress);
                PutEEBytes(module, BitConverter.GetBytes(eeDataNoMagic));
                module.EEFlush();
            }
        }
    }
}

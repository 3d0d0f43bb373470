/*
 * Moves data between a Thermotor module's EEPROM and memory, either as a raw image from address 0
 * or as a chain of files. Transfers seek with EESeek, then read or write in pieces of at most 32
 * bytes, with EEFlush after writes. File entries start with a magic and a length; new-format
 * entries add a 24-byte name. Each entry's slot is sized by DataFile.TotalBytesUsed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.ObjectModel;
using System.IO;

namespace Brimerel.Automation.Motion.Devices.JalleVik {
    public static class EEUtility {

        private const uint eeDataFileMagic = 0xda1ac001;
        private const uint eeDataFileOldMagic = 0xc001da1a;
        private const uint eeDataNoMagic = 0x00000000;

        public static void ImagePut(Thermotor module, byte[] image) {

            int eeSize;
            int eeBlockSize;
            module.EEInfo(out eeSize, out eeBlockSize);
            // Oversized images are rejected before anything is written, so the EEPROM is not
            // changed by a failing call.
            if (image.Length > eeSize) {
                ThermotorException exception = new ThermotorException(Thermotor.ModuleErrorCodesToString(Thermotor.ModuleErrorCodes.EEPROMEndOfMedia));
                exception.ModuleErrorCode = 114;
                throw exception;
            }

            module.EESeek(0);

            int index = 0;
            do {

                byte[] buffer = new byte[32];

                // eeBlockSize is reused as the count of bytes copied into this chunk. The loop
                // repeats only while a chunk fills all 32 bytes, so 70 bytes go out as 32, 32 and
                // 6, and a 64-byte image ends with an empty chunk that is skipped.
                for (eeBlockSize = 0; eeBlockSize < 32; eeBlockSize++) {
                    if (index >= image.Length) {
                        break;
                    }
                    buffer[eeBlockSize] = image[index++];
                }

                if (eeBlockSize > 0) {
                    module.EEWrite((ushort)eeBlockSize, buffer);
                }

            } while (eeBlockSize == 32);

            module.EEFlush();

        }

        public static void ImagePut(Thermotor module, Stream file) {
            byte[] image;
            long length = file.Length;
            image = new byte[length];
            // A single Read must return the whole stream; a short read throws EndOfStreamException
            // instead of writing a partial image.
            length = file.Read(image, 0, image.Length);

            if (length != image.Length) {
                throw new EndOfStreamException();
            }

            ImagePut(module, image);

        }

        public static byte[] ImageGet(Thermotor module) {

            int eeSize;
            int eeBlockSize;
            module.EEInfo(out eeSize, out eeBlockSize);

            module.EESeek(0);

            byte[] image = new byte[eeSize];

            for (eeBlockSize = 0; eeBlockSize < eeSize; eeBlockSize += 32) {

                byte[] buffer;
                module.EERead(32, out buffer);
                buffer.CopyTo(image, eeBlockSize);

            }

            return image;
        }

        internal static int RoundLengthUp(int length) {
            int align = length % 32;
            // Pads up to the next multiple of 32: 132 leaves remainder 4 and becomes 160, while
            // 128 stays 128.
            return length + (align == 0 ? 0 : (32 - align));
        }

        private static byte[] GetEEBytes(Thermotor module, int length) {

            byte[] data = new byte[length];
            byte[] buffer;
            int index = 0;
            while (length > 0) {
                // Reads from the current address in pieces of at most 32 bytes, so 70 bytes are
                // fetched as 32, 32 and 6.
                int readlen = (length > 32) ? 32 : length;
                module.EERead((ushort)readlen, out buffer);
                Array.Copy(buffer, 0, data, index, readlen);
                index = index + readlen;
                length = length - readlen;
            }

            return data;
        }

        private static void PutEEBytes(Thermotor module, byte[] data) {

            byte[] buffer = new byte[32];

            int length = data.Length;
            int index = 0;
            while (length > 0) {
                int writelen = (length > 32) ? 32 : length;
                Array.Copy(data, index, buffer, 0, writelen);
                module.EEWrite((ushort)writelen, buffer);
                index = index + writelen;
                length = length - writelen;
            }

        }

        public static Collection<DataFile> GetDataFiles(Thermotor module) {

            Collection<DataFile> dataFiles = new Collection<DataFile>();

            int eeSize;
            int eeBlockSize;
            module.EEInfo(out eeSize, out eeBlockSize);

            int position = 0;

            // Scanning stops once 32 or fewer bytes remain, or on a bad length or unknown magic,
            // including the zero marker PutDataFiles leaves after its last file.
            while (position < eeSize - 32) {
                module.EESeek(position);

                byte[] data;
                module.EERead(8, out data);

                UInt32 magic = BitConverter.ToUInt32(data, 0);
                int fileSize = BitConverter.ToInt32(data, 4);

                // A negative length, or one past the end of the EEPROM, ends the scan and returns
                // the files found so far.
                if (fileSize < 0 || fileSize > eeSize - position) {
                    break;
                }
                else if (magic == eeDataFileMagic) {
                    // The name and data are read straight after the header without another seek,
                    // relying on each read moving the address forward.
                    module.EERead(24, out data);

                    StringBuilder sb = new StringBuilder();
                    int j;
                    // Each byte becomes one character, and the name ends at the first zero byte or
                    // after 24 bytes.
                    for (j = 0; j < 24; j++) {
                        char ch = (char)data[j];
                        if (ch == 0) {
                            break;
                        }
                        sb.Append(ch);
                    }

                    data = GetEEBytes(module, fileSize);

                    DataFile file = new DataFile(sb.ToString(), data);
                    dataFiles.Add(file);
                    // The next header is found by skipping this file's whole rounded slot, the
                    // same step PutDataFiles advances by.
                    position = position + file.TotalBytesUsed;
                }
                else if (magic == eeDataFileOldMagic) {
                    data = GetEEBytes(module, fileSize);

                    // Old-format entries store no name, so they get a fixed one and are flagged so
                    // PutDataFiles writes them back in the old layout.
                    DataFile file = new DataFile("files.zip", data, true);
                    dataFiles.Add(file);
                    position = position + file.TotalBytesUsed;
                }
                else {
                    break;
                }
            }
            return dataFiles;
        }

        public static void PutDataFiles(Thermotor module, Collection<DataFile> dataFiles) {

            // every file (including its header) is rounded up to a multiple of 32 bytes

            int eeSize;
            int eeBlockSize;
            module.EEInfo(out eeSize, out eeBlockSize);

            DataFile oldFormatFile = null;
            foreach (DataFile df in dataFiles) {
                if (df.OldFormat) {
                    oldFormatFile = df;
                }
            }

            int position = 0;
            // The old-format file goes first at address 0, ahead of every named file; if several
            // are flagged, only the last one found is written.
            if (oldFormatFile != null) {
                module.EESeek(position);
                PutEEBytes(module, BitConverter.GetBytes(eeDataFileOldMagic));
                PutEEBytes(module, BitConverter.GetBytes(oldFormatFile.Length));
                PutEEBytes(module, oldFormatFile.Data);
                module.EEFlush();
                position = position + oldFormatFile.TotalBytesUsed;
            }

            foreach (DataFile df in dataFiles) {
                if (!df.OldFormat) {
                    module.EESeek(position);
                    PutEEBytes(module, BitConverter.GetBytes(eeDataFileMagic));
                    PutEEBytes(module, BitConverter.GetBytes(df.Length));

                    byte[] name = new byte[24];
                    // Each character is cut to one byte and the field is zero-padded to 24 bytes,
                    // which GetDataFiles reads back up to the first zero.
                    for (int i = 0; i < Math.Min(name.Length, df.Name.Length); i++) {
                        name[i] = (byte)df.Name[i];
                    }

                    PutEEBytes(module, name);
                    PutEEBytes(module, df.Data);
                    module.EEFlush();
                    position = position + df.TotalBytesUsed;
                }
            }

            // After putting out the file, if there's still a block left over, we'll write
            // a no-magic marker on it to keep GetDataFiles from finding another file hidden further down the EEPROM chain.
            if (position < eeSize) {
                module.EESeek(position);
                PutEEBytes(module, BitConverter.GetBytes(eeDataNoMagic));
                module.EEFlush();
            }

        }
    }
}

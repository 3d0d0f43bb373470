/*
 * Holds one named blob for the module's EEPROM file area, and whether it uses the older layout
 * that stores no name. TotalBytesUsed tells EEUtility how far each file's slot reaches.
 */
using System.IO;

namespace Brimerel.Automation.Motion.Devices.JalleVik
{
    public class DataFile
    {
        /// <summary>
        /// Matches the 24-byte name field EEUtility writes; every constructor cuts longer names
        /// down to this length.
        /// </summary>
        public const int MaximumFileNameLength = 24;
        private string name;
        private byte[] data;
        private bool oldFormat;

        public string Name
        {
            get { return name; }
        }

        public int Length
        {
            get { return data.Length; }
        }

        public int TotalBytesUsed
        {
            get
            {
                if (OldFormat)
                {
                    // Old layout is a 4-byte magic plus a 4-byte length: 100 data bytes give 108,
                    // rounded up to 128.
                    return EEUtility.RoundLengthUp(Data.Length + (4 + 4));
                }
                else
                {
                    // New layout adds the 24-byte name field: 100 data bytes give 132, rounded up
                    // to 160.
                    return EEUtility.RoundLengthUp(Data.Length + (4 + 4 + 24));
                }
            }
        }

        public bool OldFormat
        {
            get { return oldFormat; }
        }

        public byte[] Data
        {
            get { return data; }
        }

        public DataFile(string name, Stream fs)
        {
            if (name.Length > MaximumFileNameLength)
            {
                name = name.Substring(0, MaximumFileNameLength);
            }

            this.name = name;
            int length = (int)fs.Length;
            data = new byte[length];
            fs.Position = 0;
            int offset = 0;
            int read;
            // Read may return fewer bytes than asked, so this loops until the array is full or
            // Read returns 0, leaving any unread tail as zeros.
            while (offset < length && (read = fs.Read(data, offset, length - offset)) > 0)
            {
                offset += read;
            }
        }

        public DataFile(string name, byte[] data)
        {

            if (name.Length > MaximumFileNameLength)
            {
                name = name.Substring(0, MaximumFileNameLength);
            }

            this.name = name;
            this.data = data;
        }

        public DataFile(string name, byte[] data, bool oldFormat)
        {

            if (name.Length > MaximumFileNameLength)
            {
                name = name.Substring(0, MaximumFileNameLength);
            }

            this.name = name;
            this.data = data;
            this.oldFormat = oldFormat;

        }
    }
}

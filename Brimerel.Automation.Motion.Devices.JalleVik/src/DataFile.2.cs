/*
 * Holds a named byte payload, taken from a stream or an array, and works out how many bytes it
 * needs in storage. Names are cut to 24 characters. TotalBytesUsed adds a header size that depends
 * on the format flag and passes the total to EEUtility.RoundLengthUp.
 */
namespace Brimerel.Automation.Motion.Devices.JalleVik
{
    public class DataFile
    {
        public const int MaximumFileNameLength = 24;

        private string  name;
        private byte[]  data;
        private bool    oldFormat;

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public int Length
        {
            get
            {
                return this.data.Length;
            }
        }

        /// <summary>
        /// Example: a 100-byte payload passes 132 to EEUtility.RoundLengthUp in the current format,
        /// or 108 when OldFormat is set.
        /// </summary>
        public int TotalBytesUsed
        {
            get
            {
                if (this.OldFormat)
                {
                    return EEUtility.RoundLengthUp(this.Data.Length + 4 + 4);
                }
                else
                {
                    return EEUtility.RoundLengthUp(this.Data.Length + 32);
                }
            }
        }

        public bool OldFormat
        {
            get
            {
                return this.oldFormat;
            }
        }

        public byte[] Data
        {
            get
            {
                return this.data;
            }
        }

        public DataFile(string name, System.IO.Stream fs)
        {
            // Longer names keep only their first 24 characters; a null name throws here.
            if (name.Length > MaximumFileNameLength)
            {
                name = name.Substring(0, MaximumFileNameLength);
            }

            this.name = name;

            // The stream is read whole from position 0, so it must support Length and seeking.
            int length = (int)fs.Length;
            fs.Position = 0;

            this.data = new byte[length];

            // copy data from file to internal array
            int offset = 0;
            while (offset < length)
            {
                // Read may return fewer bytes than requested, so the loop continues; a zero return
                // stops early and leaves the rest of the array zeroed.
                int read = fs.Read(this.data, offset, length - offset);
                if (read <= 0)
                {
                    break;
                }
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
            // The caller's array is stored by reference, and oldFormat stays false.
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

using System;
using System.Text;
using System.Xml.Serialization;
using System.IO ;
using System.Globalization;

namespace Brimerel.Automation.Motion.Framework
{
    /// <summary>
    /// Represents the various feedback states used by Brimerel.Automation.Motion.Framework.Mover.
    /// </summary>
    public struct MoverState
    {
        /// <summary>
        /// Determines whether this object is completely valid.
        /// </summary>
        private bool isValid;

        /// <summary>
        /// Gets or sets whether this object is completely valid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return this.isValid;
            }
            set
            {
                this.isValid = value;
            }
        }

        /// <summary>
        /// Holds the real position that the Mover has been moved to.
        /// </summary>
        private Locations.MotorLocation actualPosition;

        /// <summary>
        /// Gets or sets the real position that the Mover has been moved to.
        /// </summary>
        public Locations.MotorLocation ActualPosition
        {
            get
            {
                return this.actualPosition;
            }
            set
            {
                this.actualPosition = value;
            }
        }

        /// <summary>
        /// Holds the position that the Mover has been ordereded to 
        /// move to, which may be different than the actual position 
        /// when motion is in progress or when the motors are limp.
        /// </summary>
        private Locations.MotorLocation commandedPosition;

        /// <summary>
        /// Gets or sets the position that the Mover has been ordereded to 
        /// move to, which may be different than the actual position 
        /// when motion is in progress or when the motors are limp.
        /// </summary>
        public Locations.MotorLocation CommandedPosition
        {
            get
            {
                return this.commandedPosition;
            }
            set
            {
                this.commandedPosition = value;
            }
        }

        /// <summary>
        /// Holds a summary of the overall state of the Mover.
        /// </summary>
        private MoverStateSummary stateSummary;

        /// <summary>
        /// Gets or sets a summary of the overall state of the Mover.
        /// </summary>
        public MoverStateSummary StateSummary
        {
            get
            {
                return this.stateSummary;
            }
            set
            {
                this.stateSummary = value;
            }
        }

        /// <summary>
        /// Holds whether the Mover has been homed.
        /// </summary>
        private bool isHomed;

        /// <summary>
        /// Gets or sets whether the Mover has been homed.
        /// </summary>
        public bool IsHomed
        {
            get
            {
                return this.isHomed;
            }
            set
            {
                this.isHomed = value;
            }
        }

        /// <summary>
        /// Holds whether the Mover's motors are powered.
        /// </summary>
        private bool isPowered;

        /// <summary>
        /// Gets or sets whether the Mover's motors are powered.
        /// </summary>
        public bool IsPowered
        {
            get
            {
                return this.isPowered;
            }
            set
            {
                this.isPowered = value;
            }
        }

        /// <summary>
        /// Holds the motor limp vector of the Mover.  Motors are 
        /// represented as bit positions.
        /// </summary>
        private uint motorLimpVector;

        /// <summary>
        /// Gets or sets the motor limp vector of the Mover.  Motors are 
        /// represented as bit positions.
        /// </summary>
        public uint MotorLimpVector
        {
            get
            {
                return this.motorLimpVector;
            }
            set
            {
                this.motorLimpVector = value;
            }
        }

        /// <summary>
        /// Gets a Boolean value indicating whether motor n is limp.
        /// </summary>
        public bool IsMotorLimp(int n)
        {
            if (n < 0 || n >= Locations.AxisLocation.NumberOfAxes)
            {
                throw new ArgumentOutOfRangeException("n", Resources.motorNumberOutOfRange);
            }

            // Motor n is bit n. For example, n = 2 with a vector of 5 (binary 101) gives 4 & 5 =
            // 4, so motor 2 is limp.
            return ((1 << n) & this.MotorLimpVector) != 0;
        }

        /// <summary>
        /// Determines whether two MoverState objects are equal.
        /// </summary>
        /// <param name="a">The first MoverState to compare.</param>
        /// <param name="b">The second MoverState to compare.</param>
        /// <returns>True if the two MoverState objects are equal, false otherwise.</returns>
        public static bool operator ==(MoverState a, MoverState b)
        {
            // isValid is left out, so states that differ only in validity compare equal.
            return a.actualPosition == b.actualPosition
                && a.commandedPosition == b.commandedPosition
                && a.stateSummary == b.stateSummary
                && a.isHomed == b.isHomed
                && a.isPowered == b.isPowered
                && a.motorLimpVector == b.motorLimpVector;
        }

        /// <summary>
        /// Determines whether two MoverState objects are not equal.
        /// </summary>
        /// <param name="a">The first MoverState to compare.</param>
        /// <param name="b">The second MoverState to compare.</param>
        /// <returns>True if the two MoverState objects are not equal, false otherwise.</returns>
        public static bool operator !=(MoverState a, MoverState b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Determines whether this MoverState object 
        /// is equal to some other MoverState object.
        /// </summary>
        /// <param name="obj">The object to which this object will be compared.</param>
        /// <returns>True if this object is equal to object, false otherwise.</returns>
        public override bool Equals(object obj)
        {
            // The exact-type check means the unboxing cast below always succeeds.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            return (MoverState)obj == this;
        }

        /// <summary>
        /// Generates a hash code for this MoverState.
        /// </summary>
        /// <returns>The has code for this object.</returns>
        public override int GetHashCode()
        {
            // isValid is left out here too, so equal states keep equal hash codes.
            return this.actualPosition.GetHashCode()
                ^ this.commandedPosition.GetHashCode()
                ^ this.stateSummary.GetHashCode()
                ^ this.isHomed.GetHashCode()
                ^ this.isPowered.GetHashCode()
                ^ this.motorLimpVector.GetHashCode();
        }

        /// <summary>
        /// Serializes the object code using the provided TextWriter.
        /// </summary>
        /// <param name="writer">The TextWriter to use for serializing the object code.</param>
        public void Serialize(TextWriter writer)
        {
            StringBuilder serializer = new StringBuilder();
            // The token order written here fixes the indices Deserialize reads, so both must
            // change together.
            serializer.Append("{ ");

            // Invariant culture keeps "." as the decimal separator, matching the invariant parses
            // in Deserialize.
            serializer.Append(this.isValid.ToString(CultureInfo.InvariantCulture));
            serializer.Append(" ");

            serializer.Append("[ ");
            for (int i = 0; i < Locations.AxisLocation.NumberOfAxes; i++)
            {
                serializer.Append(this.actualPosition[i].ToString(CultureInfo.InvariantCulture));
                serializer.Append(" ");
            }
            serializer.Append("] ");

            serializer.Append("[ ");
            for (int i = 0; i < Locations.AxisLocation.NumberOfAxes; i++)
            {
                serializer.Append(this.commandedPosition[i].ToString(CultureInfo.InvariantCulture));
                serializer.Append(" ");
            }
            serializer.Append("] ");

            // The enum name is written so Enum.Parse can read it back.
            serializer.Append(this.stateSummary.ToString());
            serializer.Append(" ");

            serializer.Append(this.isHomed.ToString(CultureInfo.InvariantCulture));
            serializer.Append(" ");

            serializer.Append(this.isPowered.ToString(CultureInfo.InvariantCulture));
            serializer.Append(" ");

            serializer.Append(this.motorLimpVector.ToString(CultureInfo.InvariantCulture));
            serializer.Append(" }");

            // One state goes on each line, since Deserialize consumes exactly one ReadLine per
            // state.
            writer.WriteLine(serializer.ToString());
        }

        /// <summary>
        /// Deserializes the object code using the provided TextReader.
        /// </summary>
        /// <param name="reader">The TextReader to use for deserializing the object code.</param>
        public void Deserialize(TextReader reader)
        {
            string serializedCode = reader.ReadLine();
            // Splitting on single spaces relies on Serialize putting exactly one space between
            // tokens and on no token containing a space.
            string[] serializedParts = serializedCode.Split(' ');

            // Expected layout for N = NumberOfAxes is "{ valid [ N actual ] [ N commanded ]
            // summary homed powered limp }", which is 2N + 11 space-separated tokens. With N = 3
            // that is 17 tokens, with "}" at index 16. The length test runs first so the index
            // checks after it stay in range, and extra trailing tokens still pass. Each TryParse
            // writes straight into its field, so if a later check fails, fields parsed earlier are
            // already overwritten when the FormatException is thrown.
            if (serializedParts.Length < 1 + 1 + 1 + Locations.AxisLocation.NumberOfAxes
                + 1 + 1 + Locations.AxisLocation.NumberOfAxes + 1 + 1 + 1 + 1 + 1 + 1
                || serializedParts[0] != "{"
                || serializedParts[2] != "["
                || serializedParts[3 + Locations.AxisLocation.NumberOfAxes] != "]"
                || serializedParts[4 + Locations.AxisLocation.NumberOfAxes] != "["
                || serializedParts[5 + 2 * Locations.AxisLocation.NumberOfAxes] != "]"
                || serializedParts[5 + 2 * Locations.AxisLocation.NumberOfAxes + 4 + 1] != "}"
                || !bool.TryParse(serializedParts[1], out this.isValid)
                || !bool.TryParse(serializedParts[5 + 2 * Locations.AxisLocation.NumberOfAxes + 4 - 2], out this.isHomed)
                || !bool.TryParse(serializedParts[5 + 2 * Locations.AxisLocation.NumberOfAxes + 4 - 1], out this.isPowered)
                || !uint.TryParse(serializedParts[5 + 2 * Locations.AxisLocation.NumberOfAxes + 4], NumberStyles.Integer, CultureInfo.InvariantCulture, out this.motorLimpVector))
            
            {
                throw new FormatException(Resources.deserializationFailed);
            }

            this.actualPosition = new Locations.MotorLocation();
            this.commandedPosition = new Locations.MotorLocation();
            try
            {
                // The summary sits at index 2N + 6 and is the enum name that Serialize wrote.
                this.stateSummary = (MoverStateSummary) Enum.Parse(typeof(MoverStateSummary), serializedParts[5 + 2 * Locations.AxisLocation.NumberOfAxes + 4 - 3]);

                for (int i = 0; i < Locations.AxisLocation.NumberOfAxes; i++)
                {
                    // Actual coordinates start at index 3 and commanded ones at N + 5, each run N
                    // tokens long.
                    this.actualPosition[i] = double.Parse(serializedParts[2 + 1 + i], CultureInfo.InvariantCulture);
                    this.commandedPosition[i] = double.Parse(serializedParts[2 + 1 + 1 + 1 + Locations.AxisLocation.NumberOfAxes +i], CultureInfo.InvariantCulture);
                }
            }
            catch (FormatException)
            {
                // A malformed coordinate is reported with the same message as a malformed frame.
                throw new FormatException(Resources.deserializationFailed);
            }
            // Valid and OffsetInvariant are not part of the text, so every deserialized location
            // gets these fixed values. They are set only after all axes have parsed.
            this.actualPosition.Valid = true;
            this.actualPosition.OffsetInvariant = false;
            this.commandedPosition.Valid = true;
            this.commandedPosition.OffsetInvariant = false;
        }    
    }
}

using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Brimerel.Automation.Motion.Framework.MotionPlatforms
{
    /// <summary>
    /// A gripper state object - this can store the command state (open/close), distance
    /// between the two sides, and present temperature.
    /// </summary>
    public class GripperState : IGripperState
    {
        /// <summary>
        /// Gets or sets the state of the command.
        /// If the gripper is open/close/ or currently closing.
        /// </summary>
        /// <value>The state of the command.</value>
        public GripCommandState CommandState
        {
            get
            {
                return commandState;
            }
            set
            {
                commandState = value;
            }
        }

        /// <summary>
        /// Gets or sets the distance.
        /// </summary>
        /// <value>The distance.</value>
        public double Distance
        {
            get
            {
                return distance;
            }
            set
            {
                distance = value;
            }
        }

        /// <summary>
        /// Gets or sets the temperature.
        /// </summary>
        /// <value>The temperature.</value>
        public double Temperature
        {
            get
            {
                return temperature;
            }
            set
            {
                temperature = value;
            }
        }

        /// <summary>
        /// Determines whether an object is held in the gripper: the gripper is commanded
        /// closed and its width is at least the object detection width.
        /// </summary>
        /// <param name="settings">The gripper settings holding the object detection width.</param>
        /// <returns>
        /// 	<c>true</c> if an object is in the gripper; otherwise, <c>false</c>.
        /// </returns>
        public bool ObjectInGripper(GripperSettings settings)
        {
            // Closing on an object stops the jaws at or beyond the detection width, while closing
            // on nothing ends narrower.
            return (this.CommandState == GripCommandState.Closed && this.Distance >= settings.ObjectDetectionWidth);
        }

        /// <summary>
        /// Serializes the specified writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void Serialize(TextWriter writer)
        {
            // One-line format read back by Deserialize, for example "{ Closed 12.5 40 }". Numbers
            // use invariant culture.
            StringBuilder sb = new StringBuilder();
            sb.Append("{ ");
            sb.Append(this.commandState.ToString());
            sb.Append(" ");
            sb.Append(this.distance.ToString(CultureInfo.InvariantCulture));
            sb.Append(" ");
            sb.Append(this.temperature.ToString(CultureInfo.InvariantCulture));
            sb.Append(" }");
            writer.WriteLine(sb.ToString());
        }

        /// <summary>
        /// Deserializes the specified reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public void Deserialize(TextReader reader)
        {
            string s = reader.ReadLine();

            // Splitting on single spaces means the line must have exactly five tokens, with no
            // doubled or trailing spaces.
            string[] p = s.Split(new char[] { ' ' });
            if (p.Length != 5 ||
                !p[0].Equals("{") ||
                !p[4].Equals("}")
                || !double.TryParse(p[2], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out this.distance)
                || !double.TryParse(p[3], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out this.temperature))
            {
                throw new FormatException(Resources.deserializationFailed);
            }

            // Enum.Parse runs after the numbers are stored and throws ArgumentException for an
            // unknown state name.
            this.commandState = (GripCommandState)Enum.Parse(typeof(GripCommandState), p[1]);
        }

        private GripCommandState commandState;
        private double distance;
        private double temperature;

        /// <summary>
        /// Initializes a new instance of the <see cref="GripperState"/> class.
        /// </summary>
        public GripperState()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="GripperState"/> class.
        /// </summary>
        /// <param name="state">The state.</param>
        public GripperState(IGripperState state)
        {
            this.commandState = state.CommandState;
            this.distance = state.Distance;
            this.temperature = state.Temperature;
        }
    }
}

using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Brimerel.Automation.Motion.Framework.MotionPlatforms
{
    /// <summary>
    /// This class implements IMotorState interface. It is 
    /// used to access protected data members for serialization.
    /// </summary>
    public class MotorState : IMotorState
    {
        #region Protected or Private members

        /// <summary>
        /// Backing fields let the properties be set while the class is serialized with
        /// XmlSerializer.
        /// </summary>
        private bool isLimp;
        private double temperature;
        private bool isHomed;
        private double actualPosition;
        private double commandedPosition;
        private Collection<double> calibrationData;

        /// <summary>
        /// Gets the calibration data access.
        /// </summary>
        /// <value>
        /// The calibration data access.
        /// </value>
        public Collection<double> CalibrationDataAccess
        {
            // This is the mutable list. The read-only CalibrationData has XmlIgnore, so this
            // property is the one XmlSerializer uses to fill the list.
            get { return calibrationData; }
        }

        #endregion Protected or Private members

        #region IMotorState interface implementation

        /// <summary>
        /// Gets or sets a value indicating whether the motor is in limp mode.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if the motor is limp; otherwise, <see langword="false"/>.
        /// </value>      
        public bool IsLimp
        {
            get 
            { 
                return isLimp; 
            }

            set 
            { 
                isLimp = value; 
            }
        }

        /// <summary>
        /// Gets or sets the motor temperature.
        /// </summary>
        /// <value>The motor temperature.</value>        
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
        /// Gets or sets a value indicating whether the motor is zeroed or not.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if the motor is homed; otherwise, <see langword="false"/>.
        /// </value>        
        public bool IsHomed
        {
            get
            { 
                return isHomed; 
            }

            set 
            { 
                isHomed = value; 
            }
        }

        /// <summary>
        /// Gets or sets the position of the encoder relative to the calibration.
        /// </summary>
        /// <value>The actual position.</value>        
        public double ActualPosition
        {
            get
            { 
                return actualPosition;
            }

            set
            {
                actualPosition = value;
            }
        }

        /// <summary>
        /// Gets or sets the position of the commanded point 
        /// relative to the calibration point.
        /// </summary>
        /// <value>The commanded position.</value>        
        public double CommandedPosition
        {
            get
            { 
                return commandedPosition; 
            }

            set 
            { 
                commandedPosition = value; 
            }
        }

        /// <summary>
        /// Gets the array of commanded positions during a move that was stopped.
        /// </summary>
        /// <value>The calibration data array.</value>        
        [XmlIgnore]
        public ReadOnlyCollection<double> CalibrationData
        {
            get
            {
                // Null stays null instead of becoming an empty collection, so callers can tell
                // that no data was recorded.
                if (calibrationData != null)
                {
                    return new ReadOnlyCollection<double>(calibrationData);
                }
                else
                {
                    return null;
                }
            }
        }

        #endregion IMotorState interface implementation

        /// <summary>
        /// Initializes a new instance of the MotorState class.
        /// </summary>
        public MotorState()
        {
            this.calibrationData = new Collection<double>();
        }

        /// <summary>
        /// Initializes a new instance of the MotorState class.
        /// </summary>
        /// <param name="state">The state to clone.</param>
        public MotorState(IMotorState state)
        {
            this.IsLimp = state.IsLimp;
            this.Temperature = state.Temperature;
            this.IsHomed = state.IsHomed;
            this.ActualPosition = state.ActualPosition;
            this.CommandedPosition = state.CommandedPosition;
            if (state.CalibrationData != null)
            {
                // Copies the values so this state does not share its list with the source.
                this.calibrationData = new Collection<double>(state.CalibrationData);
            }
        }
    }
}

/*
 * Gives an operator a Windows Forms panel that steps a motion mover a set distance along one axis
 * at a time, plus a right-click menu of per-motor commands. Open stores the mover, its
 * configuration and a command formatter. It then picks a coordinate system the mover supports and
 * lays out up to eight rows of minus button, caption and plus button through SetupAxes; Close
 * clears those fields and hides every row. The host must call UpdateMoverState with fresh mover
 * state to enable or grey the jog buttons, and that call also rebuilds the rows after a coordinate
 * change. A jog click scales the typed distance by the multiplier radio buttons, builds a relative
 * joint, Cartesian or tool offset and enqueues the formatted command on the mover.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;
using System.ComponentModel;

namespace Brimerel.Automation.Motion.Framework.Forms.Controls
{
    /// <summary>
    /// Each row of JogLayoutPanel is addressed by index, and that index equals the axis number held
    /// as text in the Tag of the row's buttons and label.
    /// </summary>
    public class MoverJogger : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Open sets this last and Close clears it first, so IsConnected becomes true only after
        /// the rows are laid out and false before they are hidden.
        /// </summary>
        private ISmartMover mover;
        /// <summary>
        /// Supplies the axis count, joint types, motor names and capabilities, and the
        /// manual-motion limits that cap jog speed.
        /// </summary>
        private MotionPlatforms.IPlatformConfiguration moverConfiguration;
        /// <summary>
        /// Builds the command objects handed to mover.Enqueue for jogs and menu actions.
        /// </summary>
        private MotionPlatforms.CommandFormatter commandFormatter;

        /// <summary>
        /// Copied from the kinematics in Open; JogCoordinatesAreValid uses it to allow or refuse
        /// Cartesian and Tool coordinates.
        /// </summary>
        private bool moverSupportsCartesian;
        /// <summary>
        /// When false, SetupAxes unchecks and disables the straight-line checkbox whatever the
        /// coordinates are.
        /// </summary>
        private bool moverSupportsStraightLine;

        /// <summary>
        /// The JogCoordinates setter sets this and SetupAxes clears it; UpdateMoverState calls
        /// SetupAxes while it is set, so a coordinate change shows on the next state update.
        /// </summary>
        private bool coordinatesChanged;

        private System.Windows.Forms.GroupBox JogGroup;
        private System.Windows.Forms.TableLayoutPanel JogLayoutPanel;
        private System.Windows.Forms.Label JogAxisLabel7;
        private System.Windows.Forms.Label JogAxisLabel6;
        private System.Windows.Forms.Label JogAxisLabel5;
        private System.Windows.Forms.Label JogAxisLabel4;
        private System.Windows.Forms.Label JogAxisLabel3;
        private System.Windows.Forms.Label JogAxisLabel2;
        private System.Windows.Forms.Label JogAxisLabel1;
        private System.Windows.Forms.Button Jog1Plus;
        private System.Windows.Forms.Button Jog0Minus;
        private System.Windows.Forms.Button Jog1Minus;
        private System.Windows.Forms.Button Jog2Minus;
        private System.Windows.Forms.Button Jog3Minus;
        private System.Windows.Forms.Button Jog4Minus;
        private System.Windows.Forms.Button Jog5Minus;
        private System.Windows.Forms.Button Jog6Minus;
        private System.Windows.Forms.Button Jog7Minus;
        private System.Windows.Forms.Button Jog7Plus;
        private System.Windows.Forms.Button Jog6Plus;
        private System.Windows.Forms.Button Jog5Plus;
        private System.Windows.Forms.Button Jog4Plus;
        private System.Windows.Forms.Button Jog3Plus;
        private System.Windows.Forms.Button Jog2Plus;
        private System.Windows.Forms.Button Jog0Plus;
        private System.Windows.Forms.Label JogAxisLabel0;
        /// <summary>
        /// The image order must match the Bitmaps enum, because the row helpers set ImageIndex from
        /// that enum.
        /// </summary>
        private System.Windows.Forms.ImageList ButtonImages;
        private System.Windows.Forms.Label JogCoordinatesLabel;
        private System.Windows.Forms.Label RotationalJogLabel;
        private System.Windows.Forms.Label LinearJogLabel;
        private System.Windows.Forms.ComboBox LinearJogValue;
        private System.Windows.Forms.ComboBox RotationalJogValue;
        private System.Windows.Forms.ComboBox CoordinatesValue;
        private System.Windows.Forms.CheckBox StraightLineCheck;
        private System.Windows.Forms.Label StepJogLabel;
        private System.Windows.Forms.ComboBox StepJogValue;
        /// <summary>
        /// Every axis label shares this menu; its handlers read contextMenuStrip.SourceControl.Tag
        /// to learn which axis was right-clicked.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem menuItemLimpAxis;
        private System.Windows.Forms.ToolStripMenuItem menuItemUnlimpAxis;
        private System.Windows.Forms.ToolStripMenuItem menuItemHomeAxis;
        private System.Windows.Forms.GroupBox MultiplierGroup;
        private System.Windows.Forms.RadioButton MultiplierOneButton;
        private System.Windows.Forms.RadioButton MultiplierFifthButton;
        private System.Windows.Forms.RadioButton MultiplierHalfButton;
        private System.Windows.Forms.RadioButton MultiplierTenthButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem menuItemMoveAbsolute;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem menuItemSetPosition;
        private System.Windows.Forms.ToolStripMenuItem menuItemZeroPosition;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem menuItemCalibrate;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Captions for Cartesian rows. The array length of six also limits which rows SetupAxes
        /// and UpdateMoverState show and enable, and ExecuteJog rotates rows 3 to 5 about Z, Y and
        /// X.
        /// </summary>
        private string[] cartesianJogAxisNames = { "X (mm)", "Y (mm)", "Z (mm)", "Zrot (deg)", "Yrot(deg)", "Xrot(deg)" };
        /// <summary>
        /// Captions for Tool rows, in the same row order as the Cartesian axes that ExecuteJog
        /// builds.
        /// </summary>
        private string[] toolJogAxisNames = { "X (mm)", "Y (mm)", "Z (mm)", "Yaw (deg)", "Pitch (deg)", "Roll (deg)" };
        /// <summary>
        /// Backing field for JogCoordinates; it starts at Joint, which JogCoordinatesAreValid
        /// accepts for any mover.
        /// </summary>
        private Coordinates jogCoordinates = Coordinates.Joint;
        /// <summary>
        /// When false, UpdateMoverState greys every visible jog button and the context menu refuses
        /// to open.
        /// </summary>
        private bool ManualControlOK = true;

        /// <summary>
        /// Bounds and fallbacks for the jog length properties and ExecuteJog. Linear values are in
        /// mm and rotational values in degrees, as the designer labels state; step counts are
        /// integers from 1 to 32.
        /// </summary>
        internal struct JoggerConfig
        {
            public static double MinimumLinearJogLength
            {
                get { return 0.01; }
            }

            public static double MaximumLinearJogLength
            {
                get { return 1000; }
            }

            public static double DefaultLinearJogLength
            {
                get { return 10;  }
            }

            public static double MinimumRotationalJogLength
            {
                get { return 0.01; }
            }

            public static double MaximumRotationalJogLength
            {
                get { return 360;  }
            }

            public static double DefaultRotationalJogLength
            {
                get { return 5; }
            }

            public static int MinimumStepJogLength
            {
                get { return 1; }
            }

            public static int MaximumStepJogLength
            {
                get { return 32; }
            }

            public static int DefaultStepJogLength
            {
                get { return 1; }
            }
        };

        /// <summary>
        /// Indices into ButtonImages, following the SetKeyName order in InitializeComponent.
        /// </summary>
        private enum Bitmaps
        {
            LeftGray = 0,
            Left = 1,
            RightGray = 2,
            Right = 3,
            Left2 = 4,
            Left5 = 5,
            Right2 = 6,
            Right5 = 7,
        };

        /// <summary>
        /// Clamps v into [min, max] with CompareTo. The min test runs first, so if min were above
        /// max the result would be max. Example: RestrictRange(0.001, 0.01, 1000.0) returns 0.01,
        /// and RestrictRange(2000.0, 0.01, 1000.0) returns 1000.
        /// </summary>
        private static T RestrictRange<T>(T v, T min, T max) where T : IComparable
        {
            if (v.CompareTo(min) < 0)
            {
                v = min;
            }

            if (v.CompareTo(max) > 0)
            {
                v = max;
            }

            return v;
        }

        /// <summary>
        /// Joint is accepted for every mover. Cartesian and Tool are accepted only when the
        /// kinematics support Cartesian moves, and any other value, Motor included, is refused.
        /// </summary>
        private bool JogCoordinatesAreValid(Coordinates c)
        {
            switch (c)
            {
                case Coordinates.Joint:
                    return true;
                case Coordinates.Cartesian:
                case Coordinates.Tool:
                    return moverSupportsCartesian;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Takes the mover's current settings and caps velocity, acceleration and jerk separately
        /// at the configured manual maximum. Example: a mover velocity of 200 under a limit of 50
        /// gives 50, while an acceleration of 10 under a limit of 40 stays 10.
        /// </summary>
        private MotionPlatforms.MotionSettings GetClampedMotionSettings()
        {
            var moverSettings = mover.GetMotionSettings();
            var maxManualSettings = moverConfiguration.MaximumManualMotionSettings;

            return new MotionPlatforms.MotionSettings(Math.Min(moverSettings.Velocity,maxManualSettings.Velocity),Math.Min(moverSettings.Acceleration,maxManualSettings.Acceleration),Math.Min(moverSettings.Jerk,maxManualSettings.Jerk));
        }

        /// <summary>
        /// True only between a completed Open and the next Close; jogs and state updates do nothing
        /// while it is false.
        /// </summary>
        private bool IsConnected
        {
            get
            {
                return (mover != null && moverConfiguration != null && commandFormatter != null);
            }
        }

        /// <summary>
        /// The setter ignores Motor outright, and while connected it also ignores any value the
        /// mover cannot jog in, keeping the old one. Before Open it stores any other value, so the
        /// designer can set it. It then syncs the combo box; that raises SelectedIndexChanged and
        /// re-enters this setter, but the second pass finds the combo already matching and stops.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("Motion")]
        [Browsable(true)]
        [Description("This property sets which coordinate system the mover will be jogged in.")]
        [DefaultValue(Coordinates.Joint)]
        public Coordinates JogCoordinates
        {
            get
            {
                return jogCoordinates;
            }
            set
            {
                if(value == Coordinates.Motor)
                {
                    return;
                }

                if ((IsConnected == true) && (JogCoordinatesAreValid(value) == false))
                {
                    return;
                }

                jogCoordinates = value;

                if (GetCoordinatesValue() != jogCoordinates)
                {
                    SetCoordinatesValue(jogCoordinates);
                }

                // This marks the layout stale even when the value is unchanged, so
                // UpdateMoverState rebuilds the rows on its next call.
                coordinatesChanged = true;
            }
        }

        /// <summary>
        /// Reads and writes the checkbox directly, so when SetupAxes forces the box off for movers
        /// without straight-line support, this property reads false.
        /// </summary>
        [Category("Motion")]
        [Description("This property indicates whether Cartesian and Tool jogs will be in a straight line.")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool JogStraightLine
        {
            get
            {
                return (StraightLineCheck.Checked);
            }
            set
            {
                StraightLineCheck.Checked = value;
            }
        }

        /// <summary>
        /// Returns the formatter passed to Open, or null before Open and after Close; ExecuteJog
        /// and the menu handlers build their commands through it.
        /// </summary>
        [Browsable(false)]
        public MotionPlatforms.CommandFormatter CommandFormatter
        {
            get
            {
                return (commandFormatter);
            }
        }

        /// <summary>
        /// The getter parses the combo text with invariant culture and clamps it to 0.01..1000. If
        /// parsing throws it falls back to 10, and if the result prints differently from the text
        /// it writes the result back, so reading the property can change the combo. Example: '2000'
        /// reads as 1000 and the text becomes '1000'; 'abc' reads as 10.
        /// </summary>
        [Category("Motion")]
        [Browsable(true)]
        [DefaultValue(10.0)]
        [Description("This property sets the distance for linear jogs, in mm.")]
        public double LinearJogLength
        {
            get
            {
                double linear = 0.0;

                try
                {
                    linear = Convert.ToDouble(LinearJogValue.Text, System.Globalization.CultureInfo.InvariantCulture);
                    linear = RestrictRange(linear, JoggerConfig.MinimumLinearJogLength, JoggerConfig.MaximumLinearJogLength);
                }
                catch (Exception)
                {
                    linear = JoggerConfig.DefaultLinearJogLength;
                }

                if (linear.ToString(CultureInfo.InvariantCulture) != LinearJogValue.Text)
                {
                    LinearJogValue.Text = linear.ToString(CultureInfo.InvariantCulture);
                }

                return (linear);
            }

            // The setter clamps before writing, so assigning 0 stores '0.01'.
            set
            {
                value = RestrictRange(value, JoggerConfig.MinimumLinearJogLength, JoggerConfig.MaximumLinearJogLength);
                LinearJogValue.Text = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Uses the same parse, clamp and write-back as LinearJogLength, with a range of 0.01..360
        /// degrees and a fallback of 5. Example: '720' reads as 360, and 'x' reads as 5.
        /// </summary>
        [Category("Motion")]
        [DefaultValue(5.0)]
        [Browsable(true)]
        [Description("This property sets the angle for rotational jogs, in degrees.")]
        public double RotationalJogLength
        {
            get
            {
                double rotational = 0.0;

                try
                {
                    rotational = Convert.ToDouble(RotationalJogValue.Text, System.Globalization.CultureInfo.InvariantCulture);
                    rotational = RestrictRange(rotational, JoggerConfig.MinimumRotationalJogLength, JoggerConfig.MaximumRotationalJogLength);
                }
                catch (Exception)
                {
                    rotational = JoggerConfig.DefaultRotationalJogLength;
                }

                if (rotational.ToString(CultureInfo.InvariantCulture) != RotationalJogValue.Text)
                {
                    RotationalJogValue.Text = rotational.ToString(CultureInfo.InvariantCulture);
                }

                return (rotational);
            }

            set
            {
                value = RestrictRange(value, JoggerConfig.MinimumRotationalJogLength, JoggerConfig.MaximumRotationalJogLength);
                RotationalJogValue.Text = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("Appearance")]
        [DefaultValue("Jog")]
        [Description("This property sets the title displayed at the top of the control.")]
        public string Title
        {
            get
            {
                return JogGroup.Text;
            }
            set
            {
                this.JogGroup.Text = value;
            }
        }

        /// <summary>
        /// UpdateMoverState and contextMenuStrip_Opening read this gate. Setting it does not
        /// refresh the buttons; they change on the next UpdateMoverState call.
        /// </summary>
        [Browsable(false)]
        public bool ManualControlAllowed
        {
            get
            {
                return ManualControlOK;
            }
            set
            {
                ManualControlOK = value;
            }
        }

        /// <summary>
        /// int.Parse rejects decimals, so '2.5' falls back to 1. Valid integers are clamped to
        /// 1..32 and written back; for example, '40' reads as 32.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(1)]
        [Description("This property sets the number of steps for step jogs.")]
        [Category("Motion")]
        public int StepJogLength
        {
            get
            {
                int step = 0;

                try
                {
                    step = int.Parse(this.StepJogValue.Text, CultureInfo.InvariantCulture);
                    step = MoverJogger.RestrictRange(step, MoverJogger.JoggerConfig.MinimumStepJogLength, MoverJogger.JoggerConfig.MaximumStepJogLength);
                }
                catch (Exception)
                {
                    step = MoverJogger.JoggerConfig.DefaultStepJogLength;
                }
                if (step.ToString(CultureInfo.InvariantCulture) != this.StepJogValue.Text)
                {
                    this.StepJogValue.Text = step.ToString(CultureInfo.InvariantCulture);
                }

                return (step);
            }

            set
            {
                value = MoverJogger.RestrictRange<int>(value, MoverJogger.JoggerConfig.MinimumStepJogLength, MoverJogger.JoggerConfig.MaximumStepJogLength);
                StepJogValue.Text = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Checks every argument before changing any state, so a null argument leaves the control
        /// as it was. The current JogCoordinates is kept if the new mover supports it and is forced
        /// to Joint otherwise; either assignment syncs the combo box.
        /// </summary>
        public void Open(ISmartMover theMover, MotionPlatforms.IPlatformConfiguration configuration, MotionPlatforms.CommandFormatter formatter)
        {
            if(theMover == null)
            {
                throw new ArgumentNullException("theMover");
            }

            if(configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            if (formatter == null)
            {
                throw new ArgumentNullException("formatter");
            }

            moverConfiguration = configuration;
            commandFormatter = formatter;

            moverSupportsCartesian = moverConfiguration.Kinematics.SupportsCartesianMoves;
            moverSupportsStraightLine = moverConfiguration.Kinematics.SupportsStraightLineMoves;

            if(JogCoordinatesAreValid(JogCoordinates) == false)
            {
                JogCoordinates = Coordinates.Joint;
            }
            else
            {
                // This self-assignment still does work: it re-syncs the combo box and sets
                // coordinatesChanged, which SetupAxes below then clears.
                JogCoordinates = JogCoordinates;
            }

            // Resets the jog multiplier to 1.0 for each newly opened mover.
            MultiplierOneButton.Checked = true;

            // This runs while mover is still null. SetupAxes needs only moverConfiguration and the
            // support flags, and leaving mover unset keeps IsConnected false until the rows exist.
            SetupAxes();

            mover = theMover;

            // The group is enabled last, once every field is set.
            JogGroup.Enabled = true;
        }

        /// <summary>
        /// Asks the mover for its own configuration and formatter. A null mover is refused here,
        /// before those calls would need it.
        /// </summary>
        public void Open(ISmartMover theMover)
        {
            if(theMover == null)
            {
                throw new ArgumentNullException("theMover");
            }

            Open(theMover, theMover.GetConfiguration(), theMover.GetCommandFormatter());
        }

        /// <summary>
        /// Clears the mover first, so IsConnected is already false while the rows are hidden, and
        /// any later UpdateMoverState call or jog click returns early.
        /// </summary>
        public void Close()
        {
            mover = null;

            HideAxes();

            JogGroup.Enabled = false;

            moverConfiguration = null;
            commandFormatter = null;
        }

        /// <summary>
        /// The control starts with every row hidden and the group disabled, so nothing can be
        /// jogged until Open.
        /// </summary>
        public MoverJogger()
        {
            InitializeComponent();

            HideAxes();

            JogGroup.Enabled = false;
        }

        /// <summary>
        /// Finds the minus button by grid cell (column 0), so it depends on the layout built in
        /// InitializeComponent rather than on the JogNMinus fields. Enabled buttons get the plain
        /// left arrow and disabled ones the grey arrow.
        /// </summary>
        private void UpdateLeftState(int row, bool state, bool visible)
        {
            Button jogMinus = (Button)JogLayoutPanel.GetControlFromPosition(0, row);

            jogMinus.ImageIndex = (state == true ? (int)Bitmaps.Left : (int)Bitmaps.LeftGray);
            jogMinus.Enabled = state;
            jogMinus.Visible = visible;
        }
        
        /// <summary>
        /// Works like UpdateLeftState, for the plus button in column 2 with the right-arrow images.
        /// </summary>
        private void UpdateRightState(int row, bool state, bool visible)
        {
            Button jogPlus = (Button)(JogLayoutPanel.GetControlFromPosition(2, row));

            jogPlus.ImageIndex = (state == true ? (int)Bitmaps.Right : (int)Bitmaps.RightGray);
            jogPlus.Enabled = state;
            jogPlus.Visible = visible;
        }

        private void SetButtonsState(int row, bool state, bool visible)
        {
            UpdateLeftState(row, state, visible);
            UpdateRightState(row, state, visible);
        }

        /// <summary>
        /// This two-argument form always makes the row visible, so callers that must not reveal
        /// hidden rows check AreButtonsVisible first.
        /// </summary>
        private void SetButtonsState(int row, bool state)
        {
            SetButtonsState(row, state, true);
        }

        /// <summary>
        /// Judges the row by its minus button alone; SetButtonsState always gives both buttons the
        /// same visibility.
        /// </summary>
        private bool AreButtonsVisible(int row)
        {
            return (((Button)(JogLayoutPanel.GetControlFromPosition(0,row))).Visible);
        }

        /// <summary>
        /// The host calls this with new mover state; apart from Open, it is where a pending
        /// coordinate change is applied. Buttons are greyed when the state is invalid, when the
        /// summary is neither Ready nor Off, or when manual control is off. Otherwise each
        /// coordinate system decides row by row.
        /// </summary>
        public void UpdateMoverState(MoverState state)
        {
            if(IsConnected == false)
            {
                return;
            }

            if(coordinatesChanged == true)
            {
                SetupAxes();
            }

            JogGroup.SuspendLayout();

            if ((state.IsValid == false) ||
                ((state.StateSummary != MoverStateSummary.Ready) &&
                (state.StateSummary != MoverStateSummary.Off)) ||
                (ManualControlOK == false))
            {
                // Disable all jogging buttons
                for (int index = 0; index < JogLayoutPanel.RowCount; ++index)
                {
                    // Only visible rows are touched, because the two-argument SetButtonsState
                    // would otherwise make hidden rows reappear.
                    if (AreButtonsVisible(index))
                    {
                        SetButtonsState(index, false);
                    }
                }
            }
            else
            {
                // Cartesian and Tool jogs need MotorLimpVector to be zero, with no limp motor, and
                // the mover homed, so a single limp motor greys all six rows.
                bool canJogInCartesian = ((state.MotorLimpVector == 0) && (state.IsHomed == true));

                switch(JogCoordinates)
                {
                    case Coordinates.Motor:
                    {
                        // The row of each configured motor is enabled unless that motor is limp.
                        for(int index = 0; index < moverConfiguration.NumberOfAxes; ++index)
                        {
                            SetButtonsState(index,(state.IsMotorLimp(index) == false));
                        }
                    }
                    break;

                    case Coordinates.Joint:
                    {
                        for (int index = 0; index < moverConfiguration.NumberOfAxes; ++index)
                        {
                            // The kinematics map the motor limp mask to a joint mask, and bit N
                            // set greys row N. Example: a joint mask of 0b0101 disables rows 0 and
                            // 2 and enables the others.
                            uint theJointVector = moverConfiguration.Kinematics.ToJointVector(state.MotorLimpVector);

                            SetButtonsState(index,((theJointVector & (1 << index)) == 0));
                        }
                    }
                    break;

                    case Coordinates.Cartesian:
                    {
                        // Loops over the caption array length rather than NumberOfAxes, so rows 0
                        // to 5 are the ones updated.
                        for (int index = 0; index < cartesianJogAxisNames.Length; ++index)
                        {
                            SetButtonsState(index, canJogInCartesian);
                        }
                    }
                    break;

                    case Coordinates.Tool:
                    {
                        for (int index = 0; index < toolJogAxisNames.Length; ++index)
                        {
                            SetButtonsState(index, canJogInCartesian);
                        }
                    }
                    break;
                }
            }

            JogGroup.ResumeLayout();
        }

        /// <summary>
        /// Rebuilds the row captions and visibility for the current coordinates and shows only the
        /// distance inputs that apply: rotational and linear for Cartesian and Tool, and for Joint
        /// or Motor whichever joint types are configured. Rows past the axis count or caption list
        /// are hidden and disabled. All changes sit between SuspendLayout and ResumeLayout, so the
        /// group lays out once.
        /// </summary>
        private void SetupAxes()
        {
            bool enableRotational = false;
            bool enableLinear = false;
            bool enableStep = false;

            JogGroup.SuspendLayout();

            // The flag is cleared at the start, so the pending change counts as applied before the
            // rebuild runs.
            coordinatesChanged = false;

            // Straight-line moves apply only to Cartesian and Tool jogs. On movers without support
            // the box is forced unchecked, so JogStraightLine reports false.
            if (moverSupportsStraightLine == true)
            {
                StraightLineCheck.Enabled = ((JogCoordinates == Coordinates.Cartesian) || (JogCoordinates == Coordinates.Tool));
            }
            else
            {
                StraightLineCheck.Checked = false;
                StraightLineCheck.Enabled = false;
            }

            for (int index = 0; index < JogLayoutPanel.RowCount; ++index)
            {
                Label jogAxisName = (Label)(JogLayoutPanel.GetControlFromPosition(1, index));

                switch (JogCoordinates)
                {
                    case Coordinates.Motor:
                    case Coordinates.Joint:
                        if (index < moverConfiguration.NumberOfAxes)
                        {
                            SetButtonsState(index, true);
                            jogAxisName.Visible = true;
                            // In Motor coordinates the caption comes from the motor list, but the
                            // type below is still read from Joints[index], so both lists need at
                            // least NumberOfAxes entries.
                            jogAxisName.Text = (JogCoordinates == Coordinates.Motor ? moverConfiguration.Motors[index].Name : moverConfiguration.Joints[index].Name);

                            // The flags add up across rows; for example, a mover with one
                            // rotational and one stepped joint shows both the rotational and the
                            // step input.
                            switch (moverConfiguration.Joints[index].Type)
                            {
                                case MotionPlatforms.JointType.Rotational:
                                    enableRotational = true;
                                    break;

                                case MotionPlatforms.JointType.Linear:
                                    enableLinear = true;
                                    break;

                                case MotionPlatforms.JointType.LinearStepped:
                                case MotionPlatforms.JointType.RotationalStepped:
                                    enableStep = true;
                                    break;
                            }
                        }
                        else
                        {
                            SetButtonsState(index, false, false);
                            jogAxisName.Visible = false;
                        }
                        break;

                    case Coordinates.Cartesian:
                        if (index < cartesianJogAxisNames.Length)
                        {
                            SetButtonsState(index, true);
                            jogAxisName.Visible = true;
                            jogAxisName.Text = cartesianJogAxisNames[index];
                        }
                        else
                        {
                            SetButtonsState(index, false, false);
                            jogAxisName.Visible = false;
                        }
                        // Cartesian and Tool jogs always use both the linear and the rotational
                        // distance and never the step input.
                        enableRotational = true;
                        enableLinear = true;
                        break;

                    case Coordinates.Tool:
                        if (index < toolJogAxisNames.Length)
                        {
                            SetButtonsState(index, true);
                            jogAxisName.Visible = true;
                            jogAxisName.Text = toolJogAxisNames[index];
                        }
                        else
                        {
                            SetButtonsState(index, false, false);
                            jogAxisName.Visible = false;
                        }

                        enableRotational = true;
                        enableLinear = true;
                        break;
                }

                // These assignments run on every row pass; after the last row they reflect the
                // flags gathered over all rows.
                RotationalJogLabel.Visible = enableRotational;
                RotationalJogValue.Visible = enableRotational;
                LinearJogLabel.Visible = enableLinear;
                LinearJogValue.Visible = enableLinear;
                StepJogLabel.Visible = enableStep;
                StepJogValue.Visible = enableStep;
                // The multiplier scales only linear and rotational jogs, so it is hidden when step
                // jogs are the only kind that applies.
                MultiplierGroup.Visible = ((enableRotational == true) || (enableLinear == true));
            }

            JogGroup.ResumeLayout();
        }

        /// <summary>
        /// Hides and disables every row and its caption; the constructor and Close call it. The
        /// distance inputs and the multiplier are left as they are.
        /// </summary>
        private void HideAxes()
        {
            JogGroup.SuspendLayout();

            for (int index = 0; index < JogLayoutPanel.RowCount; ++index)
            {
                SetButtonsState(index, false, false);
                Label jogAxisName = (Label)(JogLayoutPanel.GetControlFromPosition(1, index));
                jogAxisName.Visible = false;
            }

            JogGroup.ResumeLayout();
        }

        /// <summary>
        /// The combo items are Joint, Cartesian and Tool, in that order, and map to enum values one
        /// above their index; Motor has no entry. With no selection, index -1 gives (Coordinates)0,
        /// which matches no listed item, so the first JogCoordinates assignment selects an item.
        /// </summary>
        private Coordinates GetCoordinatesValue()
        {
            return ((Coordinates)(CoordinatesValue.SelectedIndex + 1));
        }

        /// <summary>
        /// This inverts GetCoordinatesValue. Setting SelectedIndex to a new value raises
        /// SelectedIndexChanged, which runs the JogCoordinates setter again.
        /// </summary>
        private void SetCoordinatesValue(Coordinates c)
        {
            CoordinatesValue.SelectedIndex = (int)c - 1;
        }

        /// <summary>
        /// If the user picks a system the connected mover cannot jog in, reassigning the current
        /// value makes the setter restore the previous selection. Otherwise the pick is stored and
        /// takes effect at the next UpdateMoverState.
        /// </summary>
        private void CoordinatesValue_SelectedIndexChanged(object sender, EventArgs e)
        {
            Coordinates c = GetCoordinatesValue();

            if ((IsConnected == true) && (JogCoordinatesAreValid(c) == false))
            {
                JogCoordinates = JogCoordinates;
            }
            else
            {
                JogCoordinates = c;
            }
        }

        /// <summary>
        /// Checks the radio buttons in the order 0.1, 0.2, 0.5; when none of them is checked the
        /// factor is 1.0.
        /// </summary>
        private double JogMultiplierValue()
        {
            if (MultiplierTenthButton.Checked)
            {
                return (0.1);
            }
            else if (MultiplierFifthButton.Checked)
            {
                return (0.2);
            }
            else if (MultiplierHalfButton.Checked)
            {
                return (0.5);
            }
            else
            {
                return (1.0);
            }
        }
        /// <summary>
        /// The axis index comes from the Tag string on the button ('0' to '7'); minus buttons jog
        /// in direction -1 and plus buttons in direction +1.
        /// </summary>
        private void JogMinus_Click(object sender, EventArgs e)
        {
            Button theButton = (Button)sender;

            this.ExecuteJog(Convert.ToInt32(theButton.Tag, System.Globalization.CultureInfo.InvariantCulture), -1, JogMultiplierValue());
        }

        private void JogPlus_Click(object sender, EventArgs e)
        {
            Button theButton = (Button)sender;

            this.ExecuteJog(Convert.ToInt32(theButton.Tag, System.Globalization.CultureInfo.InvariantCulture), 1, JogMultiplierValue());
        }

        /// <summary>
        /// Self-assignment through the property normalises the typed text: the getter parses and
        /// clamps, and the setter writes the result back.
        /// </summary>
        private void RotationalJogValue_Validated(object sender, EventArgs e)
        {
            RotationalJogLength = RotationalJogLength;
        }

        private void LinearJogValue_Validated(object sender, EventArgs e)
        {
            LinearJogLength = LinearJogLength;
        }

        private void StepJogValue_Validated(object sender, EventArgs e)
        {
            StepJogLength = StepJogLength;
        }

        /// <summary>
        /// Shows a modal error box titled with the operation name and containing the exception
        /// message.
        /// </summary>
        private void ReportError(string opName, Exception x)
        {
            MessageBox.Show(this, opName + " Failed: " + x.Message, opName + " Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Computes the jog size from the current inputs, builds a relative offset that changes
        /// only the chosen axis, and enqueues it with speed capped by GetClampedMotionSettings.
        /// Motor coordinates and any unlisted value reach the default case and send nothing.
        /// </summary>
        private void ExecuteJog(int axis, int direction, double multiplier)
        {
            double aLinearDistance;
            double aRotationalDistance;
            double aStepDistance;

            if (IsConnected == false)
            {
                return;
            }

            // The multiplier is applied before clamping, so a small result is raised back to the
            // minimum. Example: 0.05 mm times 0.1 gives 0.005, clamped to 0.01, and 5 degrees
            // times 0.5 gives 2.5. Step counts are never scaled.
            aLinearDistance = RestrictRange(LinearJogLength * multiplier, JoggerConfig.MinimumLinearJogLength, JoggerConfig.MaximumLinearJogLength);
            aRotationalDistance = RestrictRange(RotationalJogLength * multiplier, JoggerConfig.MinimumRotationalJogLength, JoggerConfig.MaximumRotationalJogLength);
            aStepDistance = RestrictRange(StepJogLength, JoggerConfig.MinimumStepJogLength, JoggerConfig.MaximumStepJogLength);

            switch (JogCoordinates)
            {
                case Coordinates.Joint:
                    // A fresh JointLocation serves as the relative offset, and only the jogged
                    // axis is added to it.
                    Locations.JointLocation aJointLocation = new Locations.JointLocation();

                    // The joint type decides which distance is used; a joint of any other type
                    // returns without sending a command.
                    switch (moverConfiguration.Joints[axis].Type)
                    {
                        case MotionPlatforms.JointType.Rotational:
                            aJointLocation[axis] += aRotationalDistance * direction;
                            break;
                        case MotionPlatforms.JointType.Linear:
                            aJointLocation[axis] += aLinearDistance * direction;
                            break;
                        case MotionPlatforms.JointType.LinearStepped:
                        case MotionPlatforms.JointType.RotationalStepped:
                            aJointLocation[axis] += aStepDistance * direction;
                            break;
                        default:
                            return;
                    }

                    try
                    {
                        // Only MoverException is caught and reported here; other exceptions are
                        // not caught in this method.
                        mover.Enqueue(CommandFormatter.MoveRelativeJoint(aJointLocation, GetClampedMotionSettings()));
                    }
                    catch (MoverException mX)
                    {
                        ReportError("MoveTo()", mX);
                    }

                    break;

                case Coordinates.Cartesian:
                case Coordinates.Tool:
                    Locations.CartesianLocation aCartesianLocation = new Locations.CartesianLocation();
                    // Starting from the identity transform makes the location a pure offset. Rows
                    // 0 to 2 translate along X, Y and Z, rows 3 to 5 rotate about Z, Y and X, and
                    // row 6 adds the linear distance to the extra axis.
                    aCartesianLocation.Position = Locations.Transform.Identity;

                    switch (axis)
                    {
                        case 0:
                            aCartesianLocation.Position.Position += Locations.Vector3.XAxis * aLinearDistance * direction;
                            break;
                        case 1:
                            aCartesianLocation.Position.Position += Locations.Vector3.YAxis * aLinearDistance * direction;
                            break;
                        case 2:
                            aCartesianLocation.Position.Position += Locations.Vector3.ZAxis * aLinearDistance * direction;
                            break;
                        case 3:
                            aCartesianLocation.Position.Orientation = aCartesianLocation.Position.Orientation *
                                new Locations.Quaternion(Locations.Vector3.ZAxis, aRotationalDistance * direction);
                            break;
                        case 4:
                            aCartesianLocation.Position.Orientation = aCartesianLocation.Position.Orientation *
                                new Locations.Quaternion(Locations.Vector3.YAxis, aRotationalDistance * direction);
                            break;
                        case 5:
                            aCartesianLocation.Position.Orientation = aCartesianLocation.Position.Orientation *
                                new Locations.Quaternion(Locations.Vector3.XAxis, aRotationalDistance * direction);
                            break;
                        case 6:
                            aCartesianLocation.ExtraAxis += aLinearDistance * direction;
                            break;
                        case 7:
                            break;
                    }

                    try
                    {
                        // Cartesian offsets go to MoveRelativeCartesian and Tool offsets to
                        // MoveRelativeTool; both pass the state of the straight-line checkbox.
                        if (JogCoordinates == Coordinates.Cartesian)
                        {
                            mover.Enqueue(CommandFormatter.MoveRelativeCartesian(aCartesianLocation, StraightLineCheck.Checked, GetClampedMotionSettings()));
                        }
                        else
                        {
                            mover.Enqueue(CommandFormatter.MoveRelativeTool(aCartesianLocation, StraightLineCheck.Checked, GetClampedMotionSettings()));
                        }
                    }
                    catch (KinematicsException)
                    {
                        // Do nothing, singularity
                    }
                    catch (MoverException mX)
                    {
                        // The error title names the coordinate system that was being jogged.
                        if (JogCoordinates == Coordinates.Tool)
                        {
                            ReportError("Tool Jog", mX);
                        }
                        else
                        {
                            ReportError("Cartesian Jog", mX);
                        }
                    }

                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Cancelling the event keeps the menu closed. It opens only in Joint or Motor coordinates,
        /// with manual control allowed and the mover powered, and only if at least one item ends up
        /// enabled. The axis comes from the Tag of the right-clicked label, and each item is
        /// enabled from that motor's capability flags and its limp and homed state.
        /// </summary>
        private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            int axisNumber;

            if (ManualControlAllowed == false)
            {
                e.Cancel = true;
                return;
            }

            if ((JogCoordinates != Coordinates.Joint) && (JogCoordinates != Coordinates.Motor))
            {
                e.Cancel = true;
                return;
            }

            if (mover.GetMoverState().IsPowered == false)
            {
                e.Cancel = true;
                return;
            }

            // The label Tags '0' to '7' serve as both the row index and the motor index used
            // below.
            axisNumber = Convert.ToInt32(contextMenuStrip.SourceControl.Tag, System.Globalization.CultureInfo.InvariantCulture);

            MotionPlatforms.IMotorState machineAxisState = mover.GetMotorState(axisNumber);
            bool canBeHomed = ((this.moverConfiguration.Motors[axisNumber].Capabilities & MotionPlatforms.MotionCapabilities.CanHome) != 0);
            bool canBeLimped = ((this.moverConfiguration.Motors[axisNumber].Capabilities & MotionPlatforms.MotionCapabilities.CanLimp) != 0);
            bool canBeCalibrated = ((this.moverConfiguration.Motors[axisNumber].Capabilities & MotionPlatforms.MotionCapabilities.CanCalibrate) != 0);

            // Home, limp, calibrate and absolute moves need a motor that is not limp. Unlimp is
            // offered only for a limp motor, absolute moves also need the motor homed, and set and
            // zero position depend only on the calibration capability.
            menuItemHomeAxis.Enabled = ((canBeHomed == true) && (machineAxisState.IsLimp == false));
            menuItemLimpAxis.Enabled = ((canBeLimped == true) && (machineAxisState.IsLimp == false));
            menuItemUnlimpAxis.Enabled = ((canBeLimped == true) && (machineAxisState.IsLimp == true));
            menuItemMoveAbsolute.Enabled = ((machineAxisState.IsHomed == true) && (machineAxisState.IsLimp == false));
            menuItemCalibrate.Enabled = ((canBeCalibrated == true) && (machineAxisState.IsLimp == false));
            menuItemSetPosition.Enabled = canBeCalibrated;
            menuItemZeroPosition.Enabled = canBeCalibrated;

            // If every item is disabled, the menu is cancelled rather than shown empty.
            bool cancelMenu = (((menuItemHomeAxis.Enabled == false) && (menuItemLimpAxis.Enabled == false) && (menuItemUnlimpAxis.Enabled == false) &&
                (menuItemMoveAbsolute.Enabled == false) && (menuItemCalibrate.Enabled == false) && (menuItemSetPosition.Enabled == false) && (menuItemZeroPosition.Enabled == false)));

            if (cancelMenu)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Enqueues a limp command for the right-clicked axis; any exception it raises is shown in
        /// an error box.
        /// </summary>
        private void menuItemLimpAxis_Click(object sender, EventArgs e)
        {
            int axisNumber;

            axisNumber = Convert.ToInt32(contextMenuStrip.SourceControl.Tag, System.Globalization.CultureInfo.InvariantCulture);

            try
            {
                mover.Enqueue(CommandFormatter.LimpMotor(axisNumber, true));
            }
            catch (Exception mX)
            {
                ReportError("LimpAxis()", mX);
            }
        }

        /// <summary>
        /// Works like the limp handler, with the limp flag false.
        /// </summary>
        private void menuItemUnlimpAxis_Click(object sender, EventArgs e)
        {
            int axisNumber;

            axisNumber = Convert.ToInt32(contextMenuStrip.SourceControl.Tag, System.Globalization.CultureInfo.InvariantCulture);

            try
            {
                mover.Enqueue(CommandFormatter.LimpMotor(axisNumber, false));
            }
            catch (Exception mX)
            {
                ReportError("LimpAxis()", mX);
            }
        }

        /// <summary>
        /// Enqueues a home command for the right-clicked axis; any exception it raises is shown in
        /// an error box.
        /// </summary>
        private void menuItemHomeAxis_Click(object sender, EventArgs e)
        {
            int axisNumber;

            axisNumber = Convert.ToInt32(contextMenuStrip.SourceControl.Tag, System.Globalization.CultureInfo.InvariantCulture);

            try
            {
                mover.Enqueue(CommandFormatter.HomeMotor(axisNumber));
            }
            catch (Exception mX)
            {
                ReportError("HomeAxis()", mX);
            }
        }

        /// <summary>
        /// Asks for a target in a modal dialog and turns it into a relative joint move from the
        /// motor's commanded position.
        /// </summary>
        private void menuItemMoveAbsolute_Click(object sender, EventArgs e)
        {
            int axisNumber;
            JointAbsForm absForm;

            axisNumber = Convert.ToInt32(contextMenuStrip.SourceControl.Tag, System.Globalization.CultureInfo.InvariantCulture);

            absForm = new JointAbsForm(axisNumber, mover, moverConfiguration, commandFormatter);
            
            if (absForm.ShowDialog(this) == DialogResult.OK)
            {
                // The mover is checked again after the dialog closes, because Close may have
                // cleared it while the dialog was open.
                if (this.mover == null)
                    return;

                try
                {
                    Brimerel.Automation.Motion.Framework.MotionPlatforms.IMotorState motorState = mover.GetMotorState(axisNumber);
                    // Converts commanded counts to engineering units as counts times units per
                    // turn over counts per revolution. Example: 5000 counts with 360 units per
                    // turn and 10000 counts per revolution give 180, so a target of 200 enqueues a
                    // relative move of 20.
                    var angle = (motorState.CommandedPosition * moverConfiguration.Motors[axisNumber].EngineeringUnitsPerTurn / moverConfiguration.Motors[axisNumber].CountsPerRevolution);
                    Framework.Locations.JointLocation location = new Framework.Locations.JointLocation();
                    location[axisNumber] = (absForm.Position - angle);
                    {
                        try
                        {
                            // The parent form is validated before the move is enqueued. A
                            // MoverException is reported as MoveTo(); anything else reaches the
                            // outer catch and is reported as JointAbs with the axis and target.
                            this.ParentForm.Validate();
                            mover.Enqueue(CommandFormatter.MoveRelativeJoint(location, GetClampedMotionSettings()));
                        }
                        catch (MoverException mX)
                        {
                            ReportError("MoveTo()", mX);
                        }
                    }
                }
                catch (Exception x)
                {
                    this.ReportError("JointAbs( " + axisNumber.ToString(System.Globalization.NumberFormatInfo.InvariantInfo) + ", " + absForm.Position.ToString(System.Globalization.NumberFormatInfo.InvariantInfo) + ")", x);
                }
            }
        }

        /// <summary>
        /// Asks for a position, then shows a Yes/No warning with No as the default, before
        /// enqueueing SetMotorPosition for that axis.
        /// </summary>
        private void menuItemSetPosition_Click(object sender, EventArgs e)
        {
            int axisNumber;
            SetAbsForm setForm;

            axisNumber = Convert.ToInt32(contextMenuStrip.SourceControl.Tag, System.Globalization.CultureInfo.InvariantCulture);

            setForm = new SetAbsForm(axisNumber, mover, moverConfiguration, commandFormatter);

            if (setForm.ShowDialog(this) == DialogResult.OK)
            {
                if (MessageBox.Show(this, "This may cause the mover to move to incorrect locations -- are you sure?", "Zero "  + this.contextMenuStrip.SourceControl.Text + " Position", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    // Checked again after both modal prompts, because Close may have run while
                    // they were open.
                    if (this.mover == null)
                        return;

                    try
                    {
                        this.ParentForm.Validate();
                        mover.Enqueue(CommandFormatter.SetMotorPosition(axisNumber, setForm.Position));
                    }
                    catch (Exception x)
                    {
                        this.ReportError("SetAxisPosition( " + axisNumber.ToString(System.Globalization.NumberFormatInfo.InvariantInfo) + ", " + setForm.Position.ToString(System.Globalization.NumberFormatInfo.InvariantInfo) + ")", x);
                    }
                }
            }
        }

        /// <summary>
        /// Zeroing skips the position dialog and sets the motor position to 0.0 after the same
        /// warning.
        /// </summary>
        private void menuItemZeroPosition_Click(object sender, EventArgs e)
        {
            int axisNumber;

            axisNumber = Convert.ToInt32(contextMenuStrip.SourceControl.Tag, System.Globalization.CultureInfo.InvariantCulture);
            
            if (MessageBox.Show(this, "This may cause the mover to move to incorrect locations -- are you sure?", "Zero " + this.contextMenuStrip.SourceControl.Text + " Position", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                if (this.mover == null)
                    return;

                try
                {
                    this.ParentForm.Validate();
                    mover.Enqueue(CommandFormatter.SetMotorPosition(axisNumber, 0.0));
                }
                catch (Exception x)
                {
                    this.ReportError("Zero " + this.contextMenuStrip.SourceControl.Text + " Position", x);
                }
            }
        }

        /// <summary>
        /// Calibration is enqueued only after a warning whose default button is No.
        /// </summary>
        private void menuItemCalibrate_Click(object sender, EventArgs e)
        {
            int axisNumber;

            axisNumber = Convert.ToInt32(contextMenuStrip.SourceControl.Tag, System.Globalization.CultureInfo.InvariantCulture);

            if (MessageBox.Show(this, "This can destroy the calibration information for this mover -- are you sure?", "Calibrate " + this.contextMenuStrip.SourceControl.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                if (this.mover == null)
                    return;

                try
                {
                    this.ParentForm.Validate();
                    mover.Enqueue(CommandFormatter.CalibrateMotor(axisNumber));
                }
                catch (Exception x)
                {
                    this.ReportError("Calibrate " + this.contextMenuStrip.SourceControl.Text, x);
                }
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which owns the image list and the context menu.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the fixed grid of 8 rows and 3 columns that the row helpers read by cell: minus
        /// button in column 0, caption label in column 1, plus button in column 2. Each button and
        /// label Tag holds its row number as text, which the click and menu handlers parse as the
        /// axis. Every jog button starts disabled and grey, and every caption label carries the
        /// shared context menu.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MoverJogger));
            this.JogGroup = new System.Windows.Forms.GroupBox();
            this.MultiplierGroup = new System.Windows.Forms.GroupBox();
            this.MultiplierOneButton = new System.Windows.Forms.RadioButton();
            this.MultiplierFifthButton = new System.Windows.Forms.RadioButton();
            this.MultiplierHalfButton = new System.Windows.Forms.RadioButton();
            this.MultiplierTenthButton = new System.Windows.Forms.RadioButton();
            this.StepJogLabel = new System.Windows.Forms.Label();
            this.StepJogValue = new System.Windows.Forms.ComboBox();
            this.StraightLineCheck = new System.Windows.Forms.CheckBox();
            this.CoordinatesValue = new System.Windows.Forms.ComboBox();
            this.RotationalJogLabel = new System.Windows.Forms.Label();
            this.LinearJogLabel = new System.Windows.Forms.Label();
            this.LinearJogValue = new System.Windows.Forms.ComboBox();
            this.RotationalJogValue = new System.Windows.Forms.ComboBox();
            this.JogCoordinatesLabel = new System.Windows.Forms.Label();
            this.JogLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.Jog0Minus = new System.Windows.Forms.Button();
            this.ButtonImages = new System.Windows.Forms.ImageList(this.components);
            this.Jog1Minus = new System.Windows.Forms.Button();
            this.Jog2Minus = new System.Windows.Forms.Button();
            this.Jog3Minus = new System.Windows.Forms.Button();
            this.Jog4Minus = new System.Windows.Forms.Button();
            this.Jog5Minus = new System.Windows.Forms.Button();
            this.Jog6Minus = new System.Windows.Forms.Button();
            this.Jog7Minus = new System.Windows.Forms.Button();
            this.Jog1Plus = new System.Windows.Forms.Button();
            this.Jog2Plus = new System.Windows.Forms.Button();
            this.JogAxisLabel1 = new System.Windows.Forms.Label();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemHomeAxis = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemLimpAxis = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemUnlimpAxis = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemMoveAbsolute = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemSetPosition = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemZeroPosition = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemCalibrate = new System.Windows.Forms.ToolStripMenuItem();
            this.JogAxisLabel2 = new System.Windows.Forms.Label();
            this.Jog3Plus = new System.Windows.Forms.Button();
            this.Jog4Plus = new System.Windows.Forms.Button();
            this.Jog5Plus = new System.Windows.Forms.Button();
            this.Jog6Plus = new System.Windows.Forms.Button();
            this.Jog7Plus = new System.Windows.Forms.Button();
            this.JogAxisLabel3 = new System.Windows.Forms.Label();
            this.JogAxisLabel4 = new System.Windows.Forms.Label();
            this.JogAxisLabel5 = new System.Windows.Forms.Label();
            this.JogAxisLabel6 = new System.Windows.Forms.Label();
            this.JogAxisLabel7 = new System.Windows.Forms.Label();
            this.Jog0Plus = new System.Windows.Forms.Button();
            this.JogAxisLabel0 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.JogGroup.SuspendLayout();
            this.MultiplierGroup.SuspendLayout();
            this.JogLayoutPanel.SuspendLayout();
            this.contextMenuStrip.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // JogGroup
            // 
            this.JogGroup.Controls.Add(this.MultiplierGroup);
            this.JogGroup.Controls.Add(this.StepJogLabel);
            this.JogGroup.Controls.Add(this.StepJogValue);
            this.JogGroup.Controls.Add(this.StraightLineCheck);
            this.JogGroup.Controls.Add(this.CoordinatesValue);
            this.JogGroup.Controls.Add(this.RotationalJogLabel);
            this.JogGroup.Controls.Add(this.LinearJogLabel);
            this.JogGroup.Controls.Add(this.LinearJogValue);
            this.JogGroup.Controls.Add(this.RotationalJogValue);
            this.JogGroup.Controls.Add(this.JogCoordinatesLabel);
            this.JogGroup.Controls.Add(this.JogLayoutPanel);
            this.JogGroup.Enabled = false;
            this.JogGroup.Location = new System.Drawing.Point(3, 3);
            this.JogGroup.Name = "JogGroup";
            this.JogGroup.Size = new System.Drawing.Size(188, 488);
            this.JogGroup.TabIndex = 0;
            this.JogGroup.TabStop = false;
            this.JogGroup.Text = "Jog";
            // 
            // MultiplierGroup
            // 
            this.MultiplierGroup.Controls.Add(this.MultiplierOneButton);
            this.MultiplierGroup.Controls.Add(this.MultiplierFifthButton);
            this.MultiplierGroup.Controls.Add(this.MultiplierHalfButton);
            this.MultiplierGroup.Controls.Add(this.MultiplierTenthButton);
            this.MultiplierGroup.Location = new System.Drawing.Point(0, 297);
            this.MultiplierGroup.Name = "MultiplierGroup";
            this.MultiplierGroup.Size = new System.Drawing.Size(188, 39);
            this.MultiplierGroup.TabIndex = 1;
            this.MultiplierGroup.TabStop = false;
            this.MultiplierGroup.Text = "Rotational / Linear Jog Multiplier X";
            // 
            // MultiplierOneButton
            // 
            this.MultiplierOneButton.AutoSize = true;
            this.MultiplierOneButton.Checked = true;
            this.MultiplierOneButton.Location = new System.Drawing.Point(144, 15);
            this.MultiplierOneButton.Name = "MultiplierOneButton";
            this.MultiplierOneButton.Size = new System.Drawing.Size(40, 17);
            this.MultiplierOneButton.TabIndex = 3;
            this.MultiplierOneButton.Text = "1.0";
            this.MultiplierOneButton.UseVisualStyleBackColor = true;
            // 
            // MultiplierFifthButton
            // 
            this.MultiplierFifthButton.AutoSize = true;
            this.MultiplierFifthButton.Location = new System.Drawing.Point(52, 15);
            this.MultiplierFifthButton.Name = "MultiplierFifthButton";
            this.MultiplierFifthButton.Size = new System.Drawing.Size(40, 17);
            this.MultiplierFifthButton.TabIndex = 1;
            this.MultiplierFifthButton.Text = "0.2";
            this.MultiplierFifthButton.UseVisualStyleBackColor = true;
            // 
            // MultiplierHalfButton
            // 
            this.MultiplierHalfButton.AutoSize = true;
            this.MultiplierHalfButton.Location = new System.Drawing.Point(98, 15);
            this.MultiplierHalfButton.Name = "MultiplierHalfButton";
            this.MultiplierHalfButton.Size = new System.Drawing.Size(40, 17);
            this.MultiplierHalfButton.TabIndex = 2;
            this.MultiplierHalfButton.Text = "0.5";
            this.MultiplierHalfButton.UseVisualStyleBackColor = true;
            // 
            // MultiplierTenthButton
            // 
            this.MultiplierTenthButton.AutoSize = true;
            this.MultiplierTenthButton.Location = new System.Drawing.Point(6, 15);
            this.MultiplierTenthButton.Name = "MultiplierTenthButton";
            this.MultiplierTenthButton.Size = new System.Drawing.Size(40, 17);
            this.MultiplierTenthButton.TabIndex = 0;
            this.MultiplierTenthButton.Text = "0.1";
            this.MultiplierTenthButton.UseVisualStyleBackColor = true;
            // 
            // StepJogLabel
            // 
            this.StepJogLabel.Location = new System.Drawing.Point(10, 409);
            this.StepJogLabel.Name = "StepJogLabel";
            this.StepJogLabel.Size = new System.Drawing.Size(103, 18);
            this.StepJogLabel.TabIndex = 6;
            this.StepJogLabel.Text = "Step Jog";
            // 
            // StepJogValue
            // 
            this.StepJogValue.AutoCompleteCustomSource.AddRange(new string[] {
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "10"});
            this.StepJogValue.FormattingEnabled = true;
            this.StepJogValue.Items.AddRange(new object[] {
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "10"});
            this.StepJogValue.Location = new System.Drawing.Point(136, 406);
            this.StepJogValue.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.StepJogValue.MaxDropDownItems = 10;
            this.StepJogValue.Name = "StepJogValue";
            this.StepJogValue.Size = new System.Drawing.Size(47, 21);
            this.StepJogValue.TabIndex = 7;
            this.StepJogValue.Text = "1";
            this.StepJogValue.Validated += new System.EventHandler(this.StepJogValue_Validated);
            // 
            // StraightLineCheck
            // 
            this.StraightLineCheck.AutoSize = true;
            this.StraightLineCheck.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.StraightLineCheck.Location = new System.Drawing.Point(54, 464);
            this.StraightLineCheck.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.StraightLineCheck.Name = "StraightLineCheck";
            this.StraightLineCheck.Size = new System.Drawing.Size(129, 17);
            this.StraightLineCheck.TabIndex = 10;
            this.StraightLineCheck.Text = "Move in a straight line";
            this.StraightLineCheck.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.StraightLineCheck.UseVisualStyleBackColor = true;
            // 
            // CoordinatesValue
            // 
            this.CoordinatesValue.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CoordinatesValue.FormattingEnabled = true;
            this.CoordinatesValue.Items.AddRange(new object[] {
            "Joint",
            "Cartesian",
            "Tool"});
            this.CoordinatesValue.Location = new System.Drawing.Point(101, 435);
            this.CoordinatesValue.Name = "CoordinatesValue";
            this.CoordinatesValue.Size = new System.Drawing.Size(82, 21);
            this.CoordinatesValue.TabIndex = 9;
            this.CoordinatesValue.SelectedIndexChanged += new System.EventHandler(this.CoordinatesValue_SelectedIndexChanged);
            // 
            // RotationalJogLabel
            // 
            this.RotationalJogLabel.Location = new System.Drawing.Point(9, 347);
            this.RotationalJogLabel.Name = "RotationalJogLabel";
            this.RotationalJogLabel.Size = new System.Drawing.Size(125, 18);
            this.RotationalJogLabel.TabIndex = 2;
            this.RotationalJogLabel.Text = "Rotational Jog (degs)";
            // 
            // LinearJogLabel
            // 
            this.LinearJogLabel.Location = new System.Drawing.Point(9, 378);
            this.LinearJogLabel.Name = "LinearJogLabel";
            this.LinearJogLabel.Size = new System.Drawing.Size(103, 27);
            this.LinearJogLabel.TabIndex = 4;
            this.LinearJogLabel.Text = "Linear Jog (mm)";
            // 
            // LinearJogValue
            // 
            this.LinearJogValue.FormattingEnabled = true;
            this.LinearJogValue.Items.AddRange(new object[] {
            "0.01",
            "0.02",
            "0.05",
            "0.1",
            "0.2",
            "0.5",
            "1",
            "2",
            "5",
            "10",
            "20",
            "50",
            "100"});
            this.LinearJogValue.Location = new System.Drawing.Point(137, 375);
            this.LinearJogValue.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.LinearJogValue.MaxDropDownItems = 15;
            this.LinearJogValue.Name = "LinearJogValue";
            this.LinearJogValue.Size = new System.Drawing.Size(47, 21);
            this.LinearJogValue.TabIndex = 5;
            this.LinearJogValue.Text = "10";
            this.LinearJogValue.Validated += new System.EventHandler(this.LinearJogValue_Validated);
            // 
            // RotationalJogValue
            // 
            this.RotationalJogValue.FormattingEnabled = true;
            this.RotationalJogValue.Items.AddRange(new object[] {
            "0.01",
            "0.02",
            "0.05",
            "0.1",
            "0.2",
            "0.5",
            "1",
            "2",
            "5",
            "10",
            "20",
            "45",
            "90"});
            this.RotationalJogValue.Location = new System.Drawing.Point(137, 344);
            this.RotationalJogValue.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.RotationalJogValue.MaxDropDownItems = 15;
            this.RotationalJogValue.Name = "RotationalJogValue";
            this.RotationalJogValue.Size = new System.Drawing.Size(47, 21);
            this.RotationalJogValue.TabIndex = 3;
            this.RotationalJogValue.Text = "5";
            this.RotationalJogValue.Validated += new System.EventHandler(this.RotationalJogValue_Validated);
            // 
            // JogCoordinatesLabel
            // 
            this.JogCoordinatesLabel.AutoSize = true;
            this.JogCoordinatesLabel.Location = new System.Drawing.Point(10, 438);
            this.JogCoordinatesLabel.Name = "JogCoordinatesLabel";
            this.JogCoordinatesLabel.Size = new System.Drawing.Size(83, 13);
            this.JogCoordinatesLabel.TabIndex = 8;
            this.JogCoordinatesLabel.Text = "Jog Coordinates";
            // 
            // JogLayoutPanel
            // 
            this.JogLayoutPanel.AutoSize = true;
            this.JogLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.JogLayoutPanel.ColumnCount = 3;
            this.JogLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.JogLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.JogLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.JogLayoutPanel.Controls.Add(this.Jog0Minus, 0, 0);
            this.JogLayoutPanel.Controls.Add(this.Jog1Minus, 0, 1);
            this.JogLayoutPanel.Controls.Add(this.Jog2Minus, 0, 2);
            this.JogLayoutPanel.Controls.Add(this.Jog3Minus, 0, 3);
            this.JogLayoutPanel.Controls.Add(this.Jog4Minus, 0, 4);
            this.JogLayoutPanel.Controls.Add(this.Jog5Minus, 0, 5);
            this.JogLayoutPanel.Controls.Add(this.Jog6Minus, 0, 6);
            this.JogLayoutPanel.Controls.Add(this.Jog7Minus, 0, 7);
            this.JogLayoutPanel.Controls.Add(this.Jog1Plus, 2, 1);
            this.JogLayoutPanel.Controls.Add(this.Jog2Plus, 2, 2);
            this.JogLayoutPanel.Controls.Add(this.JogAxisLabel1, 1, 1);
            this.JogLayoutPanel.Controls.Add(this.JogAxisLabel2, 1, 2);
            this.JogLayoutPanel.Controls.Add(this.Jog3Plus, 2, 3);
            this.JogLayoutPanel.Controls.Add(this.Jog4Plus, 2, 4);
            this.JogLayoutPanel.Controls.Add(this.Jog5Plus, 2, 5);
            this.JogLayoutPanel.Controls.Add(this.Jog6Plus, 2, 6);
            this.JogLayoutPanel.Controls.Add(this.Jog7Plus, 2, 7);
            this.JogLayoutPanel.Controls.Add(this.JogAxisLabel3, 1, 3);
            this.JogLayoutPanel.Controls.Add(this.JogAxisLabel4, 1, 4);
            this.JogLayoutPanel.Controls.Add(this.JogAxisLabel5, 1, 5);
            this.JogLayoutPanel.Controls.Add(this.JogAxisLabel6, 1, 6);
            this.JogLayoutPanel.Controls.Add(this.JogAxisLabel7, 1, 7);
            this.JogLayoutPanel.Controls.Add(this.Jog0Plus, 2, 0);
            this.JogLayoutPanel.Controls.Add(this.JogAxisLabel0, 1, 0);
            this.JogLayoutPanel.Location = new System.Drawing.Point(12, 19);
            this.JogLayoutPanel.Name = "JogLayoutPanel";
            this.JogLayoutPanel.RowCount = 8;
            this.JogLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.JogLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.JogLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.JogLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.JogLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.JogLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.JogLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.JogLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.JogLayoutPanel.Size = new System.Drawing.Size(172, 272);
            this.JogLayoutPanel.TabIndex = 0;
            // 
            // Jog0Minus
            // 
            this.Jog0Minus.Enabled = false;
            this.Jog0Minus.ImageKey = "buttonLeftGrey.bmp";
            this.Jog0Minus.ImageList = this.ButtonImages;
            this.Jog0Minus.Location = new System.Drawing.Point(1, 0);
            this.Jog0Minus.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.Jog0Minus.MinimumSize = new System.Drawing.Size(34, 34);
            this.Jog0Minus.Name = "Jog0Minus";
            this.Jog0Minus.Size = new System.Drawing.Size(34, 34);
            this.Jog0Minus.TabIndex = 1;
            this.Jog0Minus.Tag = "0";
            this.Jog0Minus.UseVisualStyleBackColor = true;
            this.Jog0Minus.Click += new System.EventHandler(this.JogMinus_Click);
            // 
            // ButtonImages
            // 
            this.ButtonImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ButtonImages.ImageStream")));
            this.ButtonImages.TransparentColor = System.Drawing.Color.Transparent;
            this.ButtonImages.Images.SetKeyName(0, "buttonLeftGrey.bmp");
            this.ButtonImages.Images.SetKeyName(1, "buttonLeft.bmp");
            this.ButtonImages.Images.SetKeyName(2, "buttonRightGrey.bmp");
            this.ButtonImages.Images.SetKeyName(3, "buttonRight.bmp");
            this.ButtonImages.Images.SetKeyName(4, "buttonLeft2.bmp");
            this.ButtonImages.Images.SetKeyName(5, "buttonLeft5.bmp");
            this.ButtonImages.Images.SetKeyName(6, "buttonRight2.bmp");
            this.ButtonImages.Images.SetKeyName(7, "buttonRight5.bmp");
            // 
            // Jog1Minus
            // 
            this.Jog1Minus.Enabled = false;
            this.Jog1Minus.ImageKey = "buttonLeftGrey.bmp";
            this.Jog1Minus.ImageList = this.ButtonImages;
            this.Jog1Minus.Location = new System.Drawing.Point(1, 34);
            this.Jog1Minus.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.Jog1Minus.MinimumSize = new System.Drawing.Size(34, 34);
            this.Jog1Minus.Name = "Jog1Minus";
            this.Jog1Minus.Size = new System.Drawing.Size(34, 34);
            this.Jog1Minus.TabIndex = 4;
            this.Jog1Minus.Tag = "1";
            this.Jog1Minus.UseVisualStyleBackColor = true;
            this.Jog1Minus.Click += new System.EventHandler(this.JogMinus_Click);
            // 
            // Jog2Minus
            // 
            this.Jog2Minus.Enabled = false;
            this.Jog2Minus.ImageKey = "buttonLeftGrey.bmp";
            this.Jog2Minus.ImageList = this.ButtonImages;
            this.Jog2Minus.Location = new System.Drawing.Point(1, 68);
            this.Jog2Minus.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.Jog2Minus.MinimumSize = new System.Drawing.Size(34, 34);
            this.Jog2Minus.Name = "Jog2Minus";
            this.Jog2Minus.Size = new System.Drawing.Size(34, 34);
            this.Jog2Minus.TabIndex = 7;
            this.Jog2Minus.Tag = "2";
            this.Jog2Minus.UseVisualStyleBackColor = true;
            this.Jog2Minus.Click += new System.EventHandler(this.JogMinus_Click);
            // 
            // Jog3Minus
            // 
            this.Jog3Minus.Enabled = false;
            this.Jog3Minus.ImageKey = "buttonLeftGrey.bmp";
            this.Jog3Minus.ImageList = this.ButtonImages;
            this.Jog3Minus.Location = new System.Drawing.Point(1, 102);
            this.Jog3Minus.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.Jog3Minus.MinimumSize = new System.Drawing.Size(34, 34);
            this.Jog3Minus.Name = "Jog3Minus";
            this.Jog3Minus.Size = new System.Drawing.Size(34, 34);
            this.Jog3Minus.TabIndex = 10;
            this.Jog3Minus.Tag = "3";
            this.Jog3Minus.UseVisualStyleBackColor = true;
            this.Jog3Minus.Click += new System.EventHandler(this.JogMinus_Click);
            // 
            // Jog4Minus
            // 
            this.Jog4Minus.Enabled = false;
            this.Jog4Minus.ImageKey = "buttonLeftGrey.bmp";
            this.Jog4Minus.ImageList = this.ButtonImages;
            this.Jog4Minus.Location = new System.Drawing.Point(1, 136);
            this.Jog4Minus.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.Jog4Minus.MinimumSize = new System.Drawing.Size(34, 34);
            this.Jog4Minus.Name = "Jog4Minus";
            this.Jog4Minus.Size = new System.Drawing.Size(34, 34);
            this.Jog4Minus.TabIndex = 13;
            this.Jog4Minus.Tag = "4";
            this.Jog4Minus.UseVisualStyleBackColor = true;
            this.Jog4Minus.Click += new System.EventHandler(this.JogMinus_Click);
            // 
            // Jog5Minus
            // 
            this.Jog5Minus.Enabled = false;
            this.Jog5Minus.ImageKey = "buttonLeftGrey.bmp";
            this.Jog5Minus.ImageList = this.ButtonImages;
            this.Jog5Minus.Location = new System.Drawing.Point(1, 170);
            this.Jog5Minus.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.Jog5Minus.MinimumSize = new System.Drawing.Size(34, 34);
            this.Jog5Minus.Name = "Jog5Minus";
            this.Jog5Minus.Size = new System.Drawing.Size(34, 34);
            this.Jog5Minus.TabIndex = 16;
            this.Jog5Minus.Tag = "5";
            this.Jog5Minus.UseVisualStyleBackColor = true;
            this.Jog5Minus.Click += new System.EventHandler(this.JogMinus_Click);
            // 
            // Jog6Minus
            // 
            this.Jog6Minus.Enabled = false;
            this.Jog6Minus.ImageKey = "buttonLeftGrey.bmp";
            this.Jog6Minus.ImageList = this.ButtonImages;
            this.Jog6Minus.Location = new System.Drawing.Point(1, 204);
            this.Jog6Minus.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.Jog6Minus.MinimumSize = new System.Drawing.Size(34, 34);
            this.Jog6Minus.Name = "Jog6Minus";
            this.Jog6Minus.Size = new System.Drawing.Size(34, 34);
            this.Jog6Minus.TabIndex = 19;
            this.Jog6Minus.Tag = "6";
            this.Jog6Minus.UseVisualStyleBackColor = true;
            this.Jog6Minus.Click += new System.EventHandler(this.JogMinus_Click);
            // 
            // Jog7Minus
            // 
            this.Jog7Minus.Enabled = false;
            this.Jog7Minus.ImageKey = "buttonLeftGrey.bmp";
            this.Jog7Minus.ImageList = this.ButtonImages;
            this.Jog7Minus.Location = new System.Drawing.Point(1, 238);
            this.Jog7Minus.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.Jog7Minus.MinimumSize = new System.Drawing.Size(34, 34);
            this.Jog7Minus.Name = "Jog7Minus";
            this.Jog7Minus.Size = new System.Drawing.Size(34, 34);
            this.Jog7Minus.TabIndex = 22;
            this.Jog7Minus.Tag = "7";
            this.Jog7Minus.UseVisualStyleBackColor = true;
            this.Jog7Minus.Click += new System.EventHandler(this.JogMinus_Click);
            // 
            // Jog1Plus
            // 
            this.Jog1Plus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Jog1Plus.Enabled = false;
            this.Jog1Plus.ImageKey = "buttonRightGrey.bmp";
            this.Jog1Plus.ImageList = this.ButtonImages;
            this.Jog1Plus.Location = new System.Drawing.Point(137, 34);
            this.Jog1Plus.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.Jog1Plus.MinimumSize = new System.Drawing.Size(34, 34);
            this.Jog1Plus.Name = "Jog1Plus";
            this.Jog1Plus.Size = new System.Drawing.Size(34, 34);
            this.Jog1Plus.TabIndex = 6;
            this.Jog1Plus.Tag = "1";
            this.Jog1Plus.UseVisualStyleBackColor = true;
            this.Jog1Plus.Click += new System.EventHandler(this.JogPlus_Click);
            // 
            // Jog2Plus
            // 
            this.Jog2Plus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Jog2Plus.Enabled = false;
            this.Jog2Plus.ImageKey = "buttonRightGrey.bmp";
            this.Jog2Plus.ImageList = this.ButtonImages;
            this.Jog2Plus.Location = new System.Drawing.Point(137, 68);
            this.Jog2Plus.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.Jog2Plus.MinimumSize = new System.Drawing.Size(34, 34);
            this.Jog2Plus.Name = "Jog2Plus";
            this.Jog2Plus.Size = new System.Drawing.Size(34, 34);
            this.Jog2Plus.TabIndex = 9;
            this.Jog2Plus.Tag = "2";
            this.Jog2Plus.UseVisualStyleBackColor = true;
            this.Jog2Plus.Click += new System.EventHandler(this.JogPlus_Click);
            // 
            // JogAxisLabel1
            // 
            this.JogAxisLabel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.JogAxisLabel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.JogAxisLabel1.ContextMenuStrip = this.contextMenuStrip;
            this.JogAxisLabel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.JogAxisLabel1.Location = new System.Drawing.Point(37, 34);
            this.JogAxisLabel1.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.JogAxisLabel1.Name = "JogAxisLabel1";
            this.JogAxisLabel1.Size = new System.Drawing.Size(98, 34);
            this.JogAxisLabel1.TabIndex = 5;
            this.JogAxisLabel1.Tag = "1";
            this.JogAxisLabel1.Text = "Axis 1";
            this.JogAxisLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemHomeAxis,
            this.toolStripSeparator1,
            this.menuItemLimpAxis,
            this.menuItemUnlimpAxis,
            this.toolStripSeparator2,
            this.menuItemMoveAbsolute,
            this.toolStripSeparator3,
            this.menuItemSetPosition,
            this.menuItemZeroPosition,
            this.toolStripSeparator4,
            this.menuItemCalibrate});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(158, 182);
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // menuItemHomeAxis
            // 
            this.menuItemHomeAxis.Name = "menuItemHomeAxis";
            this.menuItemHomeAxis.Size = new System.Drawing.Size(157, 22);
            this.menuItemHomeAxis.Text = "Home Axis";
            this.menuItemHomeAxis.Click += new System.EventHandler(this.menuItemHomeAxis_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(154, 6);
            // 
            // menuItemLimpAxis
            // 
            this.menuItemLimpAxis.Name = "menuItemLimpAxis";
            this.menuItemLimpAxis.Size = new System.Drawing.Size(157, 22);
            this.menuItemLimpAxis.Text = "Limp Axis";
            this.menuItemLimpAxis.Click += new System.EventHandler(this.menuItemLimpAxis_Click);
            // 
            // menuItemUnlimpAxis
            // 
            this.menuItemUnlimpAxis.Name = "menuItemUnlimpAxis";
            this.menuItemUnlimpAxis.Size = new System.Drawing.Size(157, 22);
            this.menuItemUnlimpAxis.Text = "Unlimp Axis";
            this.menuItemUnlimpAxis.Click += new System.EventHandler(this.menuItemUnlimpAxis_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(154, 6);
            // 
            // menuItemMoveAbsolute
            // 
            this.menuItemMoveAbsolute.Name = "menuItemMoveAbsolute";
            this.menuItemMoveAbsolute.Size = new System.Drawing.Size(157, 22);
            this.menuItemMoveAbsolute.Text = "Move Absolute...";
            this.menuItemMoveAbsolute.Click += new System.EventHandler(this.menuItemMoveAbsolute_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(154, 6);
            // 
            // menuItemSetPosition
            // 
            this.menuItemSetPosition.Enabled = false;
            this.menuItemSetPosition.Name = "menuItemSetPosition";
            this.menuItemSetPosition.Size = new System.Drawing.Size(157, 22);
            this.menuItemSetPosition.Text = "Set Position...";
            this.menuItemSetPosition.Click += new System.EventHandler(this.menuItemSetPosition_Click);
            // 
            // menuItemZeroPosition
            // 
            this.menuItemZeroPosition.Enabled = false;
            this.menuItemZeroPosition.Name = "menuItemZeroPosition";
            this.menuItemZeroPosition.Size = new System.Drawing.Size(157, 22);
            this.menuItemZeroPosition.Text = "Zero Position...";
            this.menuItemZeroPosition.Click += new System.EventHandler(this.menuItemZeroPosition_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(154, 6);
            // 
            // menuItemCalibrate
            // 
            this.menuItemCalibrate.Enabled = false;
            this.menuItemCalibrate.Name = "menuItemCalibrate";
            this.menuItemCalibrate.Size = new System.Drawing.Size(157, 22);
            this.menuItemCalibrate.Text = "Calibrate";
            this.menuItemCalibrate.Click += new System.EventHandler(this.menuItemCalibrate_Click);
            // 
            // JogAxisLabel2
            // 
            this.JogAxisLabel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.JogAxisLabel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.JogAxisLabel2.ContextMenuStrip = this.contextMenuStrip;
            this.JogAxisLabel2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.JogAxisLabel2.Location = new System.Drawing.Point(37, 68);
            this.JogAxisLabel2.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.JogAxisLabel2.Name = "JogAxisLabel2";
            this.JogAxisLabel2.Size = new System.Drawing.Size(98, 34);
            this.JogAxisLabel2.TabIndex = 8;
            this.JogAxisLabel2.Tag = "2";
            this.JogAxisLabel2.Text = "Axis 2";
            this.JogAxisLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Jog3Plus
            // 
            this.Jog3Plus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Jog3Plus.Enabled = false;
            this.Jog3Plus.ImageKey = "buttonRightGrey.bmp";
            this.Jog3Plus.ImageList = this.ButtonImages;
            this.Jog3Plus.Location = new System.Drawing.Point(137, 102);
            this.Jog3Plus.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.Jog3Plus.MinimumSize = new System.Drawing.Size(34, 34);
            this.Jog3Plus.Name = "Jog3Plus";
            this.Jog3Plus.Size = new System.Drawing.Size(34, 34);
            this.Jog3Plus.TabIndex = 12;
            this.Jog3Plus.Tag = "3";
            this.Jog3Plus.UseVisualStyleBackColor = true;
            this.Jog3Plus.Click += new System.EventHandler(this.JogPlus_Click);
            // 
            // Jog4Plus
            // 
            this.Jog4Plus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Jog4Plus.Enabled = false;
            this.Jog4Plus.ImageKey = "buttonRightGrey.bmp";
            this.Jog4Plus.ImageList = this.ButtonImages;
            this.Jog4Plus.Location = new System.Drawing.Point(137, 136);
            this.Jog4Plus.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.Jog4Plus.MinimumSize = new System.Drawing.Size(34, 34);
            this.Jog4Plus.Name = "Jog4Plus";
            this.Jog4Plus.Size = new System.Drawing.Size(34, 34);
            this.Jog4Plus.TabIndex = 15;
            this.Jog4Plus.Tag = "4";
            this.Jog4Plus.UseVisualStyleBackColor = true;
            this.Jog4Plus.Click += new System.EventHandler(this.JogPlus_Click);
            // 
            // Jog5Plus
            // 
            this.Jog5Plus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Jog5Plus.Enabled = false;
            this.Jog5Plus.ImageKey = "buttonRightGrey.bmp";
            this.Jog5Plus.ImageList = this.ButtonImages;
            this.Jog5Plus.Location = new System.Drawing.Point(137, 170);
            this.Jog5Plus.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.Jog5Plus.MinimumSize = new System.Drawing.Size(34, 34);
            this.Jog5Plus.Name = "Jog5Plus";
            this.Jog5Plus.Size = new System.Drawing.Size(34, 34);
            this.Jog5Plus.TabIndex = 18;
            this.Jog5Plus.Tag = "5";
            this.Jog5Plus.UseVisualStyleBackColor = true;
            this.Jog5Plus.Click += new System.EventHandler(this.JogPlus_Click);
            // 
            // Jog6Plus
            // 
            this.Jog6Plus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Jog6Plus.Enabled = false;
            this.Jog6Plus.ImageKey = "buttonRightGrey.bmp";
            this.Jog6Plus.ImageList = this.ButtonImages;
            this.Jog6Plus.Location = new System.Drawing.Point(137, 204);
            this.Jog6Plus.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.Jog6Plus.MinimumSize = new System.Drawing.Size(34, 34);
            this.Jog6Plus.Name = "Jog6Plus";
            this.Jog6Plus.Size = new System.Drawing.Size(34, 34);
            this.Jog6Plus.TabIndex = 21;
            this.Jog6Plus.Tag = "6";
            this.Jog6Plus.UseVisualStyleBackColor = true;
            this.Jog6Plus.Click += new System.EventHandler(this.JogPlus_Click);
            // 
            // Jog7Plus
            // 
            this.Jog7Plus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Jog7Plus.Enabled = false;
            this.Jog7Plus.ImageKey = "buttonRightGrey.bmp";
            this.Jog7Plus.ImageList = this.ButtonImages;
            this.Jog7Plus.Location = new System.Drawing.Point(137, 238);
            this.Jog7Plus.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.Jog7Plus.MinimumSize = new System.Drawing.Size(34, 34);
            this.Jog7Plus.Name = "Jog7Plus";
            this.Jog7Plus.Size = new System.Drawing.Size(34, 34);
            this.Jog7Plus.TabIndex = 24;
            this.Jog7Plus.Tag = "7";
            this.Jog7Plus.UseVisualStyleBackColor = true;
            this.Jog7Plus.Click += new System.EventHandler(this.JogPlus_Click);
            // 
            // JogAxisLabel3
            // 
            this.JogAxisLabel3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.JogAxisLabel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.JogAxisLabel3.ContextMenuStrip = this.contextMenuStrip;
            this.JogAxisLabel3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.JogAxisLabel3.Location = new System.Drawing.Point(37, 102);
            this.JogAxisLabel3.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.JogAxisLabel3.Name = "JogAxisLabel3";
            this.JogAxisLabel3.Size = new System.Drawing.Size(98, 34);
            this.JogAxisLabel3.TabIndex = 11;
            this.JogAxisLabel3.Tag = "3";
            this.JogAxisLabel3.Text = "Axis 3";
            this.JogAxisLabel3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // JogAxisLabel4
            // 
            this.JogAxisLabel4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.JogAxisLabel4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.JogAxisLabel4.ContextMenuStrip = this.contextMenuStrip;
            this.JogAxisLabel4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.JogAxisLabel4.Location = new System.Drawing.Point(37, 136);
            this.JogAxisLabel4.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.JogAxisLabel4.Name = "JogAxisLabel4";
            this.JogAxisLabel4.Size = new System.Drawing.Size(98, 34);
            this.JogAxisLabel4.TabIndex = 14;
            this.JogAxisLabel4.Tag = "4";
            this.JogAxisLabel4.Text = "Axis 4";
            this.JogAxisLabel4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // JogAxisLabel5
            // 
            this.JogAxisLabel5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.JogAxisLabel5.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.JogAxisLabel5.ContextMenuStrip = this.contextMenuStrip;
            this.JogAxisLabel5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.JogAxisLabel5.Location = new System.Drawing.Point(37, 170);
            this.JogAxisLabel5.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.JogAxisLabel5.Name = "JogAxisLabel5";
            this.JogAxisLabel5.Size = new System.Drawing.Size(98, 34);
            this.JogAxisLabel5.TabIndex = 17;
            this.JogAxisLabel5.Tag = "5";
            this.JogAxisLabel5.Text = "Axis 5";
            this.JogAxisLabel5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // JogAxisLabel6
            // 
            this.JogAxisLabel6.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.JogAxisLabel6.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.JogAxisLabel6.ContextMenuStrip = this.contextMenuStrip;
            this.JogAxisLabel6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.JogAxisLabel6.Location = new System.Drawing.Point(37, 204);
            this.JogAxisLabel6.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.JogAxisLabel6.Name = "JogAxisLabel6";
            this.JogAxisLabel6.Size = new System.Drawing.Size(98, 34);
            this.JogAxisLabel6.TabIndex = 20;
            this.JogAxisLabel6.Tag = "6";
            this.JogAxisLabel6.Text = "Axis 6";
            this.JogAxisLabel6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // JogAxisLabel7
            // 
            this.JogAxisLabel7.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.JogAxisLabel7.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.JogAxisLabel7.ContextMenuStrip = this.contextMenuStrip;
            this.JogAxisLabel7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.JogAxisLabel7.Location = new System.Drawing.Point(37, 238);
            this.JogAxisLabel7.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.JogAxisLabel7.Name = "JogAxisLabel7";
            this.JogAxisLabel7.Size = new System.Drawing.Size(98, 34);
            this.JogAxisLabel7.TabIndex = 23;
            this.JogAxisLabel7.Tag = "7";
            this.JogAxisLabel7.Text = "Axis 7";
            this.JogAxisLabel7.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Jog0Plus
            // 
            this.Jog0Plus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Jog0Plus.Enabled = false;
            this.Jog0Plus.ImageKey = "buttonRightGrey.bmp";
            this.Jog0Plus.ImageList = this.ButtonImages;
            this.Jog0Plus.Location = new System.Drawing.Point(137, 0);
            this.Jog0Plus.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.Jog0Plus.MinimumSize = new System.Drawing.Size(34, 34);
            this.Jog0Plus.Name = "Jog0Plus";
            this.Jog0Plus.Size = new System.Drawing.Size(34, 34);
            this.Jog0Plus.TabIndex = 3;
            this.Jog0Plus.Tag = "0";
            this.Jog0Plus.UseVisualStyleBackColor = true;
            this.Jog0Plus.Click += new System.EventHandler(this.JogPlus_Click);
            // 
            // JogAxisLabel0
            // 
            this.JogAxisLabel0.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.JogAxisLabel0.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.JogAxisLabel0.ContextMenuStrip = this.contextMenuStrip;
            this.JogAxisLabel0.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.JogAxisLabel0.Location = new System.Drawing.Point(37, 0);
            this.JogAxisLabel0.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.JogAxisLabel0.Name = "JogAxisLabel0";
            this.JogAxisLabel0.Size = new System.Drawing.Size(98, 34);
            this.JogAxisLabel0.TabIndex = 2;
            this.JogAxisLabel0.Tag = "0";
            this.JogAxisLabel0.Text = "Axis 0";
            this.JogAxisLabel0.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel1.Controls.Add(this.button1, 0, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(200, 100);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // button1
            // 
            this.button1.Enabled = false;
            this.button1.ImageKey = "buttonLeftGrey.bmp";
            this.button1.Location = new System.Drawing.Point(1, 0);
            this.button1.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.button1.MinimumSize = new System.Drawing.Size(34, 34);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(34, 34);
            this.button1.TabIndex = 1;
            this.button1.Tag = "0";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.JogMinus_Click);
            // 
            // button2
            // 
            this.button2.Enabled = false;
            this.button2.ImageKey = "buttonLeftGrey.bmp";
            this.button2.Location = new System.Drawing.Point(1, 34);
            this.button2.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.button2.MinimumSize = new System.Drawing.Size(34, 34);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(34, 34);
            this.button2.TabIndex = 4;
            this.button2.Tag = "1";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.JogMinus_Click);
            // 
            // MoverJogger
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.JogGroup);
            this.MinimumSize = new System.Drawing.Size(194, 495);
            this.Name = "MoverJogger";
            this.Size = new System.Drawing.Size(194, 495);
            this.JogGroup.ResumeLayout(false);
            this.JogGroup.PerformLayout();
            this.MultiplierGroup.ResumeLayout(false);
            this.MultiplierGroup.PerformLayout();
            this.JogLayoutPanel.ResumeLayout(false);
            this.contextMenuStrip.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

/*
 * Shows a mechanism's position as motor counts, joint values or a Cartesian pose in an eight-row
 * table, where each row has a name label, a read-only value box and a units label. A caller sets
 * MoverConfiguration, may pick DisplayCoordinates, and then calls UpdatePosition each time the
 * position should be refreshed. Row labels are built lazily: changing the configuration or the
 * coordinate system clears coordinatesDrawn, and the next UpdatePosition rebuilds the labels
 * before it writes values. The three radio buttons and DisplayCoordinates keep each other in step
 * through the CheckedChanged handler, and each actual change raises CoordinatesChanged.
 */
#region Using directives

using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.ComponentModel;
using Brimerel.Automation.Motion.Framework.Locations;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;

#endregion

namespace Brimerel.Automation.Motion.Framework.Forms.Controls
{
   /// <summary>
   /// Displays mechanism position using user-selected coordinates
   /// </summary>
   public class PositionDisplay : UserControl
   {
      #region Public Properties

      /// <summary>
      /// The title above the position display
      /// </summary>
      /// <value>The title above the position display</value>
      [DefaultValue("Position")]
      [Browsable(true)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
      [Description("This property sets the title displayed at the top of the control.")]
      [Category("Appearance")]
      public string Title
      {
         // The title is stored only in the group box caption, so there is no separate field to
         // keep in sync.
         get
         {
            return PositionGroup.Text;
         }
         set
         {
            PositionGroup.Text = value;
         }
      }

      /// <summary>
      /// Use this to get/set the coordinate system type you want to display the position in
      /// </summary>
      /// <remarks>Set the configuration with <see cref="MoverConfiguration"/> before setting this value.</remarks>
      /// <exception cref="ArgumentOutOfRangeException"><b>Set</b> operation: tool coordinates cannot be displayed.</exception>
      /// <value>Coordinate system to display</value>
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
      [Browsable(true)]
      [DefaultValue(Coordinates.Joint)]
      [Description("This property sets the coordinate system to display.")]
      [Category("Behavior")]
      public Coordinates DisplayCoordinates
      {
         // Returns the stored field rather than reading the radio buttons, so the value is correct
         // even while the buttons are part-way through changing.
         get
         {
            return displayCoordinates;
         }
         set
         {
            // Tool coordinates are rejected before any state changes, so a failed set leaves the
            // display as it was.
            if (value == Coordinates.Tool) { throw new System.ArgumentOutOfRangeException("value"); }
            // Setting Checked on a radio button raises CheckedChanged, which calls back into this
            // setter. This equality check makes such a call with the already-stored value return
            // at once.
            if (displayCoordinates != value)
            {
               // The field is assigned before the buttons are touched, so any call back from the
               // radio handler already sees the new value.
               displayCoordinates = value;
               // Forces the next UpdatePosition to rebuild the row labels for the new system
               // before it writes values.
               coordinatesDrawn = false;
               switch (displayCoordinates)
               {
                  case Coordinates.Joint:
                     JointMode.Checked = true;
                     MotorMode.Checked = false;
                     CartesianMode.Checked = false;
                     break;
                  case Coordinates.Motor:
                     JointMode.Checked = false;
                     MotorMode.Checked = true;
                     CartesianMode.Checked = false;
                     break;
                  case Coordinates.Cartesian:
                     JointMode.Checked = false;
                     MotorMode.Checked = false;
                     CartesianMode.Checked = true;
                     break;
               }

               // Raised for every real change, including changes that start from a user click
               // passed in through CoordinateSystem_CheckedChanged.
               OnCoordinatesChanged(new CoordinatesChangedEventArgs(DisplayCoordinates));
            }
         }
      }

      /// <summary>
      /// A &lt;see cref="MoverConfiguration"/&gt; object
      /// </summary>
      /// <value>Configuration used for calculations. You must use the configuration that defines the actual hardware.</value>
      public IPlatformConfiguration MoverConfiguration
      {
         // Storing null disables the mode buttons and hides every row. A non-null configuration
         // only re-enables them; its labels are drawn on the next UpdatePosition, or at Load if it
         // is set before then.
         set
         {
            // just store the reference.
            moverConfiguration = value;

            // clear the axis labels
            if (value == null)
            {
               ClearAxisLabels();
               CartesianMode.Enabled = false;
               JointMode.Enabled = false;
               MotorMode.Enabled = false;
            }
            else
            {
               // Marks the labels stale, because the new configuration may have a different axis
               // count or different joint and motor names.
               coordinatesDrawn = false;
               CartesianMode.Enabled = true;
               JointMode.Enabled = true;
               MotorMode.Enabled = true;
            }
         }
         get
         {
            return moverConfiguration;
         }
      }

      #endregion

      #region Private helper methods

      /// <summary>
      /// This just turns off all the labels so that we can redraw them (or not) when we need to.
      /// </summary>
      void ClearAxisLabels()
      {
         // Expects each of the rows to hold a Label, a TextBox and a Label in columns 0 to 2, as
         // InitializeComponent places them. An empty or differently typed cell would make the cast
         // or the property access fail.
         for (int r = 0; r < AxisLayoutPanel.RowCount; r++)
         {
            Label axisName = (Label)AxisLayoutPanel.GetControlFromPosition(0, r);
            TextBox axisValue = (TextBox)AxisLayoutPanel.GetControlFromPosition(1, r);
            Label axisUnits = (Label)AxisLayoutPanel.GetControlFromPosition(2, r);
            axisName.Text = string.Empty;
            axisName.Visible = false;
            axisValue.Visible = false;
            axisUnits.Text = string.Empty;
            axisUnits.Visible = false;
         }
         // Clearing counts as not drawn, so the next valid UpdatePosition calls SetupAxisLabels
         // again.
         coordinatesDrawn = false;
      }

      /// <summary>
      /// Sets up the UI based on the given coordinates
      /// </summary>
      /// <param name="coordinates">Coordinates type</param>
      void SetupAxisLabels(Coordinates coordinates)
      {
         // Only Cartesian, Joint and Motor have cases. Any other value changes no labels but still
         // marks them as drawn.
         switch (coordinates)
         {
            // The Cartesian layout is fixed: rows 0 to 2 hold the tool position in mm, rows 3 to 5
            // hold the unitless rotation-axis components, row 6 holds the rotation angle in
            // degrees and row 7 holds either a seventh joint or the pose.
            case Coordinates.Cartesian:
               for (int r = 0; r < AxisLayoutPanel.RowCount; r++)
               {
                  Label axisName = (Label)AxisLayoutPanel.GetControlFromPosition(0, r);
                  TextBox axisValue = (TextBox)AxisLayoutPanel.GetControlFromPosition(1, r);
                  Label axisUnits = (Label)AxisLayoutPanel.GetControlFromPosition(2, r);
                  axisName.Visible = true;
                  axisValue.Visible = true;
                  axisUnits.Visible = true;
                  switch (r)
                  {
                     case 0:
                        axisName.Text = "X";
                        axisUnits.Text = "mm";
                        break;
                     case 1:
                        axisName.Text = "Y";
                        axisUnits.Text = "mm";
                        break;
                     case 2:
                        axisName.Text = "Z";
                        axisUnits.Text = "mm";
                        break;
                     case 3:
                        axisName.Text = "axis X";
                        axisUnits.Text = "";
                        break;
                     case 4:
                        axisName.Text = "axis Y";
                        axisUnits.Text = "";
                        break;
                     case 5:
                        axisName.Text = "axis Z";
                        axisUnits.Text = "";
                        break;
                     case 6:
                        axisName.Text = "Theta";
                        axisUnits.Text = "degrees";
                        break;
                     case 7:
                        // Row 7 must match what UpdatePosition writes there: the seventh joint's
                        // name and units when there are at least seven axes, otherwise the pose,
                        // shown without units.
                        if (moverConfiguration.NumberOfAxes >= 7)
                        {
                           axisName.Text = moverConfiguration.Joints[6].Name;
                           axisUnits.Text = moverConfiguration.Joints[6].Units;
                        }
                        else
                        {
                           axisName.Text = "pose";
                           axisUnits.Text = "";
                        }
                     break;
                     // With the eight fixed rows built by InitializeComponent, rows 0 to 7 all
                     // have their own cases, so this branch applies only if the table had more
                     // rows.
                     default:
                        axisName.Text = "";
                        axisName.Visible = false;
                        axisValue.Text = "";
                        axisValue.Visible = false;
                        axisUnits.Text = "";
                        axisUnits.Visible = false;
                        break;
                  }
               }
               break;
            case Coordinates.Joint:
               for (int r = 0; r < AxisLayoutPanel.RowCount; r++)
               {
                  Label axisName = (Label)AxisLayoutPanel.GetControlFromPosition(0, r);
                  TextBox axisValue = (TextBox)AxisLayoutPanel.GetControlFromPosition(1, r);
                  Label axisUnits = (Label)AxisLayoutPanel.GetControlFromPosition(2, r);

                  // Only the first NumberOfAxes rows are used. For example, with four axes rows 0
                  // to 3 show the names and units of Joints[0..3], and rows 4 to 7 are hidden.
                  // Joints needs at least NumberOfAxes entries.
                  if (r >= moverConfiguration.NumberOfAxes)
                  {
                     axisName.Text = "";
                     axisName.Visible = false;
                     axisValue.Visible = false;
                     axisUnits.Text = "";
                     axisUnits.Visible = false;
                  }
                  else
                  {
                     axisName.Text = moverConfiguration.Joints[r].Name;
                     axisName.Visible = true;
                     axisValue.Visible = true;
                     axisUnits.Text = moverConfiguration.Joints[r].Units;
                     axisUnits.Visible = true;
                  }
               }
               break;
            case Coordinates.Motor:
               for (int r = 0; r < AxisLayoutPanel.RowCount; r++)
               {
                  Label axisName = (Label)AxisLayoutPanel.GetControlFromPosition(0, r);
                  TextBox axisValue = (TextBox)AxisLayoutPanel.GetControlFromPosition(1, r);
                  Label axisUnits = (Label)AxisLayoutPanel.GetControlFromPosition(2, r);
                  // Motor rows take their names from Motors[r] and never show units, because the
                  // values are raw motor positions.
                  if (r >= moverConfiguration.NumberOfAxes)
                  {
                     axisName.Text = "";
                     axisName.Visible = false;
                     axisValue.Visible = false;
                  }
                  else
                  {
                     axisName.Text = moverConfiguration.Motors[r].Name;
                     axisName.Visible = true;
                     axisValue.Visible = true;
                  }
                  axisUnits.Text = "";
                  axisUnits.Visible = false;
               }
               break;
         }
         // Set once the label layout matches the current coordinate system and configuration.
         coordinatesDrawn = true;
      }

      #endregion

      #region Public methods
      /// <summary>
      /// Call this function to update the position display
      /// </summary>
      /// <param name="state">Current state of the mover for retrieving actual motor position</param>
      /// <param name="toolTransform">Tool transform for computing Cartesian XYZ position</param>
      /// <remarks>The mover state actually may be the value of the <see cref="IMover.State"/> property of the mover reference.</remarks>
      public void UpdatePosition(MoverState state, Transform toolTransform)
      {
         // The tool transform is required even when the display is not in Cartesian mode.
         if (toolTransform == null) { throw new System.ArgumentNullException("toolTransform"); }
         // With no configuration or an invalid state, all rows are hidden and no values are
         // written. Because clearing resets coordinatesDrawn, the labels are rebuilt on the next
         // valid call.
         if (MoverConfiguration == null || !state.IsValid)
         {
            ClearAxisLabels();
            return;
         }

         // Labels are rebuilt here, on the update path, rather than in the setters, so that a
         // configuration and a coordinate system set in either order give the right layout.
         if (!coordinatesDrawn)
         {
            SetupAxisLabels(displayCoordinates);
         }

         switch (displayCoordinates)
         {
            case Coordinates.Motor:
               {
                  MotorLocation actualPosition = state.ActualPosition;
                  // Writes the value column of the first NumberOfAxes rows. The loop expects
                  // NumberOfAxes to be no more than the table's eight rows.
                  for (int r = 0; r < moverConfiguration.NumberOfAxes; r++)
                  {
                     TextBox axisValue = (TextBox)AxisLayoutPanel.GetControlFromPosition(1, r);
                     // "F0" rounds to a whole number, for example 1234.6 is shown as 1235. The
                     // invariant culture keeps the decimal point independent of the user's
                     // regional settings.
                     axisValue.Text = actualPosition[r].ToString("F0", CultureInfo.InvariantCulture);
                  }
                  break;
               }
            case Coordinates.Joint:
               {
                  // Joint values come from the kinematics conversion of the actual motor position
                  // and are shown with three decimals.
                  JointLocation jointPosition = moverConfiguration.Kinematics.ToJoint(state.ActualPosition);
                  for (int r = 0; r < moverConfiguration.NumberOfAxes; r++)
                  {
                     TextBox axisValue = (TextBox)AxisLayoutPanel.GetControlFromPosition(1, r);
                     axisValue.Text = jointPosition[r].ToString("F3", CultureInfo.InvariantCulture);
                  }
                  break;
               }
            case Coordinates.Cartesian:
               {
                  // The Cartesian pose is found in two steps, motor to joint and then joint to
                  // Cartesian, with the tool transform applied in the second step.
                  var cartesianPosition = moverConfiguration.Kinematics.ToCartesian(moverConfiguration.Kinematics.ToJoint(state.ActualPosition), toolTransform);
                  // The orientation is read as a quaternion. Its vector part has length
                  // sin(angle/2), and W is cos(angle/2).
                  Vector3 axisOfRotation = cartesianPosition.Position.Orientation.Axis;
                  double angle;
                  double axisLength = axisOfRotation.Length;
                  // A zero vector part means no rotation, so the axis is undefined. It is then
                  // shown as zeros with an angle of 0, which also avoids normalizing a zero
                  // vector.
                  if (axisLength > 0.0)
                  {
                     // Example: W = 0.7071 with vector part (0, 0, 0.7071) gives angle = 2 ×
                     // acos(0.7071) = π/2. Normalizing the vector then gives the axis (0, 0, 1),
                     // and row 6 shows 90.0000.
                     angle = 2.0 * System.Math.Acos(cartesianPosition.Position.Orientation.W);
                     axisOfRotation.Normalize();
                  }
                  else
                  {
                     axisOfRotation = Vector3.Zero;
                     angle = 0.0;
                  }

                  // put the computed values in the display cells
                  for (int r = 0; r < 8; r++)
                  {
                     TextBox axisValue = (TextBox)AxisLayoutPanel.GetControlFromPosition(1, r);
                     switch (r)
                     {
                        case 0:
                           axisValue.Text = cartesianPosition.Position.Position.X.ToString("F3", CultureInfo.InvariantCulture);
                           break;
                        case 1:
                           axisValue.Text = cartesianPosition.Position.Position.Y.ToString("F3", CultureInfo.InvariantCulture);
                           break;
                        case 2:
                           axisValue.Text = cartesianPosition.Position.Position.Z.ToString("F3", CultureInfo.InvariantCulture);
                           break;
                        case 3:
                           axisValue.Text = axisOfRotation.X.ToString("F4", CultureInfo.InvariantCulture);
                           break;
                        case 4:
                           axisValue.Text = axisOfRotation.Y.ToString("F4", CultureInfo.InvariantCulture);
                           break;
                        case 5:
                           axisValue.Text = axisOfRotation.Z.ToString("F4", CultureInfo.InvariantCulture);
                           break;
                        case 6:
                           // Converts radians to degrees to match the "degrees" units label, for
                           // example π/2 becomes 90.0000.
                           axisValue.Text = (angle * 180.0 / System.Math.PI).ToString("F4", CultureInfo.InvariantCulture);
                           break;
                        case 7:
                           // Uses the same seven-axis test as SetupAxisLabels so that the row 7
                           // value matches its label. The pose is shown in double quotes.
                           if (moverConfiguration.NumberOfAxes >= 7)
                           {
                              axisValue.Text = cartesianPosition.ExtraAxis.ToString("F3", CultureInfo.InvariantCulture);
                           }
                           else
                           {
                              axisValue.Text = "\"" + cartesianPosition.Pose + "\"";
                           }
                           break;
                        default:
                           axisValue.Text = string.Empty;
                           break;
                     }
                  }
               }
               break;
            default:
               break;
         }
      }
      #endregion

      #region Radio button event handlers and MoverConfiguration property

      /// <summary>
      /// Handle dynamic changes to the coordinate system; redraw axis labels and values
      /// </summary>
      void CoordinateSystem_CheckedChanged(object sender, EventArgs e)
      {
         // Checks Cartesian first, then Motor, and treats every other case as Joint. This handler
         // runs for the button being unchecked as well as the one being checked, and calls that
         // report the value already stored do nothing in the setter.
         if (CartesianMode.Checked)
         {
            DisplayCoordinates = Coordinates.Cartesian;
         }
         else if (MotorMode.Checked)
         {
            DisplayCoordinates = Coordinates.Motor;
         }
         else
         {
            DisplayCoordinates = Coordinates.Joint;
         }
      }
      #endregion

      #region Form code

      /// <summary>
      /// Clean up any resources being used
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         // components is disposed only on an explicit Dispose, not during finalization.
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Has coordinate lables been drawn yet?
      /// </summary>
      private bool coordinatesDrawn;

      /// <summary>
      /// Mover configuration
      /// </summary>
      private IPlatformConfiguration moverConfiguration;

      /// <summary>
      /// Current coordinate system for displayed values.
      /// </summary>
      private Coordinates displayCoordinates = Coordinates.Joint;

      /// <summary>
      /// Constructor
      /// </summary>
      public PositionDisplay()
      {
         InitializeComponent();
      }

      /// <summary>
      /// A configuration set before the control loads gets its labels drawn at once. Otherwise
      /// every row is hidden and the mode buttons, which start enabled, stay disabled until
      /// MoverConfiguration is set.
      /// </summary>
      private void PositionDisplay_Load(object sender, EventArgs e)
      {
         // clear the axis labels
         if (moverConfiguration == null)
         {
            ClearAxisLabels();
            CartesianMode.Enabled = false;
            JointMode.Enabled = false;
            MotorMode.Enabled = false;
         }
         else
         {
            SetupAxisLabels(DisplayCoordinates);
         }
      }

      /// <summary>
      /// Find out when the coordinate system was changed programmatically.
      /// </summary>
      public event EventHandler<CoordinatesChangedEventArgs> CoordinatesChanged;

      /// <summary>
      /// Utility methjod to call the event handler in the form.
      /// </summary>
      /// <param name="e">Event arguments containing the new coordinate system.</param>
      void OnCoordinatesChanged(CoordinatesChangedEventArgs e)
      {
         // Copying the delegate to a local first means that a handler removed after the null check
         // cannot cause a null invocation.
         var handler = CoordinatesChanged;
         if (handler != null)
         {
            handler(this, e);
         }
      }

      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

      /// <summary>
      /// The group box holds the three mode buttons and the axis table, and its caption is the
      /// Title property.
      /// </summary>
      private GroupBox PositionGroup;
      private RadioButton MotorMode;
      private RadioButton CartesianMode;
      private RadioButton JointMode;
      /// <summary>
      /// A fixed-size table of eight rows and three columns. Every helper finds its controls by
      /// column and row through GetControlFromPosition rather than through the AxisN fields.
      /// </summary>
      private TableLayoutPanel AxisLayoutPanel;
      /// <summary>
      /// The Axis0 to Axis7 name labels occupy column 0, rows 0 to 7, and are the only controls
      /// that hold the row names.
      /// </summary>
      private Label Axis0Name;
      private Label Axis1Name;
      private Label Axis2Name;
      private Label Axis3Name;
      private Label Axis4Name;
      private Label Axis5Name;
      private Label Axis6Name;
      private Label Axis7Name;
      /// <summary>
      /// The value boxes occupy column 1 and are read-only. UpdatePosition writes their Text, while
      /// the setup helpers show or hide them.
      /// </summary>
      private TextBox Axis0Value;
      private TextBox Axis1Value;
      private TextBox Axis2Value;
      private TextBox Axis3Value;
      private TextBox Axis4Value;
      private TextBox Axis5Value;
      private TextBox Axis6Value;
      private TextBox Axis7Value;
      /// <summary>
      /// The units labels occupy column 2. Motor mode always hides them.
      /// </summary>
      private Label Axis0Units;
      private Label Axis1Units;
      private Label Axis2Units;
      private Label Axis3Units;
      private Label Axis4Units;
      private Label Axis5Units;
      private Label Axis6Units;
      private Label Axis7Units;

      /// <summary>
      /// Top of a table row in the axis layout panel.
      /// </summary>
      private static int RowTop(int row)
      {
         // Gives the initial top of a row: rows are 21 pixels apart after a 2-pixel margin, so row
         // 3 starts at 2 + 63 = 65. Docking inside the table sets the final position.
         return 2 + 21 * row;
      }

      /// <summary>
      /// Sets up one of the coordinate system radio buttons.
      /// </summary>
      private static void SetupModeButton(RadioButton button, string name, string text, int left, int width, int tabIndex)
      {
         // Anchored to the bottom-left so that the buttons stay under the axis table at y = 193
         // when the group box is resized.
         button.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
         button.AutoSize = true;
         button.Location = new Point(left, 193);
         button.Name = name;
         button.Size = new Size(width, 17);
         button.TabIndex = tabIndex;
         button.TabStop = true;
         button.Text = text;
         button.UseVisualStyleBackColor = true;
      }

      /// <summary>
      /// Sets up an axis name label in the first column.
      /// </summary>
      private static void SetupNameLabel(Label label, string name, int row, int height)
      {
         // Name labels are bold and fill their cell. Their tab order follows the row number.
         label.AutoSize = true;
         label.Dock = DockStyle.Fill;
         label.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
         label.Location = new Point(2, RowTop(row));
         label.Margin = new Padding(2);
         label.Name = name;
         label.Size = new Size(67, height);
         label.TabIndex = row;
      }

      /// <summary>
      /// Sets up an axis value box in the second column.
      /// </summary>
      private static void SetupValueBox(TextBox box, string name, int row, Color foreColor)
      {
         // Value boxes are borderless, read-only and skipped in tab order, so they work as
         // selectable, right-aligned text rather than as inputs.
         box.BorderStyle = BorderStyle.None;
         box.Dock = DockStyle.Fill;
         box.ForeColor = foreColor;
         box.Location = new Point(73, RowTop(row));
         box.Margin = new Padding(2);
         box.Name = name;
         box.ReadOnly = true;
         box.Size = new Size(64, 13);
         box.TabIndex = row + 4;
         box.TabStop = false;
         box.TextAlign = HorizontalAlignment.Right;
      }

      /// <summary>
      /// Sets up an axis units label in the third column.
      /// </summary>
      private static void SetupUnitsLabel(Label label, string name, int row, int height)
      {
         // Units labels fill the third column. Like the value boxes, their tab index is the row
         // number plus four.
         label.AutoSize = true;
         label.Dock = DockStyle.Fill;
         label.Location = new Point(141, RowTop(row));
         label.Margin = new Padding(2);
         label.Name = name;
         label.Size = new Size(49, height);
         label.TabIndex = row + 4;
      }

      /// <summary>
      /// Required method for Designer support.
      /// </summary>
      private void InitializeComponent()
      {
         PositionGroup = new GroupBox();
         MotorMode = new RadioButton();
         CartesianMode = new RadioButton();
         JointMode = new RadioButton();
         AxisLayoutPanel = new TableLayoutPanel();
         Axis0Name = new Label();
         Axis1Name = new Label();
         Axis2Name = new Label();
         Axis3Name = new Label();
         Axis4Name = new Label();
         Axis5Name = new Label();
         Axis6Name = new Label();
         Axis7Name = new Label();
         Axis0Value = new TextBox();
         Axis1Value = new TextBox();
         Axis2Value = new TextBox();
         Axis3Value = new TextBox();
         Axis4Value = new TextBox();
         Axis5Value = new TextBox();
         Axis6Value = new TextBox();
         Axis7Value = new TextBox();
         Axis0Units = new Label();
         Axis1Units = new Label();
         Axis2Units = new Label();
         Axis3Units = new Label();
         Axis4Units = new Label();
         Axis5Units = new Label();
         Axis6Units = new Label();
         Axis7Units = new Label();
         PositionGroup.SuspendLayout();
         AxisLayoutPanel.SuspendLayout();
         SuspendLayout();

         // position group box
         PositionGroup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
         PositionGroup.Controls.Add(MotorMode);
         PositionGroup.Controls.Add(CartesianMode);
         PositionGroup.Controls.Add(JointMode);
         PositionGroup.Controls.Add(AxisLayoutPanel);
         PositionGroup.Location = new Point(3, 3);
         PositionGroup.Name = "PositionGroup";
         PositionGroup.Size = new Size(201, 218);
         PositionGroup.TabIndex = 4;
         PositionGroup.TabStop = false;
         PositionGroup.Text = "Position";

         // coordinate system radio buttons
         SetupModeButton(MotorMode, "MotorMode", "Motor", 59, 52, 7);
         MotorMode.CheckedChanged += CoordinateSystem_CheckedChanged;
         SetupModeButton(CartesianMode, "CartesianMode", "Cartesian", 117, 69, 6);
         CartesianMode.CheckedChanged += CoordinateSystem_CheckedChanged;
         SetupModeButton(JointMode, "JointMode", "Joint", 6, 47, 5);
         JointMode.Checked = true;
         JointMode.CheckedChanged += CoordinateSystem_CheckedChanged;

         // axis table: name, value and units per row
         AxisLayoutPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
         AxisLayoutPanel.ColumnCount = 3;
         AxisLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
         AxisLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 68F));
         AxisLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 53F));
         AxisLayoutPanel.Controls.Add(Axis7Value, 1, 7);
         AxisLayoutPanel.Controls.Add(Axis0Value, 1, 0);
         AxisLayoutPanel.Controls.Add(Axis6Value, 1, 6);
         AxisLayoutPanel.Controls.Add(Axis7Units, 2, 7);
         AxisLayoutPanel.Controls.Add(Axis5Value, 1, 5);
         AxisLayoutPanel.Controls.Add(Axis1Name, 0, 1);
         AxisLayoutPanel.Controls.Add(Axis4Value, 1, 4);
         AxisLayoutPanel.Controls.Add(Axis6Units, 2, 6);
         AxisLayoutPanel.Controls.Add(Axis3Value, 1, 3);
         AxisLayoutPanel.Controls.Add(Axis7Name, 0, 7);
         AxisLayoutPanel.Controls.Add(Axis2Value, 1, 2);
         AxisLayoutPanel.Controls.Add(Axis5Units, 2, 5);
         AxisLayoutPanel.Controls.Add(Axis1Value, 1, 1);
         AxisLayoutPanel.Controls.Add(Axis3Name, 0, 3);
         AxisLayoutPanel.Controls.Add(Axis4Units, 2, 4);
         AxisLayoutPanel.Controls.Add(Axis4Name, 0, 4);
         AxisLayoutPanel.Controls.Add(Axis3Units, 2, 3);
         AxisLayoutPanel.Controls.Add(Axis6Name, 0, 6);
         AxisLayoutPanel.Controls.Add(Axis2Units, 2, 2);
         AxisLayoutPanel.Controls.Add(Axis5Name, 0, 5);
         AxisLayoutPanel.Controls.Add(Axis1Units, 2, 1);
         AxisLayoutPanel.Controls.Add(Axis2Name, 0, 2);
         AxisLayoutPanel.Controls.Add(Axis0Units, 2, 0);
         AxisLayoutPanel.Controls.Add(Axis0Name, 0, 0);
         AxisLayoutPanel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
         AxisLayoutPanel.GrowStyle = TableLayoutPanelGrowStyle.FixedSize;
         AxisLayoutPanel.Location = new Point(3, 16);
         AxisLayoutPanel.Name = "AxisLayoutPanel";
         AxisLayoutPanel.RowCount = 8;
         for (int row = 0; row < 8; row++)
         {
            AxisLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 12.5F));
         }
         AxisLayoutPanel.Size = new Size(192, 173);
         AxisLayoutPanel.TabIndex = 4;

         // axis values
         SetupValueBox(Axis0Value, "Axis0Value", 0, SystemColors.Highlight);
         SetupValueBox(Axis1Value, "Axis1Value", 1, SystemColors.HotTrack);
         SetupValueBox(Axis2Value, "Axis2Value", 2, SystemColors.HotTrack);
         SetupValueBox(Axis3Value, "Axis3Value", 3, SystemColors.HotTrack);
         SetupValueBox(Axis4Value, "Axis4Value", 4, SystemColors.HotTrack);
         SetupValueBox(Axis5Value, "Axis5Value", 5, SystemColors.HotTrack);
         SetupValueBox(Axis6Value, "Axis6Value", 6, SystemColors.HotTrack);
         SetupValueBox(Axis7Value, "Axis7Value", 7, SystemColors.HotTrack);

         // axis names
         SetupNameLabel(Axis0Name, "Axis0Name", 0, 17);
         SetupNameLabel(Axis1Name, "Axis1Name", 1, 17);
         SetupNameLabel(Axis2Name, "Axis2Name", 2, 17);
         SetupNameLabel(Axis3Name, "Axis3Name", 3, 17);
         SetupNameLabel(Axis4Name, "Axis4Name", 4, 17);
         SetupNameLabel(Axis5Name, "Axis5Name", 5, 17);
         SetupNameLabel(Axis6Name, "Axis6Name", 6, 17);
         SetupNameLabel(Axis7Name, "Axis7Name", 7, 22);

         // axis units
         SetupUnitsLabel(Axis0Units, "Axis0Units", 0, 17);
         SetupUnitsLabel(Axis1Units, "Axis1Units", 1, 17);
         SetupUnitsLabel(Axis2Units, "Axis2Units", 2, 17);
         SetupUnitsLabel(Axis3Units, "Axis3Units", 3, 17);
         SetupUnitsLabel(Axis4Units, "Axis4Units", 4, 17);
         SetupUnitsLabel(Axis5Units, "Axis5Units", 5, 17);
         SetupUnitsLabel(Axis6Units, "Axis6Units", 6, 17);
         SetupUnitsLabel(Axis7Units, "Axis7Units", 7, 22);

         // the control itself
         AutoScaleMode = AutoScaleMode.Inherit;
         Controls.Add(PositionGroup);
         Name = "PositionDisplay";
         Size = new Size(207, 223);
         Load += PositionDisplay_Load;
         PositionGroup.ResumeLayout(false);
         PositionGroup.PerformLayout();
         AxisLayoutPanel.ResumeLayout(false);
         AxisLayoutPanel.PerformLayout();
         ResumeLayout(false);
      }
   }
   #endregion
}

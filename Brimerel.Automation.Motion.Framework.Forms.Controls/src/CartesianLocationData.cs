using Brimerel.Automation.Motion.Framework.Locations;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;


namespace Brimerel.Automation.Motion.Framework.Forms.Controls
{
    /// <summary>
    /// A customized control that can be used to edit location data
    /// </summary>
    public partial class CartesianLocationData : UserControl, IMoverData
    {


        #region IMoverData Members
        /// <summary>
        /// The location being edited
        /// </summary>
        private CartesianLocation locationToEdit = null;

        /// <summary>
        /// The mover that this data applies to
        /// </summary>
        private IPlatformConfiguration mover = null;


        public GenericLocation LocationToEdit
        {
            get { return locationToEdit; }
            set
            {
                // A null value also fails this test, so it throws instead of clearing the
                // location.
                if (value is CartesianLocation)
                {
                    locationToEdit = (CartesianLocation)value;
                    // RedrawTable does nothing until both the location and Mover are set, so the
                    // two may be assigned in either order.
                    RedrawTable();
                }
                else
                {
                    throw new ArgumentException("The LocationToEdit must be a CartesianLocation");
                }
            }
        }

        public IPlatformConfiguration Mover
        {
            get { return mover; }
            set
            {
                mover = value;
                RedrawTable();
            }
        }

        #endregion

        public CartesianLocationData()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Re-draw the panel
        /// </summary>
        /// <param name="label"></param>
        /// <param name="value"></param>
        /// <param name="units"></param>
        /// <param name="format"></param>
        /// <param name="readOnly"></param>
        private void redrawRow(string label, double value, string units, string format, bool readOnly)
        {
            Label newLabel;
            if (string.IsNullOrEmpty(label))
            {
               newLabel = new Label();
               newLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
               newLabel.Text = label;
               tableLayoutPanel1.Controls.Add(newLabel);
               newLabel = new Label();
               newLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
               newLabel.Text = units;
               tableLayoutPanel1.Controls.Add(newLabel);
               newLabel = new Label();
               newLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
               newLabel.Text = units;
               tableLayoutPanel1.Controls.Add(newLabel);

            }
            else
            {
               newLabel = new Label();
               newLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
               newLabel.Text = label;
               tableLayoutPanel1.Controls.Add(newLabel);

               // Add a text box with the new value
               TextBox newTextBox = new TextBox();

               // UpdateData finds each text box by this name, the row label plus "TextBox" (e.g.
               // "Linear RadiusTextBox"). Renaming a row label without changing the matching Find
               // call breaks that lookup.
               newTextBox.Name = newLabel.Text + "TextBox";

               // Formatted with the invariant culture so the text uses a dot decimal point, which
               // is what UpdateData parses back.
               newTextBox.Text = value.ToString(format, CultureInfo.InvariantCulture);
               newTextBox.TextAlign = HorizontalAlignment.Right;
               newTextBox.ReadOnly = readOnly;

               tableLayoutPanel1.Controls.Add(newTextBox);

               // Add the units label to the mix
               newLabel = new Label();
               newLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
               newLabel.Text = units;
               tableLayoutPanel1.Controls.Add(newLabel);
            }

            // Finally, update the style
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100 / tableLayoutPanel1.RowCount));
        }

        /// <summary>
        /// Redraw the table completely
        /// </summary>
        private void RedrawTable()
        {
            if (locationToEdit != null && mover != null)
            {
                // This removes the designer-built controls as well as any earlier rows.
                for (int c = tableLayoutPanel1.Controls.Count - 1; c >= 0; c--)
                {
                    Control old = tableLayoutPanel1.Controls[c];
                    System.Drawing.Font oldFont = old.Font;
                    old.Dispose();
                    if (!ReferenceEquals(oldFont, tableLayoutPanel1.Font)) oldFont.Dispose();
                }
                tableLayoutPanel1.Controls.Clear();
                // Three columns (label, text box, units) replace the designer's five. Controls
                // added without a cell position flow left to right, so every row must add exactly
                // three controls.
                tableLayoutPanel1.ColumnCount = 3;
                // The header row has two blank cells above the label and value columns, then
                // "Units".
                Label newLabel = new Label();
                newLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                tableLayoutPanel1.Controls.Add(newLabel);

               newLabel = new Label();
               newLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
               tableLayoutPanel1.Controls.Add(newLabel);

               newLabel = new Label();
               newLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
               newLabel.Text = "Units";
               tableLayoutPanel1.Controls.Add(newLabel);
               // Redraw the table for a cartesian station
               redrawRow("X", locationToEdit.Position.Position.X, "mm", "F4", false /* !readOnly */);
                redrawRow("Y", locationToEdit.Position.Position.Y, "mm", "F4", false /* !readOnly */);
                redrawRow("Z", locationToEdit.Position.Position.Z, "mm", "F4", false /* !readOnly */);

                // Not sure we should edit quaternions like this, so let's show angle/axis
                // There might be floating point errors, so add a little range checking
                Vector3 axis = locationToEdit.Position.Orientation.Axis;
                double length = axis.Length;
                double angle;

                // A zero-length vector part means no rotation, and such an axis cannot be
                // normalized. In that case zeros are shown for the axis and the angle.
                if (length > 0)
                {
                    // For a unit quaternion, W is the cosine of half the rotation angle. For
                    // example, W = 0.70711 gives acos = 0.7854 rad, so the angle is 1.5708 rad,
                    // shown as 90.0000 degrees.
                    angle = 2 * Math.Acos(locationToEdit.Position.Orientation.W);
                    axis.Normalize();
                }
                else
                {
                    axis = Vector3.Zero;
                    angle = 0;
                }

                // We should make the axis READ only, since they have been normalized
                bool readOnly = true;
                // These rows are read-only because the axis is shown normalized, and UpdateData
                // never writes the orientation back.
                redrawRow("axis X", axis.X, "", "F5", readOnly);
                redrawRow("axis Y", axis.Y, "", "F5", readOnly);
                redrawRow("axis Z", axis.Z, "", "F5", readOnly);
                // Converts radians to degrees, so π/2 becomes 90.
                redrawRow("Theta", angle * 180 / Math.PI, "degrees", "F4", readOnly);


                // Joints[6] is the seventh joint. Its name becomes the row label, so UpdateData
                // looks it up under the same name and the same NumberOfAxes > 6 test.
                if (mover.NumberOfAxes > 6)
                {
                    // Display the 7th axis
                    redrawRow(mover.Joints[6].Name, locationToEdit.ExtraAxis, mover.Joints[6].Units, "F2", false /* !readOnly */);
                }
                // An empty label takes the spacer branch of redrawRow. It fills the three cells of
                // one row with labels and no text box.
                redrawRow("", 0, "", "", false /* !readOnly*/);
                // Display the tolerance values
                redrawRow("Linear Radius", locationToEdit.LinearRadius, "mm", "F2", false /* !readOnly */);
                redrawRow("Angular Radius", locationToEdit.AngularRadius, "degrees", "F2", false /* !readOnly */);
            }
        }

        /// <summary>
        /// Loop through the table of IMoveData values and update a joint location
        /// based on the values in the dialog.
        /// </summary>
        public void UpdateData()
        {
            // Use the invariant culture to parse strings with dot notation
            double x, y, z, axisX, axisY, axisZ, theta;

            // Get the X, Y and Z values
            if (Double.TryParse(((TextBox)(this.Controls.Find("XTextBox", true)[0])).Text, NumberStyles.Float, CultureInfo.InvariantCulture, out x) &&
                Double.TryParse(((TextBox)(this.Controls.Find("YTextBox", true)[0])).Text, NumberStyles.Float, CultureInfo.InvariantCulture, out y) &&
                Double.TryParse(((TextBox)(this.Controls.Find("ZTextBox", true)[0])).Text, NumberStyles.Float, CultureInfo.InvariantCulture, out z) &&
                Double.TryParse(((TextBox)(this.Controls.Find("axis XTextBox", true)[0])).Text, NumberStyles.Float, CultureInfo.InvariantCulture, out axisX) &&
                Double.TryParse(((TextBox)(this.Controls.Find("axis YTextBox", true)[0])).Text, NumberStyles.Float, CultureInfo.InvariantCulture, out axisY) &&
                Double.TryParse(((TextBox)(this.Controls.Find("axis ZTextBox", true)[0])).Text, NumberStyles.Float, CultureInfo.InvariantCulture, out axisZ) &&
                Double.TryParse(((TextBox)(this.Controls.Find("ThetaTextBox", true)[0])).Text, NumberStyles.Float, CultureInfo.InvariantCulture, out theta))
            {
                // X, Y and Z are written only if all seven values parse, including the read-only
                // axis and Theta rows. If any one fails, the position stays unchanged.
                locationToEdit.Position.Position = new Vector3(x, y, z);
            }

            // The orientation is a little tougher to deal with since we to have to
            // convert the axes and angles to a quaternion. We'll leave it as is
            // for now

            // Some of the TryParse methods here may fail, so we ignore them here,
            // The location values will remain unchanged
            double temp;

            // This must match the test in RedrawTable. Otherwise the Find call returns an empty
            // array and indexing [0] throws.
            if (mover.NumberOfAxes > 6)
            {
                // Do the same for the 7th axis
                if (Double.TryParse(((TextBox)(this.Controls.Find(mover.Joints[6].Name + "TextBox", true)[0])).Text, NumberStyles.Float, CultureInfo.InvariantCulture, out temp))
                {
                    locationToEdit.ExtraAxis = temp;
                }
            }
            // If parsing fails, the previous value is kept.
            if (Double.TryParse(((TextBox)(this.Controls.Find("Linear RadiusTextBox", true)[0])).Text, NumberStyles.Float, CultureInfo.InvariantCulture, out temp))
            {
                locationToEdit.LinearRadius = temp;
            }
            if (Double.TryParse(((TextBox)(this.Controls.Find("Angular RadiusTextBox", true)[0])).Text, NumberStyles.Float, CultureInfo.InvariantCulture, out temp))
            {
                locationToEdit.AngularRadius = temp;
            }
        }
    }
}

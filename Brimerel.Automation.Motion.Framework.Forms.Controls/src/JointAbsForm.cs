/*
 * The public constructor takes one axis's commanded position in counts, converts it to the joint's
 * units and opens the dialog there. The protected constructor only lays the dialog out and can be
 * reused with another title, label, value and format. OK parses the box with the invariant culture
 * into position and then sets DialogResult. A caller should read Position only after the dialog
 * returns DialogResult.OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

using System.Windows.Forms;

using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.Framework.Forms.Controls
{
    /// <summary>
    /// Asks for the absolute position, in the joint's units, to move one axis to. It opens on the
    /// axis's current commanded position and closes with OK only on a number.
    /// </summary>
    public class JointAbsForm : Form
    {
        /// <summary>
        /// For example, 5000 commanded counts with 360 units per turn and 10000 counts per
        /// revolution opens the dialog at 180.
        /// </summary>
        double position;
        /// <summary>
        /// Gets the position entered, in the joint's units.
        /// </summary>
        public double Position { get { return position; } }

        // The same conversion MoverJogger subtracts from the entered value: commanded counts
        // to engineering units.
        public JointAbsForm(int axisNumber, ISmartMover mover, IPlatformConfiguration configuration, CommandFormatter formatter)
            : this("Move " + configuration.Joints[axisNumber].Name + " Absolute",
                   configuration.Joints[axisNumber].Name + " position:",
                   configuration.Joints[axisNumber].Units,
                   mover.GetMotorState(axisNumber).CommandedPosition * configuration.Motors[axisNumber].EngineeringUnitsPerTurn / configuration.Motors[axisNumber].CountsPerRevolution,
                   "F3")
        {
        }

        /// <summary>
        /// Lays out the dialog with its title, label and units, opening on the position given in
        /// the format given. SetAbsForm shares this layout.
        /// </summary>
        protected JointAbsForm(string text, string label, string units, double position, string format)
        {
            InitializeComponent();
            this.position = position;
            this.Text = text;
            this.positionLabel.Text = label;
            this.unitsLabel.Text = units;
            // Formatting with the invariant culture matches the parse in okButton_Click, so the
            // opening text always parses back; "F3" shows 180 as "180.000".
            this.positionBox.Text = this.position.ToString(format, CultureInfo.InvariantCulture);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // NumberStyles.Float accepts a sign, a '.' decimal point, an exponent and surrounding
            // white space, but no thousands separators. A failed parse sets position to 0.
            if (!double.TryParse(this.positionBox.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out this.position))
            {
                MessageBox.Show(this, "Enter a number.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // On a modal form this closes the dialog. AcceptButton routes Enter through this check
            // too.
            this.DialogResult = DialogResult.OK;
        }

        private IContainer components = null;
        private Label positionLabel;
        private TextBox positionBox;
        private Label unitsLabel;
        private Button okButton;
        private Button cancelButton;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The Cancel button's DialogResult, together with CancelButton, lets Cancel or Escape
        /// close the dialog without parsing.
        /// </summary>
        private void InitializeComponent()
        {
            this.positionLabel = new Label();
            this.positionBox = new TextBox();
            this.unitsLabel = new Label();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // positionLabel
            // 
            this.positionLabel.AutoSize = true;
            this.positionLabel.Location = new Point(12, 15);
            this.positionLabel.Name = "positionLabel";
            this.positionLabel.TabIndex = 0;
            // 
            // positionBox
            // 
            this.positionBox.Location = new Point(120, 12);
            this.positionBox.Name = "positionBox";
            this.positionBox.Size = new Size(100, 20);
            this.positionBox.TabIndex = 1;
            // 
            // unitsLabel
            // 
            this.unitsLabel.AutoSize = true;
            this.unitsLabel.Location = new Point(226, 15);
            this.unitsLabel.Name = "unitsLabel";
            this.unitsLabel.TabIndex = 2;
            // 
            // okButton
            // 
            this.okButton.Location = new Point(128, 46);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(72, 24);
            this.okButton.TabIndex = 3;
            this.okButton.Text = "&OK";
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(206, 46);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(72, 24);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "&Cancel";
            // 
            // JointAbsForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(290, 82);
            this.Controls.Add(this.positionLabel);
            this.Controls.Add(this.positionBox);
            this.Controls.Add(this.unitsLabel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "JointAbsForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

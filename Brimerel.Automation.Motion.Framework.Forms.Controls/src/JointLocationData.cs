/*
 * Builds an editable grid for a joint-space location. Once both a JointLocation and a platform
 * configuration are assigned, the five-column table is rebuilt with a header row, one row per
 * joint showing its value, units and limits, a spacer row, and rows for linear and angular radius.
 * Each row's text box is named after its label plus "TextBox". UpdateData finds the boxes by those
 * names and writes the parsed values back into the same location object. The designer layout is
 * only the starting state and is discarded on the first rebuild.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using Brimerel.Automation.Motion.Framework.Locations;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.Framework.Forms.Controls
{
    public partial class JointLocationData : UserControl, IMoverData
    {
        
        #region Members

        /// <summary>
        /// Location that is shown and written back by UpdateData. It is indexed by joint position,
        /// in the same order as the mover's Joints list.
        /// </summary>
        private JointLocation _locationToEdit;
        /// <summary>
        /// Supplies the joint count, names, units and limits. The table is built only when this and
        /// the location are both non-null.
        /// </summary>
        private IPlatformConfiguration _mover;

        #endregion

        #region Constructor

        public JointLocationData()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Adds exactly five controls, which the five-column panel places left to right into the
        /// next free cells, so each call fills one row. A null or empty label yields a blank spacer
        /// row, and the other arguments are ignored.
        /// </summary>
        private void redrawRow(string label, double value, string units,double minPosition,double maxPosition,string format)
        {
            Label l;

            if ( String.IsNullOrEmpty(label))
            {
                l = new Label();
                this.tableLayoutPanel1.Controls.Add(l);
                l = new Label();
                this.tableLayoutPanel1.Controls.Add(l);               
                l = new Label();                
                this.tableLayoutPanel1.Controls.Add(l);
                l = new Label();
                this.tableLayoutPanel1.Controls.Add(l);
                l = new Label();
                this.tableLayoutPanel1.Controls.Add(l);               
            }
            else
            {
                l = new Label();
                l.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
                l.Text = label;
                this.tableLayoutPanel1.Controls.Add(l);

                TextBox tb = new TextBox();
                // UpdateData looks the box up by this name; for example, the label "Linear Radius"
                // gives "Linear RadiusTextBox".
                tb.Name = l.Text + "TextBox";
                tb.Text = value.ToString(format, CultureInfo.InvariantCulture);
                
                tb.TextAlign = HorizontalAlignment.Right;
                this.tableLayoutPanel1.Controls.Add(tb);
                
                l = new Label();
                l.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
                l.Text = units;
                this.tableLayoutPanel1.Controls.Add(l);

                l = new Label();
                l.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);

                // Math.PI marks a limit that is left blank. The radius rows pass it for both
                // limits.
                if (minPosition != Math.PI) 
                    l.Text = minPosition.ToString(format, CultureInfo.InvariantCulture);

                l.TextAlign = ContentAlignment.MiddleRight;
                this.tableLayoutPanel1.Controls.Add(l);

                l = new Label();
                l.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
                if (maxPosition != Math.PI)
                    l.Text = maxPosition.ToString(format, CultureInfo.InvariantCulture);
                l.TextAlign = ContentAlignment.MiddleRight;
                this.tableLayoutPanel1.Controls.Add(l);
            }
            // 100 / RowCount is integer division, so with RowCount 10 the style is 10 percent and
            // any remainder is dropped.
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100 / this.tableLayoutPanel1.RowCount));
        }
        private void redrawTable()
        {
            // Returns early until both properties are set, so either setter may be assigned first
            // and the second one triggers the build.
            if (_locationToEdit == null || _mover == null) return;
            // Walks backwards because disposing a child removes it from the collection. Each font
            // is disposed unless it is the panel's own font, which children without a font of
            // their own share.
            for (int c = this.tableLayoutPanel1.Controls.Count - 1; c >= 0; c--)
            {
                Control old = this.tableLayoutPanel1.Controls[c];
                Font oldFont = old.Font;
                old.Dispose();
                if (!ReferenceEquals(oldFont, this.tableLayoutPanel1.Font)) oldFont.Dispose();
            }
            this.tableLayoutPanel1.Controls.Clear();

            this.tableLayoutPanel1.ColumnCount = 5;

            // Header row: two blank bold cells above the name and value columns, then Units, Min
            // and Max.
            Label l=null;
            l = new Label();
            l.Font = new Font("Microsoft Sans Serif",  8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.tableLayoutPanel1.Controls.Add(l);
                       
            l = new Label();
            l.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);            
            l.TextAlign = ContentAlignment.MiddleCenter;
            this.tableLayoutPanel1.Controls.Add(l);

            l = new Label();
            l.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            l.Text = "Units";
            this.tableLayoutPanel1.Controls.Add(l);

            l = new Label();
            l.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            l.Text = "Min";
            l.TextAlign = ContentAlignment.MiddleCenter;
            this.tableLayoutPanel1.Controls.Add(l);

            l = new Label();
            l.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            l.Text = "Max";
            l.TextAlign = ContentAlignment.MiddleCenter;
            this.tableLayoutPanel1.Controls.Add(l);

            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100 / this.tableLayoutPanel1.RowCount));

            // Row i shows _locationToEdit[i], so the location must hold at least as many values as
            // the mover has joints.
            for (int i = 0; i < _mover.Joints.Count; i++)
            {
                redrawRow(_mover.Joints[i].Name, _locationToEdit[i], _mover.Joints[i].Units,_mover.Joints[i].MinPosition,_mover.Joints[i].MaxPosition,"F4");
            }
            redrawRow("", 0, "",0,0,"");
            // Radii are shown with two decimals and no limits, while joint values use four.
            redrawRow("Linear Radius", _locationToEdit.LinearRadius, "mm", Math.PI,Math.PI,"F2");
            redrawRow("Angular Radius", _locationToEdit.AngularRadius, "degrees",Math.PI,Math.PI,"F2");
        }
        #endregion
        #region Public Members


        public GenericLocation LocationToEdit
        {
            get
            {
                return _locationToEdit;
            }
            set
            {
                // Anything other than a JointLocation, including null, throws and leaves the
                // previous location and table unchanged.
                JointLocation al = value as JointLocation;
                if (al != null)
                {
                    _locationToEdit = al;
                    this.redrawTable();
                }
                else throw new ArgumentException("The LocationToEdit must be a JointLocation");
            }
        }
        public IPlatformConfiguration Mover
        {
            get
            {
                return _mover;
            }
            set
            {
                // Null is accepted and stored, but then redrawTable does nothing and the old table
                // stays.
                _mover = value;
                this.redrawTable();
            }
        }
        /// <summary>
        /// Requires the table to be built, since each lookup takes the first match by name. A box
        /// whose text does not parse keeps the stored value.
        /// </summary>
        public void UpdateData()
        {
            double d=0;
            for (int i = 0; i < _mover.Joints.Count; i++)
            {
                // Parsing uses the invariant culture with NumberStyles.Float: "12.5" and "1e-3"
                // parse, while "12,5" fails and leaves joint i unchanged. Two joints with the same
                // name both read the first matching box.
                if (double.TryParse((this.Controls.Find(_mover.Joints[i].Name + "TextBox", true)[0]).Text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                {
                     _locationToEdit[i] = d;
                }
            }
            if (double.TryParse((this.Controls.Find("Linear RadiusTextBox", true)[0]).Text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                _locationToEdit.LinearRadius = d;
            }
            if (double.TryParse((this.Controls.Find("Angular RadiusTextBox", true)[0]).Text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                _locationToEdit.AngularRadius = d;
            }
        }
        #endregion
    }

}

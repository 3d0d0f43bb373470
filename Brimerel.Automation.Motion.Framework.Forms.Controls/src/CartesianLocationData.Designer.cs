namespace Brimerel.Automation.Motion.Framework.Forms.Controls
{
    partial class CartesianLocationData
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.wristMaxValueLabel = new System.Windows.Forms.Label();
            this.wristMinValueLabel = new System.Windows.Forms.Label();
            this.wristUnitsValueLabel = new System.Windows.Forms.Label();
            this.wristLabel = new System.Windows.Forms.Label();
            this.wristTextBox = new System.Windows.Forms.TextBox();
            this.elbowMaxValueLabel = new System.Windows.Forms.Label();
            this.elbowMinValueLabel = new System.Windows.Forms.Label();
            this.elbowUnitsValueLabel = new System.Windows.Forms.Label();
            this.elbowTextBox = new System.Windows.Forms.TextBox();
            this.elbowLabel = new System.Windows.Forms.Label();
            this.shoulderMaxValueLabel = new System.Windows.Forms.Label();
            this.shoulderMinValueLabel = new System.Windows.Forms.Label();
            this.shoulderUnitsValueLabel = new System.Windows.Forms.Label();
            this.shoulderTextBox = new System.Windows.Forms.TextBox();
            this.shoulderLabel = new System.Windows.Forms.Label();
            this.elevatorMaxValueLabel = new System.Windows.Forms.Label();
            this.elevatorMinValueLabel = new System.Windows.Forms.Label();
            this.elevatorUnitsValueLabel = new System.Windows.Forms.Label();
            this.elevatorTextBox = new System.Windows.Forms.TextBox();
            this.elevatorLabel = new System.Windows.Forms.Label();
            this.maxLabel = new System.Windows.Forms.Label();
            this.minLabel = new System.Windows.Forms.Label();
            this.unitsLabel = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // wristMaxValueLabel
            // 
            this.wristMaxValueLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wristMaxValueLabel.Location = new System.Drawing.Point(382, 88);
            this.wristMaxValueLabel.Name = "wristMaxValueLabel";
            this.wristMaxValueLabel.Size = new System.Drawing.Size(67, 22);
            this.wristMaxValueLabel.TabIndex = 29;
            // 
            // wristMinValueLabel
            // 
            this.wristMinValueLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wristMinValueLabel.Location = new System.Drawing.Point(311, 88);
            this.wristMinValueLabel.Name = "wristMinValueLabel";
            this.wristMinValueLabel.Size = new System.Drawing.Size(65, 22);
            this.wristMinValueLabel.TabIndex = 28;
            // 
            // wristUnitsValueLabel
            // 
            this.wristUnitsValueLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wristUnitsValueLabel.Location = new System.Drawing.Point(240, 88);
            this.wristUnitsValueLabel.Name = "wristUnitsValueLabel";
            this.wristUnitsValueLabel.Size = new System.Drawing.Size(65, 22);
            this.wristUnitsValueLabel.TabIndex = 27;
            // 
            // wristLabel
            // 
            this.wristLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wristLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.wristLabel.Location = new System.Drawing.Point(3, 88);
            this.wristLabel.Name = "wristLabel";
            this.wristLabel.Size = new System.Drawing.Size(94, 22);
            this.wristLabel.TabIndex = 25;
            this.wristLabel.Text = "Wrist";
            // 
            // wristTextBox
            // 
            this.wristTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.wristTextBox.Location = new System.Drawing.Point(103, 91);
            this.wristTextBox.Name = "wristTextBox";
            this.wristTextBox.Size = new System.Drawing.Size(131, 20);
            this.wristTextBox.TabIndex = 26;
            // 
            // elbowMaxValueLabel
            // 
            this.elbowMaxValueLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elbowMaxValueLabel.Location = new System.Drawing.Point(382, 66);
            this.elbowMaxValueLabel.Name = "elbowMaxValueLabel";
            this.elbowMaxValueLabel.Size = new System.Drawing.Size(67, 22);
            this.elbowMaxValueLabel.TabIndex = 24;
            // 
            // elbowMinValueLabel
            // 
            this.elbowMinValueLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elbowMinValueLabel.Location = new System.Drawing.Point(311, 66);
            this.elbowMinValueLabel.Name = "elbowMinValueLabel";
            this.elbowMinValueLabel.Size = new System.Drawing.Size(65, 22);
            this.elbowMinValueLabel.TabIndex = 23;
            // 
            // elbowUnitsValueLabel
            // 
            this.elbowUnitsValueLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elbowUnitsValueLabel.Location = new System.Drawing.Point(240, 66);
            this.elbowUnitsValueLabel.Name = "elbowUnitsValueLabel";
            this.elbowUnitsValueLabel.Size = new System.Drawing.Size(65, 22);
            this.elbowUnitsValueLabel.TabIndex = 22;
            // 
            // elbowTextBox
            // 
            this.elbowTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.elbowTextBox.Location = new System.Drawing.Point(103, 69);
            this.elbowTextBox.Name = "elbowTextBox";
            this.elbowTextBox.Size = new System.Drawing.Size(131, 20);
            this.elbowTextBox.TabIndex = 21;
            // 
            // elbowLabel
            // 
            this.elbowLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elbowLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.elbowLabel.Location = new System.Drawing.Point(3, 66);
            this.elbowLabel.Name = "elbowLabel";
            this.elbowLabel.Size = new System.Drawing.Size(94, 22);
            this.elbowLabel.TabIndex = 20;
            this.elbowLabel.Text = "Elbow";
            // 
            // shoulderMaxValueLabel
            // 
            this.shoulderMaxValueLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.shoulderMaxValueLabel.Location = new System.Drawing.Point(382, 44);
            this.shoulderMaxValueLabel.Name = "shoulderMaxValueLabel";
            this.shoulderMaxValueLabel.Size = new System.Drawing.Size(67, 22);
            this.shoulderMaxValueLabel.TabIndex = 19;
            // 
            // shoulderMinValueLabel
            // 
            this.shoulderMinValueLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.shoulderMinValueLabel.Location = new System.Drawing.Point(311, 44);
            this.shoulderMinValueLabel.Name = "shoulderMinValueLabel";
            this.shoulderMinValueLabel.Size = new System.Drawing.Size(65, 22);
            this.shoulderMinValueLabel.TabIndex = 18;
            // 
            // shoulderUnitsValueLabel
            // 
            this.shoulderUnitsValueLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.shoulderUnitsValueLabel.Location = new System.Drawing.Point(240, 44);
            this.shoulderUnitsValueLabel.Name = "shoulderUnitsValueLabel";
            this.shoulderUnitsValueLabel.Size = new System.Drawing.Size(65, 22);
            this.shoulderUnitsValueLabel.TabIndex = 17;
            // 
            // shoulderTextBox
            // 
            this.shoulderTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.shoulderTextBox.Location = new System.Drawing.Point(103, 47);
            this.shoulderTextBox.Name = "shoulderTextBox";
            this.shoulderTextBox.Size = new System.Drawing.Size(131, 20);
            this.shoulderTextBox.TabIndex = 16;
            // 
            // shoulderLabel
            // 
            this.shoulderLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.shoulderLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.shoulderLabel.Location = new System.Drawing.Point(3, 44);
            this.shoulderLabel.Name = "shoulderLabel";
            this.shoulderLabel.Size = new System.Drawing.Size(94, 22);
            this.shoulderLabel.TabIndex = 15;
            this.shoulderLabel.Text = "Shoulder";
            // 
            // elevatorMaxValueLabel
            // 
            this.elevatorMaxValueLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elevatorMaxValueLabel.Location = new System.Drawing.Point(382, 22);
            this.elevatorMaxValueLabel.Name = "elevatorMaxValueLabel";
            this.elevatorMaxValueLabel.Size = new System.Drawing.Size(67, 22);
            this.elevatorMaxValueLabel.TabIndex = 14;
            // 
            // elevatorMinValueLabel
            // 
            this.elevatorMinValueLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elevatorMinValueLabel.Location = new System.Drawing.Point(311, 22);
            this.elevatorMinValueLabel.Name = "elevatorMinValueLabel";
            this.elevatorMinValueLabel.Size = new System.Drawing.Size(65, 22);
            this.elevatorMinValueLabel.TabIndex = 13;
            // 
            // elevatorUnitsValueLabel
            // 
            this.elevatorUnitsValueLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elevatorUnitsValueLabel.Location = new System.Drawing.Point(240, 22);
            this.elevatorUnitsValueLabel.Name = "elevatorUnitsValueLabel";
            this.elevatorUnitsValueLabel.Size = new System.Drawing.Size(65, 22);
            this.elevatorUnitsValueLabel.TabIndex = 12;
            // 
            // elevatorTextBox
            // 
            this.elevatorTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.elevatorTextBox.Location = new System.Drawing.Point(103, 25);
            this.elevatorTextBox.Name = "elevatorTextBox";
            this.elevatorTextBox.Size = new System.Drawing.Size(131, 20);
            this.elevatorTextBox.TabIndex = 11;
            // 
            // elevatorLabel
            // 
            this.elevatorLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elevatorLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.elevatorLabel.Location = new System.Drawing.Point(3, 22);
            this.elevatorLabel.Name = "elevatorLabel";
            this.elevatorLabel.Size = new System.Drawing.Size(94, 22);
            this.elevatorLabel.TabIndex = 10;
            this.elevatorLabel.Text = "Elevator";
            // 
            // maxLabel
            // 
            this.maxLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.maxLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.maxLabel.Location = new System.Drawing.Point(382, 0);
            this.maxLabel.Name = "maxLabel";
            this.maxLabel.Size = new System.Drawing.Size(67, 22);
            this.maxLabel.TabIndex = 9;
            this.maxLabel.Text = "Max";
            // 
            // minLabel
            // 
            this.minLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.minLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.minLabel.Location = new System.Drawing.Point(311, 0);
            this.minLabel.Name = "minLabel";
            this.minLabel.Size = new System.Drawing.Size(65, 22);
            this.minLabel.TabIndex = 8;
            this.minLabel.Text = "Min";
            // 
            // unitsLabel
            // 
            this.unitsLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.unitsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.unitsLabel.Location = new System.Drawing.Point(240, 0);
            this.unitsLabel.Name = "unitsLabel";
            this.unitsLabel.Size = new System.Drawing.Size(65, 22);
            this.unitsLabel.TabIndex = 7;
            this.unitsLabel.Text = "Units";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel1.ColumnCount = 5;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.Controls.Add(this.unitsLabel, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.minLabel, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.maxLabel, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this.elevatorLabel, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.elevatorTextBox, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.elevatorUnitsValueLabel, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.elevatorMinValueLabel, 3, 1);
            this.tableLayoutPanel1.Controls.Add(this.elevatorMaxValueLabel, 4, 1);
            this.tableLayoutPanel1.Controls.Add(this.shoulderLabel, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.shoulderTextBox, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.shoulderUnitsValueLabel, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.shoulderMinValueLabel, 3, 2);
            this.tableLayoutPanel1.Controls.Add(this.shoulderMaxValueLabel, 4, 2);
            this.tableLayoutPanel1.Controls.Add(this.elbowLabel, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.elbowTextBox, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.elbowUnitsValueLabel, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.elbowMinValueLabel, 3, 3);
            this.tableLayoutPanel1.Controls.Add(this.elbowMaxValueLabel, 4, 3);
            this.tableLayoutPanel1.Controls.Add(this.wristTextBox, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.wristLabel, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.wristUnitsValueLabel, 2, 4);
            this.tableLayoutPanel1.Controls.Add(this.wristMinValueLabel, 3, 4);
            this.tableLayoutPanel1.Controls.Add(this.wristMaxValueLabel, 4, 4);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 10;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(452, 229);
            this.tableLayoutPanel1.TabIndex = 9;
            // 
            // CartesianLocationData
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "CartesianLocationData";
            this.Size = new System.Drawing.Size(452, 229);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label wristMaxValueLabel;
        private System.Windows.Forms.Label wristMinValueLabel;
        private System.Windows.Forms.Label wristUnitsValueLabel;
        private System.Windows.Forms.Label wristLabel;
        private System.Windows.Forms.TextBox wristTextBox;
        private System.Windows.Forms.Label elbowMaxValueLabel;
        private System.Windows.Forms.Label elbowMinValueLabel;
        private System.Windows.Forms.Label elbowUnitsValueLabel;
        private System.Windows.Forms.TextBox elbowTextBox;
        private System.Windows.Forms.Label elbowLabel;
        private System.Windows.Forms.Label shoulderMaxValueLabel;
        private System.Windows.Forms.Label shoulderMinValueLabel;
        private System.Windows.Forms.Label shoulderUnitsValueLabel;
        private System.Windows.Forms.TextBox shoulderTextBox;
        private System.Windows.Forms.Label shoulderLabel;
        private System.Windows.Forms.Label elevatorMaxValueLabel;
        private System.Windows.Forms.Label elevatorMinValueLabel;
        private System.Windows.Forms.Label elevatorUnitsValueLabel;
        private System.Windows.Forms.TextBox elevatorTextBox;
        private System.Windows.Forms.Label elevatorLabel;
        private System.Windows.Forms.Label maxLabel;
        private System.Windows.Forms.Label minLabel;
        private System.Windows.Forms.Label unitsLabel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    }
}

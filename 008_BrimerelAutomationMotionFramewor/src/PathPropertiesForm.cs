using System;
using System.ComponentModel;
using System.Drawing;

using System.Windows.Forms;

using Brimerel.Automation.Motion.Framework.MotionData;

namespace Brimerel.Automation.Motion.Framework.Forms.Controls
{
    /// <summary>
    /// Edits a path in a property grid through a PathWrapper on a deep clone. OK copies the
    /// clone's comment, match range, radius, flags, gripper requirement, location patterns and
    /// settings names back to the original.
    /// </summary>
    public class PathPropertiesForm : Form, IEditItemData
    {
        PathItem workingItem;
        PathWrapper wrapper;
        bool supportsStraightLine;

        public PathPropertiesForm(PathItem pathToEdit, bool supportsStraightLine, EventHandler<EventArgs> helpButtonHandler)
        {
            InitializeComponent();
            if (helpButtonHandler != null)
            {
                helpButton.Click += new EventHandler(helpButtonHandler);
                helpButton.Visible = true;
            }
            itemToEdit = pathToEdit;
            // The grid writes into this clone, so Cancel leaves the original item untouched.
            this.workingItem = (PathItem)pathToEdit.DeepClone();
            this.wrapper = new PathWrapper(this.workingItem);
            propertyGrid.SelectedObject = this.wrapper;
            this.supportsStraightLine = supportsStraightLine;
        }

        PathItem itemToEdit;
        /// <summary>
        /// Gets the path to edit.
        /// </summary>
        public Item ItemToEdit { get { return itemToEdit; } }

        bool itemModified;
        /// <summary>
        /// Gets a value indicating whether the changes were accepted.
        /// </summary>
        public bool ItemModified { get { return itemModified; } }

        /// <summary>
        /// Joins a wrapper's record message and the message of each of its properties that has one,
        /// one a line. The region and settings forms show theirs through it too.
        /// </summary>
        internal static string ErrorMessages(IDataErrorInfo wrapper)
        {
            string message = wrapper.Error;
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(wrapper))
            {
                if (!String.IsNullOrEmpty(wrapper[property.Name]))
                    message += Environment.NewLine + wrapper[property.Name];
            }
            return message;
        }

        /// <summary>
        /// The database refuses an invalid item, so OK then shows the wrapper's messages and keeps
        /// the form open.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            if (!workingItem.IsValid)
            {
                MessageBox.Show(this, ErrorMessages(wrapper), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            itemToEdit.Comment = workingItem.Comment;
            itemToEdit.Matches = workingItem.Matches;
            itemToEdit.CapsuleRadius = workingItem.CapsuleRadius;
            itemToEdit.StraightLine = workingItem.StraightLine;
            itemToEdit.RequiredGripperState = workingItem.RequiredGripperState;
            itemToEdit.LocationPatterns.Clear();
            foreach (string pattern in workingItem.LocationPatterns)
                itemToEdit.LocationPatterns.Add(pattern);
            itemToEdit.SettingsNames.Clear();
            foreach (string name in workingItem.SettingsNames)
                itemToEdit.SettingsNames.Add(name);

            itemModified = true;
            this.Close();
        }

        /// <summary>
        /// Without straight-line support in the kinematics the straight-line flag cannot be
        /// changed, so an edit of it is put back.
        /// </summary>
        private void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            if (!supportsStraightLine && e.ChangedItem.PropertyDescriptor.Name == "StraightLine")
            {
                workingItem.StraightLine = (bool)e.OldValue;
                propertyGrid.Refresh();
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private IContainer components = null;
        private PropertyGrid propertyGrid;
        private Button okButton;
        private Button cancelButton;
        private Button helpButton;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.propertyGrid = new PropertyGrid();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.helpButton = new Button();
            this.SuspendLayout();
            // 
            // propertyGrid
            // 
            this.propertyGrid.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.propertyGrid.Location = new Point(12, 12);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.PropertySort = PropertySort.NoSort;
            this.propertyGrid.Size = new Size(370, 250);
            this.propertyGrid.TabIndex = 0;
            this.propertyGrid.ToolbarVisible = false;
            this.propertyGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(this.propertyGrid_PropertyValueChanged);
            // 
            // okButton
            // 
            this.okButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.okButton.Location = new Point(232, 274);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(72, 24);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "&OK";
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(310, 274);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(72, 24);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            // 
            // helpButton
            // 
            this.helpButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.helpButton.Location = new Point(12, 274);
            this.helpButton.Name = "helpButton";
            this.helpButton.Size = new Size(72, 24);
            this.helpButton.TabIndex = 3;
            this.helpButton.TabStop = false;
            this.helpButton.Text = "Help";
            this.helpButton.UseVisualStyleBackColor = true;
            this.helpButton.Visible = false;
            // 
            // PathPropertiesForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(394, 310);
            this.Controls.Add(this.helpButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.propertyGrid);
            this.MinimumSize = new Size(300, 250);
            this.Name = "PathPropertiesForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Path Properties";
            this.ResumeLayout(false);
        }
    }
}

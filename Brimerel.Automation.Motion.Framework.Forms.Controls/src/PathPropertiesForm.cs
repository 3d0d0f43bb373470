using System;
using System.ComponentModel;

using System.Windows.Forms;

using Brimerel.Automation.Motion.Framework.MotionData;

namespace Brimerel.Automation.Motion.Framework.Forms.Controls
{
    /// <summary>
    /// Edits a path in a property grid through a PathWrapper on a deep clone. OK copies the
    /// clone's comment, match range, radius, flags, gripper requirement, location patterns and
    /// settings names back to the original.
    /// </summary>
    public class PathPropertiesForm : ItemPropertiesForm<PathItem>
    {
        PathWrapper wrapper;
        bool supportsStraightLine;

        public PathPropertiesForm(PathItem pathToEdit, bool supportsStraightLine, EventHandler<EventArgs> helpButtonHandler)
            : base(pathToEdit, "Path Properties", helpButtonHandler)
        {
            this.propertyGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(this.propertyGrid_PropertyValueChanged);
            this.wrapper = new PathWrapper(this.workingItem);
            propertyGrid.SelectedObject = this.wrapper;
            this.supportsStraightLine = supportsStraightLine;
        }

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
        protected override bool Accept()
        {
            if (!workingItem.IsValid)
            {
                MessageBox.Show(this, ErrorMessages(wrapper), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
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
            return true;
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
    }
}

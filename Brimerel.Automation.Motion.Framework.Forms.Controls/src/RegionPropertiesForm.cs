using System;

using System.Windows.Forms;

using Brimerel.Automation.Motion.Framework.MotionData;

namespace Brimerel.Automation.Motion.Framework.Forms.Controls
{
    /// <summary>
    /// Edits a region in a property grid through a RegionWrapper on a deep clone. OK copies the
    /// clone's comment, match range, radius, flags, gripper requirement, location patterns and
    /// settings name back to the original.
    /// </summary>
    public class RegionPropertiesForm : ItemPropertiesForm<RegionItem>
    {
        RegionWrapper wrapper;
        bool supportsStraightLine;

        public RegionPropertiesForm(RegionItem regionToEdit, bool supportsStraightLine, EventHandler<EventArgs> helpButtonHandler)
            : base(regionToEdit, "Region Properties", helpButtonHandler)
        {
            this.propertyGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(this.propertyGrid_PropertyValueChanged);
            this.wrapper = new RegionWrapper(this.workingItem);
            propertyGrid.SelectedObject = this.wrapper;
            this.supportsStraightLine = supportsStraightLine;
        }

        /// <summary>
        /// The database refuses an invalid item, so OK then shows the wrapper's messages and keeps
        /// the form open.
        /// </summary>
        protected override bool Accept()
        {
            if (!workingItem.IsValid)
            {
                MessageBox.Show(this, PathPropertiesForm.ErrorMessages(wrapper), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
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
            itemToEdit.SettingsName = workingItem.SettingsName;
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

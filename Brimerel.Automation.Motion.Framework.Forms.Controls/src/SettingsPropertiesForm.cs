using System;

using System.Windows.Forms;

using Brimerel.Automation.Motion.Framework.MotionData;

namespace Brimerel.Automation.Motion.Framework.Forms.Controls
{
    /// <summary>
    /// Edits a settings item in a property grid through a SettingsWrapper on a deep clone. OK
    /// copies the clone's comment and settings back to the original.
    /// </summary>
    public class SettingsPropertiesForm : ItemPropertiesForm<SettingsItem>
    {
        SettingsWrapper wrapper;

        public SettingsPropertiesForm(SettingsItem settingsToEdit, EventHandler<EventArgs> helpButtonHandler)
            : base(settingsToEdit, "Settings Properties", helpButtonHandler)
        {
            this.wrapper = new SettingsWrapper(this.workingItem);
            propertyGrid.SelectedObject = this.wrapper;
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
            itemToEdit.Settings = workingItem.Settings;
            return true;
        }
    }
}

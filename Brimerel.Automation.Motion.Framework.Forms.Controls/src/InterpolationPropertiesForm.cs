using System;

using System.Windows.Forms;

using Brimerel.Automation.Motion.Framework.MotionData;

namespace Brimerel.Automation.Motion.Framework.Forms.Controls
{
    /// <summary>
    /// Edits an interpolation rule in a property grid on a deep clone. OK copies the clone's
    /// comment, pattern, match range and stride back to the original.
    /// </summary>
    public class InterpolationPropertiesForm : ItemPropertiesForm<InterpolationItem>
    {
        public InterpolationPropertiesForm(InterpolationItem interpolationToEdit, EventHandler<EventArgs> helpButtonHandler)
            : base(interpolationToEdit, "Interpolation Properties", helpButtonHandler)
        {
            propertyGrid.SelectedObject = new View(this.workingItem);
        }

        /// <summary>
        /// The database refuses an invalid item, so OK then says what is wrong and keeps the form
        /// open.
        /// </summary>
        protected override bool Accept()
        {
            if (!workingItem.IsValid)
            {
                MessageBox.Show(this, "Invalid interpolation data: the pattern must be a valid interpolation pattern and the stride at least 1.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            itemToEdit.Comment = workingItem.Comment;
            itemToEdit.LocationPattern = workingItem.LocationPattern;
            itemToEdit.Matches = workingItem.Matches;
            itemToEdit.Stride = workingItem.Stride;
            return true;
        }

        /// <summary>
        /// The grid's view of the clone: its name read-only, the editable fields, and the match
        /// range as text.
        /// </summary>
        class View
        {
            InterpolationItem item;

            public View(InterpolationItem item)
            {
                this.item = item;
            }

            public string FullName { get { return item.FullName; } }

            public string Comment
            {
                get { return item.Comment; }
                set { item.Comment = value; }
            }

            public string LocationPattern
            {
                get { return item.LocationPattern; }
                set { item.LocationPattern = value; }
            }

            public string MatchesString
            {
                get { return item.Matches.ToString(); }
                set { item.Matches = new MatchList(value); }
            }

            public int Stride
            {
                get { return item.Stride; }
                set { item.Stride = value; }
            }
        }
    }
}

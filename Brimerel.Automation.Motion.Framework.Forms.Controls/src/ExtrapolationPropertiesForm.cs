using System;
using System.Collections.ObjectModel;

using System.Windows.Forms;

using Brimerel.Automation.Motion.Framework.MotionData;

namespace Brimerel.Automation.Motion.Framework.Forms.Controls
{
    /// <summary>
    /// Edits an extrapolation rule in a property grid on a deep clone. OK copies the clone's
    /// comment, patterns, match range, output flag and steps back to the original.
    /// </summary>
    public class ExtrapolationPropertiesForm : ItemPropertiesForm<ExtrapolationItem>
    {
        public ExtrapolationPropertiesForm(ExtrapolationItem extrapolationToEdit, EventHandler<EventArgs> helpButtonHandler)
            : base(extrapolationToEdit, "Extrapolation Properties", helpButtonHandler)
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
                MessageBox.Show(this, "Invalid extrapolation data: both patterns must be valid extrapolation patterns with the same number of wildcards.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            itemToEdit.Comment = workingItem.Comment;
            itemToEdit.InputPattern = workingItem.InputPattern;
            itemToEdit.OutputPattern = workingItem.OutputPattern;
            itemToEdit.Matches = workingItem.Matches;
            itemToEdit.OutputInvariant = workingItem.OutputInvariant;
            itemToEdit.Steps.Clear();
            foreach (ExtrapolationStep step in workingItem.Steps)
                itemToEdit.Steps.Add(step);
            return true;
        }

        /// <summary>
        /// The grid's view of the clone: its name read-only, the editable fields, the match range
        /// as text, and the steps through the grid's collection editor.
        /// </summary>
        class View
        {
            ExtrapolationItem item;

            public View(ExtrapolationItem item)
            {
                this.item = item;
            }

            public string FullName { get { return item.FullName; } }

            public string Comment
            {
                get { return item.Comment; }
                set { item.Comment = value; }
            }

            public string InputPattern
            {
                get { return item.InputPattern; }
                set { item.InputPattern = value; }
            }

            public string OutputPattern
            {
                get { return item.OutputPattern; }
                set { item.OutputPattern = value; }
            }

            public string MatchesString
            {
                get { return item.Matches.ToString(); }
                set { item.Matches = new MatchList(value); }
            }

            public bool OutputInvariant
            {
                get { return item.OutputInvariant; }
                set { item.OutputInvariant = value; }
            }

            public Collection<ExtrapolationStep> Steps { get { return item.Steps; } }
        }
    }
}

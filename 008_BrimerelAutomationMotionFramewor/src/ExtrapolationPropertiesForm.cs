using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;

using System.Windows.Forms;

using Brimerel.Automation.Motion.Framework.MotionData;

namespace Brimerel.Automation.Motion.Framework.Forms.Controls
{
    /// <summary>
    /// Edits an extrapolation rule in a property grid on a deep clone. OK copies the clone's
    /// comment, patterns, match range, output flag and steps back to the original.
    /// </summary>
    public class ExtrapolationPropertiesForm : Form, IEditItemData
    {
        ExtrapolationItem workingItem;

        public ExtrapolationPropertiesForm(ExtrapolationItem extrapolationToEdit, EventHandler<EventArgs> helpButtonHandler)
        {
            InitializeComponent();
            if (helpButtonHandler != null)
            {
                helpButton.Click += new EventHandler(helpButtonHandler);
                helpButton.Visible = true;
            }
            itemToEdit = extrapolationToEdit;
            // The grid writes into this clone, so Cancel leaves the original item untouched.
            this.workingItem = (ExtrapolationItem)extrapolationToEdit.DeepClone();
            propertyGrid.SelectedObject = new View(this.workingItem);
        }

        ExtrapolationItem itemToEdit;
        /// <summary>
        /// Gets the extrapolation to edit.
        /// </summary>
        public Item ItemToEdit { get { return itemToEdit; } }

        bool itemModified;
        /// <summary>
        /// Gets a value indicating whether the changes were accepted.
        /// </summary>
        public bool ItemModified { get { return itemModified; } }

        /// <summary>
        /// The database refuses an invalid item, so OK then says what is wrong and keeps the form
        /// open.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            if (!workingItem.IsValid)
            {
                MessageBox.Show(this, "Invalid extrapolation data: both patterns must be valid extrapolation patterns with the same number of wildcards.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            itemToEdit.Comment = workingItem.Comment;
            itemToEdit.InputPattern = workingItem.InputPattern;
            itemToEdit.OutputPattern = workingItem.OutputPattern;
            itemToEdit.Matches = workingItem.Matches;
            itemToEdit.OutputInvariant = workingItem.OutputInvariant;
            itemToEdit.Steps.Clear();
            foreach (ExtrapolationStep step in workingItem.Steps)
                itemToEdit.Steps.Add(step);

            itemModified = true;
            this.Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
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
            // ExtrapolationPropertiesForm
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
            this.Name = "ExtrapolationPropertiesForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Extrapolation Properties";
            this.ResumeLayout(false);
        }
    }
}

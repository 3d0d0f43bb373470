/*
 * Each subclass binds the grid to a view of workingItem in its own constructor, which runs after
 * this base constructor has made the clone. After the dialog closes the caller reads ItemModified
 * and ItemToEdit through IEditItemData. Only OK can set the flag, and only when the subclass's
 * Accept has validated the clone and copied its fields onto itemToEdit. Cancel, Escape or the
 * close box leave both the original and the flag unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using System.Windows.Forms;

using Brimerel.Automation.Motion.Framework.MotionData;

namespace Brimerel.Automation.Motion.Framework.Forms.Controls
{
    /// <summary>
    /// The layout and plumbing the item property forms share: a property grid on a deep clone of
    /// the item, OK, Cancel and an optional Help button. OK asks Accept to check the clone and copy
    /// it back, then marks the item modified and closes.
    /// </summary>
    public abstract class ItemPropertiesForm<T> : Form, IEditItemData where T : Item
    {
        /// <summary>
        /// The deep clone the grid edits; it is set before any subclass constructor body runs, so
        /// subclasses can bind to it there.
        /// </summary>
        protected T workingItem;

        protected ItemPropertiesForm(T itemToEdit, string text, EventHandler<EventArgs> helpButtonHandler)
        {
            InitializeComponent();
            // Takes the runtime type's name, so each derived form gets its own Name.
            this.Name = GetType().Name;
            this.Text = text;
            if (helpButtonHandler != null)
            {
                // The Help button starts hidden in InitializeComponent and appears only when a
                // handler is supplied.
                helpButton.Click += new EventHandler(helpButtonHandler);
                helpButton.Visible = true;
            }
            this.itemToEdit = itemToEdit;
            // The grid writes into this clone, so Cancel leaves the original item untouched.
            this.workingItem = (T)itemToEdit.DeepClone();
        }

        protected T itemToEdit;
        /// <summary>
        /// Gets the item to edit.
        /// </summary>
        public Item ItemToEdit { get { return itemToEdit; } }

        /// <summary>
        /// Stays false until an Accept call returns true.
        /// </summary>
        bool itemModified;
        /// <summary>
        /// Gets a value indicating whether the changes were accepted.
        /// </summary>
        public bool ItemModified { get { return itemModified; } }

        /// <summary>
        /// Checks the clone and copies it back to the item; false keeps the form open.
        /// </summary>
        protected abstract bool Accept();

        private void okButton_Click(object sender, EventArgs e)
        {
            // A false result leaves the form open with the flag unchanged, so the user can correct
            // the grid and press OK again.
            if (!Accept())
                return;

            itemModified = true;
            this.Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private IContainer components = null;
        protected PropertyGrid propertyGrid;
        protected Button okButton;
        protected Button cancelButton;
        protected Button helpButton;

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
            // ItemPropertiesForm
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
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}

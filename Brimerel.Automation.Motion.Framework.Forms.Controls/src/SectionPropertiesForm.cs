/*
 * Dialog form for editing one section's properties: its comment, handler name and enabled flag,
 * with the name shown read-only. The constructor fills the handler list from DBConfiguration, then
 * loads the given SectionInfo into the controls. On OK the control values are copied into the
 * working info, which becomes SectionInfo with SectionInfoModified set to true. Cancel only closes
 * the form. The help button appears only when a handler for it is passed in.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using System.Windows.Forms;

using Brimerel.Automation.Motion.Framework.MotionData;

namespace Brimerel.Automation.Motion.Framework.Forms.Controls
{
    public class SectionPropertiesForm : Form
    {
        private SectionInfo sectionInfo;
        /// <summary>
        /// Set only by the OK path, so it stays false after Cancel, Escape or closing the window.
        /// </summary>
        private bool sectionInfoModified;
        private SectionInfo workingSectionInfo;

        /// <summary>
        /// Gets or sets the section info.
        /// </summary>
        /// <value>The section info.</value>
        public SectionInfo SectionInfo
        {
            get { return this.sectionInfo; }
            set
            {
                this.sectionInfo = value;

            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [section info modified].
        /// </summary>
        /// <value><c>true</c> if [section info modified]; otherwise, <c>false</c>.</value>
        public bool SectionInfoModified
        {
            get { return this.sectionInfoModified; }
            set
            {
                this.sectionInfoModified = value;

            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SectionPropertiesForm"/> class.
        /// </summary>
        /// <param name="sectionInfo">The section info.</param>
        /// <param name="helpButtonHandler">The help button handler.</param>
        public SectionPropertiesForm(SectionInfo sectionInfo, EventHandler<EventArgs> helpButtonHandler)
        {
            InitializeComponent();

            // The help button starts hidden and is shown only when a handler is supplied, which is
            // then attached to its Click event.
            if (helpButtonHandler != null)
            {
                helpButton.Click += new EventHandler(helpButtonHandler);
                helpButton.Visible = true;
            }

            // The list is filled before Text is set below, because the drop-down-list style can
            // only show a name that is among its items.
            this.handlerCombo.Items.Clear();
            foreach (string name in DBConfiguration.SectionHandlerNames())
            {
                this.handlerCombo.Items.Add(name);
            }

            this.SectionInfo = sectionInfo;
            this.workingSectionInfo = sectionInfo;
            // The name is only displayed and is never written back on OK; comment, handler and
            // enabled state are the editable values.
            this.nameBox.Text = this.workingSectionInfo.Name;
            this.commentBox.Text = this.workingSectionInfo.Comment;
            this.handlerCombo.Text = this.workingSectionInfo.HandlerName;
            this.enabledBox.Checked = this.workingSectionInfo.Enabled;
        }

        static bool infoIsValid(SectionInfo i)
        {
            return true;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Copies the controls into the working info. If infoIsValid accepts it, the info is
        /// published as SectionInfo, marked modified, and the form closes.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            this.workingSectionInfo.Comment = this.commentBox.Text;
            this.workingSectionInfo.HandlerName = this.handlerCombo.Text;
            this.workingSectionInfo.Enabled = this.enabledBox.Checked;

            if (infoIsValid(this.workingSectionInfo))
            {
                this.SectionInfo = this.workingSectionInfo;
                this.SectionInfoModified = true;
                this.Close();
            }
        }

        private IContainer components = null;
        private Button cancelButton;
        private Button okButton;
        private Label label1;
        private TextBox nameBox;
        private TextBox commentBox;
        private Label label2;
        private CheckBox enabledBox;
        private Label label3;
        private ComboBox handlerCombo;
        private Button helpButton;

        /// <summary>
        /// Components are released only when disposing explicitly, not on the finalizer path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// OK and Cancel carry DialogResult values and are the form's Accept and Cancel buttons, so
        /// Enter and Escape trigger them.
        /// </summary>
        private void InitializeComponent()
        {
            this.cancelButton = new Button();
            this.okButton = new Button();
            this.label1 = new Label();
            this.nameBox = new TextBox();
            this.commentBox = new TextBox();
            this.label2 = new Label();
            this.enabledBox = new CheckBox();
            this.label3 = new Label();
            this.handlerCombo = new ComboBox();
            this.helpButton = new Button();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(284, 190);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(72, 24);
            this.cancelButton.TabIndex = 9;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            this.okButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(206, 191);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(72, 24);
            this.okButton.TabIndex = 8;
            this.okButton.Text = "&Ok";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new Size(77, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Section Name:";
            // 
            // nameBox
            // 
            this.nameBox.Location = new Point(95, 12);
            this.nameBox.Name = "nameBox";
            this.nameBox.ReadOnly = true;
            this.nameBox.Size = new Size(260, 20);
            this.nameBox.TabIndex = 1;
            this.nameBox.TabStop = false;
            // 
            // commentBox
            // 
            this.commentBox.Location = new Point(95, 38);
            this.commentBox.Multiline = true;
            this.commentBox.Name = "commentBox";
            this.commentBox.Size = new Size(260, 96);
            this.commentBox.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(12, 41);
            this.label2.Name = "label2";
            this.label2.Size = new Size(54, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Comment:";
            // 
            // enabledBox
            // 
            this.enabledBox.AutoSize = true;
            this.enabledBox.Location = new Point(95, 167);
            this.enabledBox.Name = "enabledBox";
            this.enabledBox.Size = new Size(255, 17);
            this.enabledBox.TabIndex = 6;
            this.enabledBox.Text = "The mover may move to locations in this section.";
            this.enabledBox.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(12, 143);
            this.label3.Name = "label3";
            this.label3.Size = new Size(47, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Handler:";
            // 
            // handlerCombo
            // 
            this.handlerCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.handlerCombo.FormattingEnabled = true;
            this.handlerCombo.Location = new Point(95, 140);
            this.handlerCombo.Name = "handlerCombo";
            this.handlerCombo.Size = new Size(142, 21);
            this.handlerCombo.TabIndex = 5;
            // 
            // helpButton
            // 
            this.helpButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.helpButton.Location = new Point(12, 191);
            this.helpButton.Name = "helpButton";
            this.helpButton.Size = new Size(72, 24);
            this.helpButton.TabIndex = 7;
            this.helpButton.TabStop = false;
            this.helpButton.Text = "Help";
            this.helpButton.UseVisualStyleBackColor = true;
            this.helpButton.Visible = false;
            // 
            // SectionPropertiesForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(368, 227);
            this.Controls.Add(this.helpButton);
            this.Controls.Add(this.handlerCombo);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.enabledBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.commentBox);
            this.Controls.Add(this.nameBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "SectionPropertiesForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Section Properties";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

using System;
using System.Windows.Forms;


namespace Brimerel.Automation.Motion.Framework.Forms.Controls
{
    public partial class SimplifiedDBEditor
    {
        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// Set to <see langword="true"/> to release both managed and unmanaged resources;
        /// <see langword="false"/> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                selectedFont.Dispose();
                normalFont.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes the components.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimplifiedDBEditor));
            this.dbView = new System.Windows.Forms.ListView();
            this.devicesGroup = new System.Windows.Forms.GroupBox();
            this.deleteButton = new System.Windows.Forms.Button();
            this.buttonImages = new System.Windows.Forms.ImageList(this.components);
            this.renameButton = new System.Windows.Forms.Button();
            this.addButton = new System.Windows.Forms.Button();
            this.dbStateLabel = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.devicesGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // dbView
            // 
            this.dbView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dbView.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dbView.HideSelection = false;
            this.dbView.Location = new System.Drawing.Point(6, 19);
            this.dbView.MultiSelect = false;
            this.dbView.Name = "dbView";
            this.dbView.Size = new System.Drawing.Size(185, 372);
            this.dbView.TabIndex = 0;
            this.dbView.TileSize = new System.Drawing.Size(160, 72);
            this.dbView.UseCompatibleStateImageBehavior = false;
            this.dbView.View = System.Windows.Forms.View.Tile;
            this.dbView.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.dbView_AfterLabelEdit);
            this.dbView.SelectedIndexChanged += new System.EventHandler(this.dbView_SelectedIndexChanged);
            // 
            // devicesGroup
            // 
            this.devicesGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.devicesGroup.Controls.Add(this.deleteButton);
            this.devicesGroup.Controls.Add(this.renameButton);
            this.devicesGroup.Controls.Add(this.addButton);
            this.devicesGroup.Controls.Add(this.dbStateLabel);
            this.devicesGroup.Controls.Add(this.dbView);
            this.devicesGroup.Location = new System.Drawing.Point(0, 0);
            this.devicesGroup.Name = "devicesGroup";
            this.devicesGroup.Size = new System.Drawing.Size(197, 428);
            this.devicesGroup.TabIndex = 0;
            this.devicesGroup.TabStop = false;
            this.devicesGroup.Text = "Devices";
            // 
            // deleteButton
            // 
            this.deleteButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.deleteButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.deleteButton.ImageKey = "Delete";
            this.deleteButton.ImageList = this.buttonImages;
            this.deleteButton.Location = new System.Drawing.Point(68, 397);
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Size = new System.Drawing.Size(25, 25);
            this.deleteButton.TabIndex = 3;
            this.toolTip.SetToolTip(this.deleteButton, "Delete device");
            this.deleteButton.UseVisualStyleBackColor = true;
            this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            // 
            // buttonImages
            // 
            this.buttonImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("buttonImages.ImageStream")));
            this.buttonImages.TransparentColor = System.Drawing.Color.Transparent;
            this.buttonImages.Images.SetKeyName(0, "Add");
            this.buttonImages.Images.SetKeyName(1, "Delete");
            this.buttonImages.Images.SetKeyName(2, "Rename");
            // 
            // renameButton
            // 
            this.renameButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.renameButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.renameButton.ImageKey = "Rename";
            this.renameButton.ImageList = this.buttonImages;
            this.renameButton.Location = new System.Drawing.Point(37, 397);
            this.renameButton.Name = "renameButton";
            this.renameButton.Size = new System.Drawing.Size(25, 25);
            this.renameButton.TabIndex = 2;
            this.toolTip.SetToolTip(this.renameButton, "Rename device");
            this.renameButton.UseVisualStyleBackColor = true;
            this.renameButton.Click += new System.EventHandler(this.renameButton_Click);
            // 
            // addButton
            // 
            this.addButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.addButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.addButton.ImageKey = "Add";
            this.addButton.ImageList = this.buttonImages;
            this.addButton.Location = new System.Drawing.Point(6, 397);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(25, 25);
            this.addButton.TabIndex = 1;
            this.toolTip.SetToolTip(this.addButton, "Add new device");
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // dbStateLabel
            // 
            this.dbStateLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.dbStateLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dbStateLabel.ForeColor = System.Drawing.Color.Coral;
            this.dbStateLabel.Location = new System.Drawing.Point(109, 394);
            this.dbStateLabel.Name = "dbStateLabel";
            this.dbStateLabel.Size = new System.Drawing.Size(82, 31);
            this.dbStateLabel.TabIndex = 4;
            this.dbStateLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // SimplifiedDBEditor
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.devicesGroup);
            this.Name = "SimplifiedDBEditor";
            this.Size = new System.Drawing.Size(197, 428);
            this.devicesGroup.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.ListView dbView;
        private System.Windows.Forms.GroupBox devicesGroup;
        private System.Windows.Forms.Label dbStateLabel;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.ImageList buttonImages;
        private System.Windows.Forms.Button deleteButton;
        private System.Windows.Forms.Button renameButton;
        private System.Windows.Forms.ToolTip toolTip;
    }
}

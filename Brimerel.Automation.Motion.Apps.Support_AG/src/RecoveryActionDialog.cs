/*
 * Shows a modal, always-on-top prompt with up to five action buttons and returns the action behind
 * the clicked one. The static ShowDialog builds the form. The constructor first packs the five
 * option/action pairs into two parallel lists and shifts the default index to match. It then
 * builds the controls, hides unused bottom buttons, shrinks the form and focuses the default. Each
 * button's click stores the action at its packed index and closes the form, and the closing
 * handler refuses to close while the stored action is NoOption.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Media;
using System.Windows.Forms;

namespace Brimerel.Automation.Motion.Apps.Support_AG
{
    /// <summary>
    /// Modal prompt that maps up to five labelled buttons to recovery actions. Slots whose action
    /// is NoOption are dropped, and the rest move up.
    /// </summary>
    public class RecoveryActionDialog : Form
    {
        /// <summary>
        /// Chosen action, read by ShowDialog after the modal loop ends.
        /// </summary>
        RecoveryAction retVal;
        /// <summary>
        /// Parallel to options: index i holds the action for the i-th visible button.
        /// </summary>
        List<RecoveryAction> actions;
        List<string> options;
        /// <summary>
        /// Index of the button to focus, counted among kept slots rather than among the five
        /// parameters.
        /// </summary>
        int defaultOption;

        public static RecoveryAction ShowDialog(string title, string description,
            string option0, RecoveryAction action0,
            string option1, RecoveryAction action1,
            string option2, RecoveryAction action2,
            string option3, RecoveryAction action3,
            string option4, RecoveryAction action4,
            int defaultOption)
        {
            RecoveryActionDialog dlg = new RecoveryActionDialog(title, description,
                option0, action0,
                option1, action1,
                option2, action2,
                option3, action3,
                option4, action4, 
                defaultOption);
            dlg.TopMost = true;
            // Blocks until the form closes, which the closing handler allows only once a button
            // click has set retVal.
            dlg.ShowDialog();
            return dlg.retVal;
        }

        /// <summary>
        /// Slots are compacted, so with action1 NoOption, option2 becomes the second button. A
        /// skipped slot below the default shifts the default down one, so 3 becomes 2.
        /// </summary>
        private void AddOptionAndAction(string option, RecoveryAction action, int n)
        { 
            // If the default slot is itself NoOption, the default is not shifted, so default 1
            // with action1 skipped focuses the button that came from option2.
            if (action != RecoveryAction.NoOption)
            { 
                options.Add(option);
                actions.Add(action);
            } 
            else
            {
                // adjust the default option to be relative to the actual number of options added
                if (defaultOption > n) defaultOption--;
            }
        }

        private RecoveryActionDialog(string title, string description,
            string option0, RecoveryAction action0,
            string option1, RecoveryAction action1,
            string option2, RecoveryAction action2,
            string option3, RecoveryAction action3,
            string option4, RecoveryAction action4,
            int defaultOption)
        {
            actions = new List<RecoveryAction>();
            options = new List<string>();

            // Must be set before the AddOptionAndAction calls, which adjust it as slots are
            // dropped.
            this.defaultOption = defaultOption;
            AddOptionAndAction(option0, action0, 0);
            AddOptionAndAction(option1, action1, 1);
            AddOptionAndAction(option2, action2, 2);
            AddOptionAndAction(option3, action3, 3);
            AddOptionAndAction(option4, action4, 4);

            // Runs after the lists are filled and before the visibility code, which needs the
            // buttons to exist.
            InitializeComponent();

            SuspendLayout();
            Text = title;
            DescriptionBox.Text = description;

            // The checks run from the bottom button up, so the last hidden button sets the final
            // Height. With three actions, Height becomes 343+60+36=439, then 277+60+36=373,
            // leaving Option2 as the bottom button with a 36 px margin.
            if (actions.Count < 5)
            { 
                Option4.Visible = false;
                Height = Option3.Location.Y + Option3.Height + 36;
            } 
            else
            { 
                Option4.Text = options[4];
            }

            if (actions.Count < 4)
            { 
                Option3.Visible = false;
                Height = Option2.Location.Y + Option2.Height + 36;
            }
            else
            { 
                Option3.Text = options[3];
            }

            if (actions.Count < 3)
            { 
                Option2.Visible = false;
                Height = Option1.Location.Y + Option1.Height + 36;
            }
            else
            { 
                Option2.Text = options[2];
            }
                
            if (actions.Count < 2)
            { 
                Option1.Visible = false;
                Height = Option0.Location.Y + Option0.Height + 36;
            }
            else
            { 
                Option1.Text = options[1];
            }
                
            // Needs at least one kept action, because with all five NoOption, options is empty and
            // this indexing throws.
            Option0.Text = options[0];

            // A value outside 0 to 4 matches no case, so no button is selected.
            switch (this.defaultOption)
            { 
                case 0: Option0.Select(); break;
                case 1: Option1.Select(); break;
                case 2: Option2.Select(); break;
                case 3: Option3.Select(); break;
                case 4: Option4.Select(); break;
            }

            ResumeLayout();
            SystemSounds.Hand.Play();
        }

        private void Option0_Click(object sender, EventArgs e)
        {
            // Index i reaches the i-th kept action, and only visible buttons can be clicked, so
            // the index is within actions.
            retVal = actions[0];
            Close();
        }

        private void Option1_Click(object sender, EventArgs e)
        {
            retVal = actions[1];
            Close();
        }

        private void Option2_Click(object sender, EventArgs e)
        {
            retVal = actions[2];
            Close();
        }

        private void Option3_Click(object sender, EventArgs e)
        {
            retVal = actions[3];
            Close();
        }

        private void Option4_Click(object sender, EventArgs e)
        {
            retVal = actions[4];
            Close();
        }

        private void RecoveryActionDialog_FormClosing(Object sender, FormClosingEventArgs e)
        {
            // Blocks every close path, including the title-bar button, until a button has stored a
            // choice. Stored actions are never NoOption.
            if (retVal == RecoveryAction.NoOption)
            {
                e.Cancel = true;
            }
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Stacks the buttons 66 px apart from y 145, each 60 px tall, under a read-only
        /// description box that is left out of the tab order.
        /// </summary>
        private void InitializeComponent()
        {
            Option0 = new Button();
            Option1 = new Button();
            Option2 = new Button();
            Option3 = new Button();
            DescriptionBox = new TextBox();
            Option4 = new Button();
            SuspendLayout();

            Option0.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            Option0.Location = new Point(12, 145);
            Option0.Name = "Option0";
            Option0.Size = new Size(450, 60);
            Option0.TabIndex = 1;
            Option0.Text = "Option 0";
            Option0.UseVisualStyleBackColor = true;
            Option0.Click += new System.EventHandler(Option0_Click);

            Option1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            Option1.Location = new Point(12, 211);
            Option1.Name = "Option1";
            Option1.Size = new Size(450, 60);
            Option1.TabIndex = 2;
            Option1.Text = "Option 1";
            Option1.UseVisualStyleBackColor = true;
            Option1.Click += new System.EventHandler(Option1_Click);

            Option2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            Option2.Location = new Point(12, 277);
            Option2.Name = "Option2";
            Option2.Size = new Size(450, 60);
            Option2.TabIndex = 3;
            Option2.Text = "Option 2";
            Option2.UseVisualStyleBackColor = true;
            Option2.Click += new System.EventHandler(Option2_Click);

            Option3.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            Option3.Location = new Point(12, 343);
            Option3.Name = "Option3";
            Option3.Size = new Size(450, 60);
            Option3.TabIndex = 4;
            Option3.Text = "Option 3";
            Option3.UseVisualStyleBackColor = true;
            Option3.Click += new System.EventHandler(Option3_Click);

            DescriptionBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            DescriptionBox.Location = new Point(12, 12);
            DescriptionBox.Multiline = true;
            DescriptionBox.Name = "DescriptionBox";
            DescriptionBox.ReadOnly = true;
            DescriptionBox.Size = new Size(450, 127);
            DescriptionBox.TabIndex = 0;
            DescriptionBox.TabStop = false;

            Option4.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            Option4.Location = new Point(12, 409);
            Option4.Name = "Option4";
            Option4.Size = new Size(450, 60);
            Option4.TabIndex = 5;
            Option4.Text = "Option 4";
            Option4.UseVisualStyleBackColor = true;
            Option4.Click += new System.EventHandler(Option4_Click);

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(474, 481);
            Controls.Add(Option4);
            Controls.Add(DescriptionBox);
            Controls.Add(Option3);
            Controls.Add(Option2);
            Controls.Add(Option1);
            Controls.Add(Option0);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "RecoveryActionDialog";
            Text = "RecoveryActionForm";
            FormClosing += new FormClosingEventHandler(RecoveryActionDialog_FormClosing);
            ResumeLayout(false);
            PerformLayout();
        }

        private Button Option0;
        private Button Option1;
        private Button Option2;
        private Button Option3;
        private TextBox DescriptionBox;
        private Button Option4;
    }
}

/*
 * Shows the sections of a motion database as list tiles and lets the user select, delete and
 * rename them; adding is left to whoever handles AddButtonClicked. OpenDatabase stores the
 * database and platform configuration, and RefreshDatabase then rebuilds the list from them. Each
 * item's Tag holds the real section name, while its text may show DefaultSectionName in place of
 * the default section. Selection changes restyle items, update the button enables and raise
 * SelectedSectionChanged. Delete and rename go through MotionDBEditor using
 * AutoFixSectionReferences, and every change ends by updating the status label from the database's
 * Modified state.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using Brimerel.Automation.Motion.Framework.MotionData;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

namespace Brimerel.Automation.Motion.Framework.Forms.Controls
{
    public partial class SimplifiedDBEditor : UserControl
    {
        #region Private data members
        /// <summary>
        /// Set by OpenDatabase and cleared by CloseDatabase; null means no database is open, which
        /// makes UpdateEnables disable every button and RefreshDatabase return early.
        /// </summary>
        private IDatabase motionDatabase;
        private IPlatformConfiguration moverConfiguration;
        /// <summary>
        /// Passed unchanged to MotionDBEditor on every delete and rename; defaults to true.
        /// </summary>
        private bool autoFixSectionReferences = true;
        /// <summary>
        /// The item currently drawn in the selected style, kept so the handler can restore the
        /// previous item's normal style, because dbView.SelectedItems already holds only the new
        /// selection when the handler runs.
        /// </summary>
        private ListViewItem SelectedItem = null;
        /// <summary>
        /// Holds the Tag (real section name) of the selected item, or "" when nothing is selected;
        /// UpdateEnables reads it to decide whether delete and rename are allowed.
        /// </summary>
        private string selectedSectionName;

        private Color normalColor = Color.Gray;
        private Color selectedColor = Color.Black;

        /// <summary>
        /// normalFont is the list view's own font captured in the constructor, and selectedFont is
        /// a bold font derived from it; the designer's Dispose releases both.
        /// </summary>
        private Font normalFont;
        private Font selectedFont;
        #endregion

        #region Public Properties

        [Browsable(false)]
        /// <summary>
        /// Returns the <see cref="IDatabase"/> instance for the currently open database.
        /// </summary>
        public IDatabase MotionDatabase
        {
            get { return motionDatabase; }
        }

        [Browsable(false)]
        /// <summary>
        /// Returns the <see cref="IPlatformConfiguration"/> instance for IMotionPlatform1 associated with the currently open database.
        /// </summary>
        public IPlatformConfiguration MoverConfiguration
        {
            get { return moverConfiguration; }
        }

        [Category("Appearance"),
        Browsable(true),
        Description("This property sets the title displayed at the top of the control."),
        DefaultValue("Devices")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        /// <summary>
        /// The title displayed at the top of the control. Defaults to Devices.
        /// </summary>
        public string Title
        {
            // Stores nothing itself; reads and writes the group box caption directly.
            get { return devicesGroup.Text; }
            set { devicesGroup.Text = value; }
        }

        [Category("Behavior"),
        Browsable(true),
        Description("This enables renaming all references to a section when the section is renamed."),
        DefaultValue(true)]
        /// <summary>
        /// This property enables or disables the behavior of renaming all system references to a
        /// section when that section is renamed.
        /// </summary>
        public bool AutoFixSectionReferences
        {
            get { return autoFixSectionReferences; }
            set { autoFixSectionReferences = value; }
        }


        [Browsable(false)]
        /// <summary>
        /// The list of images to use for the section entries.
        /// </summary>
        public ImageList Images
        {
            // Items are given the image key of the section's icon name plus "-Section", for
            // example "Default-Section" for a section with no IconName, so this list needs images
            // under those keys.
            get { return dbView.LargeImageList; }
            set { dbView.LargeImageList = value; }
        }

        /// <summary>
        /// Display text only: it replaces the default section's shown text, while the item's Tag
        /// still holds DBConfiguration.DefaultSectionName; null or empty keeps the real name.
        /// </summary>
        string defaultSectionName;
        [Browsable(false)]
        /// <summary>
        /// The string to display for the default section so that it has a more
        /// friendly user view.
        /// </summary>
        public string DefaultSectionName
        {
            get { return defaultSectionName; }
            set { defaultSectionName = value; }
        }

        [Browsable(false)]
        /// <summary>
        /// Returns the name of the currently selected section.
        /// </summary>
        public string SelectedSectionName
        {
            get { return selectedSectionName; }
            // Written only by the selection handler and after a successful rename.
            private set { selectedSectionName = value; }
        }
        #endregion

        #region Public Events

        EventHandler<EventArgs> selectedSectionChanged;
        [Description("The event fires when the selected section changes."),
         Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        /// <summary>
        /// Event handler for the SelectedSectionChanged event.
        /// </summary>
        public event EventHandler<EventArgs> SelectedSectionChanged
        {
            // Subscribing and unsubscribing lock on the control instance, so concurrent changes to
            // the handler list are serialized.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { selectedSectionChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { selectedSectionChanged -= value; }
        }
        /// <summary>
        /// Copies the delegate to a local before the null check, so an unsubscribe between the
        /// check and the call cannot leave a null to invoke.
        /// </summary>
        void OnSelectedSectionChanged(EventArgs e)
        {
            EventHandler<EventArgs> handlers = selectedSectionChanged;
            if (handlers != null)
                handlers(this, e);
        }

        EventHandler<EventArgs> addButtonClicked;
        [Description("The event fires when the Add ('+') button is clicked."),
         Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        /// <summary>
        /// Event handler for the AddButtonClicked event.
        /// </summary>
        public event EventHandler<EventArgs> AddButtonClicked
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { addButtonClicked += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { addButtonClicked -= value; }
        }
        /// <summary>
        /// Raised by the add button; the control creates no section itself, so a subscriber must
        /// add it and call RefreshDatabase to show it.
        /// </summary>
        void OnAddButtonClicked(EventArgs e)
        {
            EventHandler<EventArgs> handlers = addButtonClicked;
            if (handlers != null)
                handlers(this, e);
        }

        #endregion

        #region Construction and Destruction.

        /// <summary>
        /// Initializes a new instance of the SimplifiedDBEditor class.
        /// </summary>
        public SimplifiedDBEditor()
        {
            // Required designer variable initialization.
            InitializeComponent();

            // Save reference to the "Normal" font.
            normalFont = dbView.Font;

            // Create the "Selected" font by deriving it from the normal one using the Bold style.
            selectedFont = new Font(normalFont, FontStyle.Bold);
            // No database is open yet, so this disables all three buttons.
            UpdateEnables();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Opens the database for editing.
        /// </summary>
        public void OpenDatabase(IDatabase database,
            IPlatformConfiguration configuration)
        {
            // Both values are stored without checks; if either is null, RefreshDatabase loads
            // nothing, while UpdateEnables still looks only at the database.
            motionDatabase = database;
            moverConfiguration = configuration;

            RefreshDatabase();

            UpdateEnables();
        }

        /// <summary>
        /// Closes the database.
        /// </summary>
        public void CloseDatabase()
        {
            motionDatabase = null;
            moverConfiguration = null;
            dbView.Items.Clear();

            UpdateEnables();
            // With the database now null, this clears the status label.
            ReportDBModifiedState();
        }

        /// <summary>
        /// Refreshes the database, generally needed after an external update to the database.
        /// </summary>
        /// <remarks>
        /// Only necessary if the database is edited through a second route.
        /// </remarks>
        public void RefreshDatabase()
        {
            // Both the database and the configuration must be present before the list is touched.
            if ((MotionDatabase == null) || (MoverConfiguration == null))
                return;

            /* Display status to user */
            ReportDBState("Refreshing...", false);

            /* Grab data and refresh list */
            dbView.BeginUpdate();

            // Record what was selected so we can reselect it.
            string temporarySelection;
            // When nothing is selected, the default section becomes the item to reselect, so the
            // first refresh after opening selects it.
            if (0 != dbView.SelectedItems.Count)
                temporarySelection = (string)dbView.SelectedItems[0].Tag;
            else
                temporarySelection = DBConfiguration.DefaultSectionName;

            dbView.Items.Clear();

            try
            {
                List<string> sectionNames = new List<string>();
                // Collects every name but the default one so it can be placed first: for sections
                // "Z", default and "A" the order becomes default, "A", "Z". The default name is
                // inserted even if the info list lacks it.
                foreach (SectionInfo sectionInfo in motionDatabase.GetSectionInfoList())
                {
                    if (sectionInfo.Name != DBConfiguration.DefaultSectionName)
                        sectionNames.Add(sectionInfo.Name);
                }
                sectionNames.Sort();
                sectionNames.Insert(0, DBConfiguration.DefaultSectionName);

                foreach (string sectionName in sectionNames)
                {
                    SectionInfo sectionInfo = motionDatabase.GetSectionInfo(sectionName);
                    // Sections marked Temporary are skipped and never appear in the list.
                    if (sectionInfo.Temporary)
                        continue;

                    string imageName = "Default";
                    string deviceName = sectionInfo.Name;
                    if ((sectionName == DBConfiguration.DefaultSectionName)
                        && !string.IsNullOrEmpty(DefaultSectionName))
                    {
                        deviceName = DefaultSectionName;
                    }
                    if (!String.IsNullOrEmpty(sectionInfo.IconName))
                        imageName = sectionInfo.IconName;

                    // The second argument is an image key looked up in the LargeImageList set
                    // through Images.
                    ListViewItem listItem = new ListViewItem(deviceName, imageName + "-Section");
                    listItem.Font = normalFont;
                    listItem.ForeColor = normalColor;
                    // Reselection, SelectSection and rename all compare against this Tag, not the
                    // displayed text.
                    listItem.Tag = sectionInfo.Name;
                    dbView.Items.Add(listItem);
                }
            }
            catch
            {
                // On any failure the list is left empty, EndUpdate is still called so the view
                // does not stay suspended, the status is refreshed, and the exception is rethrown
                // to the caller.
                dbView.Items.Clear();
                dbView.EndUpdate();
                ReportDBModifiedState();
                throw;
            }

            // Try to reselect a selected definition.
            foreach (ListViewItem item in dbView.Items)
            {
                // Setting Selected triggers dbView_SelectedIndexChanged, which applies the bold
                // style and raises SelectedSectionChanged.
                if ((string)item.Tag == temporarySelection)
                {
                    item.Selected = true;
                    // Gives the list view focus so the restored selection is shown.
                    dbView.Select();
                    break;
                }
            }
            dbView.EndUpdate();
            ReportDBModifiedState();
        }

        /// <summary>
        /// Selects a named section.
        /// </summary>
        /// <param name="sectionName">
        /// The section, by name, to be selected.
        /// </param>
        /// <returns>
        /// Returns true if the section name was valid (and the section was selected),
        /// false otherwise.
        /// </returns>
        public bool SelectSection(string sectionName)
        {
            // An empty string is rejected with the same ArgumentNullException as null.
            if (string.IsNullOrEmpty(sectionName))
                throw new ArgumentNullException("sectionName");

            foreach (ListViewItem item in dbView.Items)
            {
                // Matches on the Tag, so callers pass the real section name; it returns false for
                // names not listed, including temporary sections.
                if ((string)item.Tag == sectionName)
                {
                    item.Selected = true;
                    dbView.Select();
                    return true;
                }
            }
            return false;
        }
        #endregion


        #region Private Methods
        /// <summary>
        /// Takes a user string and reports it in the database status view.
        /// </summary>
        /// <param name="statusString">The string to display in the status area.</param>
        /// <param name="highlight">Indicates if the string is highlighted (e.g. to indicate a changed database).</param>
        private void ReportDBState(string statusString, bool highlight)
        {
            dbStateLabel.Text = statusString;

            // Coral marks an unsaved change, as with "DB Modified"; other messages such as
            // "Refreshing..." are shown in black.
            if (highlight)
                dbStateLabel.ForeColor = Color.Coral;
            else
                dbStateLabel.ForeColor = Color.Black;
        }

        /// <summary>
        /// Reports the database modified state in the database status field.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void ReportDBModifiedState()
        {
            // Modified() is queried afresh on every call, so each change is followed by a call
            // here.
            if ((MotionDatabase != null) && (MotionDatabase.Modified()))
                ReportDBState("DB Modified", true);
            else
                ReportDBState("", false);
        }
        #endregion

        #region Event Handlers

        private void UpdateEnables()
        {
            if (motionDatabase == null)
            {
                addButton.Enabled = false;
                deleteButton.Enabled = false;
                renameButton.Enabled = false;
            }
            else
            {
                addButton.Enabled = true;
                // The default section can never be deleted or renamed, and neither can anything
                // when no item is selected.
                if ((string.IsNullOrEmpty(SelectedSectionName)) || (SelectedSectionName == DBConfiguration.DefaultSectionName))
                {
                    deleteButton.Enabled = false;
                    renameButton.Enabled = false;
                }
                else
                {
                    deleteButton.Enabled = true;
                    renameButton.Enabled = true;
                }
            }
        }
        private void dbView_SelectedIndexChanged(object sender, EventArgs e)
        {
            ListViewItem previousItem = SelectedItem;
            if (dbView.SelectedItems.Count == 0)
            {
                SelectedItem = null;
                SelectedSectionName = "";
            }
            else
            {
                SelectedItem = dbView.SelectedItems[0];
                SelectedSectionName = (string)SelectedItem.Tag;
            }
            // Only a real change of item moves the styling, so a repeated event for the same item
            // does no restyling.
            if (SelectedItem != previousItem)
            {
                if (previousItem != null)
                {
                    previousItem.ForeColor = normalColor;
                    previousItem.Font = normalFont;
                }
                if (SelectedItem != null)
                {
                    SelectedItem.ForeColor = selectedColor;
                    SelectedItem.Font = selectedFont;
                }
            }

            // Both steps run every time the handler fires, even when the selected item did not
            // change.
            UpdateEnables();
            OnSelectedSectionChanged(e);
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            OnAddButtonClicked(e);
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            // Checked again here even though the button is disabled in these cases; it returns
            // before any prompt appears.
            if ((SelectedItem == null) || (SelectedItem.Text == DBConfiguration.DefaultSectionName))
                return;

            // Button2 (Cancel) is the default, so pressing Enter does not delete.
            DialogResult dr = MessageBox.Show(this,
                "Delete device '" + SelectedItem.Text + "' from the system?",
                "Confirm Delete",
                MessageBoxButtons.OKCancel,
                MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button2);

            if (dr != DialogResult.OK)
                return;

            try
            {
                // The item is removed from the list only after the database delete succeeds; on
                // DBException the list is unchanged and the message is shown, and the status label
                // is updated in either case.
                MotionDBEditor.DeleteSection(MotionDatabase, SelectedItem.Text, AutoFixSectionReferences);
                dbView.Items.Remove(SelectedItem);
                SelectedItem = null;
                selectedSectionName = "";
            }
            catch (DBException ex)
            {
                MessageBox.Show(this, string.Format(CultureInfo.InvariantCulture, "Can't delete the device: {0}", ex.Message),
                    "Can't delete", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            ReportDBModifiedState();
        }

        private void renameButton_Click(object sender, EventArgs e)
        {
            if ((SelectedItem == null) || (SelectedItem.Text == DBConfiguration.DefaultSectionName))
                return;

            // Label editing is switched on only for this one edit; dbView_AfterLabelEdit switches
            // it off again, so clicking an item cannot start an edit on its own.
            dbView.LabelEdit = true;
            SelectedItem.BeginEdit();
        }

        private void dbView_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            dbView.LabelEdit = false;
            // A null label means the user cancelled the edit, so nothing is renamed.
            if (e.Label == null)
            {
                e.CancelEdit = true;
                return;
            }

            // For an invalid name, the edit is cancelled and reopened on the same item so the user
            // can try again at once.
            if (!DBConfiguration.SectionNameIsValid(e.Label))
            {
                MessageBox.Show(this,
                   "This is an invalid device name." + Environment.NewLine +
                   "Device names must contain only letters, numbers, '_' and '.' characters, " +
                   "and must start with a letter.",
                   "Invalid device name.", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                e.CancelEdit = true;
                if (SelectedItem != null)
                {
                    dbView.LabelEdit = true;
                    SelectedItem.BeginEdit();
                }
                return;
            }

            // Compares against the real name held in SelectedSectionName; an unchanged name skips
            // the database call and raises no event.
            if (SelectedSectionName != e.Label)
            {
                try
                {
                    // The database is renamed first; SelectedSectionName and the item's Tag change
                    // only after it succeeds, so on DBException the edit is cancelled, the old
                    // text returns and both keep the old name.
                    MotionDBEditor.RenameSection(MotionDatabase, SelectedSectionName, e.Label, AutoFixSectionReferences);

                    ReportDBModifiedState();
                    SelectedSectionName = e.Label;
                    dbView.Items[e.Item].Tag = e.Label;
                }
                catch (DBException ex)
                {
                    e.CancelEdit = true;
                    MessageBox.Show(this, string.Format(CultureInfo.InvariantCulture, "Can't rename the device: {0}", ex.Message),
                        "Can't rename", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                }
                // Raised after every rename attempt with a changed name, whether it succeeded or
                // not.
                OnSelectedSectionChanged(e);
            }
        }
        #endregion
    }
}

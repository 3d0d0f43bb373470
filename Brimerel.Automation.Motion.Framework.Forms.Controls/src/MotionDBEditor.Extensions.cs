using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using Brimerel.Automation.Motion.Framework.Locations;
using Brimerel.Automation.Motion.Framework.MotionData;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.Framework.Forms.Controls {
    public partial class MotionDBEditor : UserControl {
        /// <summary>
        /// These collections are shared across every context menu the control builds; their
        /// MenuItem instances are added directly to each new ContextMenu rather than cloned.
        /// </summary>
        Collection<MenuItem> sectionMenuItems = new Collection<MenuItem>();
        Collection<MenuItem> locationMenuItems = new Collection<MenuItem>();
        Collection<MenuItem> settingsMenuItems = new Collection<MenuItem>();

        /// <summary>
        /// Backs AutoFixSectionReferences; true means rename and delete of a section also rewrite
        /// or drop references held by paths and regions in other sections.
        /// </summary>
        bool autoFixSectionReferences = true;

        #region Section/Location/Settings Menu Extensions

        /// <summary>
        /// This collection can be filled with MenuItem instances that will be added
        /// to the Database Section context menu.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The static items "Create Section", "Delete Section", "Rename Section", "Mark
        /// locations as Tested", "Mark locations as Untested", "Recalculate Derived
        /// Locations", and "Properties" will always appear on the Database Section context
        /// menu.
        /// </para>
        /// <para>
        /// The extension point defined by this property will allow you to add additional
        /// menu items onto the Database Section context menu.
        /// </para>
        /// <para>
        /// You can use the ContextMenuSectionName property in the BeforeSectionMenuShow event
        /// to discover the name of the section being edited.
        /// </para>
        /// </remarks>
        [Category("Context Menu Extensions")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("This is the extension point for context menus for Database Sections.")]
        public Collection<MenuItem> SectionMenuItems {
            get { return this.sectionMenuItems; }
        }
        /// <summary>
        /// This event fires just before the context menu for a Database Section is shown.
        /// </summary>
        /// <remarks>
        /// This event gives the application an opportunity to modify the contents and
        /// state of menu items stored on the SectionMenuItem property.
        /// </remarks>
        [Category("Context Menu Extensions")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("The event fires just before the Database Section context menu is shown.")]
        public event EventHandler<EventArgs> BeforeSectionMenuShow;
        /// <summary>
        /// Copies the delegate to a local first so a handler removed on another thread between the
        /// null check and the call cannot cause a null invocation.
        /// </summary>
        private void OnBeforeSectionMenuShow(EventArgs e) {
            EventHandler<EventArgs> beforeSectionMenuShow = this.BeforeSectionMenuShow;
            if (beforeSectionMenuShow != null) { beforeSectionMenuShow(this, e); }
        }

        /// <summary>
        /// This collection can be filled with MenuItem instances that will be added
        /// to the location context menu.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The static items "Delete", "Rename", "Mark as Tested", "Mark as Untested",
        /// and "Properties" will always appear on the Database item context menu.
        /// </para>
        /// <para>
        /// The extension point defined by this property will allow you to add additional
        /// items to the Database item context menu for locations.
        /// </para>
        /// <para>
        /// You can use the ContextMenuItemName property in the BeforeLocationMenuShow
        /// event to discover the identity of the location.
        /// </para>
        /// <para>
        /// You can use the click-handler to process the action for the MenuItem (see its
        /// documentation for more details).
        /// </para>
        /// </remarks>
        [Category("Context Menu Extensions")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("This is the extension point for context menus for Database LocationItem entries.")]
        public Collection<MenuItem> LocationMenuItems {
            get { return this.locationMenuItems; }
        }
        /// <summary>
        /// This event fires just before the context menu for a location item is shown.
        /// </summary>
        /// <remarks>
        /// The event gives the application an opportunity to modify the contents and state
        /// of the menu items defined within the LocationMenuItems property.  
        /// </remarks>
        [Category("Context Menu Extensions")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("The event fires just before the Location item context menu is shown.")]
        public event EventHandler<EventArgs> BeforeLocationMenuShow;
        /// <summary>
        /// Same copy-then-invoke pattern as the section event, raised only when the right-clicked
        /// node sits under the "locations" subsection.
        /// </summary>
        private void OnBeforeLocationMenuShow(EventArgs e) {
            EventHandler<EventArgs> beforeLocationMenuShow = this.BeforeLocationMenuShow;
            if (beforeLocationMenuShow != null) { beforeLocationMenuShow(this, e); }
        }

        /// <summary>
        /// This collection can be filled with MenuItem instances that will be added
        /// to the settings context menu.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The static items "Delete", "Rename", and "Properties" will always appear on
        /// the Database item context menu.
        /// </para>
        /// <para>
        /// The extension point defined by this property will allow you to add additional
        /// items to the Database item context menu for settings.
        /// </para>
        /// <para>
        /// You can use the ContextMenuItemName property in the BeforeSettingsMenuShow
        /// event to discover the identity of the settings.
        /// </para>
        /// <para>
        ///  You can use the click-handler to process the action for the MenuItem (see its
        ///  documentation for more details).
        /// </para>
        /// </remarks>
        [Category("Context Menu Extensions")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("This is the extension point for context menus for Database SettingsItem entries.")]
        public Collection<MenuItem> SettingsMenuItems {
            get { return this.settingsMenuItems; }
        }
        /// <summary>
        /// This event fires just before the context menu for a settings item is shown.
        /// </summary>
        /// <remarks>
        /// The event gives the application an opportunity to modify the contents and state
        /// of the menu items defined within the SettingsMenuItems property.  
        /// </remarks>
        [Category("Context Menu Extensions")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("The event fires just before the Settings item context menu is shown.")]
        public event EventHandler<EventArgs> BeforeSettingsMenuShow;
        /// <summary>
        /// Raised only when the right-clicked node sits under the "speeds" subsection; other item
        /// subsections get no extension event.
        /// </summary>
        private void OnBeforeSettingsMenuShow(EventArgs e) {
            EventHandler<EventArgs> beforeSettingsMenuShow = this.BeforeSettingsMenuShow;
            if (beforeSettingsMenuShow != null) { beforeSettingsMenuShow(this, e); }
        }

        /// <summary>
        /// This property determines if derived locations (by interpolation or
        /// extrapolation rules) are shown in the database tree view.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(true)]
        [Browsable(true)]
        [Description("This indicates that derived locations (by interpolation and extrapolation rules) should be visible.")]
        public bool ShowDerivedLocations {
            // Stored on the checkbox itself rather than in a field, so changing it raises
            // CheckedChanged and rebuilds the whole tree through RefreshDatabase.
            get { return this.ShowDerived.Checked; }
            set { this.ShowDerived.Checked = value; }
        }

        /// <summary>
        /// This property determines if items are automatically updated when a section is
        /// renamed or delete.  If this is false, and a section is deleted or renamed, all
        /// the items in all directly-dependent sections will become un-resolvable.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(true)]
        [Browsable(true)]
        [Description("This enables renaming all references to a section when the section is renamed.")]
        public bool AutoFixSectionReferences {
            // Read at the moment a section is deleted or renamed; changing it later does not
            // repair references already broken.
            get { return this.autoFixSectionReferences; }
            set { this.autoFixSectionReferences = value; }
        }

        /// <summary>
        /// This event fires when the Help button on the Section Properties form is
        /// clicked.
        /// </summary>
        [Category("Help Events")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("This event fires when the Help button on the Section Properties form is clicked.")]
        public event EventHandler<EventArgs> SectionPropertiesHelpClick;
        /// <summary>
        /// This event fires when the Help button on the Extrapolation Properties form is
        /// clicked.
        /// </summary>
        [Category("Help Events")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("This event fires when the Help button on the Extrapolation Properties form is clicked.")]
        public event EventHandler<EventArgs> ExtrapolationPropertiesHelpClick;
        /// <summary>
        /// This event fires when the Help button on the Interpolation Properties form is
        /// clicked.
        /// </summary>
        [Category("Help Events")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("This event fires when the Help button on the Interpolation Properties form is clicked.")]
        public event EventHandler<EventArgs> InterpolationPropertiesHelpClick;
        /// <summary>
        /// This event fires when the Help button on the Location Properties form is
        /// clicked.
        /// </summary>
        [Category("Help Events")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("This event fires when the Help button on the Location Properties form is clicked.")]
        public event EventHandler<EventArgs> LocationPropertiesHelpClick;
        /// <summary>
        /// This event fires when the Help button on the Path Properties form is
        /// clicked.
        /// </summary>
        [Category("Help Events")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("This event fires when the Help button on the Path Properties form is clicked.")]
        public event EventHandler<EventArgs> PathPropertiesHelpClick;
        /// <summary>
        /// This event fires when the Help button on the Region Properties form is
        /// clicked.
        /// </summary>
        [Category("Help Events")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("This event fires when the Help button on the Region Properties form is clicked.")]
        public event EventHandler<EventArgs> RegionPropertiesHelpClick;
        /// <summary>
        /// This event fires when the Help button on the Settings Properties form is
        /// clicked.
        /// </summary>
        [Category("Help Events")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("This event fires when the Help button on the Settings Properties form is clicked.")]
        public event EventHandler<EventArgs> SettingsPropertiesHelpClick;

        /// <summary>
        /// Tree depth is section, subsection, item, so only a node with two ancestors is an item;
        /// for a section or subsection node this returns null.
        /// </summary>
        [Browsable(false)]
        public string ContextMenuItemName {
            get {
                TreeNode node = this.currentItemNode;

                if (node == null || node.Parent == null || node.Parent.Parent == null) {
                    return null;
                }

                // Builds "section:item" from the grandparent text, e.g. section "Arm" and item
                // "Home" give "Arm:Home".
                return node.Parent.Parent.Text + ":" + node.Text;
            }
        }
        /// <summary>
        /// Non-null only when the node under the pointer is a top-level section node; subsection
        /// and item nodes yield null.
        /// </summary>
        [Browsable(false)]
        public string ContextMenuSectionName {
            get {
                TreeNode node = this.currentItemNode;

                if (node == null) {
                    return null;
                }

                if (node.Parent == null) {
                    return node.Text;
                }

                return null;
            }
        }
        /// <summary>
        /// Despite its name this reads the node last hovered or right-clicked (currentItemNode),
        /// not TreeView.SelectedNode, and returns the same value as ContextMenuItemName.
        /// </summary>
        [Browsable(false)]
        public string SelectedItemName {
            get {
                TreeNode node = this.currentItemNode;

                if (node == null || node.Parent == null || node.Parent.Parent == null) {
                    return null;
                }

                return node.Parent.Parent.Text + ":" + node.Text;
            }
        }
        #endregion
    }
}

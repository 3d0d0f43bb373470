/*
 * Shows a motion database as a three-level tree (section nodes, one subsection node per configured
 * item type, then item nodes) beside a read-only pane with the details of the item under the
 * mouse. OpenDatabase stores the database and platform configuration, builds the
 * type-to-subsection index and calls RefreshDatabase, which rebuilds the tree and keeps which
 * nodes were expanded. Mouse movement sets currentItemNode, and the context menu commands, label
 * edits and property forms all act on that node. Each edit goes to the database first; only then
 * is the affected node reformatted and the status label updated through ReportDBModifiedState. At
 * most one modeless property form is open at a time, tracked in ActivePropertyBox, and closing it
 * writes any change back through resetActivePropertyBox.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Brimerel.Automation.Motion.Framework.Locations;
using Brimerel.Automation.Motion.Framework.MotionData;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;
using System.Globalization;

namespace Brimerel.Automation.Motion.Framework.Forms.Controls {

    public partial class MotionDBEditor : UserControl {

        #region Public interface

        /// <summary>
        /// Builds the child controls and wires the tree's mouse, key and label-edit handlers; no
        /// database is attached until OpenDatabase is called, so RefreshDatabase does nothing
        /// before that.
        /// </summary>
        public MotionDBEditor() {
            InitializeComponent();
        }

        /// <summary>
        /// Null until OpenDatabase runs and again after CloseDatabase; handlers that touch the
        /// database assume it has been set.
        /// </summary>
        [Browsable(false)]
        public IDatabase MotionDatabase {
            get { return this.motionDatabase; }
        }

        [Browsable(false)]
        public IPlatformConfiguration MoverConfiguration {
            get { return this.moverConfiguration; }
        }

        /// <summary>
        /// This allows you to name the editor for the databse.  This is useful if we have
        /// several different databases loaded at the same time
        /// (Eg. robot, nest, bath, and general databases)
        /// </summary>
        [Category("Appearance")]
        [DefaultValue("Motion Database")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("This property sets the title displayed at the top of the control.")]
        public string Title {
            // Reads and writes the group box caption directly, so the designer default of "Motion
            // Database" is what InitializeComponent assigns.
            get { return this.MotionDBGroup.Text; }
            set { this.MotionDBGroup.Text = value; }
        }

        #endregion

        #region Private implementation

        /// <summary>
        /// Keyed by the runtime type of an item; filled together with the index map below from the
        /// same descriptors, so the two maps always hold the same keys.
        /// </summary>
        Dictionary<Type, string> TypeToSubsectionName = new Dictionary<Type, string>();
        /// <summary>
        /// Position of each item type's subsection node under a section node. formatSectionNode
        /// adds subsection nodes in the same enumeration order, so an index i here addresses the
        /// i-th child of every section node.
        /// </summary>
        Dictionary<Type, int> TypeToSubsectionNumber = new Dictionary<Type, int>();

        /// <summary>
        /// Clears both maps before refilling them, so calling it again after a configuration change
        /// leaves no stale entries; Dictionary.Add throws if two descriptors share an ObjectType.
        /// </summary>
        private void BuildSubsectionList() {
            this.TypeToSubsectionName.Clear();
            this.TypeToSubsectionNumber.Clear();

            int i = 0;
            foreach (SubsectionDescriptor SubsectionInfo in DBConfiguration.SubsectionTypes) {
                this.TypeToSubsectionName.Add(SubsectionInfo.ObjectType, SubsectionInfo.SubsectionName);
                this.TypeToSubsectionNumber.Add(SubsectionInfo.ObjectType, i);
                ++i;
            }
        }
        /// <summary>
        /// The order matters: the subsection maps must exist before RefreshDatabase, because
        /// formatSectionNode looks up every item's type in TypeToSubsectionNumber and would throw
        /// KeyNotFoundException without them.
        /// </summary>
        public void OpenDatabase(IDatabase database, IPlatformConfiguration configuration) {
            this.motionDatabase = database;
            this.moverConfiguration = configuration;

            this.BuildSubsectionList();
            this.RefreshDatabase();
        }
        /// <summary>
        /// With the database reference cleared, ReportDBModifiedState takes its null branch and
        /// blanks the status label.
        /// </summary>
        public void CloseDatabase() {
            this.motionDatabase = null;
            this.moverConfiguration = null;
            this.MotionDBTree.Nodes.Clear();
            this.MotionDBItemData.Text = String.Empty;
            this.ReportDBModifiedState();
        }

        /// <summary>
        /// Rebuilds the whole tree from the database. It does nothing unless both a database and a
        /// configuration are attached, so calls made before OpenDatabase or after CloseDatabase are
        /// harmless.
        /// </summary>
        public void RefreshDatabase() {
            if (this.MotionDatabase == null || this.MoverConfiguration == null) { return; }

            // Shown while the tree is rebuilt; ReportDBModifiedState at the end replaces it with
            // the modified state or an empty label.
            this.ReportDBState("Refreshing...", false);
            this.MotionDBTree.BeginUpdate();

            // Must run before Nodes.Clear, because it reads the IsExpanded flags of the nodes
            // about to be discarded.
            this.saveExpanded();
            this.MotionDBTree.Nodes.Clear();
            try {
                foreach (var sectionInfo in this.MotionDatabase.GetSectionInfoList()) {
                    // Temporary sections are never listed in the tree, so they cannot be edited
                    // from here.
                    if (sectionInfo.Temporary) { continue; }

                    TreeNode node = new TreeNode(sectionInfo.Name);
                    this.formatSectionNode(node, sectionInfo);
                    this.MotionDBTree.Nodes.Add(node);
                }
            } catch {
                this.MotionDBTree.Nodes.Clear();
                this.MotionDBTree.EndUpdate();
                this.ReportDBModifiedState();
                throw;
            }
            // Runs after every section has been added, since expansion is matched by the full
            // colon-joined path of each node.
            this.restoreExpanded();

            this.MotionDBTree.EndUpdate();
            this.ReportDBModifiedState();
        }
        /// <summary>
        /// Writes one changed item to the database and redraws its node in place instead of
        /// rebuilding the whole tree. The name checks run first, so an unnamed or invalid item
        /// throws ArgumentException before the database is touched.
        /// </summary>
        public void RefreshItem(Item item) {
            if (item == null) { throw new ArgumentNullException("item"); }
            if (String.IsNullOrEmpty(item.Name)) {
                throw new ArgumentException(Resources.invalidItemName, "item");
            }
            if (!DBConfiguration.ItemNameIsValid(item.Name)) {
                throw new ArgumentException(Resources.invalidItemName, "item");
            }

            // The section name and the bare item name are both taken from FullName and are used to
            // find the section node and then the item node by their text.
            String sectionName = DBConfiguration.SectionName(item.FullName);
            String itemName = DBConfiguration.ItemName(item.FullName);

            // The database is updated even if no matching node is found below; in that case the
            // tree is left unchanged.
            this.MotionDatabase.UpdateItem(item);
            this.ReportDBModifiedState();

            // Searches every subsection of the matching section and reformats the first node whose
            // text equals the item name.
            foreach (TreeNode section in this.MotionDBTree.Nodes) {
                if (section.Text == sectionName) {
                    foreach (TreeNode subsection in section.Nodes) {
                        foreach (TreeNode node in subsection.Nodes) {
                            if (node.Text == itemName) {
                                this.formatItemNode(node, item);

                                // When the pane shows this node's text it is reloaded, so the pane
                                // matches the new Tag text.
                                if (this.currentItemDataNode == node) {
                                    this.MotionDBItemData.Lines = node.Tag.ToString().Split('\n');
                                }
                                // Stops at the first match, so later nodes with the same text are
                                // not reformatted.
                                return;
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Private fields and routines

        IDatabase motionDatabase;
        IPlatformConfiguration moverConfiguration;

        /// <summary>
        /// The single open property form, or null. While it is set, the Properties menu entries are
        /// disabled and double-click and Enter do nothing. It is cleared when the form closes, or
        /// when a handler finds it already disposed.
        /// </summary>
        Form ActivePropertyBox = null;

        /// <summary>
        /// Replaced by a fresh ContextMenu on every right-click.
        /// </summary>
        ContextMenu itemContext = null;
        /// <summary>
        /// The node under the mouse, or the selected node once the mouse has left the tree. It is
        /// the target of every context menu command and label edit.
        /// </summary>
        TreeNode    currentItemNode = null;

        /// <summary>
        /// The node whose Tag text is in the detail pane, or null when the pane is empty; used to
        /// decide whether a reformatted node must also refresh the pane.
        /// </summary>
        TreeNode    currentItemDataNode = null;
        
        /// <summary>
        /// Full node paths recorded by saveExpanded and consumed, then cleared, by restoreExpanded.
        /// </summary>
        List<String> expandedNodes = new List<String>();

        /// <summary>
        /// Coral marks a state that needs attention, such as unsaved changes; black is used for
        /// transient progress text.
        /// </summary>
        private void ReportDBState(String statusString, bool highlight) {
            this.DBStateLabel.Text = statusString;
            if (highlight) {
                this.DBStateLabel.ForeColor = Color.Coral;
            } else {
                this.DBStateLabel.ForeColor = Color.Black;
            }
        }
        /// <summary>
        /// Shows "DB Modified" in coral while the database reports unsaved changes, and an empty
        /// label otherwise, including when no database is attached.
        /// </summary>
        private void ReportDBModifiedState() {
            if (this.MotionDatabase != null && this.MotionDatabase.Modified()) {
                this.ReportDBState("DB Modified", true);
            } else {
                this.ReportDBState(String.Empty, false);
            }
        }

        /// <summary>
        /// Records every expanded node by its path built from node texts joined with ':'. Starting
        /// from an empty base, an expanded section "Robot" is stored as ":Robot" and its expanded
        /// "locations" child as ":Robot:locations".
        /// </summary>
        private void saveExpanded(String baseName, TreeNodeCollection nodes) {
            foreach (TreeNode node in nodes) {
                String fullName = baseName + ":" + node.Text;

                if (node.IsExpanded) {
                    this.expandedNodes.Add(fullName);
                }
                if (node.Nodes.Count != 0) {
                    this.saveExpanded(fullName, node.Nodes);
                }
            }
        }
        /// <summary>
        /// Clears the list first, so paths from an earlier refresh cannot expand nodes that have
        /// since been collapsed.
        /// </summary>
        private void saveExpanded() {
            this.expandedNodes.Clear();
            this.saveExpanded("", this.MotionDBTree.Nodes);
        }

        /// <summary>
        /// Builds the same paths as saveExpanded and expands each node whose path was recorded.
        /// Nodes that did not exist before the refresh, or were renamed, stay collapsed.
        /// </summary>
        private void restoreExpanded(String baseName, TreeNodeCollection nodes) {
            foreach (TreeNode node in nodes) {
                String fullName = baseName + ":" + node.Text;

                // IndexOf is a linear search, so the cost grows with the number of expanded nodes
                // times the number of tree nodes.
                if (this.expandedNodes.IndexOf(fullName) >= 0) {
                    node.Expand();
                }
                if (node.Nodes.Count != 0) {
                    this.restoreExpanded(fullName, node.Nodes);
                }
            }
        }
        /// <summary>
        /// The list is emptied afterwards, so each saved state is applied once.
        /// </summary>
        private void restoreExpanded() {
            this.restoreExpanded("", this.MotionDBTree.Nodes);
            this.expandedNodes.Clear();
        }

        /// <summary>
        /// Builds the multi-line description stored in node.Tag and later split on '\n' into the
        /// detail pane, and sets the node colour. Derived items are grey, or are removed from the
        /// tree when derived locations are hidden. Other items are light coral when invalid, blue
        /// when they need verification, and black otherwise.
        /// </summary>
        private void formatItemNode(TreeNode node, Item item) {
            StringBuilder nodeData = new StringBuilder();
            bool invalid = false;
            bool needsVerification = false;

            nodeData.Append(item.Name);
            // Only location items can be flagged as needing verification; for the other item
            // kinds, invalid is worked out from missing required fields further down.
            if (item is LocationItem) {
                LocationItem locationItem = item as LocationItem;
                invalid = !locationItem.Location.Valid;
                needsVerification = locationItem.NeedsVerification;

                nodeData.Append(": ");
                // The qualifiers come before the word "location"; a derived, offset-invariant
                // Cartesian location reads "name: derived no-offset Cartesian location".
                if (item.AutoGenerated) { nodeData.Append("derived "); }
                if (locationItem.Location.OffsetInvariant) { nodeData.Append("no-offset "); }
                // An invalid location is labelled only "invalid", whatever its concrete type.
                if (!locationItem.Location.Valid) {
                    nodeData.Append("invalid ");
                } else if (locationItem.Location is JointLocation) {
                    nodeData.Append("joint ");
                } else if (locationItem.Location is CartesianLocation) {
                    nodeData.Append("Cartesian ");
                } else if (locationItem.Location is MotorLocation) {
                    nodeData.Append("motor ");
                }

                nodeData.Append("location");
                if (!String.IsNullOrEmpty(locationItem.Comment)) {
                    nodeData.Append("\n  Comment = \"");
                    nodeData.Append(locationItem.Comment);
                    nodeData.Append("\"");
                }

                nodeData.Append("\n  Value   = ");
                // Cartesian values are shown as position and orientation components; the other
                // location kinds are shown one line per axis.
                if (locationItem.Location is CartesianLocation) {
                    CartesianLocation cart = locationItem.Location as CartesianLocation;
                    if (!String.IsNullOrEmpty(cart.Pose)) {
                        nodeData.Append(String.Format(CultureInfo.InvariantCulture, "\n    Pose \"{0}\"", cart.Pose));
                    }

                    // InvariantCulture keeps '.' as the decimal separator on every locale; F3
                    // rounds, so 12.3456 shows as "x  = 12.346", and orientation uses four
                    // decimals.
                    nodeData.Append(String.Format(CultureInfo.InvariantCulture, "\n    x  = {0:F3}", cart.Position.Position.X));
                    nodeData.Append(String.Format(CultureInfo.InvariantCulture, "\n    y  = {0:F3}", cart.Position.Position.Y));
                    nodeData.Append(String.Format(CultureInfo.InvariantCulture, "\n    z  = {0:F3}", cart.Position.Position.Z));
                    nodeData.Append(String.Format(CultureInfo.InvariantCulture, "\n    ow = {0:F4}", cart.Position.Orientation.W));
                    nodeData.Append(String.Format(CultureInfo.InvariantCulture, "\n    ox = {0:F4}", cart.Position.Orientation.X));
                    nodeData.Append(String.Format(CultureInfo.InvariantCulture, "\n    oy = {0:F4}", cart.Position.Orientation.Y));
                    nodeData.Append(String.Format(CultureInfo.InvariantCulture, "\n    oz = {0:F4}", cart.Position.Orientation.Z));

                    // The extra axis line is left out when its value is exactly zero.
                    if (cart.ExtraAxis != 0) {
                        nodeData.Append(String.Format(CultureInfo.InvariantCulture, "\n    extra = {0:F3}", cart.ExtraAxis));
                    }

                    nodeData.Append(String.Format(CultureInfo.InvariantCulture, "\n  LinearRadius  = {0:F2}", cart.LinearRadius));
                    nodeData.Append(String.Format(CultureInfo.InvariantCulture, "\n  AngularRadius = {0:F2}", cart.AngularRadius));
                } else if (locationItem.Location is MotorLocation) {
                    MotorLocation motor = locationItem.Location as MotorLocation;
                    // One line per axis. The configured motor name is left-aligned in 12
                    // characters, so a motor named "Base" with value 1500.4 shows as "Base
                    // = 1500".
                    for (int i = 0; i < this.MoverConfiguration.NumberOfAxes; ++i) {
                        nodeData.Append(String.Format(CultureInfo.InvariantCulture, "\n    {0,-12}= {1:F0}", this.MoverConfiguration.Motors[i].Name, motor[i]));
                    }
                } else if (locationItem.Location is JointLocation) {
                    JointLocation joint = locationItem.Location as JointLocation;
                    for (int i = 0; i < this.MoverConfiguration.NumberOfAxes; ++i) {
                        nodeData.Append(String.Format(CultureInfo.InvariantCulture, "\n    {0,-12}= {1:F3}", this.MoverConfiguration.Joints[i].Name, joint[i]));
                    }
                    nodeData.Append(String.Format(CultureInfo.InvariantCulture, "\n  LinearRadius  = {0:F2}", joint.LinearRadius));
                    nodeData.Append(String.Format(CultureInfo.InvariantCulture, "\n  AngularRadius = {0:F2}", joint.AngularRadius));
                }
            } else if (item is PathItem) {
                // Paths and regions show range, radius and gripper lines only when they differ
                // from the defaults, that is any range, a radius of 1.0 and the Any gripper state.
                PathItem path = item as PathItem;

                nodeData.Append(": ");
                if (path.StraightLine) { nodeData.Append("straight-line "); }
                nodeData.Append("path\n");

                if (!String.IsNullOrEmpty(path.Comment)) {
                    nodeData.Append("  Comment  = \"");
                    nodeData.Append(path.Comment);
                    nodeData.Append("\"\n");
                }
                switch (path.RequiredGripperState) {
                case RequiredGripCommandState.Closed:
                    nodeData.Append("  Only use if the gripper is closed.\n");
                    break;
                case RequiredGripCommandState.Opened:
                    nodeData.Append("  Only use if the gripper is open.\n");
                    break;
                case RequiredGripCommandState.Any:
                    break;
                }
                if (!path.Matches.MatchesAny) {
                    nodeData.Append("  Range    = [");
                    nodeData.Append(path.Matches.ToString());
                    nodeData.Append("]\n");
                }
                // A capsule radius of exactly 1.0 is left out, so only non-default radii appear.
                if (path.CapsuleRadius != 1.0) {
                    nodeData.Append("  Radius   = ");
                    nodeData.Append(path.CapsuleRadius.ToString(NumberFormatInfo.InvariantInfo));
                    nodeData.Append("\n");
                }
                nodeData.Append("  Points   =\"");
                // Each pattern is written with a leading space, so patterns "A" and "B" give
                // Points   =" A B".
                foreach (String Name in path.LocationPatterns) {
                    nodeData.Append(" ");
                    nodeData.Append(Name);
                }
                nodeData.Append("\"\n");

                nodeData.Append("  Settings =\"");
                foreach (String Name in path.SettingsNames) {
                    nodeData.Append(" ");
                    nodeData.Append(Name);
                }
                nodeData.Append("\"");

                // A path is drawn as invalid unless it has at least one location pattern and at
                // least one settings name.
                invalid = path.LocationPatterns.Count == 0 || path.SettingsNames.Count == 0;
            } else if (item is RegionItem) {
                RegionItem region = item as RegionItem;

                nodeData.Append(": ");
                if (region.StraightLine) { nodeData.Append("straight-line "); }
                nodeData.Append("region\n");

                if (!String.IsNullOrEmpty(region.Comment)) {
                    nodeData.Append("  Comment = \"");
                    nodeData.Append(region.Comment);
                    nodeData.Append("\"\n");
                }
                switch (region.RequiredGripperState) {
                case RequiredGripCommandState.Closed:
                    nodeData.Append("  Only use if the gripper is closed.\n");
                    break;
                case RequiredGripCommandState.Opened:
                    nodeData.Append("  Only use if the gripper is open.\n");
                    break;
                case RequiredGripCommandState.Any:
                    break;
                }
                if (!region.Matches.MatchesAny) {
                    nodeData.Append("  Range   = [");
                    nodeData.Append(region.Matches.ToString());
                    nodeData.Append("]\n");
                }
                if (region.CapsuleRadius != 1.0) {
                    nodeData.Append("  Radius  = ");
                    nodeData.Append(region.CapsuleRadius.ToString(NumberFormatInfo.InvariantInfo));
                    nodeData.Append("\n");
                }
                nodeData.Append("  Points  = \"");
                // Regions join their patterns with single spaces and no leading space, so "A" and
                // "B" give "A B".
                for (int i = 0; i < region.LocationPatterns.Count; ++i) {
                    if (i != 0) { nodeData.Append(" "); }
                    nodeData.Append(region.LocationPatterns[i]);
                }
                nodeData.Append("\"\n");

                nodeData.Append("  Context = \"");
                nodeData.Append(region.SettingsName);
                nodeData.Append("\"");

                // A region is drawn as invalid unless it has at least one location pattern and a
                // non-empty settings name.
                invalid = region.LocationPatterns.Count == 0 || String.IsNullOrEmpty(region.SettingsName);
            } else if (item is ExtrapolationItem) {
                ExtrapolationItem extrapolation = item as ExtrapolationItem;

                nodeData.Append(": extrapolation\n");

                if (!String.IsNullOrEmpty(extrapolation.Comment)) {
                    nodeData.Append("  Comment = \"");
                    nodeData.Append(extrapolation.Comment);
                    nodeData.Append("\"\n");
                }
                if (!extrapolation.Matches.MatchesAny) {
                    nodeData.Append("  Range   = [");
                    nodeData.Append(extrapolation.Matches.ToString());
                    nodeData.Append("]\n");
                }

                nodeData.Append("  InputPattern = \"");
                nodeData.Append(extrapolation.InputPattern);
                nodeData.Append("\"");

                nodeData.Append("  OutputPattern = \"");
                nodeData.Append(extrapolation.OutputPattern);
                nodeData.Append("\"");

                // Both the input and the output pattern must be non-empty for the extrapolation to
                // be drawn as valid.
                invalid = String.IsNullOrEmpty(extrapolation.InputPattern) || String.IsNullOrEmpty(extrapolation.OutputPattern);
            } else if (item is InterpolationItem) {
                InterpolationItem interpolation = item as InterpolationItem;

                nodeData.Append(": interpolation\n");

                if (!String.IsNullOrEmpty(interpolation.Comment)) {
                    nodeData.Append("  Comment = \"");
                    nodeData.Append(interpolation.Comment);
                    nodeData.Append("\"\n");
                }
                if (!interpolation.Matches.MatchesAny) {
                    nodeData.Append("  Range   = [");
                    nodeData.Append(interpolation.Matches.ToString());
                    nodeData.Append("]\n");
                }
                // A stride of 1 is left out, so only non-default strides are listed.
                if (interpolation.Stride != 1) {
                    nodeData.Append("  Stride  = ");
                    nodeData.Append(interpolation.Stride.ToString(CultureInfo.InvariantCulture));
                    nodeData.Append("\n");
                }
                nodeData.Append("  Pattern = \"");
                nodeData.Append(interpolation.LocationPattern);
                nodeData.Append("\"");

                // An interpolation without a location pattern is drawn as invalid.
                invalid = String.IsNullOrEmpty(interpolation.LocationPattern);
            } else if (item is SettingsItem) {
                SettingsItem settings = (SettingsItem) item;

                nodeData.Append(": settings\n");
                if (!String.IsNullOrEmpty(item.Comment)) {
                    nodeData.Append("  Comment  = \"");
                    nodeData.Append(item.Comment);
                    nodeData.Append("\"\n");
                }
                nodeData.Append("  Velocity     = ");
                // The settings fractions are shown as whole percentages padded to three
                // characters, so a velocity of 0.5 becomes " 50%" and 1.0 becomes "100%".
                nodeData.Append((settings.Settings.Velocity * 100.0).ToString("F0", NumberFormatInfo.InvariantInfo).PadLeft(3));
                nodeData.Append("%\n");

                nodeData.Append("  Acceleration = ");
                nodeData.Append((settings.Settings.Acceleration * 100.0).ToString("F0", NumberFormatInfo.InvariantInfo).PadLeft(3));
                nodeData.Append("%\n");

                nodeData.Append("  Jerk         = ");
                nodeData.Append((settings.Settings.Jerk * 100.0).ToString("F0", NumberFormatInfo.InvariantInfo).PadLeft(3));
                nodeData.Append("%");
            }

            // Derived items ignore the invalid and verification colours and are always grey when
            // shown.
            if (item.AutoGenerated) {
                if (this.ShowDerived.Checked) {
                    node.ForeColor = Color.Gray;
                    node.Tag = nodeData;
                } else {
                    // Removing the node hides the derived item. Because the node is gone from the
                    // tree, showing derived items again needs a full RefreshDatabase.
                    node.Remove();
                }
            } else {
                // Invalid takes precedence, so an invalid location that also needs verification is
                // still drawn light coral.
                if (invalid) {
                    node.ForeColor = Color.LightCoral;
                } else if (needsVerification) {
                    node.ForeColor = Color.Blue;
                } else {
                    node.ForeColor = Color.Black;
                }
                node.Tag = nodeData;
            }
        }
        /// <summary>
        /// Fills one section node: its colour shows whether the section is enabled, then one child
        /// per subsection type, then each item under the child for its type. The caller must pass a
        /// node with no children, which is why resetActivePropertyBox clears it first.
        /// </summary>
        private void formatSectionNode(TreeNode n, SectionInfo s) {
            // Note that we format node text to make it distinguishable in the appropriate context menu.
            // The context menu interrogates these names to know what they are.
            if (!s.Enabled) {
                n.ForeColor = Color.Gray;
            } else {
                n.ForeColor = Color.Black;
            }

            // These children are added in the same order BuildSubsectionList used to number the
            // types, which the index lookup below depends on.
            foreach (SubsectionDescriptor SubsectionInfo in DBConfiguration.SubsectionTypes) {
                n.Nodes.Add(new TreeNode(SubsectionInfo.SubsectionName));
            }

            Item it;
            TreeNode node;

            // Every item is fetched in full so formatItemNode can build its description; a section
            // with many items costs one GetItem call per item.
            foreach (ItemIdentification itemIdentification in this.motionDatabase.GetItemNames(s.Name)) {
                it = this.MotionDatabase.GetItem(s.Name + ":" + itemIdentification.ItemName, itemIdentification.ItemType);
                // The item's runtime type picks the subsection child. A type with no entry in the
                // map throws KeyNotFoundException, which RefreshDatabase turns into an empty tree
                // before rethrowing.
                node = n.Nodes[this.TypeToSubsectionNumber[it.GetType()]].Nodes.Add(it.Name);
                this.formatItemNode(node, it);
            }
        }

        /// <summary>
        /// Deletes a section and, when fixReferences is true, removes from every remaining region
        /// the location patterns that pointed into the deleted section. The deletion itself happens
        /// first, so a DBException from it leaves every reference untouched.
        /// </summary>
        internal static void DeleteSection(IDatabase database, String sectionName, bool fixReferences) {
            database.DeleteSection(sectionName);

            if (!fixReferences) {
                return;
            }

            foreach (SectionInfo info in database.GetSectionInfoList()) {
                if (info.Temporary) { continue; }

                foreach (ItemIdentification id in database.GetItemNames(info.Name)) {
                    // Builds the full name from the item name and the section it was listed under,
                    // so GetItem can fetch the item.
                    String fullItemName = DBConfiguration.CanonicalItemName(id.ItemName, info.Name);
                    if (id.ItemType == ItemType.Region) {
                        RegionItem region = database.GetItem(fullItemName, id.ItemType) as RegionItem;
                        bool modified = false;

                        for (int i = 0; i < region.LocationPatterns.Count; ++i) {
                            String oldPattern = region.LocationPatterns[i];

                            // A pattern is resolved against the region's own section, which is
                            // passed as the second argument, before being compared with the
                            // deleted section name.
                            if (DBConfiguration.SectionName(oldPattern, info.Name) == sectionName) {
                                region.LocationPatterns.RemoveAt(i);
                                // Stepping i back after RemoveAt keeps the next pattern from being
                                // skipped. With ["A:p1", "B:p2"] and section A deleted, i goes
                                // from 0 back to -1, then up to 0, and "B:p2" is checked next.
                                --i;
                                modified = true;
                            }
                        }

                        // Only regions that actually lost a pattern are written back, so
                        // unaffected items are not marked as changed.
                        if (modified) {
                            database.UpdateItem(region);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Renames a section and, when fixReferences is true, rewrites references to the old name
        /// in path location patterns, path settings names, region location patterns and region
        /// settings names. Each reference keeps its item part and gets the new section name.
        /// </summary>
        internal static void RenameSection(IDatabase database, String oldSectionName, String newSectionName, bool fixReferences) {
            database.RenameSection(oldSectionName, newSectionName);

            if (!fixReferences) {
                return;
            }

            foreach (SectionInfo info in database.GetSectionInfoList()) {
                if (info.Temporary) { continue; }

                foreach (ItemIdentification id in database.GetItemNames(info.Name)) {
                    String fullItemName = DBConfiguration.CanonicalItemName(id.ItemName, info.Name);

                    if (id.ItemType == ItemType.Path) {
                        PathItem path = database.GetItem(fullItemName, id.ItemType) as PathItem;
                        bool modified = false;

                        for (int i = 0; i < path.LocationPatterns.Count; ++i) {
                            String oldPattern = path.LocationPatterns[i];

                            // References are resolved relative to the containing section before
                            // comparing, so a reference is rewritten only when it resolves to the
                            // renamed section.
                            if (DBConfiguration.SectionName(oldPattern, info.Name) == oldSectionName) {
                                path.LocationPatterns[i] = DBConfiguration.CanonicalItemName(DBConfiguration.ItemName(oldPattern), newSectionName);
                                modified = true;
                            }
                        }
                        for (int i = 0; i < path.SettingsNames.Count; ++i) {
                            String oldSettings = path.SettingsNames[i];

                            if (DBConfiguration.SectionName(oldSettings, info.Name) == oldSectionName) {
                                path.SettingsNames[i] = DBConfiguration.CanonicalItemName(DBConfiguration.ItemName(oldSettings), newSectionName);
                                modified = true;
                            }
                        }

                        if (modified) {
                            database.UpdateItem(path);
                        }
                    } else if (id.ItemType == ItemType.Region) {
                        RegionItem region = database.GetItem(fullItemName, id.ItemType) as RegionItem;
                        bool modified = false;

                        for (int i = 0; i < region.LocationPatterns.Count; ++i) {
                            String oldPattern = region.LocationPatterns[i];

                            if (DBConfiguration.SectionName(oldPattern, info.Name) == oldSectionName) {
                                region.LocationPatterns[i] = DBConfiguration.CanonicalItemName(DBConfiguration.ItemName(oldPattern), newSectionName);
                                modified = true;
                            }
                        }
                        // A region has one settings reference, which is checked the same way as
                        // its patterns.
                        if (DBConfiguration.SectionName(region.SettingsName, info.Name) == oldSectionName) {
                            region.SettingsName = DBConfiguration.CanonicalItemName(DBConfiguration.ItemName(region.SettingsName), newSectionName);
                            modified = true;
                        }

                        // Only items with at least one rewritten reference are written back to the
                        // database.
                        if (modified) {
                            database.UpdateItem(region);
                        }
                    }
                }
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Follows the mouse over the tree. currentItemNode becomes the node under the pointer, or
        /// null over empty space, and the detail pane shows that node's Tag text. Section and
        /// subsection nodes carry no Tag, so they clear the pane.
        /// </summary>
        private void MotionDBTree_MouseMove(object sender, MouseEventArgs e) {
            TreeNode n = this.MotionDBTree.GetNodeAt(e.X, e.Y);

            // Leaves the pane alone while the pointer stays on the same node, so the text is not
            // reloaded on every mouse move.
            if (this.currentItemNode == n) { return; }

            this.currentItemNode = n;

            if (
                   (this.currentItemNode == null) 
                || (this.currentItemNode.Tag == null)
                ) {
                this.MotionDBItemData.Text = String.Empty;
                this.currentItemDataNode = null;
            } else {
                this.MotionDBItemData.Lines = this.currentItemNode.Tag.ToString().Split('\n');
                this.currentItemDataNode = this.currentItemNode;
            }
        }
        /// <summary>
        /// When the pointer leaves the tree, the target falls back to the selected node, so
        /// keyboard actions and the pane follow the selection rather than the last node hovered.
        /// </summary>
        private void MotionDBTree_MouseLeave(object sender, EventArgs e) {
            TreeNode n = this.MotionDBTree.SelectedNode;

            if (n == null) {
                this.currentItemNode = null;
                this.MotionDBItemData.Text = "";
                this.currentItemDataNode = null;
            } else {
                if (n == this.currentItemNode) { return; }

                this.currentItemNode = n;

                if (this.currentItemNode.Tag == null) {
                    this.MotionDBItemData.Text = String.Empty;
                    this.currentItemDataNode = null;
                } else {
                    this.MotionDBItemData.Lines = this.currentItemNode.Tag.ToString().Split('\n');
                    this.currentItemDataNode = this.currentItemNode;
                }
            }
        }

        /// <summary>
        /// Opens the modeless property form for the item under the mouse, but only when no other
        /// property form is open. The current node must be an item node, because its parent's text
        /// decides the item type and its grandparent's text is the section.
        /// </summary>
        private void ItemProperties_Click(object sender, EventArgs e) {
            if (this.currentItemNode != null && this.ActivePropertyBox == null) {
                Debug.Assert(this.currentItemNode.Parent != null);
                Debug.Assert(this.currentItemNode.Parent.Parent != null);

                // The subsection text with its last character dropped is parsed as an ItemType;
                // for example "locations" becomes Location. Types with no case here open nothing.
                switch (parseItemTypeNodeText(this.currentItemNode.Parent.Text)) {
                  case ItemType.Location:
                    LocationItem location = (LocationItem)this.MotionDatabase.GetItem(buildFullNodeName(this.currentItemNode), ItemType.Location);
                    LocationPropertiesForm locationProperties = new LocationPropertiesForm(location, this.MoverConfiguration, this.LocationPropertiesHelpClick);
                    locationProperties.StartPosition = FormStartPosition.CenterParent;
                    // The node is kept in the form's Tag so resetActivePropertyBox knows which
                    // node to redraw when the form closes.
                    locationProperties.Tag = this.currentItemNode;
                    // Subscribing to FormClosed is what later clears ActivePropertyBox and writes
                    // the edited item back.
                    locationProperties.FormClosed += this.resetActivePropertyBox;
                    locationProperties.Owner = ParentForm;
                    locationProperties.Show();

                    this.ActivePropertyBox = locationProperties;
                    break;
                  case ItemType.Extrapolation:
                    ExtrapolationItem extrapolation = (ExtrapolationItem)this.MotionDatabase.GetItem(buildFullNodeName(this.currentItemNode), ItemType.Extrapolation);
                    ExtrapolationPropertiesForm extrapolationProperties = new ExtrapolationPropertiesForm(extrapolation, this.ExtrapolationPropertiesHelpClick);
                    extrapolationProperties.StartPosition = FormStartPosition.CenterParent;
                    extrapolationProperties.Tag = this.currentItemNode;
                    extrapolationProperties.FormClosed += this.resetActivePropertyBox;
                    extrapolationProperties.Owner = ParentForm;
                    extrapolationProperties.Show();

                    this.ActivePropertyBox = extrapolationProperties;
                    break;
                  case ItemType.Interpolation:
                    InterpolationItem interpolation = (InterpolationItem)this.MotionDatabase.GetItem(buildFullNodeName(this.currentItemNode), ItemType.Interpolation);
                    InterpolationPropertiesForm interpolationProperties = new InterpolationPropertiesForm(interpolation, this.InterpolationPropertiesHelpClick);
                    interpolationProperties.StartPosition = FormStartPosition.CenterParent;
                    interpolationProperties.Tag = this.currentItemNode;
                    interpolationProperties.FormClosed += this.resetActivePropertyBox;
                    interpolationProperties.Owner = ParentForm;
                    interpolationProperties.Show();

                    this.ActivePropertyBox = interpolationProperties;
                    break;
                  case ItemType.Speed:
                    SettingsItem settings = (SettingsItem)this.MotionDatabase.GetItem(buildFullNodeName(this.currentItemNode), ItemType.Speed);
                    SettingsPropertiesForm settingsProperties = new SettingsPropertiesForm(settings, this.SettingsPropertiesHelpClick);
                    settingsProperties.StartPosition = FormStartPosition.CenterParent;
                    settingsProperties.Tag = this.currentItemNode;
                    settingsProperties.FormClosed += this.resetActivePropertyBox;
                    settingsProperties.Owner = ParentForm;
                    settingsProperties.Show();

                    this.ActivePropertyBox = settingsProperties;
                    break;
                  case ItemType.Path:
                    PathItem path = (PathItem)this.MotionDatabase.GetItem(buildFullNodeName(this.currentItemNode), ItemType.Path);
                    // Path and region forms are told whether the platform's kinematics support
                    // straight-line moves.
                    PathPropertiesForm pathProperties = new PathPropertiesForm(
                        path,
                        this.moverConfiguration.Kinematics.SupportsStraightLineMoves,
                        this.PathPropertiesHelpClick);
                    pathProperties.StartPosition = FormStartPosition.CenterParent;
                    pathProperties.Tag = this.currentItemNode;
                    pathProperties.FormClosed += this.resetActivePropertyBox;
                    pathProperties.Owner = ParentForm;
                    pathProperties.Show();

                    this.ActivePropertyBox = pathProperties;
                    break;
                  case ItemType.Region:
                    RegionItem region = (RegionItem)this.MotionDatabase.GetItem(buildFullNodeName(this.currentItemNode), ItemType.Region);
                    RegionPropertiesForm regionProperties = new RegionPropertiesForm(
                        region,
                        this.moverConfiguration.Kinematics.SupportsStraightLineMoves,
                        this.RegionPropertiesHelpClick);
                    regionProperties.StartPosition = FormStartPosition.CenterParent;
                    regionProperties.Tag = this.currentItemNode;
                    regionProperties.FormClosed += this.resetActivePropertyBox;
                    regionProperties.Owner = ParentForm;
                    regionProperties.Show();

                    this.ActivePropertyBox = regionProperties;
                    break;
                }
            }
        }
        /// <summary>
        /// Handles FormClosed for every property form. It always frees the single-form slot, then
        /// writes back only when the form reports a change. A section form's change rebuilds that
        /// section node; an item form's change redraws the item node.
        /// </summary>
        private void resetActivePropertyBox(object sender, FormClosedEventArgs e) {
            this.ActivePropertyBox = null;

            SectionPropertiesForm SectionProperties = sender as SectionPropertiesForm;
            if (SectionProperties != null) {
                // When nothing changed, the database and the tree are left as they were.
                if (SectionProperties.SectionInfoModified) {
                    this.MotionDatabase.UpdateSectionInfo(SectionProperties.SectionInfo);
                    TreeNode node = (TreeNode)SectionProperties.Tag;
                    // formatSectionNode adds the subsection and item nodes afresh.
                    node.Nodes.Clear();
                    this.formatSectionNode(node, SectionProperties.SectionInfo);
                    this.ReportDBModifiedState();
                }
                return;
            }

            // Any form that is not a section form is cast to IEditItemData; all the item property
            // forms opened above are expected to implement it.
            IEditItemData ItemProperties = (IEditItemData)sender;
            if (ItemProperties.ItemModified) {
                this.MotionDatabase.UpdateItem(ItemProperties.ItemToEdit);
                TreeNode node = (TreeNode)((Form)sender).Tag;
                this.formatItemNode(node, ItemProperties.ItemToEdit);

                // The pane is refreshed only when the edited node is still the hovered one.
                if (this.currentItemNode == node) {
                    this.MotionDBItemData.Lines = node.Tag.ToString().Split('\n');
                }
                this.ReportDBModifiedState();
            }
        }

        // Extract useful parts of the menu name from the current node
        static string buildFullNodeName(TreeNode node) {
            // For an item node this gives "Section:item", taken from the grandparent and the node
            // text. For a section or subsection node it returns just the node's own text.
            String fullName = node.Text;

            if (node.Parent != null)
                if (node.Parent.Parent != null)
                    fullName = node.Parent.Parent.Text + ":" + node.Text;
            return fullName;
        }
        static ItemType parseItemTypeNodeText(String nodeText) {
            // Drops the last character of the subsection text and parses it case-insensitively, so
            // "speeds" gives Speed. Text that names no ItemType makes Enum.Parse throw
            // ArgumentException.
            return (ItemType)Enum.Parse(typeof(ItemType), nodeText.Substring(0, nodeText.Length - 1), true);
        }

        /// <summary>
        /// Deletes the hovered section after the user confirms. The confirmation defaults to
        /// Cancel, so pressing Enter in the dialog does not delete.
        /// </summary>
        private void SectionDelete_Click(object sender, EventArgs e) {
            if (this.currentItemNode == null) { return; }

            Debug.Assert(this.currentItemNode.Parent == null);

            // Confirm the action with the user
            if (MessageBox.Show(this, string.Format(CultureInfo.InvariantCulture, Resources.confirmDeleteSection, this.currentItemNode.Text), string.Format(CultureInfo.InvariantCulture, Resources.deleteSectionTitle, this.currentItemNode.Text), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Cancel) {
                return;
            }

            try {
                // The tree node is removed only after the database delete succeeded, so on a
                // DBException the node stays and the message explains why.
                DeleteSection(this.MotionDatabase, this.currentItemNode.Text, this.AutoFixSectionReferences);
                this.ReportDBModifiedState();
                this.currentItemNode.TreeView.Nodes.Remove(this.currentItemNode);
                this.currentItemNode = null;
            } catch (DBException exception) {
                MessageBox.Show(this, string.Format(CultureInfo.InvariantCulture, Resources.unableToDeleteSection, exception.Message));
            }
        }
        /// <summary>
        /// Only starts an in-place edit; the rename itself happens in MotionDBTree_AfterLabelEdit,
        /// which also turns LabelEdit back off.
        /// </summary>
        private void SectionRename_Click(object sender, EventArgs e) {
            if (this.currentItemNode == null) { return; }

            this.MotionDBTree.SelectedNode = this.currentItemNode;
            this.MotionDBTree.LabelEdit = true;
            this.currentItemNode.BeginEdit();
        }
        /// <summary>
        /// Sets or clears the needs-verification flag on every hand-made location in a section,
        /// then rebuilds the tree once. If a DBException occurs partway, items already updated keep
        /// their new flag and the tree is not refreshed.
        /// </summary>
        private void SetSectionNeedsVerificationFlags(string sectionName, bool needsVerification) {
            Collection<ItemIdentification> itemNames = this.MotionDatabase.GetItemNames(sectionName);

            try {
                foreach (ItemIdentification item in itemNames) {
                    // Only hand-made location items carry the flag; other item types and derived
                    // locations are skipped.
                    if ((item.ItemType != ItemType.Location) || item.Autogenerated) {
                        continue;
                    }
                    LocationItem location = this.motionDatabase.GetItem(DBConfiguration.CanonicalItemName(item.ItemName, sectionName), item.ItemType) as LocationItem;

                    // Only items whose flag actually changes are written back, so the database is
                    // not marked modified needlessly.
                    if (location.NeedsVerification != needsVerification) {
                        location.NeedsVerification = needsVerification;
                        this.motionDatabase.UpdateItem(location);
                    }
                }

                this.RefreshDatabase();
            } catch (DBException exception) {
                MessageBox.Show(this, string.Format(CultureInfo.InvariantCulture, Resources.unableToMarkLocations, exception.Message));
            }
        }
        /// <summary>
        /// Clears the flag on every location in the hovered section; the wait cursor covers the
        /// update and the full refresh.
        /// </summary>
        private void SectionMarkTested_Click(object sender, EventArgs e) {
            if (this.MotionDatabase == null) { return; }

            if (this.currentItemNode == null) { return; }

            Debug.Assert(this.currentItemNode.Parent == null);

            Cursor.Current = Cursors.WaitCursor;
            this.SetSectionNeedsVerificationFlags(this.currentItemNode.Text, false);
            Cursor.Current = Cursors.Default;
        }
        /// <summary>
        /// Sets the flag on every location in the hovered section, the reverse of the command
        /// above.
        /// </summary>
        private void SectionMarkUntested_Click(object sender, EventArgs e) {
            if (this.MotionDatabase == null) { return; }

            if (this.currentItemNode == null) { return; }

            Debug.Assert(this.currentItemNode.Parent == null);

            Cursor.Current = Cursors.WaitCursor;
            this.SetSectionNeedsVerificationFlags(this.currentItemNode.Text, true);
            Cursor.Current = Cursors.Default;
        }
        /// <summary>
        /// Asks the database to recalculate derived locations for the hovered section, then
        /// rebuilds the tree so the new derived nodes appear.
        /// </summary>
        private void SectionRecalculate_Click(object sender, EventArgs e) {
            if (this.MotionDatabase == null) { return; }

            if (this.currentItemNode == null) { return; }

            Debug.Assert(this.currentItemNode.Parent == null);

            Cursor.Current = Cursors.WaitCursor;
            try {
                // This text is shown only briefly, because RefreshDatabase replaces it with
                // "Refreshing..." and then with the modified state.
                this.ReportDBState("Recalculating...", false);
                this.MotionDatabase.Interpolate(this.currentItemNode.Text);
                this.RefreshDatabase();
            } catch (DBException exception) {
                MessageBox.Show(this, string.Format(CultureInfo.InvariantCulture, Resources.unableToRecalculateSection, exception.Message));
            }
            Cursor.Current = Cursors.Default;
        }
        /// <summary>
        /// Adds a placeholder root node and opens it for editing. Nothing is written to the
        /// database until MotionDBTree_AfterLabelEdit sees the placeholder text and creates the
        /// section.
        /// </summary>
        private void SectionNew_Click(object sender, EventArgs e) {
            this.MotionDBTree.BeginUpdate();

            // AfterLabelEdit recognises this exact text as a section that has not yet been
            // created, so it must match the string checked there.
            TreeNode node = new TreeNode("New_Section");
            this.MotionDBTree.Nodes.Add(node);
            this.currentItemNode = node;

            this.MotionDBTree.EndUpdate();
            // Repainting before BeginEdit lets the edit box open over a node that is already
            // drawn.
            this.Refresh();
            this.MotionDBTree.SelectedNode = this.currentItemNode;
            this.MotionDBTree.LabelEdit = true;
            this.currentItemNode.BeginEdit();
        }
        /// <summary>
        /// Opens the section property form only for a root node and only when no other property
        /// form is open.
        /// </summary>
        private void SectionProperties_Click(object sender, EventArgs e) {
            if (this.MotionDatabase == null) { return; }

            if (this.currentItemNode == null) { return; }

            // Only section nodes, which have no parent, have section properties.
            if (this.currentItemNode.Parent != null) { return; }

            if (this.ActivePropertyBox == null) {
                SectionInfo info = this.MotionDatabase.GetSectionInfo(this.currentItemNode.Text);

                SectionPropertiesForm sectionProperties = new SectionPropertiesForm(info, this.SectionPropertiesHelpClick);

                sectionProperties.Tag = this.currentItemNode;
                sectionProperties.FormClosed += this.resetActivePropertyBox;
                sectionProperties.Owner = this.ParentForm;
                sectionProperties.Show();
                this.ActivePropertyBox = sectionProperties;
            }
        }

        /// <summary>
        /// Adds a placeholder child under the hovered subsection node. The item is created in the
        /// database only when the edit completes in MotionDBTree_AfterLabelEdit, which reads the
        /// subsection text to choose the item type.
        /// </summary>
        private void NewItem_Click(object sender, EventArgs e) {
            this.MotionDBTree.BeginUpdate();

            TreeNode node = new TreeNode("New_Item");
            this.currentItemNode.Nodes.Add(node);
            this.currentItemNode = node;

            this.MotionDBTree.EndUpdate();
            this.Refresh();
            this.MotionDBTree.SelectedNode = this.currentItemNode;
            this.MotionDBTree.LabelEdit = true;
            this.currentItemNode.BeginEdit();
        }
        /// <summary>
        /// Starts an in-place edit; MotionDBTree_AfterLabelEdit moves the item under its new name.
        /// </summary>
        private void ItemRename_Click(object sender, EventArgs e) {
            if (this.currentItemNode == null) { return; }

            this.MotionDBTree.SelectedNode = this.currentItemNode;
            this.MotionDBTree.LabelEdit = true;
            this.currentItemNode.BeginEdit();
        }
        /// <summary>
        /// Deletes the hovered item after the user confirms, defaulting to Cancel. The full name is
        /// built from the grandparent section node and the item's text.
        /// </summary>
        private void ItemDelete_Click(object sender, EventArgs e) {
            if (this.currentItemNode == null) { return; }

            String fullItemName = this.currentItemNode.Parent.Parent.Text + ":" + this.currentItemNode.Text;

            // Confirm the action with the user
            if (MessageBox.Show(this, string.Format(CultureInfo.InvariantCulture, Resources.confirmDeleteItem, this.currentItemNode.Text), string.Format(CultureInfo.InvariantCulture, Resources.deleteItemTitle, fullItemName), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Cancel) {
                return;
            }

            try {
                this.MotionDatabase.DeleteItem(fullItemName);
                this.ReportDBModifiedState();
                this.currentItemNode.TreeView.Nodes.Remove(this.currentItemNode);
                this.currentItemNode = null;
            } catch (DBException exception) {
                MessageBox.Show(this, string.Format(CultureInfo.InvariantCulture, Resources.unableToDeleteItem, exception.Message));
            }
        }

        /// <summary>
        /// Finishes every in-place edit: it creates a section or item for a placeholder node, or
        /// renames an existing section or item. Invalid names reopen the editor, and database
        /// errors restore the previous state.
        /// </summary>
        private void MotionDBTree_AfterLabelEdit(object sender, NodeLabelEditEventArgs e) {
            // LabelEdit stays off except during an edit started by a command, so users cannot
            // rename nodes by clicking on them.
            this.MotionDBTree.LabelEdit = false;

            // A null label means the edit was cancelled. Placeholder nodes are then removed,
            // because nothing was created for them.
            if (e.Label == null) {
                if (e.Node.Text == "New_Section" || e.Node.Text == "New_Item") {
                    e.Node.TreeView.Nodes.Remove(e.Node);
                } else {
                    e.CancelEdit = true;
                }
            } else {
                if (e.Node.Text == "New_Section") {
                    // An invalid name reopens the editor on the same node. Cancelling the edit
                    // keeps the placeholder text, so the next completed edit is still treated as a
                    // creation.
                    if (!DBConfiguration.SectionNameIsValid(e.Label)) {
                        MessageBox.Show(this, Resources.invalidSectionName);
                        e.CancelEdit = true;
                        e.Node.TreeView.LabelEdit = true;
                        e.Node.BeginEdit();
                    } else {
                        try {
                            this.MotionDatabase.CreateSection(e.Label);
                            // The SectionInfo is built locally rather than read back, so the new
                            // section shows as enabled; the item loop in formatSectionNode then
                            // reads the section's items from the database.
                            SectionInfo si = new SectionInfo();
                            si.Name = e.Label;
                            si.Modified = true;
                            si.Enabled = true;
                            this.formatSectionNode(e.Node, si);
                            e.Node.Expand();
                            this.ReportDBModifiedState();
                        } catch (DBException exception) {
                            e.Node.TreeView.Nodes.Remove(e.Node);
                            MessageBox.Show(this, string.Format(CultureInfo.InvariantCulture, Resources.unableToCreateSection, exception.Message));
                        }
                    }
                } else if (e.Node.Text == "New_Item") {
                    if (!DBConfiguration.ItemNameIsValid(e.Label)) {
                        MessageBox.Show(this, Resources.invalidItemName);
                        e.CancelEdit = true;
                        e.Node.TreeView.LabelEdit = true;
                        e.Node.BeginEdit();
                    } else {
                        try {
                            String fullSectionName = e.Node.Parent.Parent.Text;
                            String newItemName = e.Label;
                            Item newItem;

                            // The subsection the placeholder sits under decides which kind of item
                            // is created.
                            switch (parseItemTypeNodeText(e.Node.Parent.Text)) {
                              case ItemType.Location:
                                newItem = new LocationItem();
                                newItem.SectionName = fullSectionName;
                                newItem.Name = newItemName;
                                break;
                              case ItemType.Speed:
                                newItem = new SettingsItem();
                                newItem.SectionName = fullSectionName;
                                newItem.Name = newItemName;
                                break;
                              case ItemType.Path:
                                newItem = new PathItem();
                                newItem.SectionName = fullSectionName;
                                newItem.Name = newItemName;
                                break;
                              case ItemType.Region:
                                newItem = new RegionItem();
                                newItem.SectionName = fullSectionName;
                                newItem.Name = newItemName;
                                break;
                              case ItemType.Interpolation:
                                newItem = new InterpolationItem();
                                newItem.SectionName = fullSectionName;
                                newItem.Name = newItemName;
                                break;
                              case ItemType.Extrapolation:
                                newItem = new ExtrapolationItem();
                                newItem.SectionName = fullSectionName;
                                newItem.Name = newItemName;
                                break;
                              default:
                                newItem = null;
                                break;
                            }
                            // The assertion only runs in debug builds; a subsection type with no
                            // case here reaches CreateItem with null.
                            Debug.Assert(newItem != null);

                            this.MotionDatabase.CreateItem(newItem);

                            // Setting Text explicitly replaces the placeholder text, so the node
                            // is no longer treated as a new item.
                            e.Node.Text = newItemName;
                            this.formatItemNode(e.Node, newItem);
                            this.ReportDBModifiedState();
                        } catch (DBException exception) {
                            e.Node.TreeView.Nodes.Remove(e.Node);
                            MessageBox.Show(this, string.Format(CultureInfo.InvariantCulture, Resources.unableToCreateItem, exception.Message));
                        }
                    }
                } else {
                    // A section node has no parent; sections and items follow different name rules.
                    if (e.Node.Parent == null ? !DBConfiguration.SectionNameIsValid(e.Label) : !DBConfiguration.ItemNameIsValid(e.Label)) {
                        MessageBox.Show(this, e.Node.Parent == null ? Resources.invalidSectionName : Resources.invalidItemName);
                        e.CancelEdit = true;
                        e.Node.TreeView.LabelEdit = true;
                        e.Node.BeginEdit();
                    } else {
                        try {
                            // Here's where we do the real work of renaming
                            if (e.Node.Parent == null) {
                                // We're renaming a section;  fix up references in paths and regions
                                RenameSection(this.MotionDatabase, e.Node.Text, e.Label, this.AutoFixSectionReferences);
                                e.Node.Text = e.Label;
                            } else {
                                // We're renaming an item.
                                String fullSectionName = e.Node.Parent.Parent.Text;
                                String NewItemName = e.Label;

                                // An item rename is done as a move from the old full name to the
                                // new one within the same section, and the item is then read back
                                // so the node shows the stored data.
                                this.MotionDatabase.MoveItem(fullSectionName + ":" + e.Node.Text, fullSectionName + ":" + NewItemName);
                                e.Node.Text = NewItemName;
                                ItemType T = parseItemTypeNodeText(e.Node.Parent.Text);
                                this.formatItemNode(e.Node, this.MotionDatabase.GetItem(fullSectionName + ":" + NewItemName, T));
                            }
                            this.ReportDBModifiedState();
                        } catch (DBException exception) {
                            // Cancelling the edit restores the node's old label, so the tree keeps
                            // matching the database after a failed rename.
                            e.CancelEdit = true;
                            MessageBox.Show(this, string.Format(CultureInfo.InvariantCulture, Resources.unableToRenameItem, exception.Message));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Clears the verification flag on one location; the command does nothing unless the
        /// hovered node is an item under the locations subsection.
        /// </summary>
        private void ItemMarkTested_Click(object sender, EventArgs e) {
            if (this.currentItemNode == null || this.currentItemNode.Parent == null || this.currentItemNode.Parent.Parent == null) {
                return;
            }

            // Parsing the subsection text keeps the command to location items, even if the menu
            // entry is reached from another node.
            if (!(parseItemTypeNodeText(this.currentItemNode.Parent.Text) == ItemType.Location)) {
                return;
            }

            this.SetItemNeedsVerificationFlag(buildFullNodeName(this.currentItemNode), false);
        }
        private void ItemMarkUntested_Click(object sender, EventArgs e) {
            if (this.currentItemNode == null || this.currentItemNode.Parent == null || this.currentItemNode.Parent.Parent == null) {
                return;
            }

            if (!(parseItemTypeNodeText(this.currentItemNode.Parent.Text) == ItemType.Location)) {
                return;
            }

            this.SetItemNeedsVerificationFlag(buildFullNodeName(this.currentItemNode), true);
        }
        /// <summary>
        /// Changes the flag on one location and redraws the hovered node, which turns black or blue
        /// to match. Derived locations are skipped, and an unchanged flag leaves the database
        /// untouched.
        /// </summary>
        private void SetItemNeedsVerificationFlag(string itemName, bool flag) {
            try {
                LocationItem item = this.MotionDatabase.GetItem(itemName, ItemType.Location) as LocationItem;
                Debug.Assert(item != null);

                if (item.AutoGenerated) { return; }

                if (item.NeedsVerification != flag) {
                    item.NeedsVerification = flag;
                    this.MotionDatabase.UpdateItem(item);
                    this.formatItemNode(this.currentItemNode, item);
                    this.ReportDBModifiedState();
                }
            } catch (DBException exception) {
                MessageBox.Show(this, string.Format(CultureInfo.InvariantCulture, Resources.unableToMarkLocation, exception.Message));
            }
        }

        /// <summary>
        /// Double-clicking an item node opens its property form. The stale reference to a disposed
        /// form is cleared first, so a form that has already gone does not block the command.
        /// </summary>
        private void MotionDBTree_DoubleClick(object sender, EventArgs e) {
            if (this.ActivePropertyBox != null) {
                if (this.ActivePropertyBox.IsDisposed)
                    this.ActivePropertyBox = null;
            }
            if (
                   (this.currentItemNode == null) 
                || (this.ActivePropertyBox != null)
                ) {
                return;
            }

            // Section and subsection nodes ignore the double-click; only nodes two levels down are
            // items.
            if (this.currentItemNode.Parent == null) {
                // Clicked on a section node
            } else if (
                    this.currentItemNode.Parent.Parent != null
                ) {
                // Must be the node for some database item
                this.ItemProperties_Click(sender, e);
            } else {
                // Must be the node for settings, locations, etc
            }
        }

        /// <summary>
        /// On right-click, selects the node under the pointer and builds a context menu for its
        /// depth. Application extension items are listed first, then the built-in commands, and the
        /// matching Before...MenuShow event is raised just before the menu is shown.
        /// </summary>
        private void MotionDBTree_MouseUp(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Right) {
                TreeNode n = this.MotionDBTree.GetNodeAt(e.X, e.Y);

                this.MotionDBTree.SelectedNode = n;
                if (n == null) { return; }

                // A new menu is built on every click, so the enabled state and the extension items
                // are worked out afresh each time.
                this.itemContext = new ContextMenu();

                if (n.Parent == null) {
                    // Application items are listed first; the event raised below can change them
                    // before the menu appears.
                    foreach (MenuItem m in this.SectionMenuItems) {
                        this.itemContext.MenuItems.Add(m);
                    }

                    this.itemContext.MenuItems.Add(new MenuItem("&Create Section", new EventHandler(this.SectionNew_Click)));
                    this.itemContext.MenuItems.Add(new MenuItem("&Delete Section", new EventHandler(this.SectionDelete_Click)));
                    this.itemContext.MenuItems.Add(new MenuItem("&Rename Section", new EventHandler(this.SectionRename_Click)));
                    this.itemContext.MenuItems.Add(new MenuItem("-"));
                    this.itemContext.MenuItems.Add(new MenuItem("&Mark locations as Tested", new EventHandler(this.SectionMarkTested_Click)));
                    this.itemContext.MenuItems.Add(new MenuItem("Mark locations as &Untested", new EventHandler(this.SectionMarkUntested_Click)));
                    this.itemContext.MenuItems.Add(new MenuItem("-"));
                    this.itemContext.MenuItems.Add(new MenuItem("R&ecalculate derived locations", new EventHandler(this.SectionRecalculate_Click)));
                    this.itemContext.MenuItems.Add(new MenuItem("&Properties", new EventHandler(this.SectionProperties_Click)));

                    // Properties was added last, so the last index disables it while another
                    // property form is still open. A disposed form only clears the stale
                    // reference.
                    if (this.ActivePropertyBox != null) {
                        if (this.ActivePropertyBox.IsDisposed)
                            this.ActivePropertyBox = null;
                        else {
                            this.itemContext.MenuItems[this.itemContext.MenuItems.Count - 1].Enabled = false;
                        }
                    }

                    this.OnBeforeSectionMenuShow(new EventArgs());
                } else if (n.Parent.Parent == null) {
                    // A subsection node offers only item creation. Its text minus the last
                    // character names the kind, so "locations" gives "New location".
                    this.itemContext.MenuItems.Add(new MenuItem("& New " + n.Text.Substring(0, n.Text.Length - 1), new EventHandler(this.NewItem_Click)));
                } else {
                    // Only the locations and speeds subsections get extension items, and only
                    // locations get the tested and untested commands.
                    if (n.Parent.Text == "locations") {
                        foreach (MenuItem m in this.LocationMenuItems) {
                            this.itemContext.MenuItems.Add(m);
                        }

                        this.itemContext.MenuItems.Add(new MenuItem("&Mark as Tested", new EventHandler(this.ItemMarkTested_Click)));
                        this.itemContext.MenuItems.Add(new MenuItem("Mark as &Untested", new EventHandler(this.ItemMarkUntested_Click)));
                        this.itemContext.MenuItems.Add(new MenuItem("-"));
                    } else if (n.Parent.Text == "speeds") {
                        foreach (MenuItem m in this.SettingsMenuItems) {
                            this.itemContext.MenuItems.Add(m);
                        }
                    } 
                    
                    this.itemContext.MenuItems.Add(new MenuItem("&Delete", new EventHandler(this.ItemDelete_Click)));
                    this.itemContext.MenuItems.Add(new MenuItem("&Rename", new EventHandler(this.ItemRename_Click)));
                    this.itemContext.MenuItems.Add(new MenuItem("-"));

                    this.itemContext.MenuItems.Add(new MenuItem("&Properties", new EventHandler(this.ItemProperties_Click)));
                    if (this.ActivePropertyBox != null) {
                        if (this.ActivePropertyBox.IsDisposed)
                            this.ActivePropertyBox = null;
                        else {
                            this.itemContext.MenuItems[this.itemContext.MenuItems.Count - 1].Enabled = false;
                        }
                    }

                    // The event is raised after the built-in items are added, so handlers see the
                    // whole menu.
                    if (n.Parent.Text == "locations") {
                        this.OnBeforeLocationMenuShow(new EventArgs());
                    } else if (n.Parent.Text == "speeds") {
                        this.OnBeforeSettingsMenuShow(new EventArgs());
                    }
                }

                // The click point is converted from tree coordinates to screen coordinates and
                // then to this control's coordinates, because the menu is shown relative to the
                // control, not the tree.
                Point p = this.MotionDBTree.PointToScreen(new Point(e.X, e.Y));
                this.itemContext.Show(this, this.PointToClient(p), LeftRightAlignment.Right);
            }
        }

        /// <summary>
        /// Enter with no modifier keys opens the property form of the selected item, giving a
        /// keyboard path to what double-click does.
        /// </summary>
        private void MotionDBTree_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Return && e.Modifiers == Keys.None) {
                TreeNode node = this.MotionDBTree.SelectedNode;

                // Accepts only nodes exactly three levels deep, that is items under a subsection
                // under a section.
                if (
                         (node != null) 
                    && (node.Parent != null)
                    && (node.Parent.Parent != null) 
                    && (node.Parent.Parent.Parent == null)
                    ) {
                    // An appropriate node is selected - which means, not a section heading node
                    try {
                        // Parsing first makes sure the subsection text names an item type; if it
                        // does not, the exception is swallowed and the key press goes on as usual.
                        parseItemTypeNodeText(node.Parent.Text);
                        this.currentItemNode = node;
                        this.ItemProperties_Click(sender, e);
                        // The key press is suppressed only once the form has been requested, so
                        // Enter is not also processed by the tree.
                        e.SuppressKeyPress = true;
                    } catch (Exception) {
                        // do nothing if something bad happened
                    }
                }
            }
        }

        /// <summary>
        /// Hidden derived nodes are removed rather than collapsed, so toggling the checkbox, or
        /// setting ShowDerivedLocations, requires a full rebuild.
        /// </summary>
        private void ShowDerived_CheckedChanged(object sender, EventArgs e) {
            this.RefreshDatabase();
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Holds designer-created components; it stays null unless the designer adds components
        /// that need a container.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the designer's components when disposing is true, then lets the base class
        /// dispose the child controls.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Creates the layout: a group box whose horizontal split container holds the tree above
        /// the read-only detail pane, with the derived-locations checkbox and the status label
        /// along the bottom. The detail pane uses a fixed-width font so the padded "name = value"
        /// columns line up.
        /// </summary>
        private void InitializeComponent() {
            this.ShowDerived = new System.Windows.Forms.CheckBox();
            this.MotionDBGroup = new System.Windows.Forms.GroupBox();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.MotionDBTree = new System.Windows.Forms.TreeView();
            this.MotionDBItemData = new System.Windows.Forms.TextBox();
            this.DBStateLabel = new System.Windows.Forms.Label();
            this.MotionDBGroup.SuspendLayout();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // ShowDerived
            // 
            this.ShowDerived.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ShowDerived.AutoSize = true;
            this.ShowDerived.Checked = true;
            this.ShowDerived.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ShowDerived.Location = new System.Drawing.Point(5, 446);
            this.ShowDerived.Name = "ShowDerived";
            this.ShowDerived.Size = new System.Drawing.Size(136, 17);
            this.ShowDerived.TabIndex = 4;
            this.ShowDerived.Text = "Show derived locations";
            this.ShowDerived.UseVisualStyleBackColor = true;
            this.ShowDerived.CheckedChanged += new System.EventHandler(this.ShowDerived_CheckedChanged);
            // 
            // MotionDBGroup
            // 
            this.MotionDBGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.MotionDBGroup.Controls.Add(this.splitContainer);
            this.MotionDBGroup.Location = new System.Drawing.Point(2, 1);
            this.MotionDBGroup.Name = "MotionDBGroup";
            this.MotionDBGroup.Size = new System.Drawing.Size(444, 439);
            this.MotionDBGroup.TabIndex = 3;
            this.MotionDBGroup.TabStop = false;
            this.MotionDBGroup.Text = "Motion Database";
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(3, 16);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.MotionDBTree);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.MotionDBItemData);
            this.splitContainer.Size = new System.Drawing.Size(438, 420);
            this.splitContainer.SplitterDistance = 250;
            this.splitContainer.TabIndex = 2;
            // 
            // MotionDBTree
            // 
            this.MotionDBTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MotionDBTree.HideSelection = false;
            this.MotionDBTree.Location = new System.Drawing.Point(0, 0);
            this.MotionDBTree.Name = "MotionDBTree";
            this.MotionDBTree.Size = new System.Drawing.Size(438, 250);
            this.MotionDBTree.TabIndex = 0;
            this.MotionDBTree.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.MotionDBTree_AfterLabelEdit);
            this.MotionDBTree.DoubleClick += new System.EventHandler(this.MotionDBTree_DoubleClick);
            this.MotionDBTree.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MotionDBTree_MouseUp);
            this.MotionDBTree.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MotionDBTree_MouseMove);
            this.MotionDBTree.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MotionDBTree_KeyDown);
            this.MotionDBTree.MouseLeave += new System.EventHandler(this.MotionDBTree_MouseLeave);
            // 
            // MotionDBItemData
            // 
            this.MotionDBItemData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MotionDBItemData.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MotionDBItemData.Location = new System.Drawing.Point(0, 0);
            this.MotionDBItemData.Multiline = true;
            this.MotionDBItemData.Name = "MotionDBItemData";
            this.MotionDBItemData.ReadOnly = true;
            this.MotionDBItemData.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.MotionDBItemData.Size = new System.Drawing.Size(438, 166);
            this.MotionDBItemData.TabIndex = 0;
            this.MotionDBItemData.TabStop = false;
            this.MotionDBItemData.WordWrap = false;
            // 
            // DBStateLabel
            // 
            this.DBStateLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.DBStateLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DBStateLabel.ForeColor = System.Drawing.Color.Coral;
            this.DBStateLabel.Location = new System.Drawing.Point(326, 446);
            this.DBStateLabel.Name = "DBStateLabel";
            this.DBStateLabel.Size = new System.Drawing.Size(116, 16);
            this.DBStateLabel.TabIndex = 5;
            this.DBStateLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // MotionDBEditor
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.DBStateLabel);
            this.Controls.Add(this.ShowDerived);
            this.Controls.Add(this.MotionDBGroup);
            this.Name = "MotionDBEditor";
            this.Size = new System.Drawing.Size(448, 465);
            this.MotionDBGroup.ResumeLayout(false);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.Panel2.PerformLayout();
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Its Checked state is read by formatItemNode and exposed through ShowDerivedLocations.
        /// </summary>
        private System.Windows.Forms.CheckBox ShowDerived;
        /// <summary>
        /// Its caption is the Title property.
        /// </summary>
        private System.Windows.Forms.GroupBox MotionDBGroup;
        private System.Windows.Forms.SplitContainer splitContainer;
        /// <summary>
        /// Node depth encodes meaning: a root node is a section, a child is a subsection, a
        /// grandchild is an item.
        /// </summary>
        private System.Windows.Forms.TreeView MotionDBTree;
        /// <summary>
        /// Read-only and without word wrap, so each Tag line stays on one row.
        /// </summary>
        private System.Windows.Forms.TextBox MotionDBItemData;
        /// <summary>
        /// Written only through ReportDBState.
        /// </summary>
        private System.Windows.Forms.Label DBStateLabel;

        #endregion
    }
}

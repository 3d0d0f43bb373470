/*
 * Drives the WinForms motion-database editors, the jogger and the position display as a user
 * would, on a visible form running on a dedicated STA thread. Each editor test writes a
 * two-section database into a new temporary folder and opens it in the control. It then calls the
 * control's private click and label-edit handlers through reflection and checks the database
 * afterwards. A UI-thread timer answers the modal message boxes and dialogs those handlers open,
 * so the handlers return instead of blocking. The jogger and display tests first start the NullArm
 * mover and run its commands. They poll its state or log until the expected position appears, and
 * shut it down in a finally block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Brimerel.Automation.Motion.Framework;
using Brimerel.Automation.Motion.Framework.Forms.Controls;
using Brimerel.Automation.Motion.Framework.Locations;
using Brimerel.Automation.Motion.Framework.MotionData;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;
using Brimerel.Automation.Motion.MotionPlatforms.Null;
using Xunit;

namespace Brimerel.Tests
{
    /// <summary>
    /// The Framework.Forms.Controls controls on a shown form, driven through their own menu and
    /// button handlers: the editors on a database the test writes to a temporary folder, the jogger
    /// and the position display on the NullArm mover.
    /// </summary>
    [Collection("MoverRoot")]
    public class FormsTests
    {
        /// <summary>
        /// Deck section text with four locations: axis 0 is 10 in p[1] and 30 in p[3], leaving p[2]
        /// for the row interpolation over p[#] to fill. Each other subsection holds one item the
        /// tests name: above, row, slow, toReader and deck.
        /// </summary>
        const string Deck = @"<locFile version=""2.2"" enabled=""1"" handlerName=""Default"">
  <locations>
    <location name=""safe"" space=""j"" data=""0 0 0""/>
    <location name=""p[1]"" space=""j"" data=""10 -20 100""/>
    <location name=""p[3]"" space=""j"" data=""30 -20 100""/>
    <location name=""reader"" space=""c"" data=""250 0 -100 0 0 0 1""/>
  </locations>
  <extrapolations>
    <extrapolate name=""above"" inputPattern=""p[#]"" outputPattern=""q[#]"" outputInvariant=""False""><step coordinateSystem=""Joint"" axis=""1"" distance=""10""/></extrapolate>
  </extrapolations>
  <interpolations>
    <interpolate name=""row"" stride=""1"" pattern=""p[#]""/>
  </interpolations>
  <speeds>
    <speed name=""slow"" velocity=""0.5"" acceleration=""0.5"" jerk=""1""/>
  </speeds>
  <paths>
    <path name=""toReader"" points=""safe reader"" speeds=""slow""/>
  </paths>
  <regions>
    <region name=""deck"" points=""safe p[#]"" speed=""slow""/>
  </regions>
</locFile>";

        /// <summary>A database in a fresh folder: STDloc and the Deck section above.</summary>
        static Database NewDatabase()
        {
            // The GUID in the folder name gives each call its own directory, so tests do not share
            // database files.
            string dir = Path.Combine(Path.GetTempPath(), "brimerel-forms-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // STDloc is written as an empty enabled section, so the database starts with two
            // sections, STDloc and Deck, which later assertions compare against.
            File.WriteAllText(Path.Combine(dir, "STDloc.loc"), @"<locFile version=""2.2"" enabled=""1""/>");
            File.WriteAllText(Path.Combine(dir, "Deck.loc"), Deck);
            return new Database(dir);
        }

        /// <summary>The NullArm configuration, as an offline editor host loads it from Mover.cfg.</summary>
        static IPlatformConfiguration Configuration()
        {
            // The NullArm mover root is prepared first, so the Mover.cfg path built below is in
            // place when NullMotionPlatform reads it.
            NullArm.PrepareRoot();
            return new NullMotionPlatform(Path.Combine(Paths.LocalMoverRootDirectory, "NullArm", "Mover.cfg")).Configuration;
        }

        /// <summary>Runs the body on its own STA thread, as a WinForms host does, and rethrows its failure.</summary>
        static void OnUiThread(Action body)
        {
            // The body's exception is caught on its own thread and stored. An exception left
            // unhandled on a worker thread would end the process instead of failing the test.
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                try { body(); }
                catch (Exception e) { failure = e; }
            });
            // WinForms controls and modal dialogs need a single-threaded apartment, and the
            // apartment has to be set before Start.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Join blocks the test thread until the body has finished, so failure is read only
            // after the body's last write to it.
            thread.Join();
            // ExceptionDispatchInfo rethrows the stored exception with its original stack trace,
            // so xUnit reports the real assertion or handler failure.
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }

        /// <summary>Calls a control's private handler, as its menu item or button does.</summary>
        static object Invoke(object target, string method, params object[] args)
        {
            try
            {
                // Looks up a private instance method by name on the runtime type and calls it with
                // the given arguments.
                return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // Reflection wraps whatever the handler throws in TargetInvocationException.
                // Rethrowing the inner exception lets callers assert on the handler's own
                // exception type and message.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// Reads a private instance field of the object's runtime type, cast to T. It is used to
        /// reach child controls and state the controls keep private.
        /// </summary>
        static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        /// <summary>
        /// Writes a private instance field, standing in for state that a user gesture such as a
        /// right click would set.
        /// </summary>
        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        /// <summary>
        /// Answers the modal dialogs a handler opens: every message box gets the given answer and
        /// its text is kept in Messages; any other modal form goes to onForm.
        /// </summary>
        sealed class Dialogs : IDisposable
        {
            /// <summary>
            /// Texts of the message boxes, in the order the timer closed them.
            /// </summary>
            public readonly List<string> Messages = new List<string>();
            /// <summary>
            /// A WinForms timer ticks on the thread running the message loop. A modal dialog runs
            /// its own loop there, so ticks keep arriving while a handler is blocked inside
            /// ShowDialog or MessageBox.Show.
            /// </summary>
            readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

            public Dialogs(DialogResult answer, Action<Form> onForm = null)
            {
                // Open forms are checked every 50 ms, so a dialog is answered within about one
                // interval of appearing.
                timer.Interval = 50;
                timer.Tick += (s, e) =>
                {
                    // A copy of OpenForms is iterated because closing a form, or whatever onForm
                    // does, can change the collection during the loop.
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        // A message box is recognised by its type name, MessageBoxForm, and its
                        // text is read from the private msgbox_text field. Setting DialogResult on
                        // a modal form closes it with that result.
                        if (form.GetType().Name == "MessageBoxForm")
                        {
                            Messages.Add(Get<string>(form, "msgbox_text"));
                            form.DialogResult = answer;
                        }
                        else if (form.Modal && onForm != null)
                        {
                            // Other modal forms go to onForm, which has to close them, or the same
                            // form is handed over again on every tick. Non-modal forms, such as
                            // the host form, are left alone.
                            onForm(form);
                        }
                    }
                };
                timer.Start();
            }

            public void Dispose()
            {
                // Disposing the timer stops the ticks, so a dialog opened after the using block is
                // not answered.
                timer.Dispose();
            }
        }

        /// <summary>Places the control on a shown form, as a host does.</summary>
        static Form Host(Control control)
        {
            // A 700 by 500 client area together with DockStyle.Fill gives the control a real size
            // to lay out in.
            Form form = new Form();
            form.ClientSize = new Size(700, 500);
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            // Show followed by DoEvents creates the window handles and processes the pending show
            // and layout messages before any handler is called.
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Walks the tree one level per path element, matching node text and starting at the roots.
        /// For example, Node(tree, "Tray", "speeds") finds the root Tray and then its child speeds.
        /// </summary>
        static TreeNode Node(TreeView tree, params string[] path)
        {
            TreeNodeCollection nodes = tree.Nodes;
            TreeNode node = null;
            foreach (string text in path)
            {
                // SingleOrDefault throws if two siblings share the text, and a missing text fails
                // the assertion, which names that text.
                node = nodes.Cast<TreeNode>().SingleOrDefault(n => n.Text == text);
                Assert.True(node != null, "no node " + text);
                nodes = node.Nodes;
            }
            // Returns the node for the last element; an empty path returns null.
            return node;
        }

        /// <summary>Picks a node as the right-click does, then runs the chosen menu entry's handler.</summary>
        static void Menu(MotionDBEditor editor, TreeNode node, string handler)
        {
            // The handlers act on the node held in currentItemNode, which a right click would have
            // set. Here it is set directly.
            Set(editor, "currentItemNode", node);
            // The handler gets the usual sender and EventArgs, with the editor itself passed as
            // the sender.
            Invoke(editor, handler, editor, EventArgs.Empty);
        }

        /// <summary>Types a label into the node's open label editor and ends the edit, as the user does.</summary>
        static void EndLabelEdit(MotionDBEditor editor, TreeNode node, string label)
        {
            // A node may already be in edit, as right after a New entry; otherwise an edit is
            // started here. LabelEdit has to be on for BeginEdit to open the editor.
            if (!node.IsEditing)
            {
                node.TreeView.LabelEdit = true;
                node.BeginEdit();
            }
            // While a label is being edited the tree hosts exactly one TextBox child. Setting its
            // text stands in for the user's keystrokes.
            node.TreeView.Controls.OfType<TextBox>().Single().Text = label;
            // EndEdit(false) commits rather than cancels, which runs the editor's label-edit
            // handling. DoEvents lets that handling, and any message box it opens, complete.
            node.EndEdit(false);
            Application.DoEvents();
        }

        // The section and item menus of MotionDBEditor change the database.
        [Fact]
        public void MotionDBEditorMenusEditTheDatabase()
        {
            OnUiThread(() =>
            {
                // Each test builds its own database and editor inside the STA thread, so no
                // control crosses threads.
                Database db = NewDatabase();
                MotionDBEditor editor = new MotionDBEditor();
                // The Dialogs helper answers OK to every message box the menu handlers raise, so
                // none blocks the test.
                using (Form form = Host(editor))
                using (Dialogs dialogs = new Dialogs(DialogResult.OK))
                {
                    // OpenDatabase fills MotionDBTree, whose root nodes carry the section names
                    // and whose children are the subsections.
                    editor.OpenDatabase(db, Configuration());
                    TreeView tree = Get<TreeView>(editor, "MotionDBTree");

                    // Create Section, then name it.
                    Menu(editor, Node(tree, "Deck"), "SectionNew_Click");
                    // A new section's node is named New_Section until the label edit commits Tray.
                    EndLabelEdit(editor, Node(tree, "New_Section"), "Tray");
                    Assert.Equal("Tray", db.GetSectionInfo("Tray").Name);

                    // New speed in the new section's speeds subsection, then name it.
                    Menu(editor, Node(tree, "Tray", "speeds"), "NewItem_Click");
                    // The new item sits under the subsection as New_Item until it is renamed.
                    EndLabelEdit(editor, Node(tree, "Tray", "speeds", "New_Item"), "medium");
                    Assert.NotNull(db.GetItem("Tray:medium", ItemType.Speed));

                    // Rename the item, mark locations untested and tested, delete an item.
                    EndLabelEdit(editor, Node(tree, "Tray", "speeds", "medium"), "quick");
                    Assert.NotNull(db.GetItem("Tray:quick", ItemType.Speed));
                    // Reads NeedsVerification fresh from the database on each call, so every
                    // assertion sees what the last handler stored.
                    Func<string, bool> untested = name => ((LocationItem)db.GetItem("Deck:" + name, ItemType.Location)).NeedsVerification;
                    // Marking the section untested flags its locations. The item entry then clears
                    // safe alone, and the section entry clears the rest.
                    Menu(editor, Node(tree, "Deck"), "SectionMarkUntested_Click");
                    Assert.True(untested("safe") && untested("reader"));
                    Menu(editor, Node(tree, "Deck", "locations", "safe"), "ItemMarkTested_Click");
                    Assert.False(untested("safe"));
                    Menu(editor, Node(tree, "Deck"), "SectionMarkTested_Click");
                    Assert.False(untested("reader"));
                    Menu(editor, Node(tree, "Deck", "paths", "toReader"), "ItemDelete_Click");
                    Assert.Null(db.GetItem("Deck:toReader", ItemType.Path));

                    // Recalculate derived locations: p[2] lies between p[1] and the moved p[3].
                    LocationItem p3 = (LocationItem)db.GetItem("Deck:p[3]", ItemType.Location);
                    ((JointLocation)p3.Location)[0] = 50;
                    // The changed copy reaches the database only through UpdateItem, and that has
                    // to happen before the recalculation reads p[3].
                    db.UpdateItem(p3);
                    // Recalculate fills p[2] from the row interpolation. With axis 0 at 10 in p[1]
                    // and at 50 in the moved p[3], the midpoint is 30, compared to six decimal
                    // places.
                    Menu(editor, Node(tree, "Deck"), "SectionRecalculate_Click");
                    Assert.Equal(30, ((JointLocation)((LocationItem)db.GetItem("Deck:p[2]", ItemType.Location)).Location)[0], 6);

                    // Section Properties: the comment reaches the database and the node keeps its six subsections.
                    Menu(editor, Node(tree, "Tray"), "SectionProperties_Click");
                    // The handler does not return its form, so it is looked up among the open
                    // forms, and exactly one has to be there.
                    SectionPropertiesForm properties = Application.OpenForms.OfType<SectionPropertiesForm>().Single();
                    Get<TextBox>(properties, "commentBox").Text = "tray of plates";
                    Get<Button>(properties, "okButton").PerformClick();
                    Application.DoEvents();
                    Assert.Equal("tray of plates", db.GetSectionInfo("Tray").Comment);
                    Assert.Equal(6, Node(tree, "Tray").Nodes.Count);

                    // Rename a section to a valid dotted name, then delete it.
                    EndLabelEdit(editor, Node(tree, "Tray"), "Tray.2");
                    // A dot followed by a digit is accepted in a section name, unlike the leading
                    // digit or brackets refused in InvalidNamesAreRefused.
                    Assert.Contains(db.GetSectionInfoList(), s => s.Name == "Tray.2");
                    Menu(editor, Node(tree, "Tray.2"), "SectionDelete_Click");
                    // StartsWith checks that neither Tray nor Tray.2 remains.
                    Assert.DoesNotContain(db.GetSectionInfoList(), s => s.Name.StartsWith("Tray"));
                    // The edits leave the database marked modified; the test never saves it.
                    Assert.True(db.Modified());
                }
            });
        }

        // Each item type's property form opens on the item, edits it and saves it back.
        [Theory]
        [InlineData("speeds", "slow", "Velocity", 40)]
        [InlineData("paths", "toReader", "CapsuleRadius", 2.5)]
        [InlineData("regions", "deck", "SettingsName", "Deck:slow")]
        [InlineData("interpolations", "row", "Stride", 2)]
        [InlineData("extrapolations", "above", "OutputPattern", "r[#]")]
        public void ItemPropertyFormsSaveIntoTheDatabase(string subsection, string item, string property, object value)
        {
            OnUiThread(() =>
            {
                Database db = NewDatabase();
                MotionDBEditor editor = new MotionDBEditor();
                using (Form form = Host(editor))
                {
                    editor.OpenDatabase(db, Configuration());
                    TreeNode node = Node(Get<TreeView>(editor, "MotionDBTree"), "Deck", subsection, item);
                    PropertyGrid grid = null;
                    // The first pass opens the form, edits it and presses OK. The second pass
                    // reopens it and stops at once, leaving grid on the fresh form's object so the
                    // final assertion reads what was saved.
                    for (int pass = 0; pass < 2; pass++)
                    {
                        Menu(editor, node, "ItemProperties_Click");
                        // ItemProperties_Click keeps the form it opens in the ActivePropertyBox
                        // field.
                        Form properties = Get<Form>(editor, "ActivePropertyBox");
                        grid = Get<PropertyGrid>(properties, "propertyGrid");
                        if (pass == 1)
                            break;
                        // Values go through TypeDescriptor, the same property descriptors a
                        // PropertyGrid edits. The property name and value come from the InlineData
                        // rows.
                        TypeDescriptor.GetProperties(grid.SelectedObject)["Comment"].SetValue(grid.SelectedObject, "edited");
                        TypeDescriptor.GetProperties(grid.SelectedObject)[property].SetValue(grid.SelectedObject, value);
                        Get<Button>(properties, "okButton").PerformClick();
                        Application.DoEvents();
                    }
                    // Opened again, the form shows what was saved.
                    Assert.Equal(value, TypeDescriptor.GetProperties(grid.SelectedObject)[property].GetValue(grid.SelectedObject));
                    // The item type is the subsection name with its trailing s removed, parsed
                    // ignoring case. For example, speeds becomes speed and parses as
                    // ItemType.Speed.
                    ItemType type = (ItemType)Enum.Parse(typeof(ItemType), subsection.TrimEnd('s'), true);
                    Assert.Equal("edited", db.GetItem("Deck:" + item, type).Comment);
                }
            });
        }

        // Names that break the section or item name rule are refused with a message.
        [Theory]
        [InlineData("SectionNew_Click", "Deck", "1bad", "Invalid section name")]
        [InlineData("NewItem_Click", "Deck/speeds", "a b", "Invalid item name")]
        [InlineData(null, "Deck", "a[3]", "Invalid section name")]
        [InlineData(null, "Deck/speeds/slow", "x.2", "Invalid item name")]
        public void InvalidNamesAreRefused(string handler, string path, string label, string message)
        {
            OnUiThread(() =>
            {
                Database db = NewDatabase();
                MotionDBEditor editor = new MotionDBEditor();
                using (Form form = Host(editor))
                using (Dialogs dialogs = new Dialogs(DialogResult.OK))
                {
                    editor.OpenDatabase(db, Configuration());
                    TreeView tree = Get<TreeView>(editor, "MotionDBTree");
                    // The path string holds node texts separated by slashes, so Deck/speeds/slow
                    // reaches the slow item.
                    TreeNode node = Node(tree, path.Split('/'));
                    // With a handler, a new section or item is created and the editor selects it,
                    // and that node is the one named. Without a handler, the existing node is
                    // renamed.
                    if (handler != null)
                    {
                        Menu(editor, node, handler);
                        node = tree.SelectedNode;
                    }
                    EndLabelEdit(editor, node, label);
                    // The refused name is offered for editing again; the user gives up.
                    node.EndEdit(true);
                    // The EndEdit(true) just above cancels the edit reopened after the refusal.
                    // DoEvents lets the cancellation finish before the checks.
                    Application.DoEvents();

                    // Exactly one message box was raised, and its text starts with the expected
                    // message.
                    Assert.StartsWith(message, Assert.Single(dialogs.Messages));
                    // Names are sorted before comparing, so database order does not matter. No
                    // section was added or renamed.
                    Assert.Equal(new[] { "Deck", "STDloc" }, db.GetSectionInfoList().Select(s => s.Name).OrderBy(n => n));
                    Assert.Contains(db.GetItemNames("Deck"), i => i.ItemName == "slow");
                    // The refused label was not stored as an item name in Deck.
                    Assert.DoesNotContain(db.GetItemNames("Deck"), i => i.ItemName == label);
                }
            });
        }

        // SimplifiedDBEditor selects, adds (through its host), renames and deletes sections.
        [Fact]
        public void SimplifiedDBEditorSelectsAddsRenamesAndDeletesSections()
        {
            OnUiThread(() =>
            {
                Database db = NewDatabase();
                SimplifiedDBEditor editor = new SimplifiedDBEditor();
                using (Form form = Host(editor))
                using (Dialogs dialogs = new Dialogs(DialogResult.OK))
                {
                    editor.OpenDatabase(db, Configuration());
                    ListView view = Get<ListView>(editor, "dbView");
                    Button delete = Get<Button>(editor, "deleteButton");
                    // Each list item's Tag holds its section name. STDloc is listed first and is
                    // selected on opening, with the delete button disabled.
                    Assert.Equal(new[] { "STDloc", "Deck" }, view.Items.Cast<ListViewItem>().Select(i => (string)i.Tag));
                    Assert.Equal("STDloc", editor.SelectedSectionName);
                    Assert.False(delete.Enabled);

                    List<string> selections = new List<string>();
                    // The handler is attached after opening, so selections records only the
                    // changes made below.
                    editor.SelectedSectionChanged += (s, e) => selections.Add(editor.SelectedSectionName);
                    // SelectSection returns true when the section is found and selected. Selecting
                    // Deck raises the event and enables delete.
                    Assert.True(editor.SelectSection("Deck"));
                    Assert.Equal("Deck", selections.Last());
                    Assert.True(delete.Enabled);

                    // "+" leaves the creation to the host.
                    editor.AddButtonClicked += (s, e) => { db.CreateSection("Tray"); editor.RefreshDatabase(); };
                    Get<Button>(editor, "addButton").PerformClick();
                    Assert.True(editor.SelectSection("Tray"));

                    // Rename: the button opens the label editor, whose end the list view reports.
                    Get<Button>(editor, "renameButton").PerformClick();
                    // The list view would raise AfterLabelEdit itself. Here the event arguments
                    // are built for the selected index and the handler is called directly.
                    LabelEditEventArgs edit = new LabelEditEventArgs(view.SelectedIndices[0], "Tray.2");
                    Invoke(editor, "dbView_AfterLabelEdit", view, edit);
                    // CancelEdit staying false means the name was accepted. The item text is then
                    // set as the list view does after an accepted edit.
                    Assert.False(edit.CancelEdit);
                    view.Items[edit.Item].Text = edit.Label;
                    Assert.Equal("Tray.2", editor.SelectedSectionName);

                    // Delete removes the selected Tray.2, leaving the two starting sections in
                    // both the database and the list.
                    delete.PerformClick();
                    Assert.Equal(new[] { "Deck", "STDloc" }, db.GetSectionInfoList().Select(s => s.Name).OrderBy(n => n));
                    Assert.Equal(2, view.Items.Count);
                }
            });
        }

        // LocationPropertiesForm edits a location's comment and value; OK hands it back.
        [Fact]
        public void LocationPropertiesFormEditsALocation()
        {
            OnUiThread(() =>
            {
                Database db = NewDatabase();
                LocationItem item = (LocationItem)db.GetItem("Deck:p[1]", ItemType.Location);
                using (LocationPropertiesForm form = new LocationPropertiesForm(item, Configuration(), null))
                {
                    // Show, Activate and DoEvents give the form a handle and the focus, so the
                    // Focus calls below take effect.
                    form.Show();
                    form.Activate();
                    Application.DoEvents();
                    TextBox comment = Get<TextBox>(form, "commentTextBox");
                    comment.Focus();
                    comment.Text = "first well";
                    // VerticalTextBox is found by name anywhere among the form's descendants. Its
                    // -55 replaces joint index 1, which is -20 in p[1].
                    form.Controls.Find("VerticalTextBox", true)[0].Text = "-55";
                    // Focus moves from the edited box to OK before the click, following the path a
                    // user's click would take.
                    Get<Button>(form, "okButton").Focus();
                    Get<Button>(form, "okButton").PerformClick();
                    Assert.True(form.ItemModified);
                    // The test writes ItemToEdit into the database itself, and the stored copy is
                    // read back below.
                    db.UpdateItem(form.ItemToEdit);
                }
                LocationItem saved = (LocationItem)db.GetItem("Deck:p[1]", ItemType.Location);
                Assert.Equal("first well", saved.Comment);
                Assert.Equal(-55, ((JointLocation)saved.Location)[1]);
            });
        }

        // Cancel leaves the database's location as it was, the never-offset flag included.
        [Fact]
        public void LocationPropertiesFormCancelChangesNothing()
        {
            OnUiThread(() =>
            {
                Database db = NewDatabase();
                LocationItem item = (LocationItem)db.GetItem("Deck:p[1]", ItemType.Location);
                using (LocationPropertiesForm form = new LocationPropertiesForm(item, Configuration(), null))
                {
                    form.Show();
                    form.Activate();
                    Application.DoEvents();
                    CheckBox neverOffset = Get<CheckBox>(form, "neverOffsetCheckBox");
                    neverOffset.Focus();
                    // The never-offset box really is ticked before Cancel, so the checks show that
                    // a pending change is dropped.
                    neverOffset.Checked = true;
                    Get<Button>(form, "cancelButton").Focus();
                    Get<Button>(form, "cancelButton").PerformClick();
                    Application.DoEvents();
                    Assert.False(form.ItemModified);
                }
                Assert.False(((LocationItem)db.GetItem("Deck:p[1]", ItemType.Location)).Location.OffsetInvariant);
            });
        }

        /// <summary>Keeps the window's messages flowing until the mover has done what was asked.</summary>
        static void Until(Func<bool> done)
        {
            // Polls done, pumping messages and sleeping 10 ms between checks. It fails once 20
            // seconds pass without done returning true.
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "the mover never got there");
                // DoEvents keeps the controls' handlers and the Dialogs timer running while this
                // loop waits on the UI thread.
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>How often the Null platform has logged the call so far.</summary>
        static int Logged(string call)
        {
            // ReadWrite sharing lets the log be opened while another stream holds it open for
            // writing. The count is the number of pieces minus one: text containing the call twice
            // splits into three pieces and gives 2.
            using (FileStream file = new FileStream(Path.Combine(Paths.LocalMoverLogDirectory, "log_NullArm.txt"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return new StreamReader(file).ReadToEnd().Split(new[] { call }, StringSplitOptions.None).Length - 1;
        }

        /// <summary>
        /// Sets the jogger's coordinate system and hands it the mover's current state, then presses
        /// the named jog button, as a host does between user actions.
        /// </summary>
        static void Click(MoverJogger jogger, ISmartMover mover, Coordinates coordinates, string button)
        {
            jogger.JogCoordinates = coordinates;
            jogger.UpdateMoverState(mover.GetMoverState());
            Get<Button>(jogger, button).PerformClick();
        }

        // MoverJogger jogs in joint, Cartesian and tool coordinates, and its axis menu
        // limps, homes, moves absolute, sets and zeroes the motor.
        [Fact]
        public void MoverJoggerJogsAndItsAxisMenuCommandsTheMotor()
        {
            // The mover is started on the test thread, outside OnUiThread, and moved to the reader
            // location before the form opens.
            ISmartMover mover = NullArm.Start();
            try
            {
                NullArm.Run(mover, mover.GetCommandFormatter().MoveTo("reader"));
                OnUiThread(() =>
                {
                    MoverJogger jogger = new MoverJogger();
                    using (Form form = Host(jogger))
                    using (Dialogs dialogs = new Dialogs(DialogResult.Yes, f =>
                    {
                        // A modal form opened by the axis menu gets 400 in its positionBox if it
                        // is a SetAbsForm and 30 otherwise, and then its accept button is pressed.
                        // Message boxes are answered Yes.
                        f.Controls.Find("positionBox", true)[0].Text = f is SetAbsForm ? "400" : "30";
                        ((Button)f.AcceptButton).PerformClick();
                    }))
                    {
                        jogger.Open(mover);
                        Click(jogger, mover, Coordinates.Joint, "Jog0Plus");
                        // From reader, whose joints the position display test reads as 0, -100 and
                        // 250, each jog is awaited at its new value: joint 0 at 5 here, then joint
                        // 1 at -90 and joint 2 at 260.
                        Until(() => Math.Abs(NullArm.Joints(mover)[0] - 5) < 0.1);
                        Click(jogger, mover, Coordinates.Cartesian, "Jog2Plus");
                        Until(() => Math.Abs(NullArm.Joints(mover)[1] + 90) < 0.1);
                        Click(jogger, mover, Coordinates.Tool, "Jog0Plus");
                        Until(() => Math.Abs(NullArm.Joints(mover)[2] - 260) < 0.1);

                        jogger.JogCoordinates = Coordinates.Joint;
                        jogger.UpdateMoverState(mover.GetMoverState());
                        ContextMenuStrip menu = Get<ContextMenuStrip>(jogger, "contextMenuStrip");
                        Func<string, ToolStripMenuItem> item = name =>
                        {
                            // A right click on the axis label opens its menu.
                            Label label = Get<Label>(jogger, "JogAxisLabel0");
                            // The message is built for the label's handle and passed straight to
                            // its protected WndProc through reflection, as the click would arrive
                            // from the window.
                            Message up = Message.Create(label.Handle, 0x0205, IntPtr.Zero, (IntPtr)0x00050005);
                            typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(label, new object[] { up });
                            // Each menu entry is read from its private field and has to be enabled
                            // once the menu has opened.
                            ToolStripMenuItem entry = Get<ToolStripMenuItem>(jogger, name);
                            Assert.True(entry.Enabled, name);
                            return entry;
                        };
                        item("menuItemLimpAxis").PerformClick();
                        Until(() => mover.GetMotorState(0).IsLimp);
                        item("menuItemUnlimpAxis").PerformClick();
                        Until(() => !mover.GetMotorState(0).IsLimp);
                        // Homing and calibration leave no state to poll, so the number of logged
                        // calls is read first and the wait ends when it grows. The log also holds
                        // earlier calls.
                        int homes = Logged("Motor[0].Home(");
                        item("menuItemHomeAxis").PerformClick();
                        Until(() => Logged("Motor[0].Home(") > homes);
                        int calibrations = Logged("Motor[0].Calibrate(");
                        item("menuItemCalibrate").PerformClick();
                        Until(() => Logged("Motor[0].Calibrate(") > calibrations);
                        // Move absolute takes the 30 typed by the dialog answerer, and set
                        // position takes the 400 typed into SetAbsForm.
                        item("menuItemMoveAbsolute").PerformClick();
                        Until(() => Math.Abs(NullArm.Joints(mover)[0] - 30) < 0.1);
                        item("menuItemSetPosition").PerformClick();
                        Until(() => mover.GetMotorState(0).ActualPosition == 400);
                        item("menuItemZeroPosition").PerformClick();
                        Until(() => mover.GetMotorState(0).ActualPosition == 0);
                        // None of the answered message boxes contains Failed.
                        Assert.DoesNotContain(dialogs.Messages, m => m.Contains("Failed"));
                    }
                });
            }
            finally
            {
                // Shutdown sits in finally, so it runs even when an assertion on the UI thread
                // fails.
                mover.Shutdown();
            }
        }

        /// <summary>
        /// Returns the texts of the visible controls in one column of AxisLayoutPanel, top row
        /// first. Column 0 holds the axis names and column 1 the values.
        /// </summary>
        static string[] Column(PositionDisplay display, int column)
        {
            TableLayoutPanel panel = Get<TableLayoutPanel>(display, "AxisLayoutPanel");
            return Enumerable.Range(0, panel.RowCount).Select(r => panel.GetControlFromPosition(column, r)).Where(c => c.Visible).Select(c => c.Text).ToArray();
        }

        // PositionDisplay shows the position in motor, joint and Cartesian coordinates and
        // follows a move.
        [Fact]
        public void PositionDisplayShowsMotorJointAndCartesianCoordinates()
        {
            ISmartMover mover = NullArm.Start();
            try
            {
                NullArm.Run(mover, mover.GetCommandFormatter().MoveTo("reader"));
                OnUiThread(() =>
                {
                    PositionDisplay display = new PositionDisplay();
                    using (Form form = Host(display))
                    {
                        // The configuration is set before any update. Each show call sets the
                        // coordinate system, pushes the state and tool transform, and reads column
                        // 1.
                        display.MoverConfiguration = mover.GetConfiguration();
                        Func<Coordinates, string[]> show = c =>
                        {
                            display.DisplayCoordinates = c;
                            display.UpdatePosition(mover.GetMoverState(), mover.GetToolTransform());
                            return Column(display, 1);
                        };
                        // Motor values are shown without decimals and joint and Cartesian values
                        // with three.
                        Assert.Equal(new[] { "0", "-40000", "50000" }, show(Coordinates.Motor));
                        Assert.Equal(new[] { "0.000", "-100.000", "250.000" }, show(Coordinates.Joint));
                        Assert.Equal(new[] { "Base", "Vertical", "Reach" }, Column(display, 0));
                        // Only the first three Cartesian rows are compared.
                        Assert.Equal(new[] { "250.000", "0.000", "-100.000" }, show(Coordinates.Cartesian).Take(3));

                        JointLocation up = new JointLocation();
                        up[1] = 20;
                        // A relative joint move of 20 on index 1 takes joint 1 from -100 to -80.
                        NullArm.Run(mover, mover.GetCommandFormatter().MoveRelativeJoint(up));
                        Assert.Equal("-80.000", show(Coordinates.Joint)[1]);
                    }
                });
            }
            finally
            {
                mover.Shutdown();
            }
        }
    }
}

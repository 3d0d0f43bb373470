/*
 * Tests the motion framework's persistence and text formats: the mover and control-system lists
 * under the shared mover root, the Database built from a directory of .loc section files, derived
 * locations, stack sections, state serialization, and the location and settings text converters.
 * xUnit creates one instance per test, so each test gets its own temporary directory, created in
 * the constructor and deleted in Dispose, and Database tests never see each other's files. The
 * mover root is a static shared by the class, and the "MoverRoot" collection keeps these tests
 * from running in parallel with others in that collection. WriteLoc writes a section file, and
 * Joints and Position read typed locations back by "Section:item" name.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using Brimerel.Automation.Motion.Framework;
using Brimerel.Automation.Motion.Framework.Locations;
using Brimerel.Automation.Motion.Framework.MotionData;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;
using Xunit;

namespace Brimerel.Tests
{
    /// <summary>
    /// The framework's own code: mover and control-system lists, the motion database on disk,
    /// stack sections, state text and location text.
    /// </summary>
    [Collection("MoverRoot")]
    public class FrameworkTests : IDisposable
    {
        /// <summary>The mover root every test process uses (MOVER_DATABASE_PATH).</summary>
        private static readonly string MoverRoot = CreateMoverRoot();

        /// <summary>
        /// The GUID in "N" format is 32 hex digits with no dashes, so every test instance gets a
        /// fresh folder name.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "fwdb-" + Guid.NewGuid().ToString("N"));

        public FrameworkTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // The recursive delete removes the .loc files and anything else the test left in the
            // folder.
            Directory.Delete(dir, true);
        }

        private static string CreateMoverRoot()
        {
            // PrepareRoot runs before the path is read, so MoverRoot holds the root as it is after
            // that call; the first test asserts that the root is still the same.
            NullArm.PrepareRoot();
            return Paths.LocalMoverRootDirectory;
        }

        private void WriteLoc(string section, string body)
        {
            // The section name becomes the file name with a .loc extension, the form that new
            // Database(dir) loads; WriteAllText overwrites an earlier file of the same name.
            File.WriteAllText(Path.Combine(dir, section + ".loc"), body);
        }

        private static JointLocation Joints(Database db, string name)
        {
            // If the item is missing, GetItem returns null (see PP[2] below), the cast passes the
            // null through, and reading .Location throws NullReferenceException; a location of
            // another kind throws InvalidCastException.
            return (JointLocation)((LocationItem)db.GetItem(name, ItemType.Location)).Location;
        }

        private static Vector3 Position(Database db, string name)
        {
            // Reads only the translation vector: the inner Position of the Cartesian location's
            // Position.
            return ((CartesianLocation)((LocationItem)db.GetItem(name, ItemType.Location)).Location).Position.Position;
        }

        // The mover list and the control-system list under MOVER_DATABASE_PATH.
        [Fact]
        public void MoverListAndControlSystemListLoadFindDeleteAndSave()
        {
            // Fails if anything in the collection has moved the framework's mover root since the
            // static was set.
            Assert.Equal(MoverRoot, Paths.LocalMoverRootDirectory);
            // Both entries give DatabasePath as a bare name; loading resolves it against the root,
            // which the next asserts check.
            File.WriteAllText(Path.Combine(MoverRoot, "MoverList.xml"),
                "<ArrayOfSmartMoverInfo><SmartMoverInfo><Name>NullArm</Name><DatabasePath>NullArm</DatabasePath></SmartMoverInfo>" +
                "<SmartMoverInfo><Name>Spare</Name><DatabasePath>Spare</DatabasePath></SmartMoverInfo></ArrayOfSmartMoverInfo>");

            LocalSmartMoverList movers = new LocalSmartMoverList();
            movers.Load();
            SmartMoverInfo arm = movers.GetSmartMoverInfoByName("NullArm");
            Assert.Equal(Path.Combine(MoverRoot, "NullArm"), arm.DatabasePath);
            // The platform config file name is derived as Mover.cfg inside the mover's database
            // folder.
            Assert.Equal(Path.Combine(MoverRoot, "NullArm", "Mover.cfg"), arm.PlatformConfigFileName);
            Assert.Equal(ControlSystemType.Local, arm.SystemInfo.SystemType);
            // An unknown name yields null rather than throwing.
            Assert.Null(movers.GetSmartMoverInfoByName("Nobody"));
            movers.DeleteSmartMoverInfoByName("Spare");
            // Deleting marks the list Modified; the reload after Save proves that only NullArm was
            // written back.
            Assert.True(movers.Modified);
            movers.Save();
            movers = new LocalSmartMoverList();
            movers.Load();
            Assert.Equal(new[] { "NullArm" }, movers.SmartMoverInfoCollection.Select(m => m.Name));

            ControlSystemList systems = new ControlSystemList();
            systems.Load();
            // Single() requires the loaded list to hold exactly one system, the local one, rooted
            // at MoverRoot.
            ControlSystemInfo local = systems.ControlSystemInfoCollection.Single();
            Assert.Equal(ControlSystemType.Local, local.SystemType);
            Assert.Equal(MoverRoot, local.MoverRootDirectory);
            // The entry is added straight to the collection, yet Modified still turns true, so
            // changes to the collection are tracked.
            systems.ControlSystemInfoCollection.Add(new ControlSystemInfo
            {
                Name = "Remote", SystemType = ControlSystemType.Dimension4,
                NetworkAddress = IPAddress.Parse("127.0.0.2"), MoverRootDirectory = "/remote/Movers"
            });
            Assert.True(systems.Modified);
            systems.Save();

            systems = new ControlSystemList();
            systems.Load();
            // A freshly loaded list starts unmodified even though the file has just been written.
            Assert.False(systems.Modified);
            ControlSystemInfo remote = systems.GetControlSystemInfoByName("Remote");
            Assert.Equal(IPAddress.Parse("127.0.0.2"), remote.NetworkAddress);
            Assert.Equal("/remote/Movers", remote.MoverRootDirectory);
            systems.ScanForAvailability();
            Assert.False(remote.Available);
            Assert.True(systems.GetControlSystemInfoByName("Local").Connectable);
            // Asking the Dimension4 entry's handler for a mover throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => remote.GetHandler().CreateMover(arm));
            systems.DeleteControlSystemInfoByName("Remote");
            Assert.Null(systems.GetControlSystemInfoByName("Remote"));
        }

        // A directory of .loc files loads, is edited, saves and loads back the same.
        [Fact]
        public void DatabaseLoadsEditsSavesAndLoadsBack()
        {
            WriteLoc("Arm", "<locFile version=\"2.2\" enabled=\"1\" comment=\"deck \u00b5l\"><locations>" +
                "<location name=\"p1\" space=\"c\" data=\"10 20 30 0 0 0 1 0\"/>" +
                "<location name=\"j1\" space=\"j\" data=\"1 2 3 4\"/></locations>" +
                "<speeds><speed name=\"slow\" velocity=\"0.2\" acceleration=\"0.3\" jerk=\"1\"/></speeds></locFile>");
            // A bare version 2.0 file loads; compare version 3.0, which the malformed-file test
            // refuses.
            WriteLoc("Old", "<locFile version=\"2.0\"/>");

            Database db = new Database(dir);
            // The names are sorted because the test does not rely on the order GetItemNames
            // returns them in.
            Assert.Equal(new[] { "j1", "p1", "slow" }, db.GetItemNames("Arm").Select(i => i.ItemName).OrderBy(n => n));
            Assert.Equal(new Vector3(10, 20, 30), Position(db, "Arm:p1"));
            Assert.Equal(0.3, ((SettingsItem)db.GetItem("Arm:slow", ItemType.Speed)).Settings.Acceleration);

            LocationItem p1 = (LocationItem)db.GetItem("Arm:p1", ItemType.Location);
            ((CartesianLocation)p1.Location).Position.Position = new Vector3(1, 2, 3);
            // Editing the item that GetItem returned leaves the stored location at 10,20,30 until
            // UpdateItem is called.
            Assert.Equal(new Vector3(10, 20, 30), Position(db, "Arm:p1"));
            db.UpdateItem(p1);
            db.CreateSection("Tools");
            // The new items go into the just-created Tools section, which is then renamed to Gear,
            // so they must reload under Gear.
            db.CreateItem(new LocationItem(new JointLocation { Axis0 = 7, Valid = true }) { Name = "t1", SectionName = "Tools" });
            db.CreateItem(new LocationItem(new MotorLocation { Axis0 = 5, Valid = true, OffsetInvariant = true }) { Name = "m1", SectionName = "Tools" });
            // A duplicate section name and a duplicate item name in the same section are both
            // rejected.
            Assert.Throws<SectionAlreadyExistsException>(() => db.CreateSection("Arm"));
            Assert.Throws<ItemAlreadyExistsException>(() => db.CreateItem(new LocationItem(new JointLocation { Valid = true }) { Name = "t1", SectionName = "Tools" }));
            db.RenameSection("Tools", "Gear");
            db.MoveItem("Arm:p1", "Arm:p9");
            db.DeleteItem("Arm:j1");
            db.DeleteSection("Old");
            // j1 was deleted above, so moving it throws ItemNotFoundException.
            Assert.Throws<ItemNotFoundException>(() => db.MoveItem("Arm:j1", "Arm:j2"));
            db.Save();

            // Save must remove the files of deleted sections and renamed sections.
            Assert.False(File.Exists(Path.Combine(dir, "Old.loc")));
            Assert.False(File.Exists(Path.Combine(dir, "Tools.loc")));
            Database back = new Database(dir);
            // STDloc is filtered out because the reloaded database also lists that section, which
            // this test never wrote.
            Assert.Equal(new[] { "Arm", "Gear" }, back.GetSectionInfoList().Select(s => s.Name).Where(n => n != "STDloc").OrderBy(n => n));
            Assert.Equal(new[] { "p9", "slow" }, back.GetItemNames("Arm").Select(i => i.ItemName).OrderBy(n => n));
            Assert.Throws<SectionNotFoundException>(() => back.GetItemNames("Tools"));
            Assert.Equal(new Vector3(1, 2, 3), Position(back, "Arm:p9"));
            // Index 0 is Axis0, set to 7 at creation.
            Assert.Equal(7, Joints(back, "Gear:t1")[0]);
            Assert.True(((LocationItem)back.GetItem("Gear:m1", ItemType.Location)).Location.OffsetInvariant);
            Assert.Equal(0.3, ((SettingsItem)back.GetItem("Arm:slow", ItemType.Speed)).Settings.Acceleration);
            Assert.Equal("deck \u00b5l", back.GetSectionInfoList().Single(i => i.Name == "Arm").Comment);
            // Gear came from CreateSection with no enabled flag given, yet it reloads enabled.
            Assert.True(back.GetSectionInfo("Gear").Enabled);
        }

        // A malformed section file is refused with InvalidSectionFileFormatException.
        [Theory]
        [InlineData("<notALocFile version=\"2.2\"/>")]
        [InlineData("<locFile/>")]
        [InlineData("<locFile version=\"3.0\"/>")]
        [InlineData("<locFile version=\"2.2\"><locations><speed name=\"s\"/></locations></locFile>")]
        [InlineData("<locFile version=\"2.2\"><locations><location name=\"p\" space=\"q\"/></locations></locFile>")]
        [InlineData("<locFile version=\"2.2\"><paths><path name=\"a\" matchRange=\"1-5\" points=\"x y\" speeds=\"s\"/></paths></locFile>")]
        public void MalformedSectionFileIsRefused(string content)
        {
            // In order, the cases are: a root other than locFile, locFile without a version,
            // version 3.0, a speed inside locations, a location with space "q", and a path
            // element. The Database constructor must throw for each one.
            WriteLoc("Bad", content);
            Assert.Throws<InvalidSectionFileFormatException>(() => new Database(dir));
        }

        // Derived locations: interpolation fills stride gaps, extrapolation steps in
        // joint, Cartesian and tool coordinates, toward mode stops at its target.
        [Fact]
        public void InterpolatedAndExtrapolatedLocationsComeOutWhereTheRulesSay()
        {
            // PP[1]=(0,0) and PP[46]=(90,9). The stride-15 interpolation adds PP[16] and PP[31],
            // at 15/45 and 30/45 of the way: 90*15/45=30 and 9*30/45=6. "lift" adds 5 to axis 1 of
            // each PP[#], so up[46] is 14. "toward" steps 100 from 90 but stops at 95. "above"
            // lifts c1 from Z 30 to 80. "back" steps -10 along r1's rotated tool z, which lands at
            // Y 10, Z 0.
            WriteLoc("Arm", "<locFile version=\"2.2\" enabled=\"1\"><locations>" +
                "<location name=\"PP[1]\" space=\"j\" data=\"0 0\"/>" +
                "<location name=\"PP[46]\" space=\"j\" data=\"90 9\"/>" +
                "<location name=\"c1\" space=\"c\" data=\"10 20 30 0 0 0 1\"/>" +
                "<location name=\"r1\" space=\"c\" data=\"0 0 0 0.70710678118654757 0 0 0.70710678118654757\"/>" +
                "</locations><extrapolations>" +
                "<extrapolate name=\"lift\" inputPattern=\"PP[#]\" outputPattern=\"up[#]\" outputInvariant=\"True\"><step coordinateSystem=\"Joint\" axis=\"1\" distance=\"5\"/></extrapolate>" +
                "<extrapolate name=\"toward\" inputPattern=\"PP[46]\" outputPattern=\"near\"><step coordinateSystem=\"Joint\" axis=\"0\" distance=\"100\" towardMode=\"True\" towardValue=\"95\"/></extrapolate>" +
                "<extrapolate name=\"above\" inputPattern=\"c1\" outputPattern=\"c1up\"><step coordinateSystem=\"Cartesian\" axis=\"z\" distance=\"50\"/></extrapolate>" +
                "<extrapolate name=\"back\" inputPattern=\"r1\" outputPattern=\"r1back\"><step coordinateSystem=\"Tool\" axis=\"z\" distance=\"-10\"/></extrapolate>" +
                "</extrapolations><interpolations><interpolate name=\"fill\" stride=\"15\" pattern=\"PP[#]\"/></interpolations></locFile>");

            Database db = new Database(dir);
            // The third argument asks for equality to 9 decimal places, which absorbs
            // floating-point error in the interpolation.
            Assert.Equal(30, Joints(db, "Arm:PP[16]")[0], 9);
            Assert.Equal(6, Joints(db, "Arm:PP[31]")[1], 9);
            // PP[2] is not on the stride, so no item is generated for it.
            Assert.Null(db.GetItem("Arm:PP[2]", ItemType.Location));
            Assert.Equal(14, Joints(db, "Arm:up[46]")[1], 9);
            Assert.True(Joints(db, "Arm:up[1]").OffsetInvariant);
            Assert.Equal(95, Joints(db, "Arm:near")[0], 9);
            Assert.Equal(new Vector3(10, 20, 80), Position(db, "Arm:c1up"));
            Vector3 back = Position(db, "Arm:r1back");
            Assert.Equal(10, back.Y, 9);
            Assert.Equal(0, back.Z, 9);
            Assert.True(db.GetItemNames("Arm").Single(i => i.ItemName == "PP[16]").Autogenerated);
        }

        // A stack section's spacing and count survive in State.xml; capacity, full and
        // empty follow from them.
        [Fact]
        public void StackSectionSpacingAndCountSurviveInStateFile()
        {
            // handlerName="Stack" puts a stack handler on the section; top is at Z 50 and nest[1]
            // at Z 0.
            WriteLoc("Stk", "<locFile version=\"2.2\" enabled=\"1\" handlerName=\"Stack\"><locations>" +
                "<location name=\"top\" space=\"c\" data=\"0 0 50 0 0 0 1\"/>" +
                "<location name=\"nest[1]\" space=\"c\" data=\"0 0 0 0 0 0 1\"/></locations></locFile>");
            Database db = new Database(dir);
            IStackConfiguration stack = (IStackConfiguration)DBConfiguration.CreateSectionHandler(db, "Stk", "Stack");
            stack.SetSpacing(12);
            stack.SetCount(3);
            // With spacing 12, nests fit at Z 0, 12, 24, 36 and 48 below top's 50, so the capacity
            // is 5; a count of 6 is out of range.
            Assert.Throws<ArgumentOutOfRangeException>(() => stack.SetCount(6));

            // A second Database on the same folder reads spacing and count back without any Save
            // call.
            Database back = new Database(dir);
            IStackConfiguration stack2 = (IStackConfiguration)DBConfiguration.CreateSectionHandler(back, "Stk", "Stack");
            ISectionHandler handler = (ISectionHandler)stack2;
            Assert.Equal(12.0, stack2.GetSpacing());
            Assert.Equal(3, stack2.GetCount());
            Assert.Equal(5, stack2.GetCapacity());
            Assert.Equal(48, Position(back, "Stk:nest[5]").Z, 9);
            // With 3 items stacked, the next free nest is nest[4] and the topmost filled one is
            // nest[3].
            Assert.Equal("Stk:nest[4]", handler.ComputeActualDestination("Stk:destination"));
            Assert.Equal("Stk:nest[3]", handler.ComputeActualDestination("Stk:source"));
            stack2.SetCount(5);
            // A full stack has no destination and an empty one has no source; both throw
            // CommandException.
            Assert.Throws<CommandException>(() => handler.ComputeActualDestination("Stk:destination"));
            stack2.SetCount(0);
            Assert.Throws<CommandException>(() => handler.ComputeActualDestination("Stk:source"));
        }

        // Mover, error and gripper state text round trips in one text, the gripper's after the
        // error's XML; the error comes back typed.
        [Fact]
        public void StatesSurviveTheirTextForm()
        {
            MoverState state = new MoverState
            {
                IsValid = true, ActualPosition = new MotorLocation { Axis0 = 1.5, Axis7 = -2 },
                CommandedPosition = new MotorLocation { Axis1 = 3 }, StateSummary = MoverStateSummary.Fault,
                IsHomed = true, MotorLimpVector = 5
            };
            MoverErrorState error = new MoverErrorState
            {
                ErrorsInProgress = 2, RecoveryLevel = 1, IsRecoverable = true,
                ErrorException = new NotReadyException("not ready", new TimeoutException("late"))
            };
            GripperState gripper = new GripperState { CommandState = GripCommandState.AtDistance, Distance = 12.5, Temperature = 40 };
            // All three states are written to one writer and read back in the same order from one
            // reader, so each Deserialize must consume exactly its own part.
            StringWriter text = new StringWriter();
            state.Serialize(text);
            error.Serialize(text);
            gripper.Serialize(text);

            StringReader reader = new StringReader(text.ToString());
            MoverState state2 = new MoverState();
            state2.Deserialize(reader);
            MoverErrorState error2 = new MoverErrorState();
            error2.Deserialize(reader);
            GripperState gripper2 = new GripperState();
            gripper2.Deserialize(reader);

            Assert.Equal(-2, state2.ActualPosition[7]);
            Assert.Equal(3, state2.CommandedPosition[1]);
            Assert.Equal(MoverStateSummary.Fault, state2.StateSummary);
            Assert.True(state2.IsHomed);
            Assert.False(state2.IsPowered);
            Assert.Equal(5u, state2.MotorLimpVector);
            Assert.Equal(GripCommandState.AtDistance, gripper2.CommandState);
            Assert.Equal(12.5, gripper2.Distance);
            Assert.Equal(2, error2.ErrorsInProgress);
            Assert.True(error2.IsRecoverable);
            // The error comes back with its original exception type, message and inner exception
            // type.
            NotReadyException typed = Assert.IsType<NotReadyException>(error2.ErrorException);
            Assert.Equal("not ready", typed.Message);
            Assert.IsType<TimeoutException>(typed.InnerException);
            // The text has a non-numeric field, and reading it throws FormatException.
            Assert.Throws<FormatException>(() => new MoverErrorState().Deserialize(new StringReader("{ 2 x True }")));
        }

        // Vector, quaternion, transform and settings text, through Parse/ToString and
        // through the property-grid converters.
        [Theory]
        [InlineData(typeof(Vector3), "[1, -2.5, 3]")]
        [InlineData(typeof(Quaternion), "([0, 0, 0.5], 0.8660254)")]
        [InlineData(typeof(Transform), "{[1, 2, 3], ([0, 0, 0], 1)}")]
        [InlineData(typeof(Transform), "Identity")]
        [InlineData(typeof(MotionSettings), "{0.2, 0.2, 1}")]
        [InlineData(typeof(GripperSettings), "{0.5, 1000000, 1}")]
        public void LocationAndSettingsTextRoundTrips(Type type, string text)
        {
            // QuaternionConverter only expands the components; the text goes through Parse.
            Func<string, object> parse = type == typeof(Quaternion)
                ? (Func<string, object>)(t => Quaternion.Parse(t))
                : TypeDescriptor.GetConverter(type).ConvertFromInvariantString;
            // Quaternion goes through Parse; every other type goes through its TypeDescriptor
            // converter using invariant culture.
            object value = parse(text);
            Assert.IsType(type, value);
            // ToString must reproduce the input exactly, so each InlineData string is already in
            // canonical form; the next line relies on value equality between the two parses.
            Assert.Equal(text, value.ToString());
            Assert.Equal(value, parse(value.ToString()));
        }
    }
}

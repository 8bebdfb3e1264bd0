/*
 * Tests of the level editor that drive it with scripted input strings (taps, typed fields, keys,
 * clicks and drags at screen points, dropdown picks, swipes, waits) and then check either the
 * settings components under the editor's level transform or the XML files written to the test
 * world folder. The constructor and Dispose both set or clear the app version variable, re-run
 * SetCurrentBundleVersionCode after it, and delete the world folder, so no test sees files left by
 * another. Most tests share OpenEditor, the Placing script and the Export script; import tests
 * read back what an earlier export or the test itself wrote.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using General.Extensions;
using LevelEditor.Core.LevelObjects;
using LevelEditor.Managers;
using Player;
using UnityEngine;
using UnityEngine.Host;
using Xunit;
using EditorScreen = LevelEditor.Util.Extensions.ScreenType;

namespace Tests
{
    // The level editor makes a level with the mouse and keys, exports it and imports it again (beta build, world 99).
    public class EditorTests : GameTest, IDisposable
    {
        /// <summary>
        /// Every export and import in these tests reads or writes here; Clean deletes the whole
        /// folder recursively.
        /// </summary>
        const string World = "Assets/Resources/TestLevels/99";

        // A 5x5 level (tile centres x 124..956, y 544..1376 step 208, row 0 at the bottom): bridges from the spawn past
        // the key to a door, a portal pair, a finish and an enemy with a two-tile path; one ice floor.
        static readonly string[] Placing =
        {
            "type NewRows 5", "tap NewCreate",
            "key Q", "key A", "drag 124 544 540 544", "drag 540 544 540 960", "drag 956 1376 748 1376", "drag 124 1168 124 1376",
            "key S", "key W", "click 956 544", "key T",
            "click 124 544", "select DdFloorElement 0",
            "click 332 544", "select DdFloorElement 2", "select KeyColor 1", "tap KeyConfirm",
            "click 540 856", "select DdWallElement 3", "select DoorColor 1", "tap DoorConfirm",
            "click 540 960", "select DdFloorElement 3", "tap PortalSetPortals", "click 956 1376", "tap PortalSetPortals", "tap PortalConfirm",
            "click 748 1376", "select DdFloorElement 1",
            "click 124 1168", "select DdFloorElement 8", "type EnemySpeed abc", "tap EnemySetPath", "click 124 1376", "tap EnemySetPath", "tap EnemyConfirm",
        };

        /// <summary>
        /// Export2StarMoves gets "x", which the export test expects to come out as Two="0".
        /// </summary>
        static readonly string[] Export = { "tap BtnSave", "type ExportTotalMoves 10", "type Export3StarMoves 4", "type Export2StarMoves x", "tap ExportConfirm" };

        public EditorTests()
        {
            // The variable is set before SetCurrentBundleVersionCode runs, and Dispose clears it
            // before running it again.
            Environment.SetEnvironmentVariable("MAZE_APP_VERSION", "1.1");
            AppSettings.SetCurrentBundleVersionCode();
            // Cleaning on entry too means a run that stopped before Dispose cannot leak level
            // files into the next test.
            Clean();
        }

        void IDisposable.Dispose()
        {
            Environment.SetEnvironmentVariable("MAZE_APP_VERSION", null);
            AppSettings.SetCurrentBundleVersionCode();
            Clean();
            // Runs after the folder is removed.
            Dispose();
        }

        static void Clean()
        {
            if (Directory.Exists(World))
            {
                Directory.Delete(World, true);
            }
        }

        static LevelCreationManager Lcm => LevelEditor.Managers.Manager<LevelCreationManager>.Instance;

        /// <summary>
        /// Searches every child under the level transform, so each count below covers the whole
        /// grid.
        /// </summary>
        static T[] All<T>() where T : Component => Lcm.LevelTransform.GetComponentsInChildren<T>();

        /// <summary>
        /// Levels are named world-level, so level 2 reads "99-2.xml".
        /// </summary>
        static string Read(int level) => File.ReadAllText($"{World}/99-{level}.xml");

        static void OpenEditor()
        {
            ReturningUser();
            Boot.Start();
            // Columns are typed as 5 here; a test may type NewColumns again, as the insert test
            // does with 2, before tapping NewCreate.
            Type("wait 3", "tap BtnOpenLevelEditor", "tap BtnNewLevel", "type NewWorld 99", "type NewLevel 1", "type NewColumns 5");
        }

        [Fact]
        public void ANewLevelIsPaintedAndTakesElementsWithTheirOptions()
        {
            OpenEditor();
            Type("tap NewCreate");
            Assert.Equal(EditorScreen.NewScreen, LevelEditor.Managers.Manager<PanelManager>.Instance.CurrentScreen);

            Type(Placing);
            // 5x5 tiles give 25 floors, and 60 joints come from 6 joint lines by 5 tiles in each
            // of the two directions (30 + 30), as the 3x2 import later shows with 3 rows of 3 and
            // 2 rows of 4 joints.
            Assert.Equal(25, All<FloorSettings>().Length);
            Assert.Equal(60, All<JointSettings>().Length);
            string[] bridges = All<JointSettings>().Where(j => j.Type == JointType.Bridge).Select(j => j.Id).OrderBy(x => x).ToArray();
            Assert.Equal(new[] { "J00040", "J01001", "J02001", "J02010", "J02020", "J04041" }, bridges);
            // The click at 956,544 while the S key mode is set lands on column (956-124)/208 = 4,
            // row 0.
            Assert.Equal(FloorType.Ice, All<FloorSettings>().Single(f => f.Id == "4,0").Type);

            Assert.Equal("0,0", All<SpawnSettings>().Single().Id);
            Assert.Equal("3,4", All<EndSettings>().Single().Id);
            KeySettings key = All<KeySettings>().Single();
            Assert.Equal(("1,0", 1), (key.Data.TId, key.Data.Color));
            DoorSettings door = All<DoorSettings>().Single();
            // The door click at 540,856 falls midway between tile rows 1 (y 752) and 2 (y 960) in
            // column 2, so it hits the joint between them rather than a tile.
            Assert.Equal(("J02020", 1, true), (door.Data.WId, door.Data.Color, door.Data.IsClosed));
            Assert.Equal(new[] { "2,2", "4,4" }, All<PortalSettings>().Select(p => p.TileId).OrderBy(x => x));
            // The link is named by the portal and the tile of its partner, clicked at 956,1376,
            // which is column 4, row 4.
            Assert.Equal("Portal1-4,4", All<PortalSettings>().Single(p => p.TileId == "2,2").LinkedObjectIds.Single());
            EnemySettings enemy = All<EnemySettings>().Single();
            // The speed typed as "abc" is taken as 0, as the panel's TryParse leaves it.
            Assert.Equal(("0,3", "0,3-0,4", 0f), (enemy.Data.TId, enemy.Data.Ns, enemy.Data.MovementSpeed));
        }

        [Fact]
        public void ANewEnemyStartsFromFreshDataAndNotThePathOfTheOneBefore()
        {
            OpenEditor();
            Type(Placing);
            // The second enemy at 540,752 (tile "2,1") is confirmed without setting a path, so an
            // empty Ns shows that nothing carried over from the first enemy's "0,3-0,4".
            Type("click 540 752", "select DdFloorElement 8", "tap EnemyConfirm");

            string[] enemies = All<EnemySettings>().Select(e => e.Data.TId + ":" + e.Data.Ns).OrderBy(x => x).ToArray();
            Assert.Equal(new[] { "0,3:0,3-0,4", "2,1:" }, enemies);
        }

        [Fact]
        public void ANewPressurePlateBoxTakesNoTileOrLinksFromTheOneEditedBefore()
        {
            OpenEditor();
            // The first box at "2,2" links the door joint, then is reopened with Control and a
            // right click and confirmed again; the second box at "1,2" must then start with no
            // links.
            Type("type NewRows 5", "tap NewCreate", "key T", "click 540 856", "select DdWallElement 3", "tap DoorConfirm",
                "click 540 960", "select DdFloorElement 11", "tap PressurePlateLink", "click 540 856", "tap PressurePlateLink", "tap PressurePlateConfirm",
                "hold LeftControl", "rclick 540 960", "release LeftControl", "tap PressurePlateConfirm",
                "click 332 960", "select DdFloorElement 11", "tap PressurePlateConfirm");

            string[] boxes = All<PressurePlateBoxSettings>().Select(b => b.Data.TId + ":" + b.Data.R.Count).OrderBy(x => x).ToArray();
            // Each entry is tile and link count, sorted so the order of creation does not matter.
            Assert.Equal(new[] { "1,2:0", "2,2:1" }, boxes);
        }

        [Fact]
        public void ASwitchConfirmedWithoutLinkedObjectsIsPlaced()
        {
            OpenEditor();
            // Confirmed straight away, with no linking step at all.
            Type("type NewRows 5", "tap NewCreate", "key T", "click 540 856", "select DdWallElement 0", "tap InteractableConfirm");

            Assert.Equal("J02020", All<SwitchSettings>().Single().Data.WId);
        }

        [Fact]
        public void AnEditedEnemysPathStartsFromItsOwnTileNotTheLastClickedOne()
        {
            OpenEditor();
            // The enemy at "2,2" first gets a path to "1,2"; a later click on "3,1" makes that the
            // last clicked tile before the enemy is reopened for editing.
            Type("type NewRows 5", "tap NewCreate", "key T",
                "click 540 960", "select DdFloorElement 8", "tap EnemySetPath", "click 332 960", "tap EnemySetPath", "tap EnemyConfirm",
                "click 748 752", "select DdFloorElement 1",
                "hold LeftControl", "rclick 540 960", "release LeftControl",
                "tap EnemySetPath", "click 332 960", "click 332 1168", "tap EnemySetPath", "tap EnemyConfirm");

            // The new path begins at the enemy's own tile "2,2", not at "3,1", then follows the
            // two clicked tiles.
            Assert.Equal("2,2-1,2-1,3", All<EnemySettings>().Single().Data.Ns);
        }

        [Fact]
        public void ExportWritesTheLevelThatTheTestPopupPlaysToItsFinish()
        {
            OpenEditor();
            Type(Placing);
            Type(Export);

            XElement maze = XDocument.Load(World + "/99-1.xml").Root;
            XElement energy = maze.Element("EnergyData");
            // Two is "0" because the typed "x" is not a number.
            Assert.Equal(("10", "4", "0"), ((string)energy.Attribute("Total"), (string)energy.Attribute("Three"), (string)energy.Attribute("Two")));
            Assert.Equal("5x5", (string)maze.Element("LevelOptionsData").Attribute("GridSize"));
            XElement elements = maze.Element("FEs");
            Assert.Equal(("0,0", "3,4"), (elements.Element("Spawn").Value, elements.Element("End").Value));
            Assert.Equal("1", (string)elements.Element("Key").Element("KeyData").Attribute("Col"));
            Assert.Equal(2, elements.Element("Portal").Elements().Count());
            Assert.Equal("0,3-0,4", elements.Element("Enemy").Element("EnemyData").Element("Ns").Value);
            Assert.Equal("J02020", maze.Element("Ws").Element("Door").Element("DoorData").Element("WId").Value);
            // Only the first row of floors and the first vertical joint line are checked here.
            Assert.Equal("00001", maze.Element("Fs").Elements().First().Value);
            Assert.Equal("100111", maze.Element("JsV").Elements().First().Value);

            // A new start: the test-level pop-up offers the level last exported.
            PlayerLoop.Reset();
            Boot.Start();
            // The swipes walk the exported level from spawn to finish; a change to Placing's
            // bridges, door or portals would need a new route here.
            Type("wait 3", "tap BtnTestLevel", "tap BtnPlay", "wait 2", "swipe right", "wait 2", "swipe right", "wait 2", "swipe up", "wait 3", "swipe left", "wait 3");
            Assert.Equal("99-1", Level.LevelName);
            // Finished without game over rules out a finish reached after losing.
            Assert.True(Level.LevelIsFinished && !Level.GameOver);
        }

        [Fact]
        public void ImportRebuildsTheExportedLevel()
        {
            OpenEditor();
            Type(Placing);
            Type(Export);
            // Each child is reduced to tag, position, floor type, active flag and joint type and
            // sorted, so the comparison ignores child order and any field not listed.
            string Grid() => string.Join("\n", Lcm.LevelTransform.Cast<Transform>()
                .Select(t => $"{t.tag} {t.position} {t.GetComponent<FloorSettings>()?.Type} {t.GetComponent<FloorSettings>()?.IsActive} {t.GetComponent<JointSettings>()?.Type}")
                .OrderBy(x => x));
            string made = Grid();
            // Removes the Date and LevelVersion attributes, which a second save changes, so the
            // rest of the file must match byte for byte.
            string Stamped(string xml) => Regex.Replace(xml, " (Date|LevelVersion)=\"[^\"]*\"", "");
            string exported = Read(1);

            Type("tap BtnMenu", "tap BtnImportLevel", "tap ImportLoad");
            // The imported level must rebuild every child that was made by hand.
            Assert.Equal(made, Grid());

            // Saved again unchanged, it writes the same file, one level version up.
            Type("tap BtnSave", "tap ExportConfirm");
            Assert.Equal(Stamped(exported), Stamped(Read(1)));
            // Stamped drops LevelVersion from both files, so this is the only check on it.
            Assert.Contains("LevelVersion=\"1\"", Read(1));
        }

        [Fact]
        public void InsertRenumbersTheLevelsUpToAGapAndOverwriteReplacesOnlyItsFile()
        {
            Directory.CreateDirectory(World);
            File.WriteAllText(World + "/99-1.xml", "first");
            File.WriteAllText(World + "/99-2.xml", "second");
            File.WriteAllText(World + "/99-4.xml", "after a gap");
            OpenEditor();
            // Dropdown index 1 inserts at level 1: the old 1 and 2 move to 2 and 3, and the shift
            // stops at the gap, so 99-4 keeps its text.
            Type("type NewColumns 2", "type NewRows 2", "tap NewCreate", "tap BtnSave", "select ExportOverwriteOrInsert 1", "tap ExportConfirm");
            Assert.Contains("GridSize=\"2x2\"", Read(1));
            Assert.Equal(("first", "second", "after a gap"), (Read(2), Read(3), Read(4)));

            Type("tap BtnSave", "select ExportOverwriteOrInsert 0", "tap ExportConfirm");
            // Index 0 overwrites 99-1 only; nothing moves, so no 99-5 appears.
            Assert.Equal(("first", "second", "after a gap"), (Read(2), Read(3), Read(4)));
            Assert.False(File.Exists(World + "/99-5.xml"));
        }

        // Before 0.3 the grid size, spawn and end sit at the root; before 0.2 the energy is Level's E alone.
        [Theory]
        [InlineData("0.1", 12, 0f)]
        [InlineData("0.2", 9, 3f)]
        public void AnOlderVersionIsImportedByItsOwnLayout(string version, int total, float three)
        {
            Directory.CreateDirectory(World);
            // A 3x2 level with the energy in both the old and the new places, so the expected
            // values show which one each version reads.
            File.WriteAllText(World + "/99-1.xml", $@"<Maze>
  <MetaData XmlVersion=""{version}"" LevelVersion=""3"" Designer=""Willem"" />
  <GridSize>3x2</GridSize>
  <Level E=""12"" />
  <EnergyData Total=""9"" Three=""3"" Two=""5"" />
  <Spawn>0,0</Spawn>
  <End>2,1</End>
  <Fs><F>010</F><F>000</F></Fs>
  <JsH><J>111</J><J>011</J><J>111</J></JsH>
  <JsV><J>1001</J><J>1001</J></JsV>
</Maze>");
            ReturningUser();
            Boot.Start();
            Type("wait 3", "tap BtnOpenLevelEditor", "tap BtnImportLevel", "type ImportName 99-1", "tap ImportLoad");

            // The level version comes from MetaData's LevelVersion, not from the XmlVersion.
            Assert.Equal((3, 2, 3), (Lcm.LevelSettings.Columns, Lcm.LevelSettings.Rows, Lcm.LevelSettings.LevelVersion));
            Assert.Equal(("0,0", "2,1"), (All<SpawnSettings>().Single().Id, All<EndSettings>().Single().Id));
            // The ice tile is the one marked in the first Fs row.
            Assert.Equal(FloorType.Ice, All<FloorSettings>().Single(f => f.Id == "1,0").Type);
            Assert.Equal(new[] { "J00010", "J01001", "J01011", "J02001", "J02011" }, All<JointSettings>().Where(j => j.Type == JointType.Bridge).Select(j => j.Id).OrderBy(x => x));
            // For 0.1 the total is Level's E of 12 and Three falls to 0; for 0.2 EnergyData gives
            // 9 and 3.
            Assert.Equal((total, three), (Lcm.GetEnergyAmount().Total, Lcm.GetEnergyAmount().Three));
        }
    }
}

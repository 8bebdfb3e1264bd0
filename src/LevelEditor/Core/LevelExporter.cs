/*
 * Turns the objects placed under the level editor's level transform into a LevelSerializable and
 * saves it under a given filename. Export drives the whole run. It can first shift existing
 * numbered level files to free the name. It then calls RetrieveLevelObjects to fill the floor,
 * joint and pacman-key grids held in fields, encodes those grids as one string of type codes per
 * row, and walks the level objects a second time to collect puzzle elements, walls, pickups,
 * metadata and options. The grid fields are rebuilt on every Export and are read by
 * GetNeighbourJoints, so that helper only gives meaningful results after RetrieveLevelObjects has
 * run in the same call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using General.Util;
using LevelEditor.Core.LevelObjects;
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using LevelEditor.UI.PopUps;
using MazeGame.Managers;
using UnityEngine;
using General.Extensions;

namespace LevelEditor.Core
{
    /// <summary>
    /// Construct a Level Xml-file from the available level objects. Then save the Level Xml to a .xml file.
    /// </summary>
    public class LevelExporter
    {
        /// <summary>
        /// Editor manager captured in the constructor; it supplies the level transform whose
        /// children are exported, the export settings input, the current level settings and the
        /// energy amount.
        /// </summary>
        private LevelCreationManager levelCreationManager;
        public ExportSettingsPopUp ExportSettings;

        /// <summary>
        /// Floors indexed [row, column], filled by RetrieveLevelObjects; a cell stays null when no
        /// NormalFloor object sits at that position.
        /// </summary>
        private FloorSettings[,] floors;
        /// <summary>
        /// Horizontal joints indexed [row, column], with one more row than the floor grid, so a
        /// floor at row r has horizontal joints at rows r and r+1 on two of its edges.
        /// </summary>
        private JointSettings[,] jointsHorizontal;
        /// <summary>
        /// Vertical joints indexed [row, column], with one more column than the floor grid, so a
        /// floor at column c has vertical joints at columns c and c+1 on its other two edges.
        /// </summary>
        private JointSettings[,] jointsVertical;
        /// <summary>
        /// Pacman keys stored by their TileId; Export checks each floor against this dictionary
        /// using a "column,row" string built from that floor.
        /// </summary>
        private Dictionary<string, PacmanKeySettings> pacmanKeys;

        /// <summary>
        /// Written into the metadata as the format version of the produced file.
        /// </summary>
        private const string xmlVersion = "0.3";

        public LevelExporter()
        {
            // The manager instance is read once here, and every later access in this class goes
            // through this field.
            levelCreationManager = LevelEditor.Managers.Manager<LevelCreationManager>.Instance;
        }

        /// <summary>
        /// Main-function of this class. This function constructs a LevelXml and calls the save-function in order to save the LevelXml to an .xml file.
        /// </summary>
        /// //có thể chỉnh để tạo bản đồ
        public void Export(LevelSettings levelSettings, string filename)
        {
            // With the overwrite-or-insert input at value 1, the existing numbered files from this
            // name onward are shifted up one number before saving, so the new level is inserted
            // among them; any other value leaves existing files in place and uses the name as
            // given.
            if (levelCreationManager.ExportSettings.InputOverwriteFileOrInsert.value == 1)
                makePlaceForFileNameInLevelSequence(filename);

            // Retrieve all level objects in the editor and save them.
            RetrieveLevelObjects(levelSettings.Columns, levelSettings.Rows);


            // Save the filename as "last-level-saved"
            MazeGame.Managers.Manager<PlayerSettingsManager>.Instance.SetString(PlayerSettingsManager.StrSetting.LevelEditor_lastLevelEditted, filename);

            // Initialize all the data elements which we will be saving inside the level-xml
            LevelSerializable levelSerializable = new LevelSerializable();
            // These start empty; the switch below fills their lists, and energyData is replaced by
            // the manager's value near the end.
            EnergyData energyData = new EnergyData();
            WallData wallData = new WallData();
            FloorPuzzleElementData floorPuzzleElementData = new FloorPuzzleElementData();
            WallPuzzleElementData wallPuzzleElementData = new WallPuzzleElementData();
            MetaData metaData = new MetaData();
            LevelOptionsData levelOptionsData = new LevelOptionsData();
            
            Debug.Log("full: " + levelSettings.IsForcedFullScreen);
            // Columns come first, so 8 columns and 5 rows give "8x5".
            levelOptionsData.GridSize = string.Format("{0}x{1}", levelSettings.Columns.ToString(), levelSettings.Rows.ToString());
            levelOptionsData.IsForcedFullScreen = levelSettings.IsForcedFullScreen;

          
            // Write out all floor-data 
            // A floor is always defined as the floor left-UP from a joint! This is important to know in order to understand how we should assign our rivers to our joints!
            // Bây giờ viết tiếp sang các tile khác
            for (int row = 0; row < floors.GetLength(0); row++)
            {
                // Each floor row becomes one string of concatenated type codes in column order,
                // and inactive floors are written with the None code; pacmanKeyData builds a
                // parallel mask of 1s and 0s for the same row.
                string rowData = "";
                string pacmanKeyData = "";
                for (int col = 0; col < floors.GetLength(1); col++)
                {
                    FloorSettings floor = floors[row, col];

                    //Add breakable joints to the breakableJoints-list
                    if (floor.Type == FloorType.Breakable)
                    {
                        // This runs before the joint rows below are written, so the changed joint
                        // types appear in the exported joint strings; the joints are the editor's
                        // own components, so the new type also stays on them after export.
                        JointSettings[] joints = GetNeighbourJoints(floor.Column, floor.Row);
                        foreach (JointSettings joint in joints)
                        {
                            if (joint.Type != JointType.River) //Do not change rivers into break
                                joint.Type = JointType.Break;
                        }
                    }

                    if (!floor.IsActive)
                    {
                        rowData += ((int)FloorType.None).ToString();
                    }
                    else
                    {
                        rowData += ((int)floors[row, col].Type).ToString();
                    }

                    //pacman keys
                    if (pacmanKeys.Count > 0)
                    {
                        // A floor only counts as holding a key when that key's TileId uses the
                        // same "column,row" form; for example, the floor at column 2, row 3 checks
                        // "2,3".
                        string objectId = String.Format("{0},{1}", floor.Column, floor.Row);
                        if (!pacmanKeys.ContainsKey(objectId))
                        {
                            pacmanKeyData += "0";
                        }
                        else
                        {
                            pacmanKeyData += "1";
                        }
                    }
                }

                // After the loop, levelSerializable.Floors holds one entry per row, in ascending
                // row order.
                levelSerializable.Floors.Add(rowData);

                //pacman keys
                if (pacmanKeys.Count > 0)
                {
                    // Mask rows are added only when at least one pacman key exists, so a level
                    // without keys has no mask rather than rows of zeros.
                    floorPuzzleElementData.pacmanKeys.Add(pacmanKeyData);
                }
            }

            // Write out all horizontal joint data
            for (int row = 0; row < jointsHorizontal.GetLength(0); row++)
            {
                // Horizontal joints produce rows+1 strings of columns codes each; a grid of 4
                // columns and 3 rows gives 4 strings of 4 characters.
                string rowData = "";
                for (int col = 0; col < jointsHorizontal.GetLength(1); col++)
                    rowData += ((int)jointsHorizontal[row, col].Type).ToString();
                levelSerializable.JointsHorizontal.Add(rowData);
            }

            // Write out all vertical joint data
            for (int row = 0; row < jointsVertical.GetLength(0); row++)
            {
                // Vertical joints produce rows strings of columns+1 codes each; a grid of 4
                // columns and 3 rows gives 3 strings of 5 characters.
                string rowData = "";
                for (int col = 0; col < jointsVertical.GetLength(1); col++)
                    rowData += ((int)jointsVertical[row, col].Type).ToString();
                levelSerializable.JointsVertical.Add(rowData);
            }

            // This is a second pass over the same direct children of the level transform. Floors,
            // joints and pacman keys were already handled in RetrieveLevelObjects and match no
            // case here, and neither do unrecognised tags, so all of them are skipped.
            foreach (Transform t in levelCreationManager.LevelTransform)
            {
                // Get the type of level object
                var tag = Utility.ParseEnum<Tags>(t.tag, Tags.None);
                // Most cases copy a ready-made Data object from the object's settings component.
                // Portals, rotators, rotator walls, stop tiles and pacman doors instead get a new
                // data object built from single settings fields, and goals and spawns contribute
                // only their Id.
                switch (tag)
                {
                    // Enemy Data.
                    case Tags.Enemy:
                        EnemyData enemyData = t.GetComponent<EnemySettings>().Data;
                        floorPuzzleElementData.Enemies.Add(enemyData);
                        break;

                    // Spike Data
                    case Tags.SpikeFloor:
                        SpikeData spikeData = t.GetComponent<SpikeSettings>().Data;
                        floorPuzzleElementData.Spikes.Add(spikeData);
                        break;

                    // Key Data
                    case Tags.Key:
                        KeyData keyData = t.GetComponent<KeySettings>().Data;
                        floorPuzzleElementData.keys.Add(keyData);
                        break;

                    // Pressure Plate Box Data
                    case Tags.PressurePlateBox:
                        PressurePlateBoxData pressurePlateBoxData = t.GetComponent<PressurePlateBoxSettings>().Data;
                        floorPuzzleElementData.pressurePlates.Add(pressurePlateBoxData);
                        break;

                    //Portal Data
                    case Tags.PortalFloor:
                        PortalSettings portalSettings = t.GetComponent<PortalSettings>();
                        PortalData portalData = new PortalData();
                        portalData.Id = portalSettings.Id;
                        portalData.IsOn = portalSettings.IsOn;
                        portalData.TId = portalSettings.TileId;
                        portalData.R = portalSettings.LinkedObjectIds;
                        floorPuzzleElementData.portals.Add(portalData);
                        break;

                    //MoveBox Data
                    case Tags.MoveBox:
                        MoveBoxData moveBoxData = t.GetComponent<MoveBoxSettings>().Data;
                        floorPuzzleElementData.boxes.Add(moveBoxData);
                        break;

                    //Number Data
                    case Tags.NumberFloor:
                        NumberData numberData = t.GetComponent<NumberSettings>().Data;
                        floorPuzzleElementData.numbers.Add(numberData);
                        break;

                    //Rotator Data
                    case Tags.RotatorFloor:
                        RotatorSettings rotatorSettings = t.GetComponent<RotatorSettings>();
                        RotatorData rotatorData = new RotatorData();
                        rotatorData.TId = rotatorSettings.TileId;
                        rotatorData.Id = rotatorSettings.Id;
                        rotatorData.Clockwise = rotatorSettings.Clockwise;

                        floorPuzzleElementData.rotators.Add(rotatorData);
                        break;
                    
                    //Direction Data
                    case Tags.DirectionFloor:
                        DirectionData directionData = t.GetComponent<DirectionSettings>().Data;
                        floorPuzzleElementData.directions.Add(directionData);
                        break;

                    // Button Data
                    case Tags.ButtonWall:
                        ButtonData buttonData = t.GetComponent<ButtonSettings>().Data;
                        wallPuzzleElementData.Buttons.Add(buttonData);
                        break;

                    // Switch Data
                    case Tags.WallSwitch:
                        SwitchData switchData = t.GetComponent<SwitchSettings>().Data;
                        wallPuzzleElementData.Switches.Add(switchData);
                        break;

                    //Turret Data
                    case Tags.TurretWall:
                        TurretData turretData = t.GetComponent<TurretSettings>().Data;
                        wallPuzzleElementData.Turrets.Add(turretData);
                        break;

                    // Door Data
                    case Tags.Door:
                        DoorData doorData = t.GetComponent<DoorSettings>().Data;
                        Debug.Log("export door color: " + doorData.Color);
                        wallData.Doors.Add(doorData);
                        break;

                    //RotatorWall Data
                    case Tags.RotatorWall:
                        RotatorWallSettings rotatorWallSettings = t.GetComponent<RotatorWallSettings>();
                        RotatorWallData rotatorWallData = new RotatorWallData();
                        rotatorWallData.WId = rotatorWallSettings.WallId;
                        rotatorWallData.Id = rotatorWallSettings.Id;
                        wallData.RotatorWalls.Add(rotatorWallData);
                        break;

                    // Goal Data
                    case Tags.Finish:
                        EndSettings endSettings = t.GetComponent<EndSettings>();
                        floorPuzzleElementData.endTiles.Add(endSettings.Id);
                        break;

                    // Spawn Data
                    case Tags.Player:
                        SpawnSettings spawn = t.GetComponent<SpawnSettings>();
                        floorPuzzleElementData.spawns.Add(spawn.Id);
                        break;

                    // StopTile Data
                    case Tags.StopTile:
                        StopTileSettings stopTileSettings = t.GetComponent<StopTileSettings>();
                        StopTileData stopTileData = new StopTileData();
                        stopTileData.TId = stopTileSettings.TileId;
                        floorPuzzleElementData.stopTiles.Add(stopTileData);
                        break;

                    // Pacman Door Data
                    case Tags.PacmanDoor:
                        PacmanDoorSettings pacmanDoorSettings = t.GetComponent<PacmanDoorSettings>();
                        PacmanDoorData pacmanDoorData = new PacmanDoorData();
                        pacmanDoorData.TId = pacmanDoorSettings.TileId;
                        pacmanDoorData.Number = pacmanDoorSettings.Number;
                        floorPuzzleElementData.pacmanDoors.Add(pacmanDoorData);
                        break;

                    // PickUp Data
                    case Tags.PickUp:
                        PickUpData pickupData = t.GetComponent<PickUpSettings>().Data;
                        // Pickups are added directly to the level rather than to the floor or wall
                        // element groups.
                        levelSerializable.PickUps.Add(pickupData);
                        break;
                }
            }

            //MetaData
            metaData.LevelVersion = levelCreationManager.LevelSettings.LevelVersion+1;
            // The LevelVersion set just above is one more than the version in the current level
            // settings, so a level at version 4 is exported as version 5.
            metaData.XmlVersion = xmlVersion;
            metaData.Designer = levelCreationManager.LevelSettings.Designer;

            //Save Level Data
            energyData = levelCreationManager.GetEnergyAmount();

            // The date is written as a two-digit year, abbreviated month name, day and abbreviated
            // weekday, with the names taken from the current culture.
            metaData.Date = DateTime.Now.ToString("yy-MMM-dd ddd");

            levelSerializable.EnergyData = energyData;
            levelSerializable.FloorElements = floorPuzzleElementData;
            levelSerializable.WallElements = wallPuzzleElementData;
            levelSerializable.Walls = wallData;
            levelSerializable.MetaData = metaData;
            levelSerializable.EnergyData = energyData;

            levelSerializable.LevelOptionsData = levelOptionsData;
            //Finalize LevelXml and initiate the save sequence to save the Xml to an .xml file
            levelSerializable.Save(filename);
        }

        /// <summary>
        /// This function goes through all of the existing level object and retrieves them in order to save them to the LevelXml
        /// </summary>
        private void RetrieveLevelObjects(int columns, int rows)
        {
            // The arrays are recreated on each call, so objects from an earlier export never
            // remain. A grid of columns by rows gets rows+1 rows of horizontal joints and
            // columns+1 columns of vertical joints.
            floors = new FloorSettings[rows, columns];
            jointsHorizontal = new JointSettings[rows + 1, columns];
            jointsVertical = new JointSettings[rows, columns + 1];
            pacmanKeys = new Dictionary<string, PacmanKeySettings>();

            foreach (Transform t in levelCreationManager.LevelTransform)
            {
                // Get the type of the level-object
                var tag = Utility.ParseEnum<Tags>(t.tag, Tags.None);
                switch (tag)
                {
                    case Tags.NormalFloor:
                        FloorSettings floor = t.GetComponent<FloorSettings>();
                        // The component's Row and Column choose the cell. A floor outside the
                        // given grid size throws IndexOutOfRangeException, and a second floor at
                        // the same position replaces the first.
                        floors[floor.Row, floor.Column] = floor;
                        continue;
                    case Tags.Joint:
                        JointSettings joint = t.GetComponent<JointSettings>();
                        // Alignment decides which grid the joint goes into; any other alignment
                        // value is only logged, and that joint is left out of both grids.
                        if (joint.Alignment == JointAlignment.Horizontal)
                        {
                            jointsHorizontal[joint.Row, joint.Column] = joint;
                        }
                        else if (joint.Alignment == JointAlignment.Vertical)
                        {
                            jointsVertical[joint.Row, joint.Column] = joint;
                        }
                        else
                        {
                            Debug.LogWarning("Alignment type of joint is NOT recognized");
                        }

                        continue;
                    case Tags.PacmanKey:
                        //pacman keys
                        PacmanKeySettings pacmanKeySettings = t.GetComponent<PacmanKeySettings>();
                        // Dictionary.Add throws ArgumentException when two pacman keys share a
                        // TileId, which stops Export before anything is saved.
                        pacmanKeys.Add(pacmanKeySettings.TileId, pacmanKeySettings);
                        continue;
                }
            }
        }

        // Returns all neighbouring joints from a floor.
        private JointSettings[] GetNeighbourJoints(int column, int row)
        {
            // For the floor at column c and row r, the vertical joints at columns c and c+1 of row
            // r lie on two of its sides, and the horizontal joints at rows r and r+1 of column c
            // lie on the other two. The sizes set in RetrieveLevelObjects keep c+1 and r+1 in
            // range for any floor inside the grid.
            return new[]
            {
                jointsVertical[row, column],
                jointsVertical[row, column + 1],
                jointsHorizontal[row + 1, column],
                jointsHorizontal[row, column],
            };
        }

        // Tao place moi cho file level
        private void makePlaceForFileNameInLevelSequence(String filename) {
            char separator = '-';
            // The name is expected in the form world-level; for example, "3-5" splits into "3" and
            // "5", and the first part also names the subfolder.
            string[] levelSequence = filename.Split(separator);

            // kiem tra xem levelExits k
            string fullPathLevel = string.Format("{0}/{1}/{2}.xml", "Assets/Resources/TestLevels", levelSequence[0], filename);
            // Nothing is shifted when the name has no dash or more than one dash, when its file
            // does not exist yet, or when either part is not an integer.
            if (levelSequence.Length != 2)
                return;
            if (!File.Exists(fullPathLevel))
                return;
            // Phân tích input
            if (!Int32.TryParse(levelSequence[0], out var world))
                return;
            if (!Int32.TryParse(levelSequence[1], out var level))
                return;
            int oldValue = level;
            // This finds the last file in an unbroken run: if 3-5, 3-6 and 3-7 exist and 3-8 is
            // missing, oldValue climbs from 5 to 8, and the decrement brings it back to 7.
            while (File.Exists(string.Format("{0}/{1}/{2}-{3}.xml", "Assets/Resources/TestLevels", world, world, oldValue)))
                ++oldValue;
            --oldValue;

            // Files are moved from the highest number downward so that each destination is already
            // free, because File.Move throws when the destination exists: 3-7 moves to 3-8, then
            // 3-6 to 3-7, then 3-5 to 3-6.
            for (int i = oldValue; i >= level; --i) {
                File.Move(string.Format("{0}/{1}/{2}-{3}.xml", "Assets/Resources/TestLevels", world, world, i), string.Format("{0}/{1}/{2}-{3}.xml", "Assets/Resources/TestLevels", world, world, i + 1));
            }
            // This leaves the slot named by the input filename vacant, ready for the Save call in
            // Export.
            File.Delete(string.Format("{0}/{1}/{2}-{3}.xml", "Assets/Resources/TestLevels", world, world, level));
        }
    }
}

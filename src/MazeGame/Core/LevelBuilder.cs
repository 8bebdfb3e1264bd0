/*
 * Turns a level editor XML export into live scene objects and returns them wrapped in an
 * ActiveLevel. BuildLevel reads the version, energy, grid size and inventory first, because the
 * tile size depends on them, then builds in layers: floors, joints, walls, floor elements, wall
 * elements, pressure plates, pickups, and finally the player. The layers share a
 * TempLevelInformation that holds the floor grid, walls by id and linked objects by id. Later
 * layers find their anchors there through GetFloor and GetWall, so each layer relies on the ones
 * before it having registered their objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using General.Extensions;
using General.Util;
using General.Xml;
using MazeGame.Factories;
using MazeGame.Managers;
using UnityEngine;

namespace MazeGame.Core
{
    /// <summary>
    /// Builds a playable level from the XML that the level editor exports (root "Maze") and
    /// returns it as an ActiveLevel. Everything a build makes is placed under
    /// LevelManager.LevelTransform (the factories' parents must be that transform too), so
    /// DestroyAllLevelGameObjects can clear it again.
    /// </summary>
    public class LevelBuilder : MonoBehaviour
    {
        #region Inspectorfields Factories
        [SerializeField] private FactoryFloor _factoryFloor = null;
        [SerializeField] private FactoryJoint _factoryJoint = null;
        [SerializeField] private FactoryRotatorWall _factoryRotatorWall = null;
        [SerializeField] private FactoryKey _factoryKey = null;
        [SerializeField] private FactoryKeyPacman _factoryKeyPacman = null;
        [SerializeField] private FactoryMoveBox _factoryMoveBox = null;
        [SerializeField] private FactoryNumber _factoryNumber = null;
        [SerializeField] private FactoryPortal _factoryPortal = null;
        [SerializeField] private FactoryPressurePlate _factoryPressurePlate = null;
        [SerializeField] private FactoryRotator _factoryRotator = null;
        [SerializeField] private FactorySpikeFloor _factorySpikeFloor = null;
        [SerializeField] private FactoryStopTile _factoryStopTile = null;
        [SerializeField] private FactoryTutorial _factoryTutorial = null;
        [SerializeField] private FactoryButton _factoryButton = null;
        [SerializeField] private FactorySwitch _factorySwitch = null;
        [SerializeField] private FactoryTurret _factoryTurret = null;
        [SerializeField] private FactoryPickUp _factoryPickUp = null;
        /// <summary>
        /// Used only once per build, after every other piece exists, to create the player on the
        /// spawn floor.
        /// </summary>
        [SerializeField] private FactoryPlayer _factoryPlayer = null;
        #endregion

        #region Inspectorfields Objects
        /// <summary>
        /// Pieces that have no factory of their own.
        /// </summary>
        [SerializeField] private GameObject _doorPrefab = null;
        [SerializeField] private GameObject _directionPrefab = null;
        [SerializeField] private GameObject _enemyPrefab = null;
        [SerializeField] private GameObject _pacmanDoorPrefab = null;
        [SerializeField] private GameObject _finishPrefab = null;
        #endregion

        #region Inspectorfields HUD
        /// <summary>
        /// Not driven from here; it is handed to the level through LevelProperties.HudBattery.
        /// </summary>
        [SerializeField] private Battery _hudBattery = null;
        #endregion

        /// <summary>
        /// Resources folder of the levels that ship with the game (FileLocationType.Apk).
        /// </summary>
        private const string APKLEVELSFOLDER = "Levels";

        #region Public methods
        /// <summary>
        /// Levels that ship with the game are read from Resources/Levels/name. External levels
        /// and the tutorial levels are level editor exports, read like test levels from
        /// Resources/TestLevels/world/name.
        /// </summary>
        public ActiveLevel LoadLevel(string name, bool isExternal, int region, bool isTutorial = false)
        {
            // For example, LoadLevel("a", false, 2) reads Resources/Levels/a, while the same call
            // with isExternal or isTutorial set goes through XmlHelper.TestLevelLoad instead.
            XDocument level = isExternal || isTutorial ? XmlHelper.TestLevelLoad(name) : LoadApkLevel(name);
            // region and isTutorial are copied unchanged into the LevelProperties of the result.
            return BuildLevel(level.Root, name, region, isTutorial);
        }

        /// <summary>
        /// Test levels belong to no region, so they get the default background (-1).
        /// </summary>
        public ActiveLevel LoadTestLevel(string name)
        {
            return BuildLevel(XmlHelper.TestLevelLoad(name).Root, name, -1, false);
        }

        public void DestroyAllLevelGameObjects()
        {
            // Object.Destroy is deferred until the end of the frame, so destroying children while
            // enumerating the transform skips none of them. The old objects remain present for the
            // rest of this frame.
            foreach (Transform child in Manager<LevelManager>.Instance.LevelTransform)
            {
                Destroy(child.gameObject);
            }
        }
        #endregion

        #region Level
        private XDocument LoadApkLevel(string name)
        {
            // Resources.Load takes the path relative to a Resources folder, without the file
            // extension, and returns null when nothing matches.
            TextAsset levelFile = Resources.Load<TextAsset>($"{APKLEVELSFOLDER}/{name}");
            if (levelFile == null)
            {
                throw new System.IO.FileNotFoundException("Level not found in Resources: " + APKLEVELSFOLDER + "/" + name);
            }
            // A leading byte order mark character in the text would make XDocument.Parse fail, so
            // it is stripped first.
            return XDocument.Parse(levelFile.text.TrimStart('\uFEFF'));
        }

        /// <summary>
        /// Linked objects (doors, portals, rotators, spikes, directions, turrets) are made before
        /// the buttons, switches and pressure plates that find them by id.
        /// </summary>
        private ActiveLevel BuildLevel(XElement maze, string levelName, int region, bool isTutorial)
        {
            // A new build replaces whatever is left of the last one.
            DestroyAllLevelGameObjects();

            // Later steps branch on this number: below 0.2 the energy format differs, and below
            // 0.3 the grid size, spawn and end have their own layout.
            float xmlVersion = XmlHelper.RetrieveFloat(maze.Element("MetaData"), false, "XmlVersion");
            LevelProperties properties = new LevelProperties();
            // Everything the build creates is parented under this same transform, which is what
            // DestroyAllLevelGameObjects clears.
            properties.RefLevel = Manager<LevelManager>.Instance.LevelTransform;
            properties.Region = region;
            properties.IsTutorial = isTutorial;
            properties.HudBattery = _hudBattery;
            properties.Walls = new List<GameObject>();
            // This is the private SetEnergy below. It only fills the energy fields of properties
            // and does not touch the battery.
            SetEnergy(maze, xmlVersion, properties);

            // Before 0.3 the grid size was its own element; "8x6" is 8 columns and 6 rows.
            string gridSize;
            if (xmlVersion < 0.3f)
            {
                gridSize = maze.Element("GridSize").Value;
            }
            else
            {
                gridSize = XmlHelper.RetrieveString(maze.Element("LevelOptionsData"), false, "GridSize");
                properties.IsForcedFullScreen = XmlHelper.RetrieveBoolean(maze.Element("LevelOptionsData"), false, "IsForcedFullScreen");
            }
            // Splitting "8x6" gives ["8", "6"]. A value without an 'x' has no second part, and
            // int.Parse throws on a part that isn't a number, so either case ends the build.
            string[] size = gridSize.Split("x".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            int columns = int.Parse(size[0]);
            int rows = int.Parse(size[1]);
            properties.LevelSize = new Vector2(columns, rows);

            // The tile size depends on whether the inventory bar takes room, so the inventory
            // items are looked up before anything is built.
            SetInventoryProperties(maze, properties);
            // Any single key colour in use is enough to show the inventory, as is a pacman piece
            // or a walkway pickup.
            bool needToShowInventory = properties.HasBridge || properties.HasPacman || properties.HasKeyColors.Contains(true);
            properties.TileSize = Manager<LayoutManager>.Instance.CalculateLevelTileSize(columns, rows, properties.IsForcedFullScreen, needToShowInventory);

            TempLevelInformation temp = new TempLevelInformation();
            temp.LevelId = levelName;
            // Indexed [column, row], so GetLength(0) is the column count and GetLength(1) the row
            // count; for "8x6" these are 8 and 6.
            temp.Floors = new GameObject[columns, rows];
            temp.Walls = new Dictionary<string, WallBaseMechanic>();
            temp.LinkedObjects = new Dictionary<string, ILinkedMechanicInterface>();
            temp.DrainTiles = new List<DrainTileMechanic>();
            temp.Connections = new List<GameObject>();
            // properties shares the same array and list instances as temp, so whatever later steps
            // add is already visible to the level.
            properties.Floors = temp.Floors;
            properties.Connections = temp.Connections;

            BuildFloors(maze, properties, temp);
            // Joints of both alignments register in temp.Walls under their own id, so a later
            // joint with the same id replaces the earlier entry.
            BuildJoints(maze.Elements("JsH").Elements().ToList(), JointAlignment.Horizontal, properties, temp);
            BuildJoints(maze.Elements("JsV").Elements().ToList(), JointAlignment.Vertical, properties, temp);
            // Walls find their joint through temp.Walls, so the joints have to be built before
            // this call.
            BuildWalls(maze, properties, temp);
            // Needs the floor grid filled. The portal factory also registers linked objects here.
            FloorBaseMechanic spawnFloor = BuildFloorElements(maze, xmlVersion, properties, temp);
            // Runs after BuildWalls so that rotator walls, registered there under their own ids,
            // can carry turrets, buttons and switches.
            BuildWallElements(maze, properties, temp);
            // Pressure plates look up their targets in temp.LinkedObjects, so they come after
            // every step that registers linked objects.
            BuildPressurePlates(maze, properties, temp);
            BuildPickUps(maze, properties, temp);

            // Drain groups are found by raycasts, so every floor and joint must exist first.
            foreach (DrainTileMechanic drainTile in temp.DrainTiles)
            {
                // Called with the final tile size, which the raycast distances depend on.
                drainTile.SetNeightBours(properties.TileSize);
            }

            // Without a spawn the level is still returned, but properties.Player stays unset.
            if (spawnFloor == null)
            {
                Debug.LogError("Level " + levelName + " has no spawn tile");
            }
            else
            {
                properties.Player = _factoryPlayer.CreatePlayer(properties.TileSize, spawnFloor);
            }

            return new ActiveLevel(properties);
        }

        /// <summary>
        /// Files before 0.2 only hold a total energy, so both star thresholds are 0.
        /// </summary>
        private void SetEnergy(XElement maze, float xmlVersion, LevelProperties properties)
        {
            if (xmlVersion < 0.2f)
            {
                // Only the total is read; nothing else in the energy data exists in this format.
                properties.TotalEnergy = XmlHelper.RetrieveInteger(maze.Element("Level"), false, "E");
                return;
            }
            XElement energyData = maze.Element("EnergyData");
            properties.TotalEnergy = XmlHelper.RetrieveInteger(energyData, false, "Total");
            // The total is read as an integer, while the two thresholds are floats.
            properties.ThreeStarEnergy = XmlHelper.RetrieveFloat(energyData, false, "Three");
            properties.TwoStarEnergy = XmlHelper.RetrieveFloat(energyData, false, "Two");
        }

        /// <summary>
        /// Key colours, pacman pieces and walkway pickups each give the level an inventory slot.
        /// </summary>
        private void SetInventoryProperties(XElement maze, LevelProperties properties)
        {
            // Sized by the numeric value of KeyColor.None, so there is one slot for each colour
            // whose value is below None; if None were 4, the slots would cover colours 0 to 3.
            properties.HasKeyColors = new bool[(int)KeyColor.None];
            foreach (XElement group in maze.Elements("FEs").Elements())
            {
                FloorElementType type = Utility.ParseEnum(group.Name.ToString(), FloorElementType.None);
                if (type == FloorElementType.Key)
                {
                    foreach (XElement key in group.Elements())
                    {
                        int color = XmlHelper.RetrieveInteger(key, false, "Col");
                        // Colours outside the array, negative ones included, are ignored rather
                        // than throwing.
                        if (color >= 0 && color < properties.HasKeyColors.Length)
                        {
                            properties.HasKeyColors[color] = true;
                        }
                    }
                }
                else if (type == FloorElementType.PacmanDoor || type == FloorElementType.PacmanKey)
                {
                    // The |= means any non-empty PacmanDoor or PacmanKey group sets the flag, and
                    // an empty group never clears it.
                    properties.HasPacman |= group.Elements().Any();
                }
            }
            // A pickup whose T doesn't parse falls back to PickUpType.None and so does not count
            // as a walkway.
            properties.HasBridge = maze.Elements("Ps").Elements()
                .Any(pickUp => Utility.ParseEnum(XmlHelper.RetrieveString(pickUp, false, "T"), PickUpType.None) == PickUpType.Walkway);
        }
        #endregion

        #region Floors and walls
        /// <summary>
        /// Each child of Fs is a row from the bottom, with one floor type digit per column.
        /// </summary>
        private void BuildFloors(XElement maze, LevelProperties properties, TempLevelInformation temp)
        {
            List<XElement> floorRows = maze.Elements("Fs").Elements().ToList();
            // Rows and columns beyond the grid size are ignored. A short or missing row leaves
            // null entries in temp.Floors, which GetFloor then reports as no floor.
            for (int row = 0; row < floorRows.Count && row < temp.Floors.GetLength(1); row++)
            {
                string types = floorRows[row].Value;
                for (int column = 0; column < types.Length && column < temp.Floors.GetLength(0); column++)
                {
                    // A non-digit character reaches the factory as -1. The drain tile list goes
                    // along so the factory can add drain floors to it for the neighbour pass at
                    // the end of BuildLevel.
                    temp.Floors[column, row] = _factoryFloor.CreateFloor(Digit(types[column]), column, row, properties.TileSize, temp.DrainTiles);
                }
            }
        }

        /// <summary>
        /// Joint rows are read like floor rows; the factory decides per type what the joint is.
        /// </summary>
        private void BuildJoints(List<XElement> jointRows, JointAlignment alignment, LevelProperties properties, TempLevelInformation temp)
        {
            // Joint rows are not bounded by the grid size. Their objects go into the walls list
            // and dictionary, not into temp.Floors.
            for (int row = 0; row < jointRows.Count; row++)
            {
                string types = jointRows[row].Value;
                for (int column = 0; column < types.Length; column++)
                {
                    GameObject joint = _factoryJoint.CreateJoint(Digit(types[column]), (int)alignment, column, row, properties.TileSize);
                    // A null result means that type makes no joint at this position.
                    if (joint != null)
                    {
                        WallBaseMechanic wall = joint.GetComponent<WallBaseMechanic>();
                        // Buttons, switches, turrets, doors and rotator walls all reach their
                        // joint through this id.
                        temp.Walls[wall.Id] = wall;
                        properties.Walls.Add(joint);
                    }
                }
            }
        }

        /// <summary>
        /// Doors and rotator walls sit on the joint their WId names. They join the walls list, so
        /// they appear with the walls once the floors are built in. A rotator wall is also kept
        /// as a wall under its own id, for the wall elements placed on it.
        /// </summary>
        private void BuildWalls(XElement maze, LevelProperties properties, TempLevelInformation temp)
        {
            foreach (XElement group in maze.Elements("Ws").Elements())
            {
                // An unknown group name parses to WallType.None and ends in the default case,
                // logging one warning per element of that group.
                WallType wallType = Utility.ParseEnum(group.Name.ToString(), WallType.None);
                foreach (XElement info in XmlHelper.RetrieveListOfElements(group))
                {
                    WallBaseMechanic joint = GetWall(XmlHelper.RetrieveString(info, true, "WId"), temp);
                    // GetWall has already logged the missing id, so the element is just skipped.
                    if (joint == null)
                    {
                        continue;
                    }
                    switch (wallType)
                    {
                        case WallType.Door:
                            properties.Walls.Add(CreateDoor(info, joint.transform, properties.TileSize, temp));
                            break;
                        case WallType.RotatorWall:
                            RotatorWallMechanic rotatorWall = _factoryRotatorWall.CreateRotatorWall(info, properties.TileSize, joint.transform);
                            // A rotator wall without an id stays in the walls list but cannot
                            // carry wall elements.
                            if (!string.IsNullOrEmpty(rotatorWall.Id))
                            {
                                temp.Walls[rotatorWall.Id] = rotatorWall;
                            }
                            properties.Walls.Add(rotatorWall.gameObject);
                            break;
                        default:
                            Debug.LogWarning("string name element of xml doesn't match WallType: " + group.Name);
                            break;
                    }
                }
            }
        }

        private GameObject CreateDoor(XElement info, Transform joint, float tileSize, TempLevelInformation temp)
        {
            GameObject go = Instantiate(_doorPrefab);
            go.transform.SetParent(Manager<LevelManager>.Instance.LevelTransform);
            // Copying the joint's position and rotation makes the door lie along the joint,
            // whichever alignment the joint has.
            go.transform.position = joint.position;
            go.transform.rotation = joint.rotation;
            go.transform.localScale = new Vector2(tileSize, tileSize);

            DoorNormalMechanic door = go.GetComponent<DoorNormalMechanic>();
            // C is read as a boolean and Col as an integer cast to DoorColor. Registering the door
            // under its Id lets buttons, switches and plates open or close it.
            door.Initialize(XmlHelper.RetrieveBoolean(info, false, "C"), (DoorColor)XmlHelper.RetrieveInteger(info, false, "Col"), XmlHelper.RetrieveString(info, false, "Id"), tileSize);
            RegisterLinkedObject(temp, door.Id, door);
            return go;
        }
        #endregion

        #region Floor and wall elements
        /// <summary>
        /// Builds everything placed on floors except pressure plates, and returns the spawn floor.
        /// Spawn and End items hold their "column,row" tile id as value; the others name it in
        /// TId. Before 0.3, spawn and end were elements of their own under the root.
        /// </summary>
        private FloorBaseMechanic BuildFloorElements(XElement maze, float xmlVersion, LevelProperties properties, TempLevelInformation temp)
        {
            float tileSize = properties.TileSize;
            GameObject spawnFloor = null;
            // Portals are only collected during the loop and created together afterwards, because
            // the factory pairs them.
            List<XElement> portals = new List<XElement>();

            foreach (XElement group in maze.Elements("FEs").Elements())
            {
                FloorElementType type = Utility.ParseEnum(group.Name.ToString(), FloorElementType.None);
                if (type == FloorElementType.PacmanKey)
                {
                    // Pacman keys use a grid layout instead of one element per key with a TId, so
                    // they skip the shared loop below.
                    BuildPacmanKeys(group, tileSize, temp);
                    continue;
                }
                if (type == FloorElementType.PressurePlateBox)
                {
                    continue;
                }

                foreach (XElement info in XmlHelper.RetrieveListOfElements(group))
                {
                    if (type == FloorElementType.Portal)
                    {
                        portals.Add(info);
                        continue;
                    }

                    // For Spawn and End the element value itself is the tile id, for example
                    // "3,0"; every other type reads it from TId.
                    bool isTileIdValue = type == FloorElementType.Spawn || type == FloorElementType.End;
                    GameObject floor = GetFloor(isTileIdValue ? info.Value : XmlHelper.RetrieveString(info, true, "TId"), temp.Floors);
                    // An element on an unknown or empty tile is logged and skipped, so one bad
                    // entry does not stop the build.
                    if (floor == null)
                    {
                        Debug.LogWarning("floor element " + group.Name + " has no floor to stand on");
                        continue;
                    }

                    Transform floorTransform = floor.transform;
                    switch (type)
                    {
                        case FloorElementType.Key:
                            _factoryKey.CreateKeyNormal(info, tileSize, floorTransform);
                            break;
                        case FloorElementType.Direction:
                            CreateDirection(info, floorTransform, tileSize, temp);
                            break;
                        case FloorElementType.Number:
                            _factoryNumber.CreateNumber(info, tileSize, floorTransform);
                            break;
                        case FloorElementType.Rotator:
                            RotatorMechanic rotator = _factoryRotator.CreateRotator(info, tileSize, floorTransform);
                            // Registered under its id so buttons, switches and pressure plates can
                            // drive it. Spikes, directions, doors and turrets are registered the
                            // same way.
                            RegisterLinkedObject(temp, rotator.Id, rotator);
                            break;
                        case FloorElementType.Spike:
                            SpikeMechanic spike = _factorySpikeFloor.CreateSpikeFloor(info, tileSize, floorTransform);
                            RegisterLinkedObject(temp, spike.Id, spike);
                            break;
                        case FloorElementType.Enemy:
                            // Gets the whole floor grid, not just its own floor, because its route
                            // names other tiles.
                            CreateEnemy(info, floorTransform, tileSize, temp.Floors);
                            break;
                        case FloorElementType.MoveBox:
                            _factoryMoveBox.CreateMoveBox(info, tileSize, floorTransform);
                            break;
                        case FloorElementType.StopTile:
                            _factoryStopTile.CreateStopTile(info, tileSize, floorTransform);
                            break;
                        case FloorElementType.PacmanDoor:
                            // N is read as an integer and passed to the door.
                            PlaceOnFloor(_pacmanDoorPrefab, floorTransform, tileSize).GetComponent<PacmanDoorMechanic>()
                                .Initialize(XmlHelper.RetrieveInteger(info, false, "N"), tileSize);
                            break;
                        case FloorElementType.Tutorial:
                            _factoryTutorial.CreateTutorial(info, tileSize, floorTransform);
                            break;
                        case FloorElementType.End:
                            PlaceOnFloor(_finishPrefab, floorTransform, tileSize);
                            break;
                        case FloorElementType.Spawn:
                            // A level has one player; a second spawn tile is ignored.
                            if (spawnFloor == null)
                            {
                                spawnFloor = floor;
                            }
                            break;
                        default:
                            Debug.LogWarning("string name element of xml doesn't match FloorElementType: " + group.Name);
                            break;
                    }
                }
            }

            if (xmlVersion < 0.3f)
            {
                // The ?. leaves a missing End element as null, which GetFloor turns into no floor.
                GameObject endFloor = GetFloor(maze.Element("End")?.Value, temp.Floors);
                if (endFloor != null)
                {
                    PlaceOnFloor(_finishPrefab, endFloor.transform, tileSize);
                }
                // The old Spawn element is used only when no spawn came from the floor elements.
                if (spawnFloor == null)
                {
                    spawnFloor = GetFloor(maze.Element("Spawn")?.Value, temp.Floors);
                }
            }

            // The factory pairs the portals itself and registers both ends as linked objects.
            if (portals.Count > 0)
            {
                _factoryPortal.CreatePortals(portals, temp, tileSize);
            }
            // Counts the collected portal elements, set even when the count is zero.
            properties.NumberOfPortals = portals.Count;

            return spawnFloor == null ? null : spawnFloor.GetComponent<FloorBaseMechanic>();
        }

        /// <summary>
        /// Pacman keys are stored as a grid like the floors: one row per child, a nonzero digit
        /// puts a key on that floor.
        /// </summary>
        private void BuildPacmanKeys(XElement group, float tileSize, TempLevelInformation temp)
        {
            List<XElement> keyRows = XmlHelper.RetrieveListOfElements(group);
            for (int row = 0; row < keyRows.Count; row++)
            {
                string values = keyRows[row].Value;
                for (int column = 0; column < values.Length; column++)
                {
                    // Digit 0 and non-digits (-1) place nothing. Keys outside the grid or on an
                    // empty tile are skipped, because key rows are not limited to the grid size.
                    if (Digit(values[column]) > 0 && column < temp.Floors.GetLength(0) && row < temp.Floors.GetLength(1) && temp.Floors[column, row] != null)
                    {
                        _factoryKeyPacman.CreateKeyPacman(tileSize, temp.Floors[column, row].transform);
                    }
                }
            }
        }

        private void CreateDirection(XElement info, Transform floor, float tileSize, TempLevelInformation temp)
        {
            DirectionMechanic direction = PlaceOnFloor(_directionPrefab, floor, tileSize).GetComponent<DirectionMechanic>();
            // An SD value that doesn't parse defaults to Up.
            DirectionOrientation startDirection = Utility.ParseEnum(XmlHelper.RetrieveString(info, false, "SD"), DirectionOrientation.Up);
            direction.Initialize(startDirection, XmlHelper.RetrieveBoolean(info, false, "C"), XmlHelper.RetrieveString(info, false, "Id"), tileSize);
            RegisterLinkedObject(temp, direction.Id, direction);
        }

        /// <summary>
        /// The enemy's route "Ns" lists floors as "column,row" joined by '-', e.g. "1,2-1,3-2,3".
        /// Without a route the enemy keeps to its own floor.
        /// </summary>
        private void CreateEnemy(XElement info, Transform floor, float tileSize, GameObject[,] floors)
        {
            List<Vector2> nodes = new List<Vector2>();
            // For the route "1,2-1,3-9,9" on an 8x6 grid, only the first two ids find floors, so
            // the enemy gets two nodes at those floors' positions.
            string route = XmlHelper.RetrieveString(info, true, "Ns") ?? string.Empty;
            foreach (string tileId in route.Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries))
            {
                GameObject node = GetFloor(tileId, floors);
                if (node != null)
                {
                    nodes.Add(node.transform.position);
                }
            }
            // Also covers a route whose ids all miss the grid, not only an absent route.
            if (nodes.Count == 0)
            {
                nodes.Add(floor.position);
            }

            GameObject go = PlaceOnFloor(_enemyPrefab, floor, tileSize);
            // S and D are read as floats and L as a boolean.
            go.GetComponent<EnemyMechanic>().Initialize(XmlHelper.RetrieveFloat(info, false, "S"), nodes,
                XmlHelper.RetrieveBoolean(info, false, "L"), XmlHelper.RetrieveFloat(info, false, "D"), tileSize);
        }

        /// <summary>
        /// Turrets go first, because buttons and switches can target them by id.
        /// </summary>
        private void BuildWallElements(XElement maze, LevelProperties properties, TempLevelInformation temp)
        {
            List<XElement> groups = maze.Elements("WEs").Elements().ToList();
            // Group names outside these three types are never visited. Within each pass, groups
            // keep their document order.
            foreach (WallElementType wallElementType in new[] { WallElementType.Turret, WallElementType.Button, WallElementType.Switch })
            {
                // Every group name is parsed again on each of the three passes, and only groups of
                // the current type are taken.
                foreach (XElement group in groups.Where(g => Utility.ParseEnum(g.Name.ToString(), WallElementType.None) == wallElementType))
                {
                    foreach (XElement info in XmlHelper.RetrieveListOfElements(group))
                    {
                        WallBaseMechanic wall = GetWall(XmlHelper.RetrieveString(info, true, "WId"), temp);
                        if (wall == null)
                        {
                            continue;
                        }
                        switch (wallElementType)
                        {
                            case WallElementType.Turret:
                                // Gets the whole LevelProperties rather than just the tile size.
                                WallTurretMechanic turret = _factoryTurret.CreateTurret(info, properties, wall.transform);
                                RegisterLinkedObject(temp, turret.Id, turret);
                                break;
                            case WallElementType.Button:
                                _factoryButton.CreateButton(info, properties.TileSize, wall.transform, temp.LinkedObjects);
                                break;
                            case WallElementType.Switch:
                                _factorySwitch.CreateSwitch(info, properties.TileSize, wall.transform, temp.LinkedObjects);
                                break;
                        }
                    }
                }
            }
        }

        private void BuildPressurePlates(XElement maze, LevelProperties properties, TempLevelInformation temp)
        {
            // Elements(name) matches the element name exactly, so only groups named after
            // FloorElementType.PressurePlateBox are read here; BuildFloorElements skips those same
            // groups.
            foreach (XElement group in maze.Elements("FEs").Elements(FloorElementType.PressurePlateBox.ToString()))
            {
                foreach (XElement info in XmlHelper.RetrieveListOfElements(group))
                {
                    GameObject floor = GetFloor(XmlHelper.RetrieveString(info, true, "TId"), temp.Floors);
                    if (floor != null)
                    {
                        // The plate gets the full linked object map to look up the ids it targets.
                        _factoryPressurePlate.CreatePressurePlate(info, properties.TileSize, floor.transform, temp.LinkedObjects);
                    }
                }
            }
        }

        private void BuildPickUps(XElement maze, LevelProperties properties, TempLevelInformation temp)
        {
            foreach (XElement info in maze.Elements("Ps").Elements())
            {
                GameObject floor = GetFloor(XmlHelper.RetrieveString(info, true, "TId"), temp.Floors);
                if (floor != null)
                {
                    // Pickups with a missing or out-of-grid TId are dropped without a warning,
                    // unlike floor elements.
                    _factoryPickUp.CreatePickUp(info, floor.transform, properties, temp);
                }
            }
        }
        #endregion

        #region Helpers
        private GameObject PlaceOnFloor(GameObject prefab, Transform floor, float tileSize)
        {
            GameObject go = Instantiate(prefab);
            go.transform.SetParent(Manager<LevelManager>.Instance.LevelTransform);
            // Casting to Vector2 drops z, so the object sits at z 0 whatever the floor's depth.
            go.transform.position = (Vector2)floor.position;
            // The Vector2 converts to a Vector3 with z 0, so the z scale is 0.
            go.transform.localScale = new Vector2(tileSize, tileSize);
            return go;
        }

        private void RegisterLinkedObject(TempLevelInformation temp, string id, ILinkedMechanicInterface linkedObject)
        {
            // Objects without an id cannot be targeted. With a duplicate id, the later object
            // replaces the earlier one.
            if (!string.IsNullOrEmpty(id))
            {
                temp.LinkedObjects[id] = linkedObject;
            }
        }

        /// <summary>
        /// A tile id is "column,row"; returns null when it names no floor of the grid.
        /// </summary>
        private GameObject GetFloor(string tileId, GameObject[,] floors)
        {
            // "3,2" gives column 3 and row 2. A null id becomes "", which splits into a single
            // part, so it returns null just like "3,2,1" or "a,2".
            string[] columnRow = (tileId ?? string.Empty).Split(',');
            if (columnRow.Length != 2 || !int.TryParse(columnRow[0], out int column) || !int.TryParse(columnRow[1], out int row))
            {
                return null;
            }
            // An id inside the grid can still give null when no floor was built there, for example
            // past the end of a short row.
            if (column < 0 || row < 0 || column >= floors.GetLength(0) || row >= floors.GetLength(1))
            {
                return null;
            }
            return floors[column, row];
        }

        private WallBaseMechanic GetWall(string wallId, TempLevelInformation temp)
        {
            // A null id also reaches the warning below, printed with an empty id.
            if (wallId != null && temp.Walls.TryGetValue(wallId, out WallBaseMechanic wall))
            {
                return wall;
            }
            Debug.LogWarning("no wall with id " + wallId);
            return null;
        }

        /// <summary>
        /// One digit of a floor or joint row; anything else gives -1, which no type has.
        /// </summary>
        private int Digit(char value)
        {
            // '7' gives 7, and 'x' gives -1.
            return char.IsDigit(value) ? value - '0' : -1;
        }
        #endregion
    }
}

/*
 * Builds and edits a level's grid of floor tiles, joints and puzzle objects in the Unity scene.
 * The constructor that takes LevelSettings asks LayoutManager for a cell size from the column and
 * row counts, then for a grid offset that also depends on that size. The generators pass
 * objectSize on to what they create. GenerateFloors and GenerateJoints are coroutines that pause
 * now and then over a large grid, while the other Generate methods each place one object on a
 * given floor or wall GameObject. Export and ExportAs hand levelSettings to a LevelExporter under
 * the stored filename.
 */
using General.Extensions;
using LevelEditor.Core.LevelObjects;
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using LevelEditor.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Joint = LevelEditor.UI.Joint;

namespace LevelEditor.Core
{
    public class Maze
    {
        /// <summary>
        /// Singleton fetched in both constructors; only the settings constructor uses it, to derive
        /// objectSize and startOffset.
        /// </summary>
        private LayoutManager layoutManager;
        /// <summary>
        /// One exporter per Maze, reused by Export and ExportAs.
        /// </summary>
        private LevelExporter exporter;
        #region Properties
        /// <summary>
        /// Base name passed to the exporter. The settings constructor sets it, ExportAs replaces
        /// it, and the parameterless constructor leaves it null.
        /// </summary>
        private string filename;
        /// <summary>
        /// Cell edge length. It is passed as the size of every created object and used as the x and
        /// y localScale of prefab-based ones. It stays 0 unless the settings constructor computes
        /// it.
        /// </summary>
        public int objectSize;
        /// <summary>
        /// World origin of the grid, handed to Floor and Joint creation; stays Vector3.zero unless
        /// the settings constructor computes it.
        /// </summary>
        private Vector3 startOffset = Vector3.zero;
        #region Level Settings
        /// <summary>
        /// Supplies Rows and Columns for grid generation and is the object that Export writes.
        /// </summary>
        public LevelSettings levelSettings;
        public EnergyData energyData;
        #endregion
        #endregion

        #region Constructors
        /// <summary>
        /// Only the managers and fresh settings and energy objects are set up here; objectSize
        /// stays 0, startOffset stays zero and filename stays null.
        /// </summary>
        public Maze()
        {
            layoutManager = Manager<LayoutManager>.Instance;
            exporter = new LevelExporter();
            levelSettings = new LevelSettings();
            energyData = new EnergyData();
        }
        public Maze(LevelSettings settings, string filename)
        {
            layoutManager = Manager<LayoutManager>.Instance;
            exporter = new LevelExporter();
            levelSettings = new LevelSettings();
            energyData = new EnergyData();

            // Replaces the fresh LevelSettings created just above with the caller's settings.
            levelSettings = settings;
            this.filename = filename;
            objectSize = layoutManager.CalculateLevelObjectSize(settings.Columns, settings.Rows);
            // Must come after the objectSize line, since the offset is computed from the size as
            // well as the grid dimensions.
            startOffset = layoutManager.GetGlobalOffset(settings.Columns, settings.Rows, objectSize);
        }
        #endregion

        #region Main Operations
        /// <summary>
        /// Creates one Floor per cell, row by row, with columns in increasing order inside each
        /// row. As an iterator it does nothing until enumerated, so the caller has to run it as a
        /// coroutine or step through it.
        /// </summary>
        public IEnumerator GenerateFloors()
        {
            for (int row = 0; row < levelSettings.Rows; row++)
            {
                for (int column = 0; column < levelSettings.Columns; column++)
                {
                    Floor floor = new Floor();
                    floor.Create(column: column, row: row, size: objectSize, startOffset: startOffset);
                    // Pauses a frame when row times column is a multiple of 250 and neither index
                    // is 0. For example, row 10, column 25 (250) and row 5, column 50 (250) both
                    // pause, while row 0 or column 0 never does. A 10 by 10 grid reaches at most 9
                    // x 9 = 81, so it finishes in one frame.
                    if (((row * column) % 250 == 0) && row != 0 && column != 0)
                        yield return null;
                }
            }
        }
        /// <summary>
        /// Joints lie on the grid lines, so the lattice is one wider and one taller than the cell
        /// grid. For 3 columns by 2 rows that is 4 by 3 lattice points, giving 4 x 2 = 8 vertical
        /// joints and 3 x 3 = 9 horizontal ones.
        /// </summary>
        public IEnumerator GenerateJoints()
        {
            int jointColumns = levelSettings.Columns + 1;
            int jointRows = levelSettings.Rows + 1;
            for (int row = 0; row < jointRows; row++)
            {
                for (int column = 0; column < jointColumns; column++)
                {
                    // Inside the loops the column test is always true, so this only excludes the
                    // last lattice row: vertical joints cover rows 0 to Rows - 1 at every lattice
                    // column.
                    if (column < jointColumns && row < jointRows - 1)
                    {
                        Joint verticalJoint = new Joint();
                        verticalJoint.Create(column: column, row: row, size: objectSize, startOffset: startOffset, alignment: JointAlignment.Vertical);
                    }
                    // Here only the last lattice column is skipped: horizontal joints sit at
                    // columns 0 to Columns - 1 on every lattice row.
                    if (column < jointColumns - 1 && row < jointRows)
                    {
                        Joint horizontalJoint = new Joint();
                        horizontalJoint.Create(column: column, row: row, size: objectSize, startOffset: startOffset, alignment: JointAlignment.Horizontal);
                    }
                    // Same pause rule as for floors but at multiples of 100; for example, column
                    // 10, row 10 pauses, while row 0 and column 0 never do.
                    if (((column * row) % 100 == 0) && row != 0 && column != 0)
                        yield return null;
                }
            }
        }
        /// <summary>
        /// Pairs portal data with tiles by index, so both lists must be in the same order. When the
        /// counts differ it only logs a warning and creates no portal; two empty lists create
        /// nothing.
        /// </summary>
        public void GeneratePortals(List<PortalData> dataSets, List<FloorSettings> tiles)
        {
            if (dataSets.Count == tiles.Count)
            {
                for (int tilesCounter = 0; tilesCounter < dataSets.Count; tilesCounter++)
                    GeneratePortal(data: dataSets[tilesCounter], tile: tiles[tilesCounter].gameObject);
            }
            else
                Debug.LogWarning("portalDataSets don't match the tiles List: dataCount  = " + dataSets.Count + ", and tilesCount = " + tiles.Count);
        }
        /// <summary>
        /// Uses only the tile's x and y; depth is left to Portal.Create, which also receives
        /// objectSize.
        /// </summary>
        public void GeneratePortal(PortalData data, GameObject tile)
        {
            Portal portal = new Portal();
            var tilePos = new Vector2(tile.transform.position.x, tile.transform.position.y);
            portal.Create(spawnPosition: tilePos, size: objectSize, data: data);
        }
        /// <summary>
        /// The floor-based helpers here and below (direction, rotator, key, spike, enemy, number,
        /// pick-up) share this shape: a new object is created at the floor's x and y with
        /// objectSize and the given data.
        /// </summary>
        public void GenerateDirection(GameObject currentFloor, DirectionData data)
        {
            Direction direction = new Direction();
            var tilePos = new Vector2(currentFloor.transform.position.x, currentFloor.transform.position.y);
            direction.Create(spawnPosition: tilePos, size: objectSize, data: data);
        }
        public void GenerateRotator(GameObject currentFloor, RotatorData data)
        {
            Rotator rotator = new Rotator();
            var tilePos = new Vector2(currentFloor.transform.position.x, currentFloor.transform.position.y);
            rotator.Create(spawnPosition: tilePos, size: objectSize, data: data);
        }
        /// <summary>
        /// Wall-mounted objects (turret, switch, button) receive the wall's transform as a parent
        /// instead of a position, so their place relative to the wall is decided by Create.
        /// </summary>
        public void GenerateTurret(GameObject currentWall, TurretData data)
        {
            Turret turret = new Turret();
            turret.Create(parent: currentWall.transform, size: objectSize, data: data);
        }
        public void GenerateKey(GameObject currentFloor, KeyData data)
        {
            Key key = new Key();
            var tilePos = new Vector2(currentFloor.transform.position.x, currentFloor.transform.position.y);
            key.Create(spawnPosition: tilePos, size: objectSize, data: data);
        }
        public void GenerateSwitch(GameObject currentWall, SwitchData data)
        {
            Switch lever = new Switch();
            lever.Create(parent: currentWall.transform, size: objectSize, data: data);
        }
        public void GenerateButton(GameObject currentWall, ButtonData data)
        {
            Button button = new Button();
            button.Create(parent: currentWall.transform, size: objectSize, data: data);
        }
        /// <summary>
        /// Built straight from a prefab rather than through a level-object class. The instance is
        /// parented under the level transform, placed at the floor's x and y at z -5, scaled to
        /// objectSize on x and y with z 1, tagged with the enum name and given a settings
        /// component. These steps run only when Instantiate returns an object.
        /// </summary>
        public void GeneratePressurePlateBox(GameObject currentFloor, PressurePlateBoxData data)
        {
            GameObject pressurePlateBox = GameObject.Instantiate(Manager<ResourcesManager>.Instance.PressurePlateBox);
            if (pressurePlateBox != null)
            {
                var pressurePlateBoxTransform = pressurePlateBox.transform;
                pressurePlateBoxTransform.SetParent(Manager<LevelCreationManager>.Instance.LevelTransform);
                pressurePlateBoxTransform.position = new Vector3(currentFloor.transform.position.x, currentFloor.transform.position.y, -5);
                pressurePlateBoxTransform.localScale = new Vector3(objectSize, objectSize, 1);
                pressurePlateBoxTransform.tag = Tags.PressurePlateBox.ToString();

                var pressurePlateBoxSettings = pressurePlateBox.AddComponent<PressurePlateBoxSettings>();
                // Only the linked ids R and the tile id TId are copied into the new component's
                // Data.
                pressurePlateBoxSettings.Data.R = data.R;
                pressurePlateBoxSettings.Data.TId = data.TId;
            }
        }
        public void GenerateSpike(GameObject currentFloor, SpikeData data)
        {
            Spike spike = new Spike();
            var tilePos = new Vector2(currentFloor.transform.position.x, currentFloor.transform.position.y);
            spike.Create(spawnPosition: tilePos, size: objectSize, data: data);
        }
        public void GenerateEnemy(GameObject currentFloor, EnemyData data)
        {
            Enemy enemy = new Enemy();
            var tilePos = new Vector2(currentFloor.transform.position.x, currentFloor.transform.position.y);
            enemy.Create(spawnPosition: tilePos, size: objectSize, data: data);
        }
        public void GenerateNumber(GameObject currentFloor, NumberData data)
        {
            Number number = new Number();
            var tilePos = new Vector2(currentFloor.transform.position.x, currentFloor.transform.position.y);
            number.Create(spawnPosition: tilePos, size: objectSize, data: data);
        }
        /// <summary>
        /// The floor must carry a FloorSettings component. Its column and row form the spawn id, so
        /// column 3, row 7 gives '3,7'.
        /// </summary>
        public void GenerateSpawn(GameObject currentFloor)
        {
            FloorSettings floorSettings = currentFloor.GetComponent<FloorSettings>();

            Spawn spawn = new Spawn();
            var tilePos = new Vector2(currentFloor.transform.position.x, currentFloor.transform.position.y);

            string floorColumnRow = string.Format("{0},{1}", floorSettings.Column, floorSettings.Row);
            spawn.Create(spawnPosition: tilePos, id: floorColumnRow, size: objectSize);

        }
        /// <summary>
        /// Same prefab steps as the pressure plate box, but the tile id is built from the floor's
        /// own column and row instead of coming from data.
        /// </summary>
        public void GenerateStopTile(GameObject currentFloor)
        {
            GameObject stopTile = GameObject.Instantiate(Manager<ResourcesManager>.Instance.StopTilePrefab);
            if (stopTile != null)
            {
                var stopTileTransform = stopTile.transform;
                stopTileTransform.SetParent(Manager<LevelCreationManager>.Instance.LevelTransform);
                stopTileTransform.position = new Vector3(currentFloor.transform.position.x, currentFloor.transform.position.y, -5);
                stopTileTransform.localScale = new Vector3(objectSize, objectSize, 1);
                stopTileTransform.tag = Tags.StopTile.ToString();

                var stopTileSettings = stopTile.AddComponent<StopTileSettings>();
                FloorSettings floorSettings = currentFloor.GetComponent<FloorSettings>();
                string floorColumnRow = string.Format("{0},{1}", floorSettings.Column, floorSettings.Row);
                stopTileSettings.TileId = floorColumnRow;
            }
        }
        /// <summary>
        /// Same as the stop tile but with the PacmanKey prefab and tag; the id again comes from the
        /// floor's FloorSettings.
        /// </summary>
        public void GeneratePacmanKey(GameObject currentFloor)
        {
            GameObject pacmanKey = GameObject.Instantiate(Manager<ResourcesManager>.Instance.PacmanKeyPrefab);
            if (pacmanKey != null)
            {
                var pacmanKeyTransform = pacmanKey.transform;
                pacmanKeyTransform.SetParent(Manager<LevelCreationManager>.Instance.LevelTransform);
                pacmanKeyTransform.position = new Vector3(currentFloor.transform.position.x, currentFloor.transform.position.y, -5);
                pacmanKeyTransform.localScale = new Vector3(objectSize, objectSize, 1);
                pacmanKeyTransform.tag = Tags.PacmanKey.ToString();

                var pacmanKeySettings = pacmanKey.AddComponent<PacmanKeySettings>();
                FloorSettings floorSettings = currentFloor.GetComponent<FloorSettings>();
                string floorColumnRow = string.Format("{0},{1}", floorSettings.Column, floorSettings.Row);
                pacmanKeySettings.TileId = floorColumnRow;
            }
        }
        /// <summary>
        /// Unlike StopTile and PacmanKey, the tile id here comes from data.TId, not from the floor.
        /// The prefab must have a TextMeshPro on its first child, which shows the door's number.
        /// </summary>
        public void GeneratePacmanDoor(GameObject currentFloor, PacmanDoorData data)
        {
            GameObject pacmanDoor = GameObject.Instantiate(Manager<ResourcesManager>.Instance.PacmanDoorPrefab);
            if (pacmanDoor != null)
            {
                var pacmanDoorTransform = pacmanDoor.transform;
                pacmanDoorTransform.SetParent(Manager<LevelCreationManager>.Instance.LevelTransform);
                pacmanDoorTransform.position = new Vector3(currentFloor.transform.position.x, currentFloor.transform.position.y, -5);
                pacmanDoorTransform.localScale = new Vector3(objectSize, objectSize, 1);
                pacmanDoorTransform.tag = Tags.PacmanDoor.ToString();

                TextMeshPro textMesh = pacmanDoorTransform.GetChild(0).GetComponent<TextMeshPro>();
                textMesh.text = data.Number.ToString();


                var pacmanDoorSettings = pacmanDoor.AddComponent<PacmanDoorSettings>();
                pacmanDoorSettings.TileId = data.TId;
                pacmanDoorSettings.Number = data.Number;
            }
        }
        /// <summary>
        /// Uses the same 'column,row' id format as GenerateSpawn.
        /// </summary>
        public void GenerateEnd(GameObject currentFloor)
        {
            FloorSettings floorSettings = currentFloor.GetComponent<FloorSettings>();

            End end = new End();
            var tilePos = new Vector2(currentFloor.transform.position.x, currentFloor.transform.position.y);
            string floorColumnRow = string.Format("{0},{1}", floorSettings.Column, floorSettings.Row);
            end.Create(spawnPosition: tilePos, id: floorColumnRow, size: objectSize);
        }
        /// <summary>
        /// Takes both position and rotation from the wall, so the door lines up with it.
        /// </summary>
        public void GenerateDoor(GameObject currentWall, DoorData data)
        {
            Door door = new Door();
            door.Create(position: currentWall.transform.position, rotation: currentWall.transform.rotation, size: objectSize, data: data);
        }
        /// <summary>
        /// Returns the WallSettings produced by RotatorWall.Create so the caller can keep working
        /// with the new wall.
        /// </summary>
        public WallSettings GenerateRotatorWall(GameObject currentWall, RotatorWallData data)
        {
            RotatorWall rotatorWall = new RotatorWall();
            return rotatorWall.Create(position: currentWall.transform.position, rotation: currentWall.transform.rotation, size: objectSize, data: data);
        }
        #endregion
        /// <summary>
        /// This helper and the ones that follow delegate to the settings component on the given
        /// object, which must be present.
        /// </summary>
        public void SetFloorType(GameObject currentFloor, FloorType newType)
        {
            currentFloor.GetComponent<FloorSettings>().ChangeType(newType);
        }
        public void SetJointType(GameObject currentJoint, JointType newType)
        {
            currentJoint.GetComponent<JointSettings>().SetType(newType);
        }
        /// <summary>
        /// Always instantiates the MoveBoxNormal prefab; data.Type is only recorded in the
        /// settings, together with the tile id.
        /// </summary>
        public void GenerateMoveBox(GameObject currentFloor, MoveBoxData data)
        {
            GameObject moveBox = GameObject.Instantiate(Manager<ResourcesManager>.Instance.MoveBoxNormal);
            if (moveBox != null)
            {
                var moveBoxTransform = moveBox.transform;
                moveBoxTransform.SetParent(Manager<LevelCreationManager>.Instance.LevelTransform);
                moveBoxTransform.position = new Vector3(currentFloor.transform.position.x, currentFloor.transform.position.y, -5);
                moveBoxTransform.localScale = new Vector3(objectSize, objectSize, 1);
                moveBoxTransform.tag = Tags.MoveBox.ToString();

                var moveBoxSettings = moveBox.AddComponent<MoveBoxSettings>();
                moveBoxSettings.Data.Type = data.Type;
                moveBoxSettings.Data.TId = data.TId;
            }
        }
        public void GeneratePickUp(GameObject currentFloor, PickUpData data)
        {
            PickUp pickUp = new PickUp();
            var tilePos = new Vector2(currentFloor.transform.position.x, currentFloor.transform.position.y);
            pickUp.Create(spawnPosition: tilePos, size: objectSize, data: data);
        }
        /// <summary>
        /// Respawn and Delete act through the joint's or floor's settings component; Maze itself
        /// does not destroy the GameObject passed in.
        /// </summary>
        public void SpawnJoint(GameObject currentJoint)
        {
            currentJoint.GetComponent<JointSettings>().Respawn();
        }
        public void DeleteJoint(GameObject currentJoint)
        {
            currentJoint.GetComponent<JointSettings>().Delete();
        }
        public void DeleteFloorTiles(GameObject currentFloor)
        {
            currentFloor.GetComponent<FloorSettings>().Delete();
        }
        public void SpawnFloorTiles(GameObject currentFloor)
        {
            currentFloor.GetComponent<FloorSettings>().Respawn();
        }

        #region Exportation
        /// <summary>
        /// Writes levelSettings under the current filename; after the parameterless constructor
        /// that name is null until ExportAs sets one.
        /// </summary>
        public void Export()
        {
            exporter.Export(levelSettings: levelSettings, filename: filename);
        }
        /// <summary>
        /// Stores the new name first, so later Export calls keep using it.
        /// </summary>
        public void ExportAs(string filename)
        {
            this.filename = filename;
            exporter.Export(levelSettings: levelSettings, filename: filename);
        }
        #endregion
    }
}

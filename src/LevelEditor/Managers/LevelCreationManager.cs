/*
 * Runs the level editor scene: it owns the current Maze, builds it empty or from an imported file,
 * and turns mouse input each frame into an action chosen by State. Input is handled only on the
 * editor screen with no popup open, the pointer off the UI and Left Shift released. A placement
 * click stores the clicked tile in CurrentFloor or CurrentWall and opens a popup; the Spawn
 * methods called afterwards pass that stored target and their data to the maze, so the click must
 * come first. panelManager and resourcesManager are fetched in Start, so grid creation, loading
 * and Update rely on Start having run.
 */
using General.Util;
using System.Collections.Generic;
using LevelEditor.Core;
using LevelEditor.Core.LevelObjects;
using LevelEditor.Util.Extensions;
using System.Collections;
using General.Util;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using General.Extensions;
using LevelEditor.Core.Serializable;
using LevelEditor.UI;
using LevelEditor.UI.Panels;
using LevelEditor.UI.PopUps;

namespace LevelEditor.Managers {
	using FloorElementType = LevelEditor.Util.Extensions.FloorElementType;
	public class LevelCreationManager : Manager<LevelCreationManager> {
		/// <summary>
		/// Parent of the generated level objects; DeleteMaze destroys every child of this
		/// transform.
		/// </summary>
		public Transform LevelTransform;
		public LayerMask Blockable;
		/// <summary>
		/// Label updated to the new name by SaveMazeAs.
		/// </summary>
		public TextMeshProUGUI LevelName;
		public ExportSettingsPopUp ExportSettings;
		
		private LevelImporter importer;
		private PanelManager panelManager;
		private ResourcesManager resourcesManager;
		/// <summary>
		/// Chooses which branch of Update handles clicks.
		/// </summary>
		private State state;
		/// <summary>
		/// At most one cursor object exists at a time; it is created by UseToolSet or SetTileType
		/// and destroyed once no mouse button is held in UsingToolset.
		/// </summary>
		private GameObject cursor;
		/// <summary>
		/// Replaced whenever a grid is created or loaded; Awake creates a default one so the field
		/// is never null.
		/// </summary>
		private Maze maze;
		
		private ToolType toolType;
		private TargetType targetType;
		private JointElementType jointElementType;
		private FloorElementType floorElementType;

		public State State {
			get { return state; }
			set { state = value; }
		}
		
		public ToolType ToolType {
			get { return toolType; }
			set { toolType = value; }
		}
		
		public TargetType TargetType {
			get { return targetType; }
			set { targetType = value; }
		}

		public JointElementType JointElementType{
			get { return jointElementType; }
			set { jointElementType = value; }
		}

		public FloorElementType FloorElementType{
			get { return floorElementType; }
			set { floorElementType = value; }
		}

		/// <summary>
		/// Resets tool, floor and joint selections and the state to None; TargetType keeps its
		/// default value.
		/// </summary>
		private void Awake() {
			ToolType = ToolType.None;
			FloorElementType = FloorElementType.None;
			JointElementType = JointElementType.None;
			State = State.None;
			maze = new Maze();
		}

		private void Start() {
			panelManager = Manager<PanelManager>.Instance;
			resourcesManager = Manager<ResourcesManager>.Instance;
		}

		public LevelSettings LevelSettings { get; set; }

		public string Filename { get; set; }

		/// <summary>
		/// Builds a new maze from LevelSettings and Filename, which the caller must set first.
		/// Floor and joint generation start as separate coroutines that are not awaited, so the
		/// toolbar may be initialised before generation has finished.
		/// </summary>
		public void CreateGrid() {
			maze = new Maze(LevelSettings, Filename);
			var energyData = new EnergyData();
			panelManager.Popups[PopupType.ExportSettings].GetComponent<ExportSettingsPopUp>().SetVariables(energyData);
			StartCoroutine(maze.GenerateFloors());
			StartCoroutine(maze.GenerateJoints());
			GameObject.Find("ToolBar").GetComponent<ToolBarPanel>().Initialize();
		}
		
		public void LoadMaze() {
			StartCoroutine(Load());
		}
		
		/// <summary>
		/// Order matters: the maze is rebuilt first, then the saved energy settings go into it,
		/// then floors and joints are generated to completion, and only then does RebuildLevel
		/// place the saved objects onto that grid.
		/// </summary>
		private IEnumerator Load() {
			// Import the level
			LevelSettings = new LevelSettings();
			importer = new LevelImporter(Filename);
			maze = new Maze(LevelSettings, Filename);

			// SetEnergyAmount writes into the maze's energyData, so it must run after the new maze
			// is assigned above.
			var energyData = importer.RetrieveSettings();
			SetEnergyAmount(energyData.Total, energyData.Three, energyData.Two);
			panelManager.Popups[PopupType.ExportSettings].GetComponent<ExportSettingsPopUp>().SetVariables(energyData);
			
			// Instantiate the grid
			yield return StartCoroutine(maze.GenerateFloors());
			yield return StartCoroutine(maze.GenerateJoints());
			
			GameObject.Find("ToolBar").GetComponent<ToolBarPanel>().Initialize();
			// After that, rebuild the level
			importer.RebuildLevel();
			yield return null;
		}
		
		/// <summary>
		/// Any tool other than None switches to UsingToolset; None returns to State.None, the
		/// placement mode.
		/// </summary>
		public void SetToolType(ToolType toolType) {
			ToolType = toolType;
			
			if (toolType == ToolType.None)
				State = State.None;
			else
				State = State.UsingToolset;
		}
		
		public void SetTarget(TargetType target) {
			TargetType = target;
		}
		
		/// <summary>
		/// If any one of these conditions fails, the frame's input is ignored.
		/// </summary>
		private void Update() {
			if (!(panelManager.CurrentScreen == ScreenType.EditorScreen
				 && panelManager.CurrentPopup == PopupType.None
				 && !EventSystem.current.IsPointerOverGameObject()
				 && !Input.GetKey (KeyCode.LeftShift)))
				return;

			switch (State) {
			case State.UsingToolset:
				// The right button is checked before the left, so holding both makes a deleting
				// cursor. A held button creates the cursor only once, and releasing both buttons
				// destroys it.
				if (Input.GetMouseButton(1)) {
					UseToolSet(true);
				}
				else if (Input.GetMouseButton(0))
				{
					UseToolSet(false);
				} else if (cursor != null) {
					Destroy(cursor);
					cursor = null;
				}
				break;
			// The path, link and portal states use GetMouseButtonDown, so each click acts once,
			// while the toolset reacts for as long as a button is held.
			case State.SetPath:
				if (Input.GetMouseButtonDown(0))
					SelectPathTiles();
				break;
			case State.SetLinkedObjects:
				if (Input.GetMouseButtonDown(0))
					LinkPuzzleElements();
				break;
			case State.SetPortals:
				if (Input.GetMouseButtonDown(0))
					SetPortalPositions();
				break;
			// Ctrl with left click reapplies the last placement and Ctrl with right click edits.
			// Both are checked before the plain clicks, which would otherwise catch the same
			// button press.
			case State.None:
				if (Input.GetKey(KeyCode.LeftControl) && Input.GetMouseButtonDown(0))
					LastPuzzleElementPlacement();
				else if (Input.GetKey(KeyCode.LeftControl) && Input.GetMouseButtonDown(1)) {
					Debug.Log("edit");
					EditPuzzleElement();
				}
			
				else if (Input.GetMouseButtonDown(0))
					PuzzleElementPlacement();
				else if (Input.GetMouseButtonDown(1))
					PuzzleElementRemoval();
				break;
			// Any other state ignores input.
			default:
				return;
			}
		}
		
		public void SaveMaze() {
			maze.Export();
		}

		public void SaveMazeAs(string filename) {
			Filename = filename;
			LevelName.text = filename;
			maze.ExportAs(filename);
		}
		
		/// <summary>
		/// Only creates the cursor, scaled to the tile size at the mouse's world position.
		/// needsToDelete is fixed at creation, so pressing the other button does not change it
		/// until both buttons are released.
		/// </summary>
		private void UseToolSet(bool needsToDelete) {
			if (cursor == null) {
				cursor = Instantiate(resourcesManager.CursorPrefab);
				cursor.transform.localScale = new Vector3(maze.objectSize, maze.objectSize, 1f);
				cursor.transform.position = 
					Camera.main.ScreenToWorldPoint(Input.mousePosition);
				cursor.GetComponent<LevelEditor.UI.Cursor>().IsDeleting = needsToDelete;
			}
		}
		
		/// <summary>
		/// Same cursor creation as UseToolSet, but IsDeleting is left unset.
		/// </summary>
		public void SetTileType() {
			if (cursor == null) {
				cursor = Instantiate(resourcesManager.CursorPrefab);
				cursor.transform.localScale = new Vector3(maze.objectSize, maze.objectSize, 1f);
				cursor.transform.position = 
					Camera.main.ScreenToWorldPoint(Input.mousePosition);
			}
		}

		/// <summary>
		/// Builds the enemy path in EnemyOptionsPanel.floors from NormalFloor and IceFloor tiles.
		/// Clicking the last tile again removes it, and the tile is deselected only if it is not
		/// still elsewhere in the path. Any other click appends the tile, even if it is already
		/// present. Example: with [A,B,A], clicking A gives [A,B] with A still selected; clicking B
		/// then gives [A] and deselects B.
		/// </summary>
		private void SelectPathTiles() {
			var hit = RaycastGrid();
			if (hit.collider != null) {
				var tag = hit.collider.tag.ParseEnum(Tags.None);
				if (tag == Tags.NormalFloor || tag == Tags.IceFloor) {
					var floor = hit.collider.gameObject.GetComponent<FloorSettings>();

					var floors = panelManager.EnemyOptions.GetComponent<EnemyOptionsPanel>().floors;
					if (floors.Count > 0) {
						if (floors[floors.Count - 1] == floor) {
							floors.RemoveAt(floors.Count - 1);
							if (!floors.Contains(floor))
								floor.DeSelect();
						} else {
							floors.Add(floor);
							floor.Select();
						}
					} else {
						floors.Add(floor);
						floor.Select();
					}

				}
			}
		}

		/// <summary>
		/// Adds the clicked element to the current linker panel's id and object lists and selects
		/// it. An Id already in the list makes the method return with no change.
		/// </summary>
		private void LinkPuzzleElements() {
			var hit = RaycastGrid();
			if (hit.collider != null) {
				var tag = hit.collider.tag.ParseEnum(Tags.None);
				Debug.Log("Tags hit is: " + tag);
				var panel = panelManager.GetCurrentPanel().GetComponent<LinkerOptionsPanelBase>();
				switch (tag) {
				// Switches, wall buttons and keys fall through to break, so clicking them links
				// nothing.
				case Tags.WallSwitch:
				
				case Tags.ButtonWall:
				
				case Tags.Key:
					break;

				case Tags.DirectionFloor:
					var direction = hit.collider.GetComponent<DirectionSettings>();
					if (panel.LinkedObjectsIds.Contains(direction.Id)) return;
					panel.LinkedObjectsIds.Add(direction.Id);
	                panel.LinkedObjects.Add (direction.gameObject.GetComponent<SelectableSettingsBase>());
					direction.Select();
					break;
				
				case Tags.PortalFloor:
					var portal = hit.collider.GetComponent<PortalSettings>();
					if (panel.LinkedObjectsIds.Contains(portal.Id)) return;
					panel.LinkedObjectsIds.Add(portal.Id);
					panel.LinkedObjects.Add (portal.gameObject.GetComponent<SelectableSettingsBase>());
					portal.Select();
					break;
				
				case Tags.RotatorFloor:
					var rotator = hit.collider.GetComponent<RotatorSettings>();
					if (panel.LinkedObjectsIds.Contains(rotator.Id)) return;
					panel.LinkedObjectsIds.Add(rotator.Id);
					panel.LinkedObjects.Add (rotator.gameObject.GetComponent<SelectableSettingsBase>());
					rotator.Select();
					break;
				
				case Tags.SpikeFloor:
					var spike = hit.collider.GetComponent<SpikeSettings>();
					if (panel.LinkedObjectsIds.Contains(spike.Id)) return;
					panel.LinkedObjectsIds.Add(spike.Id);
					panel.LinkedObjects.Add (spike.gameObject.GetComponent<SelectableSettingsBase>());
					spike.Select();
					break;
				
				case Tags.Door:
					var door = hit.collider.GetComponent<DoorSettings>();
					if (panel.LinkedObjectsIds.Contains(door.Id)) return;
					panel.LinkedObjectsIds.Add(door.Id);
					panel.LinkedObjects.Add (door.gameObject.GetComponent<SelectableSettingsBase>());
					door.Select();
					break;
				
				case Tags.TurretWall:
					var turret = hit.collider.GetComponent<TurretSettings>();
					if (panel.LinkedObjectsIds.Contains(turret.Id)) return;
					panel.LinkedObjectsIds.Add(turret.Id);
					panel.LinkedObjects.Add (turret.gameObject.GetComponent<SelectableSettingsBase>());
					turret.Select();
					break;
				}
			}
		}

		/// <summary>
		/// Keeps up to two distinct NormalFloor tiles in TempTiles. A third distinct click
		/// deselects and drops the oldest one. Example: with [A,B], clicking C gives [B,C], and
		/// clicking B again changes nothing.
		/// </summary>
		private void SetPortalPositions() {
			var hit = RaycastGrid();
			if (hit.collider != null) {
				var tag = hit.collider.tag.ParseEnum(Tags.None);
				var panel = panelManager.GetCurrentPanel().GetComponent<PortalOptionsPanel>();
				if (tag == Tags.NormalFloor) {

					var floor = hit.collider.GetComponent<FloorSettings>();

					if (panel.TempTiles.Count == 0) {
						panel.TempTiles.Add(floor);
						floor.Select();
					} else if (panel.TempTiles.Count == 1) {
						if (!panel.TempTiles.Contains(floor)) {
							panel.TempTiles.Add(floor);
							floor.Select();
						}
					} else if (panel.TempTiles.Count == 2) {
						if (panel.TempTiles.Contains(floor)) return;
						panel.TempTiles[0].DeSelect();
						panel.TempTiles.RemoveAt(0);
						panel.TempTiles.Add(floor);
						floor.Select();
					}
				}
			}
		}

		
		/// <summary>
		/// Puts the floor from the last placement click into the portal panel's TempTiles, with no
		/// count or duplicate check, and selects it.
		/// </summary>
		public void SetFirstPortal() {
			panelManager.PortalOptions.GetComponent<PortalOptionsPanel>().TempTiles.Add(CurrentFloor);
			CurrentFloor.Select();
		}

		/// <summary>
		/// Inactive floors are ignored. Otherwise the clicked floor, joint or rotator wall is
		/// stored as the current target before the matching popup opens.
		/// </summary>
		private void PuzzleElementPlacement() {
			var hit = RaycastGrid();
			if (hit.collider != null) {
				var tag = hit.collider.tag.ParseEnum(Tags.None);
				switch (tag) {
				case Tags.NormalFloor:
				case Tags.IceFloor:
					var floor = hit.collider.gameObject.GetComponent<FloorSettings>();
					if (!floor.IsActive) {
						return;
					}
					State = State.None;
					CurrentFloor = floor;
					panelManager.ShowPopup(PopupType.FloorPuzzleElement);
					break;
				case Tags.Joint:
					var joint = hit.collider.gameObject.GetComponent<JointSettings>();
					State = State.None;
					CurrentWall = joint;
					panelManager.ShowPopup(PopupType.WallPuzzleElement);
					break;
				case Tags.RotatorWall:
					var rotatorWall = hit.collider.GetComponent<RotatorWallSettings>();
					State = State.None;
					CurrentWall = rotatorWall;
					panelManager.ShowPopup(PopupType.WallPuzzleElement);
					break;
				}
			}
		}

		/// <summary>
		/// Finds the element under the cursor and passes it with its tag to EditElement.
		/// </summary>
		private void EditPuzzleElement() {
			var hit = RaycastGrid();
			if (hit.collider != null) {
				var tag = hit.collider.tag.ParseEnum(Tags.None);
				EditElement(hit, tag);
			}
		}

		/// <summary>
		/// Uses the same target rules as PuzzleElementPlacement, but calls the panel manager's
		/// select methods instead of opening a popup. Joints and rotator walls both use
		/// SelectRiverPuzzleElement.
		/// </summary>
		private void LastPuzzleElementPlacement() {
			var hit = RaycastGrid();
			if (hit.collider != null) {
				var tag = hit.collider.tag.ParseEnum(Tags.None);
				switch (tag) {
				case Tags.NormalFloor:
				case Tags.IceFloor:
					var floor = hit.collider.gameObject.GetComponent<FloorSettings>();
					if (!floor.IsActive) {
						return;
					}
					State = State.None;
					CurrentFloor = floor;
					panelManager.SelectFloorPuzzleElement();
					break;
				case Tags.Joint:
					var joint = hit.collider.gameObject.GetComponent<JointSettings>();
					State = State.None;
					CurrentWall = joint;
					panelManager.SelectRiverPuzzleElement();
					break;
				case Tags.RotatorWall:
					var rotatorWall = hit.collider.GetComponent<RotatorWallSettings>();
					State = State.None;
					CurrentWall = rotatorWall;
					panelManager.SelectRiverPuzzleElement();
					break;
				}
			}
		}

		/// <summary>
		/// Grid tiles and joints are never removed here. A player is removed through its collider's
		/// parent object. Any other tag destroys the collider's own object.
		/// </summary>
		private void PuzzleElementRemoval() {
			var hit = RaycastGrid();
			if (hit.collider != null) {
				var tag = hit.collider.tag.ParseEnum(Tags.None);
				switch (tag) {
				case Tags.NormalWall:
				case Tags.NormalFloor:
				case Tags.IceFloor:
				case Tags.Joint:
				case Tags.BreakableFloor:
				case Tags.DrainFloor:
					break;
				case Tags.Player:
					Destroy(hit.collider.transform.parent.gameObject);
					break;
				default:
					Destroy(hit.collider.gameObject);
					break;
				}
			}
		}

		/// <summary>
		/// A zero-length raycast at the mouse's world position returns the 2D collider under the
		/// cursor. Callers check hit.collider for null when there is none.
		/// </summary>
		private RaycastHit2D RaycastGrid() {
			return Physics2D.Raycast(new Vector2(
					Camera.main.ScreenToWorldPoint(Input.mousePosition).x,
					Camera.main.ScreenToWorldPoint(Input.mousePosition).y),
				Vector2.zero, 0.0f);
		}

		public int GetTileSize() {
			return maze.objectSize;
		}

		/// <summary>
		/// Calls Edit on the settings component that matches the tag. Grid tiles get a pointer to
		/// the toolbar, and any other tag gets a message to recreate the element.
		/// </summary>
		void EditElement(RaycastHit2D hit, Tags tag) {
			Debug.Log(tag);
			switch (tag) {
				case Tags.TurretWall:
					hit.collider.gameObject.GetComponent<TurretSettings> ().Edit ();
					return;
				case Tags.ButtonWall:
					hit.collider.gameObject.GetComponent<ButtonSettings> ().Edit ();
					return;
				case Tags.WallSwitch:
					hit.collider.gameObject.GetComponent<SwitchSettings>().Edit();
					return;
				case Tags.Door:
					hit.collider.gameObject.GetComponent<DoorSettings>().Edit();
					return;
				case Tags.Key:
					hit.collider.gameObject.GetComponent<KeySettings>().Edit();
					return;
				case Tags.SpikeFloor:
					hit.collider.gameObject.GetComponent<SpikeSettings>().Edit();
					return;
				case Tags.Enemy:
					hit.collider.gameObject.GetComponent<EnemySettings>().Edit();
					break;
				case Tags.PickUp:
					hit.collider.gameObject.GetComponent<PickUpSettings>().Edit();
					break;
				case Tags.DirectionFloor:
					hit.collider.gameObject.GetComponent<DirectionSettings>().Edit();
					break;
				case Tags.NumberFloor:
					hit.collider.gameObject.GetComponent<NumberSettings>().Edit();
					break;
				case Tags.PressurePlateBox:
					hit.collider.gameObject.GetComponent<PressurePlateBoxSettings>().Edit();
					break;
				case Tags.MoveBox:
					hit.collider.gameObject.GetComponent<MoveBoxSettings>().Edit();
					break;
				case Tags.NormalFloor:
				case Tags.IceFloor:
				case Tags.Joint:
				case Tags.BreakableFloor:
				case Tags.DrainFloor:
					panelManager.ShowMessage("Use top tool bar to edit Tiles or Joints");
					break;
				default:
					panelManager.ShowMessage("Please destroy and create the element again");
					break;
			}
		}

		/// <summary>
		/// The methods from here on forward to the maze. The ones that read CurrentFloor or
		/// CurrentWall throw a NullReferenceException if no placement click has set that target.
		/// </summary>
		public void ChangeJoint(GameObject joint, JointType newType) {
			maze.SetJointType(joint, newType);
		}

		public void ChangeFloor(GameObject floor, FloorType newType) {
			maze.SetFloorType(floor, newType);
		} 

		public void SpawnJoint(GameObject joint) {
			maze.SpawnJoint(joint);
		}

		public void SpawnFloor(GameObject floor) {
			maze.SpawnFloorTiles(floor);
		}

		/// <summary>
		/// Takes a list of portal data and a list of tiles, and hands both to the maze as they are.
		/// </summary>
		public void SpawnPortals(List<PortalData> dataSets, List<FloorSettings> tiles) {
			maze.GeneratePortals(dataSets, tiles);
		}

		public void SpawnPortal(PortalData data, GameObject tile) {
			maze.GeneratePortal(data, tile);
		}

		public void SpawnDirection(DirectionData data) {
			maze.GenerateDirection(CurrentFloor.gameObject, data);
		}

		public void SpawnRotator(RotatorData data) {
			maze.GenerateRotator(CurrentFloor.gameObject, data);
		}

		/// <summary>
		/// The only spawn method that returns something: the wall settings produced by the maze.
		/// </summary>
		public WallSettings SpawnRotatorWall(RotatorWallData data) {
			return maze.GenerateRotatorWall(CurrentWall.gameObject, data);
		}

		public void SpawnDoor(DoorData data) {
			maze.GenerateDoor(CurrentWall.gameObject, data);
		}

		public void SpawnTurret(TurretData data) {
			maze.GenerateTurret(CurrentWall.gameObject, data);
		}
		
		public void SpawnSpawn() {
			maze.GenerateSpawn(CurrentFloor.gameObject);
		}

		public void SpawnEnd() {
			maze.GenerateEnd(CurrentFloor.gameObject);
		}

		public void SpawnEnemy(EnemyData data) {
			maze.GenerateEnemy(CurrentFloor.gameObject, data);
		}

		public void SpawnNumber(NumberData data) {
			maze.GenerateNumber(CurrentFloor.gameObject, data);
		}

		public void SpawnSpike(SpikeData data) {
			maze.GenerateSpike(CurrentFloor.gameObject, data);
		}

		public void SpawnKey(KeyData data) {
			maze.GenerateKey(CurrentFloor.gameObject, data);
		}

		public void SpawnButton(ButtonData data) {
			maze.GenerateButton(CurrentWall.gameObject, data);
		}

		public void SpawnSwitch(SwitchData data) {
			maze.GenerateSwitch(CurrentWall.gameObject, data);
		}

		public void SpawnPickUp(PickUpData data) {
			maze.GeneratePickUp(CurrentFloor.gameObject, data);
		}

		public void SpawnMoveBox(MoveBoxData data) {
			maze.GenerateMoveBox(CurrentFloor.gameObject, data);
		}

		public void SpawnPressurePlateBox(PressurePlateBoxData data) {
			maze.GeneratePressurePlateBox(CurrentFloor.gameObject, data);
		}

		public void SpawnStopTile() {
			maze.GenerateStopTile(CurrentFloor.gameObject);
		}
        
		public void SpawnPacmanDoor(PacmanDoorData data) {
			maze.GeneratePacmanDoor(CurrentFloor.gameObject, data);
		}
        
		public void SpawnPacmanKey() {
			maze.GeneratePacmanKey(CurrentFloor.gameObject);
		}
		
		/// <summary>
		/// Each child is detached before Destroy because Unity destroys objects at the end of the
		/// frame. Without the detach, childCount would never drop and this loop would not end. The
		/// maze field itself is left unchanged.
		/// </summary>
		public void DeleteMaze() {
			while (LevelTransform.childCount > 0) {
				Transform child = LevelTransform.GetChild(0);
				child.SetParent(null); 
				Destroy(child.gameObject);
			}
		}

		public void DeleteJoint(GameObject joint) {
			maze.DeleteJoint(joint);
		}

		public void DeleteFloor(GameObject floor) {
			maze.DeleteFloorTiles(floor);
		}
		
		/// <summary>
		/// The minimum move count is stored as Total and the two thresholds as Three and Two on the
		/// current maze's energyData.
		/// </summary>
		public void SetEnergyAmount(int minMoves, float threeThreshold, float twoThreshold) {
			maze.energyData.Total = minMoves;
			maze.energyData.Three = threeThreshold;
			maze.energyData.Two = twoThreshold;
		}
		
		public EnergyData GetEnergyAmount() {
			return maze.energyData;
		}

		/// <summary>
		/// Replaces the maze's EnergyData with a new default instance instead of clearing the
		/// fields of the existing one.
		/// </summary>
		public void ResetEnergyAmount() {
			maze.energyData = new EnergyData();
		}

		/// <summary>
		/// Set by placement clicks and read by the floor-based Spawn methods; CurrentWall serves
		/// the wall-based ones in the same way.
		/// </summary>
		public FloorSettings CurrentFloor { get; set; }

		public WallSettings CurrentWall { get; set; }
	}
}

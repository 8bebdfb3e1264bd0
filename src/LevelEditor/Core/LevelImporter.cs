/*
 * Rebuilds a saved level inside the editor. The constructor loads the XML file, reads its format
 * version and writes the grid size into the LevelCreationManager's LevelSettings. RebuildLevel
 * then edits the floors and joints already present under the manager's LevelTransform to match the
 * file. It first indexes those objects by Id, applies the floor and joint type grids, and then
 * spawns walls, puzzle elements and pick-ups. Each spawn points the manager's CurrentFloor or
 * CurrentWall at the target object and then calls a spawn method. RetrieveSettings is a separate
 * call that returns energy data, and the cut-off versions 0.2 and 0.3 select older file layouts
 * throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using General.Extensions;
using General.Util;
using General.Xml;
using LevelEditor.Core.LevelObjects;
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using UnityEngine;

namespace LevelEditor.Core
{
	public class LevelImporter
	{
		#region Fields

		/// <summary>
		/// Parsed document; mazeInfo is its root element, and every section below is read from it
		/// by element name.
		/// </summary>
		private XDocument level;
		private XElement mazeInfo;
		
		/// <summary>
		/// Read from MetaData; values below 0.2 and 0.3 select older layouts in the constructor,
		/// RebuildLevel and RetrieveSettings.
		/// </summary>
		private float xmlVersion;
		
		/// <summary>
		/// Editor floors keyed by Id, filled by RetrieveLevelObjects and used to resolve the TId
		/// references of spawns, ends, pick-ups and floor elements.
		/// </summary>
		private Dictionary<string, FloorSettings> floors;
		/// <summary>
		/// Wall targets keyed by Id: every joint found in the scene plus each rotator wall spawned
		/// by RebuildWalls, so wall elements can reference either kind by WId.
		/// </summary>
		private Dictionary<string, WallSettings> walls;
		/// <summary>
		/// Joints only, keyed by Id; CheckJoints searches it by position and RebuildWalls resolves
		/// WId through it.
		/// </summary>
		private Dictionary<string, JointSettings> joints;
		
		/// <summary>
		/// Every step writes through this manager, either into LevelSettings or by setting
		/// CurrentFloor or CurrentWall before a spawn call.
		/// </summary>
		private LevelCreationManager levelCreationManager;
		
		#endregion
		
		#region Constructors

		/// <summary>
		/// Grid settings are written at construction, so LevelSettings already hold Columns and
		/// Rows (and, from 0.3, IsForcedFullScreen) before RebuildLevel runs; the dictionaries
		/// start empty and are filled later.
		/// </summary>
		public LevelImporter(string fileName)
		{
			levelCreationManager = Manager<LevelCreationManager>.Instance;
			
			level = XmlHelper.TestLevelLoad(fileName);
			mazeInfo = level.Root;
			xmlVersion = XmlHelper.RetrieveFloat(mazeInfo.Element("MetaData"), false, "XmlVersion");

			string gridSize;
			// Files older than 0.3 keep the grid size as the text of a GridSize element; newer
			// files keep it as an attribute of LevelOptionsData, next to the full-screen flag.
			if (xmlVersion < 0.3f)
			{
				gridSize = mazeInfo.Element("GridSize").Value;
			}
			else
			{
				gridSize = mazeInfo.Element("LevelOptionsData").Attribute("GridSize").Value;
				levelCreationManager.LevelSettings.IsForcedFullScreen = XmlHelper.RetrieveBoolean(mazeInfo.Element("LevelOptionsData"), false, "IsForcedFullScreen");
			}
			
			// Grid size is text like "8x10": splitting on 'x' gives "8" and "10", so Columns
			// becomes 8 and Rows 10. A string without an 'x' leaves a single entry, and size[1]
			// then throws IndexOutOfRangeException.
			string[] size = gridSize.Split("x".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
			Vector2 gridSizeVector2 = new Vector2(float.Parse(size[0]), float.Parse(size[1]));
			
			levelCreationManager.LevelSettings.Columns = (int)gridSizeVector2.x;
			levelCreationManager.LevelSettings.Rows = (int)gridSizeVector2.y;
			
			Debug.Log("size is: " + gridSizeVector2);

			floors = new Dictionary<string, FloorSettings>();
			walls = new Dictionary<string, WallSettings>();
			joints = new Dictionary<string, JointSettings>();
		}

		#endregion
		
		#region Methods

		/// <summary>
		/// Order matters: every later step looks up floors, walls or joints in the dictionaries
		/// RetrieveLevelObjects fills. RebuildWalls must also precede RebuildWallPuzzleElements so
		/// that elements can attach by WId to the rotator walls spawned there.
		/// </summary>
		public void RebuildLevel()
		{
			RetrieveLevelObjects();

			CheckFloors();
			CheckJoints();
			RebuildWalls();
			
			// Before 0.3, spawn and end are stand-alone Spawn and End elements; later files list
			// them as Spawn and End groups under FEs, handled by RebuildFloorPuzzleElements.
			if (xmlVersion < 0.3f)
			{
				RebuildPlayer();
				RebuildFinish();
			}
			
			RebuildFloorPuzzleElements();
			RebuildWallPuzzleElements();
			
			RebuildPickUps();
		}

		/// <summary>
		/// Walks the direct children of LevelTransform and sorts them by tag, parsed into Tags with
		/// None as the fallback for unknown strings. Floors go into floors, joints go into both
		/// walls and joints, and any other tag is only logged.
		/// </summary>
		private void RetrieveLevelObjects()
		{
			foreach (Transform item in levelCreationManager.LevelTransform)
			{
				Tags tags = Utility.ParseEnum<Tags>(item.tag, Tags.None);
				switch (tags)
				{
					case Tags.NormalFloor:
						FloorSettings floor = item.GetComponent<FloorSettings>();
						// Dictionary.Add throws ArgumentException if two floors share an Id;
						// joints below are checked first instead.
						floors.Add(floor.Id, floor);
						break;
					case Tags.Joint:
						JointSettings joint = item.GetComponent<JointSettings>();
						// A repeated joint Id is logged and the later object ignored, so the first
						// joint with that Id is the one later steps modify. Checking walls is
						// enough because at this stage it holds exactly the same keys as joints.
						if (walls.ContainsKey(joint.Id))
						{
							Debug.Log("duplicate of " + joint.Id);
						}
						else
						{
							walls.Add(joint.Id, joint);
							joints.Add(joint.Id, joint);
						}
						break;
					case Tags.None:
						Debug.LogWarning("Level item is not recognized by enum");
						break;
					default:
						Debug.LogWarning("Level item type is not added to switch case");
						break;
				}
			}
		}

		/// <summary>
		/// Applies the Fs grid: each child element of Fs is one row and each character of its text
		/// one column, a single digit giving the FloorType for that cell.
		/// </summary>
		private void CheckFloors()
		{
			var floorsInfo = mazeInfo.Elements("Fs").Elements().ToList();
			
			int floorType = 0;
			int column = 0;
			int row = 0;
			
			for (int i = 0; i < floorsInfo.Count; i++)
			{
				row = i;
				char[] values = floorsInfo[i].Value.ToCharArray();
				for (int j = 0; j < values.Length; j++)
				{
					column = j;
					// TryParse sets floorType to 0 for a character that is not a digit, so such a
					// cell is handled as whatever FloorType has value 0.
					int.TryParse(values[j].ToString(), out floorType);
					// The cell is matched by Column and Row: the character at index 3 of the
					// second row (i = 1) selects the floor with Column 3 and Row 1. With no match,
					// FirstOrDefault returns a default pair whose Value is null, and any case
					// other than Normal then throws on floor.gameObject.
					var floor = floors.Where(x => x.Value.Column == column).Where(x => x.Value.Row == row).FirstOrDefault().Value;
					
					switch ((FloorType)floorType)
					{
						// Normal leaves the existing floor untouched; the other types replace or
						// delete it through the manager.
						case FloorType.Normal:
							break;
						case FloorType.Ice:
							levelCreationManager.ChangeFloor(floor.gameObject, FloorType.Ice);
							break;
						case FloorType.Breakable:
							levelCreationManager.ChangeFloor(floor.gameObject, FloorType.Breakable);
							break;
						case FloorType.Drain:
							levelCreationManager.ChangeFloor(floor.gameObject, FloorType.Drain);
							break;
						case FloorType.None:
							levelCreationManager.DeleteFloor(floor.gameObject);
							break;
						default:
							break;
					}
				}
			}
		}

		/// <summary>
		/// Applies the JsH and JsV grids the same way as floors, except that each cell is matched
		/// by Column, Row and Alignment and the type is set on the joint itself. River removes the
		/// joint instead.
		/// </summary>
		private void CheckJoints()
		{
			var jointHorizontalInfo = mazeInfo.Elements("JsH").Elements().ToList();
			var jointVerticalInfo = mazeInfo.Elements("JsV").Elements().ToList();

			int jointType = 0;
			int alignment = 0;
			int column = 0;
			int row = 0;
			
			for (int i = 0; i < jointHorizontalInfo.Count; i++) // Horizontal Joints
			{
				row = i;
				// Horizontal rows match joints whose Alignment casts to 0 and the vertical pass
				// below uses 1, so a horizontal and a vertical joint can share Column and Row
				// without clashing.
				alignment = 0;
				char[] values = jointHorizontalInfo[i].Value.ToCharArray();
				for (int j = 0; j < values.Length; j++)
				{
					column = j;
					int.TryParse(values[j].ToString(), out jointType);
					
					// If no joint matches, joint is null and any listed type throws; digits
					// outside the listed cases are ignored.
					var joint = joints.Where(x => x.Value.Column == column)
						.Where(x => x.Value.Row == row)
						.Where(x => (int)x.Value.Alignment == alignment)
						.FirstOrDefault().Value;
					
					switch ((JointType)jointType)
					{
						case JointType.Bridge:
							joint.SetType(JointType.Bridge);
							break;
						case JointType.Ice:
							joint.SetType(JointType.Ice);
							break;
						case JointType.Break:
							joint.SetType(JointType.Break);
							break;
						case JointType.Drain:
							joint.SetType(JointType.Drain);
							break;
						case JointType.River:
							joint.Delete();
							break;
						default:
							break;
					}
				}
			}
			
			for (int i = 0; i < jointVerticalInfo.Count; i++) // Vertical Joints
			{
				row = i;
				alignment = 1;
				char[] values = jointVerticalInfo[i].Value.ToCharArray();
				for (int j = 0; j < values.Length; j++)
				{
					column = j;
					int.TryParse(values[j].ToString(), out jointType);
					
					var joint = joints.Where(x => x.Value.Column == column)
						.Where(x => x.Value.Row == row)
						.Where(x => (int)x.Value.Alignment == alignment)
						.FirstOrDefault().Value;
					
					switch ((JointType)jointType)
					{
						case JointType.Bridge:
							joint.SetType(JointType.Bridge);
							break;
						case JointType.Ice:
							joint.SetType(JointType.Ice);
							break;
						case JointType.River:
							joint.Delete();
							break;
						case JointType.Drain:
							joint.SetType(JointType.Drain);
							break;
						case JointType.Break:
							joint.SetType(JointType.Break);
							break;
						default:
							break;
					}
				}
			}
		}

		/// <summary>
		/// Ws children are groups named after WallType members, and each child of a group describes
		/// one door or rotator wall on the existing joint named by WId.
		/// </summary>
		private void RebuildWalls()
		{
			var wallsInfo = mazeInfo.Elements("Ws").Elements().ToList();
			JointSettings currentJoint = null;
			
			foreach (var info in wallsInfo)
			{
				WallType wallType = Utility.ParseEnum(info.Name.ToString(), WallType.None);
				switch (wallType)
				{
					case WallType.Door:
						foreach (var doorInfo in XmlHelper.RetrieveListOfElements(info))
						{
							DoorData doorData = new DoorData();
							doorData.IsClosed = XmlHelper.RetrieveBoolean(doorInfo, false, "C");
							doorData.WId = XmlHelper.RetrieveString(doorInfo, true, "WId");
							doorData.Id = XmlHelper.RetrieveString(doorInfo, false, "Id");
							
							int.TryParse(XmlHelper.RetrieveString(doorInfo, false, "Col"), out int color);
							doorData.Color = color;
							Debug.Log("door color: " + color);
							
							// The joints indexer throws KeyNotFoundException when WId names no
							// joint. SpawnDoor takes no wall argument, so the target reaches it
							// through CurrentWall, which has to be set first.
							currentJoint = joints[doorData.WId];
							levelCreationManager.CurrentWall = currentJoint;
							
							levelCreationManager.SpawnDoor(doorData);
						}
						break;
					case WallType.RotatorWall:
						foreach (var rotatorwall in XmlHelper.RetrieveListOfElements(info))
						{
							RotatorWallData rotatorWallData = new RotatorWallData();
							rotatorWallData.Id = XmlHelper.RetrieveString(rotatorwall, false, "Id");
							rotatorWallData.WId = XmlHelper.RetrieveString(rotatorwall, true, "WId");
							
							currentJoint = joints[rotatorWallData.WId];
							levelCreationManager.CurrentWall = currentJoint;
							
							WallSettings newWall = levelCreationManager.SpawnRotatorWall(rotatorWallData);
							// The new rotator wall is registered so RebuildWallPuzzleElements,
							// which runs later, can put buttons, switches or turrets on it by WId.
							walls.Add(newWall.Id, newWall);
						}
						break;
				}
			}
		}
		
		/// <summary>
		/// Used for pre-0.3 files only. The Spawn element's text is a floor Id. With no Spawn
		/// element nothing happens, and an Id not present in floors throws KeyNotFoundException.
		/// </summary>
		private void RebuildPlayer()
		{
			var spawn = mazeInfo.Element("Spawn");
			if (spawn != null)
			{
				string targetId = spawn.Value;
				FloorSettings targetFloor = floors[targetId];
				levelCreationManager.CurrentFloor = targetFloor;
				levelCreationManager.SpawnSpawn();
			}
		}
		
		/// <summary>
		/// Same as RebuildPlayer for the End element, placing the finish on the floor whose Id is
		/// the element's text.
		/// </summary>
		private void RebuildFinish()
		{
			var finish = mazeInfo.Element("End");
			if (finish != null)
			{
				string targetId = finish.Value;
				FloorSettings targetFloor = floors[targetId];
				levelCreationManager.CurrentFloor = targetFloor;
				levelCreationManager.SpawnEnd();
			}
		}
		
		/// <summary>
		/// Each child of Ps becomes one pick-up on the floor named by TId; type and amount strings
		/// that match no enum member fall back to None.
		/// </summary>
		private void RebuildPickUps()
		{
			var pickUps = mazeInfo.Elements("Ps").Elements().ToList();
			FloorSettings targetFloor = null;
			
			foreach (var pickUp in pickUps)
			{
				PickUpData pickUpData = new PickUpData();
				
				pickUpData.Type = Utility.ParseEnum<PickUpType>(XmlHelper.RetrieveString(pickUp, false, "T"), PickUpType.None);
				pickUpData.Amount = Utility.ParseEnum<PickUpAmount>(XmlHelper.RetrieveString(pickUp, false, "A"), PickUpAmount.None);

				pickUpData.TId = XmlHelper.RetrieveString(pickUp, true, "TId");
				pickUpData.Id = XmlHelper.RetrieveString(pickUp, false, "Id");

				targetFloor = floors[pickUpData.TId];
				levelCreationManager.CurrentFloor = targetFloor;
				levelCreationManager.SpawnPickUp(pickUpData);
			}
		}

		/// <summary>
		/// Children of FEs are groups named after FloorElementType members, and each child of a
		/// group is one element of that type. Each entry is resolved to a floor through its TId, or
		/// through its text for End and Spawn. The floor becomes CurrentFloor before the matching
		/// spawn call, and group names that match no member are logged and skipped.
		/// </summary>
		private void RebuildFloorPuzzleElements()
		{
			var floorPuzzleElements = mazeInfo.Elements("FEs").Elements().ToList();
			FloorSettings targetFloor = null;
        
			foreach (var floorPuzzleElement in floorPuzzleElements)
			{
				FloorElementType floorElementType = Utility.ParseEnum<FloorElementType>(floorPuzzleElement.Name.ToString(), FloorElementType.None);
				switch (floorElementType)
				{
					case FloorElementType.MoveBox:
						foreach (var moveBox in XmlHelper.RetrieveListOfElements(floorPuzzleElement))
						{
							MoveBoxData moveBoxData = new MoveBoxData();
							
							moveBoxData.TId = XmlHelper.RetrieveString(moveBox, true, "TId");
							moveBoxData.Type = Utility.ParseEnum<BoxType>(XmlHelper.RetrieveString(moveBox, false, "T"), BoxType.None);
							
							targetFloor = floors[moveBoxData.TId];
							levelCreationManager.CurrentFloor = targetFloor;
							levelCreationManager.SpawnMoveBox(moveBoxData);
						}
						break;
					case FloorElementType.PressurePlateBox:
						foreach (var pressurePlateBox in XmlHelper.RetrieveListOfElements(floorPuzzleElement))
						{
							PressurePlateBoxData pressurePlateBoxData = new PressurePlateBoxData();
							
							pressurePlateBoxData.TId = XmlHelper.RetrieveString(pressurePlateBox, true, "TId");
							pressurePlateBoxData.R = XmlHelper.RetrieveArrayOfElements(pressurePlateBox, "R", "Id").ToList();

							targetFloor = floors[pressurePlateBoxData.TId];
							levelCreationManager.CurrentFloor = targetFloor;
							levelCreationManager.SpawnPressurePlateBox(pressurePlateBoxData);
						}
						break;
					case FloorElementType.Spike:
						foreach (var spike in XmlHelper.RetrieveListOfElements(floorPuzzleElement))
						{
							SpikeData spikeData = new SpikeData();
							
							spikeData.TId = XmlHelper.RetrieveString(spike, true, "TId");
							spikeData.Id = XmlHelper.RetrieveString(spike, false, "Id");
							spikeData.StartState = XmlHelper.RetrieveString(spike, false, "SS");
							spikeData.Controller = Utility.ParseEnum<SpikeController>(XmlHelper.RetrieveString(spike, false, "C"), SpikeController.None);
							spikeData.TF = XmlHelper.RetrieveFloat(spike, true, "TF");
							spikeData.TD = XmlHelper.RetrieveFloat(spike, true, "TD");
							spikeData.Damage = XmlHelper.RetrieveFloat(spike, false, "D");
							
							targetFloor = floors[spikeData.TId];
							levelCreationManager.CurrentFloor = targetFloor;
							levelCreationManager.SpawnSpike(spikeData);
						}
						break;
					case FloorElementType.Key:
						foreach (var key in XmlHelper.RetrieveListOfElements(floorPuzzleElement))
						{
							KeyData keyData = new KeyData();
							
							keyData.TId = XmlHelper.RetrieveString(key, true, "TId");
							int.TryParse(XmlHelper.RetrieveString(key, false, "Col"), out int color);
							keyData.Color = color;
							
							targetFloor = floors[keyData.TId];
							levelCreationManager.CurrentFloor = targetFloor;
							levelCreationManager.SpawnKey(keyData);
						}
						break;
					case FloorElementType.Portal:
						foreach (var portal in XmlHelper.RetrieveListOfElements(floorPuzzleElement))
						{
							PortalData portalData = new PortalData();
							
							portalData.Id = XmlHelper.RetrieveString(portal, false, "Id");
							portalData.TId = XmlHelper.RetrieveString(portal, true, "TId");
							portalData.IsOn = XmlHelper.RetrieveBoolean(portal, false, "O");
							portalData.R = XmlHelper.RetrieveArrayOfElements(portal, "R", "Id").ToList();
							
							targetFloor = floors[portalData.TId];
							// The portal's floor GameObject is passed directly instead of through
							// CurrentFloor, so CurrentFloor keeps whatever the previous entry set.
							levelCreationManager.SpawnPortal(portalData, targetFloor.gameObject);
						}
						break;
					case FloorElementType.Rotator:
						foreach (var rotator in XmlHelper.RetrieveListOfElements(floorPuzzleElement))
						{
							RotatorData rotatorData = new RotatorData();
							
							rotatorData.TId = XmlHelper.RetrieveString(rotator, true, "TId");
							rotatorData.Id = XmlHelper.RetrieveString(rotator, false, "Id");
							rotatorData.Clockwise = XmlHelper.RetrieveBoolean(rotator, false, "C");
							
							targetFloor = floors[rotatorData.TId];
							levelCreationManager.CurrentFloor = targetFloor;
							levelCreationManager.SpawnRotator(rotatorData);
						}
						break;
					case FloorElementType.Direction:
						foreach (var direction in XmlHelper.RetrieveListOfElements(floorPuzzleElement))
						{
							DirectionData directionData = new DirectionData();
							
							directionData.TId = XmlHelper.RetrieveString(direction, true, "TId");
							directionData.Id = XmlHelper.RetrieveString(direction, false, "Id");
							directionData.Clockwise = XmlHelper.RetrieveBoolean(direction, false, "C");
							// A missing or unmatched SD value falls back to Up rather than None.
							directionData.StartDirection = Utility.ParseEnum<DirectionOrientation>(XmlHelper.RetrieveString(direction, false, "SD"), DirectionOrientation.Up);
							
							targetFloor = floors[directionData.TId];
							levelCreationManager.CurrentFloor = targetFloor;
							levelCreationManager.SpawnDirection(directionData);
						}
						break;
					case FloorElementType.Enemy:
						foreach (var enemy in XmlHelper.RetrieveListOfElements(floorPuzzleElement))
						{
							EnemyData enemyData = new EnemyData();
							
							enemyData.IsLooping = XmlHelper.RetrieveBoolean(enemy, false, "L");
							enemyData.MovementSpeed = XmlHelper.RetrieveFloat(enemy, false,"S");
							enemyData.Ns = XmlHelper.RetrieveString(enemy, true, "Ns");
							enemyData.TId = XmlHelper.RetrieveString(enemy, true, "TId");
							enemyData.Damage = XmlHelper.RetrieveFloat(enemy, false, "D");
							
							targetFloor = floors[enemyData.TId];
							levelCreationManager.CurrentFloor = targetFloor;
							levelCreationManager.SpawnEnemy(enemyData);
						}
						break;
					case FloorElementType.Number:
						foreach (var number in XmlHelper.RetrieveListOfElements(floorPuzzleElement))
						{
							NumberData numberData = new NumberData();
							
							numberData.TId = XmlHelper.RetrieveString(number, true, "TId");
							numberData.Number = XmlHelper.RetrieveInteger(number, false, "N");
							
							targetFloor = floors[numberData.TId];
							levelCreationManager.CurrentFloor = targetFloor;
							levelCreationManager.SpawnNumber(numberData);
						}
						break;
					case FloorElementType.StopTile:
						foreach (var stopTile in XmlHelper.RetrieveListOfElements(floorPuzzleElement))
						{
							StopTileData stopTileData = new StopTileData();
							
							stopTileData.TId = XmlHelper.RetrieveString(stopTile, true, "TId");
							
							targetFloor = floors[stopTileData.TId];
							levelCreationManager.CurrentFloor = targetFloor;
							levelCreationManager.SpawnStopTile();
						}
						break;
					case FloorElementType.PacmanDoor:
						foreach (var pacmanDoor in XmlHelper.RetrieveListOfElements(floorPuzzleElement))
						{
							PacmanDoorData pacmanDoorData = new PacmanDoorData();
							
							pacmanDoorData.TId = XmlHelper.RetrieveString(pacmanDoor, true, "TId");
							pacmanDoorData.Number = XmlHelper.RetrieveInteger(pacmanDoor, false, "N");

							targetFloor = floors[pacmanDoorData.TId];
							levelCreationManager.CurrentFloor = targetFloor;
							levelCreationManager.SpawnPacmanDoor(pacmanDoorData);
						}
						break;
					case FloorElementType.End:
						foreach (var end in XmlHelper.RetrieveListOfElements(floorPuzzleElement))
						{
							var targetId = end.Value;
							targetFloor = floors[targetId];
							levelCreationManager.CurrentFloor = targetFloor;
							levelCreationManager.SpawnEnd();
						}
						break;
					case FloorElementType.Spawn:
						foreach (var spawn in XmlHelper.RetrieveListOfElements(floorPuzzleElement))
						{
							var targetId = spawn.Value;
							targetFloor = floors[targetId];
							levelCreationManager.CurrentFloor = targetFloor;
							levelCreationManager.SpawnSpawn();
						}
						break;
					case FloorElementType.PacmanKey:
						// PacmanKey groups hold a digit grid like Fs rather than per-element
						// attributes: rows are children and columns are characters. Any nonzero
						// digit puts a key on the floor at that cell, while non-digit characters
						// parse as 0 and are skipped.
						var pacmanKeyValues = XmlHelper.RetrieveListOfElements(floorPuzzleElement);
						int value = 0;
						int column = 0;
						int row = 0;
						
						for (int i = 0; i < pacmanKeyValues.Count; i++)
						{
							row = i;
							char[] values = pacmanKeyValues[i].Value.ToCharArray();
							for (int j = 0; j < values.Length; j++)
							{
								column = j;
								
								int.TryParse(values[j].ToString(), out value);
								if (value != 0)
								{
									// If no floor is at the cell, targetFloor is null and reading
									// Id throws.
									targetFloor = floors.Where(x => x.Value.Column == column).Where(x => x.Value.Row == row).FirstOrDefault().Value;
									
									PacmanKeyData pacmanKeyData = new PacmanKeyData();
									
									pacmanKeyData.TId = targetFloor.Id;
									
									levelCreationManager.CurrentFloor = targetFloor;
									levelCreationManager.SpawnPacmanKey();
								}
							}
						}
						break;
					case FloorElementType.None:
						Debug.LogWarning("string name element of xml doesn't match FloorPuzzleElementBase enum type: " + floorPuzzleElement.Name);
						break;
					default:
						Debug.LogWarning("string name element of xml doesn't match FloorPuzzleElementBase switchcase");
						break;
				}
			}
		}
		
		/// <summary>
		/// WEs mirrors FEs for walls: entries are grouped by WallElementType name and resolved
		/// through walls by WId, which covers both scene joints and the rotator walls spawned
		/// earlier. Group types other than Button, Switch, Turret and None pass through the switch
		/// without any message.
		/// </summary>
		private void RebuildWallPuzzleElements()
		{
			var wallPuzzleElements = mazeInfo.Elements("WEs").Elements().ToList();
			WallSettings targetWall = null;

			foreach (var wallPuzzleElement in wallPuzzleElements)
			{
				WallElementType wallElementType = Utility.ParseEnum<WallElementType>(wallPuzzleElement.Name.ToString(), WallElementType.None);
				switch (wallElementType)
				{
					case WallElementType.Button:
						foreach (var button in XmlHelper.RetrieveListOfElements(wallPuzzleElement))
						{
							ButtonData buttonData = new ButtonData();
							
							buttonData.WId = XmlHelper.RetrieveString(button, true, "WId");
							buttonData.Side = Utility.ParseEnum<WallElementSide>(XmlHelper.RetrieveString(button, false, "S"), WallElementSide.None);
							buttonData.Timer = XmlHelper.RetrieveFloat(button, false, "T");
							buttonData.R = XmlHelper.RetrieveArrayOfElements(button, "R", "Id").ToList();
							
							targetWall = walls[buttonData.WId];
							levelCreationManager.CurrentWall = targetWall;
							levelCreationManager.SpawnButton(buttonData);
						}
						break;
					case WallElementType.Switch:
						foreach (var switchElement in XmlHelper.RetrieveListOfElements(wallPuzzleElement))
						{
							SwitchData switchData = new SwitchData();
							
							switchData.WId = XmlHelper.RetrieveString(switchElement, true, "WId");
							switchData.Side = Utility.ParseEnum<WallElementSide>(XmlHelper.RetrieveString(switchElement, false, "S"), WallElementSide.None);
							switchData.R = XmlHelper.RetrieveArrayOfElements(switchElement, "R", "Id").ToList();
							
							targetWall = walls[switchData.WId];
							levelCreationManager.CurrentWall = targetWall;
							levelCreationManager.SpawnSwitch(switchData);
						}
						break;
					case WallElementType.Turret:
						foreach (var turret in XmlHelper.RetrieveListOfElements(wallPuzzleElement))
						{
							TurretData turretData = new TurretData();
							
							turretData.WId = XmlHelper.RetrieveString(turret, true, "WId");
							turretData.Id = XmlHelper.RetrieveString(turret, false, "Id");
							turretData.IsOn = XmlHelper.RetrieveBoolean(turret, false, "O");
							turretData.FR = XmlHelper.RetrieveFloat(turret, true, "FR");
							turretData.BS = XmlHelper.RetrieveFloat(turret, true, "BS");
							turretData.Side = Utility.ParseEnum<WallElementSide>(XmlHelper.RetrieveString(turret, false, "S"), WallElementSide.None);
							turretData.Damage = XmlHelper.RetrieveFloat(turret, false, "D");
							turretData.StartOffset = XmlHelper.RetrieveFloat(turret, false, "SO");
							
							targetWall = walls[turretData.WId];
							levelCreationManager.CurrentWall = targetWall;
							levelCreationManager.SpawnTurret(turretData);
						}
						break;
					case WallElementType.None:
						Debug.LogWarning("string name element of xml doesn't match WallPuzzleElementBase enum type");
						break;
				}
			}
		}

		/// <summary>
		/// Returns the energy thresholds and also writes LevelVersion and Designer into the
		/// manager's LevelSettings. It depends only on the constructor, not on RebuildLevel.
		/// </summary>
		public EnergyData RetrieveSettings()
		{
			var metadata = mazeInfo.Element("MetaData");
			EnergyData data = new EnergyData();
			
			// Files before 0.2 store only a total, as attribute E of the Level element, so Three
			// and Two are set to 0. From 0.2 on, all three values come from EnergyData.
			if (xmlVersion < 0.2f)
			{
				var levelInfo = mazeInfo.Element("Level");
				
				data.Total = XmlHelper.RetrieveInteger(levelInfo, false, "E");
				data.Three = 0;
				data.Two = 0;
			}
			else if (xmlVersion >= 0.2f)
			{
				var energyData = mazeInfo.Element("EnergyData");
				
				data.Total = XmlHelper.RetrieveInteger(energyData, false, "Total");
				data.Three = XmlHelper.RetrieveFloat(energyData, false, "Three");
				data.Two = XmlHelper.RetrieveFloat(energyData, false, "Two");
			}
			
			levelCreationManager.LevelSettings.LevelVersion = XmlHelper.RetrieveInteger(metadata, false, "LevelVersion");
			// A designer string that matches no member of Designer falls back to Designer.None.
			levelCreationManager.LevelSettings.Designer = Utility.ParseEnum(XmlHelper.RetrieveString(metadata, false, "Designer"), Designer.None);
			return data;
		}

		#endregion
	}
}

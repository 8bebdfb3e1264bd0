// Player: the level editor's element option panels, each with the fields, controls and handlers its script reads.
using LevelEditor.Managers;
using LevelEditor.UI.Panels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using B = Player.Build;

namespace Player
{
    public static partial class LevelEditorScene
    {
        // Confirm buttons that a panel rewires at run time (RemoveAllListeners + AddListener) get no inspector call.
        static void Panels(Transform parent, PanelManager pm)
        {
            GameObject go = Hidden("EnemyOptions", parent);
            EnemyOptionsPanel enemy = go.AddComponent<EnemyOptionsPanel>();
            enemy.TileIdText = B.Text("EnemyTileId", go.transform);
            enemy.PathButtonText = Captioned("EnemySetPath", go.transform, enemy.ToggleSetPath, "Set Path");
            enemy.IsLoopingToggle = Tick("EnemyLoop", go.transform, true, v => enemy.SetLoop());
            enemy.SpeedInput = Field("EnemySpeed", go.transform, enemy.SetEnemySpeed);
            enemy.DamageInput = Field("EnemyDamage", go.transform, enemy.SetDamage);
            enemy.ConfirmButton = B.Button("EnemyConfirm", go.transform);
            B.Button("EnemyCancel", go.transform, enemy.Cancel);
            B.Set(pm, "_enemyOptions", go);

            go = Hidden("NumberOptions", parent);
            NumberOptionsPanel number = go.AddComponent<NumberOptionsPanel>();
            number.TileIdText = B.Text("NumberTileId", go.transform);
            number.NumberInput = Field("NumberValue", go.transform, number.SetNumber);
            number.ConfirmButton = B.Button("NumberConfirm", go.transform);
            B.Button("NumberCancel", go.transform, number.Cancel);
            B.Set(pm, "_numberOptions", go);

            go = Hidden("InteractableOptions", parent);
            InteractableOptionsPanel interactable = go.AddComponent<InteractableOptionsPanel>();
            B.Set(interactable, "LinkButtonText", Captioned("InteractableLink", go.transform, interactable.ToggleSetLinkedObjects, "Link Objects"));
            B.Set(interactable, "_wallIdText", B.Text("InteractableWallId", go.transform));
            B.Set(interactable, "_sideOptions", Dropdown("InteractableSide", go.transform, interactable.SetSide, "Right / Down", "Left / Top", "None"));
            B.Set(interactable, "_timerText", Field("InteractableTimer", go.transform, interactable.SetTimer));
            B.Set(interactable, "_confirmButton", B.Button("InteractableConfirm", go.transform));
            B.Button("InteractableCancel", go.transform, interactable.Cancel);
            B.Set(pm, "_interactableOptions", go);

            go = Hidden("SpikeOptions", parent);
            SpikeOptionsPanel spike = go.AddComponent<SpikeOptionsPanel>();
            spike.TileIdText = B.Text("SpikeTileId", go.transform);
            spike.ControllerDropDown = Dropdown("SpikeController", go.transform, spike.SetController, "Time", "Interactable", "None");
            spike.TimeInputPanel = B.Ui("SpikeTimePanel", go.transform);
            spike.TimerFriendlyInput = Field("SpikeTimerFriendly", spike.TimeInputPanel.transform, spike.SetTimerFriendly);
            spike.TimerDeadlyInput = Field("SpikeTimerDeadly", spike.TimeInputPanel.transform, spike.SetTimerDeadly);
            spike.ToggleInputPanel = B.Ui("SpikeStatePanel", go.transform);
            spike.StateDropDown = Dropdown("SpikeStartState", spike.ToggleInputPanel.transform, spike.SetStartState, "In", "Out", "None");
            spike.DamageInput = Field("SpikeDamage", go.transform, spike.SetDamage);
            spike.ConfirmButton = B.Button("SpikeConfirm", go.transform);
            B.Button("SpikeCancel", go.transform, spike.Cancel);
            B.Set(pm, "_spikeOptions", go);

            go = Hidden("DoorOptions", parent);
            DoorOptionsPanel door = go.AddComponent<DoorOptionsPanel>();
            B.Set(door, "_wallIdText", B.Text("DoorWallId", go.transform));
            B.Set(door, "_colorDropdownInput", Dropdown("DoorColor", go.transform, door.SetColor, "A", "B", "C", "D"));
            B.Set(door, "_isClosedToggle", Tick("DoorClosed", go.transform, true, v => door.SetIsOpen()));
            B.Set(door, "_confirmButton", B.Button("DoorConfirm", go.transform));
            B.Button("DoorCancel", go.transform, door.Cancel);
            B.Set(pm, "_doorOptions", go);

            go = Hidden("KeyOptions", parent);
            KeyOptionsPanel key = go.AddComponent<KeyOptionsPanel>();
            B.Set(key, "_tileIdText", B.Text("KeyTileId", go.transform));
            B.Set(key, "_colorDropdownInput", Dropdown("KeyColor", go.transform, key.SetColor, "A", "B", "C", "D"));
            B.Set(key, "_confirmButton", B.Button("KeyConfirm", go.transform));
            B.Button("KeyCancel", go.transform, key.Cancel);
            B.Set(pm, "_keyOptions", go);

            go = Hidden("PortalOptions", parent);
            PortalOptionsPanel portal = go.AddComponent<PortalOptionsPanel>();
            portal.SetPortalsText = Captioned("PortalSetPortals", go.transform, portal.ToggleSetPortals, "Set 2 Portals");
            Toggle portalOn = Tick("PortalIsOn", go.transform, true, null);
            UnityEngine.Host.Listeners.AddPersistent(portalOn.onValueChanged, portal, "SetIsOn", portalOn);
            B.Button("PortalConfirm", go.transform, portal.Confirm);
            B.Button("PortalCancel", go.transform, portal.Cancel);
            B.Set(pm, "_portalOptions", go);

            go = Hidden("TurretOptions", parent);
            TurretOptionsPanel turret = go.AddComponent<TurretOptionsPanel>();
            turret.WallIdText = B.Text("TurretWallId", go.transform);
            turret.SideOptions = Dropdown("TurretSide", go.transform, turret.SetSide, "Right / Down", "Left / Top", "None");
            turret.FireRateText = Field("TurretFireRate", go.transform, turret.SetFireRate);
            turret.BulletSpeedText = Field("TurretBulletSpeed", go.transform, turret.SetBulletSpeed);
            turret.StartOffsetText = Field("TurretStartOffset", go.transform, turret.SetStartOffset);
            turret.IsOnToggle = Tick("TurretIsOn", go.transform, true, v => turret.SetIsOn());
            turret.ConfirmButton = B.Button("TurretConfirm", go.transform);
            B.Button("TurretCancel", go.transform, turret.Cancel);
            B.Set(pm, "_turretOptions", go);

            go = Hidden("DirectionOptions", parent);
            DirectionOptionsPanel direction = go.AddComponent<DirectionOptionsPanel>();
            B.Set(direction, "_tileIdText", B.Text("DirectionTileId", go.transform));
            B.Set(direction, "_clockwiseToggle", Tick("DirectionClockwise", go.transform, true, v => direction.SetClockwise()));
            B.Set(direction, "_startInput", Dropdown("DirectionStart", go.transform, direction.SetStartDirection, "Up", "Right", "Down", "Left"));
            B.Set(direction, "_confirmButton", B.Button("DirectionConfirm", go.transform));
            B.Button("DirectionCancel", go.transform, direction.Cancel);
            B.Set(pm, "_directionOptions", go);

            go = Hidden("RotatorOptions", parent);
            RotatorOptionsPanel rotator = go.AddComponent<RotatorOptionsPanel>();
            rotator.TileIdText = B.Text("RotatorTileId", go.transform);
            Toggle clockwise = Tick("RotatorClockwise", go.transform, true, null);
            UnityEngine.Host.Listeners.AddPersistent(clockwise.onValueChanged, rotator, "SetClockwise", clockwise);
            Tick("RotatorTopWall", go.transform, false, v => rotator.hasTopWall = v);
            Tick("RotatorRightWall", go.transform, false, v => rotator.hasRightWall = v);
            Tick("RotatorBottomWall", go.transform, false, v => rotator.hasBottomWall = v);
            Tick("RotatorLeftWall", go.transform, false, v => rotator.hasLeftWall = v);
            B.Button("RotatorConfirm", go.transform, rotator.Confirm);
            B.Button("RotatorCancel", go.transform, rotator.Cancel);
            B.Set(pm, "_rotatorOptions", go);

            go = Hidden("RotatorWallOptions", parent);
            RotatorWallOptionsPanel rotatorWall = go.AddComponent<RotatorWallOptionsPanel>();
            rotatorWall.WallIdText = B.Text("RotatorWallId", go.transform);
            B.Button("RotatorWallConfirm", go.transform, rotatorWall.Confirm);
            B.Button("RotatorWallCancel", go.transform, rotatorWall.Cancel);
            B.Set(pm, "_rotatorWallOptions", go);

            // The type options follow PickUpType, as PanelManager sets a battery by its index.
            go = Hidden("PickUpOptions", parent);
            PickUpOptionsPanel pickUp = go.AddComponent<PickUpOptionsPanel>();
            pickUp.TileIdText = B.Text("PickUpTileId", go.transform);
            pickUp.TypeDropdown = Dropdown("PickUpType", go.transform, pickUp.SetType, "Walkway", "Currency", "Battery", "None");
            pickUp.AmountDropdown = Dropdown("PickUpAmount", go.transform, pickUp.SetAmount, "Low", "Mid", "High", "None");
            pickUp.ConfirmButton = B.Button("PickUpConfirm", go.transform);
            B.Button("PickUpCancel", go.transform, pickUp.Cancel);
            B.Set(pm, "_pickUpOptions", go);

            go = Hidden("MoveBoxOptions", parent);
            MoveBoxOptionsPanel moveBox = go.AddComponent<MoveBoxOptionsPanel>();
            moveBox.TileIdText = B.Text("MoveBoxTileId", go.transform);
            moveBox.TypeInput = Dropdown("MoveBoxType", go.transform, moveBox.SetType, "Normal", "Explosive", "None");
            moveBox.ConfirmButton = B.Button("MoveBoxConfirm", go.transform);
            B.Button("MoveBoxCancel", go.transform, moveBox.Cancel);
            B.Set(pm, "_moveBoxOptions", go);

            go = Hidden("PressurePlateBoxOptions", parent);
            PressurePlateBoxOptionsPanel plate = go.AddComponent<PressurePlateBoxOptionsPanel>();
            plate.TileIdText = B.Text("PressurePlateTileId", go.transform);
            B.Set(plate, "LinkButtonText", Captioned("PressurePlateLink", go.transform, plate.ToggleSetLinkedObjects, "Link Objects"));
            plate.ConfirmButton = B.Button("PressurePlateConfirm", go.transform);
            B.Button("PressurePlateCancel", go.transform, plate.Cancel);
            B.Set(pm, "_pressurePlateBoxOptions", go);

            go = Hidden("PacmanDoorOptions", parent);
            PacmanDoorOptionsPanel pacmanDoor = go.AddComponent<PacmanDoorOptionsPanel>();
            pacmanDoor.TileIdText = B.Text("PacmanDoorTileId", go.transform);
            TMP_InputField pacmanNumber = Field("PacmanDoorNumber", go.transform);
            UnityEngine.Host.Listeners.AddPersistent(pacmanNumber.onEndEdit, pacmanDoor, "SetNumber", pacmanNumber);
            B.Button("PacmanDoorConfirm", go.transform, pacmanDoor.Confirm);
            B.Button("PacmanDoorCancel", go.transform, pacmanDoor.Cancel);
            B.Set(pm, "_pacmanDoorOptions", go);
        }
    }
}

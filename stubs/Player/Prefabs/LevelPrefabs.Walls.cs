// Player: level prefabs of the grid: floors, joints and the walls and wall elements that sit on joints.
using System.Collections.Generic;
using General.Extensions;
using MazeGame.Core;
using UnityEngine;

namespace Player
{
    public static partial class LevelPrefabs
    {
        // Floors fill their tile exactly (1x1), so neighbours touch without overlapping. Joints are thin
        // bars (0.1 wide) along a tile edge: a ray from a tile centre meets one at 0.45 tiles, and a
        // player (radius 0.3) or enemy (0.35) at a centre never touches one. Wall elements stick out
        // 0.2 tiles from the joint's "Left" or "Right" face (local -x / +x: left/top or right/down).
        static void RegisterFloorsAndWalls()
        {
            Reg("Floor", () => FloorPrefab<FloorNormalMechanic>("FloorNormal", Tags.NormalFloor));
            Reg("FloorIce", () => FloorPrefab<FloorIceMechanic>("FloorIce", Tags.IceFloor));
            Reg("FloorBreakable", () =>
            {
                GameObject go = FloorPrefab<FloorBreakableMechanic>("FloorBreakable", Tags.BreakableFloor);
                FloorBreakableMechanic floor = go.GetComponent<FloorBreakableMechanic>();
                Build.Set(floor, "_breakableLayer", Mask(Breakable));
                Build.Set(floor, "_walkOverLayer", Mask(WalkOver));
                Build.Set(floor, "_moveBoxLayer", Mask(Blockable, MovingBox));
                return go;
            });
            Reg("FloorDrain", DrainFloor);

            // River joints (and bridges, whose collider the factory turns off) are blocking walls;
            // ice joints connect ice floors; break joints connect until their floor breaks, then
            // FloorBreakableMechanic moves them to Blockable; drain joints join drain groups.
            Reg("Joint", () => Bar<JointMechanic>("Joint", Blockable, Tags.Joint, false, true));
            Reg("JointIce", () => Bar<JointMechanic>("JointIce", Default, Tags.Joint, true, false));
            Reg("JointBreak", () => Bar<JointMechanic>("JointBreak", Breakable, Tags.BreakableJoint, true, true));
            Reg("JointDrain", () =>
            {
                GameObject go = Piece("JointDrain", null, 0, DrainJoint, Tags.DrainJoint);
                Box(go, 0.1f, 1);
                GameObject sprite = Piece("Sprite", go.transform);
                Art(Piece("Glow", sprite.transform));
                go.AddComponent<JointDrainMechanic>();
                return go;
            });
            Reg("RotatorWall", () => Bar<RotatorWallMechanic>("RotatorWall", Blockable, Tags.RotatorWall, true, true));
            Reg("Door", Door);
            Reg("ButtonTimed", () => Button(true));
            Reg("ButtonShoot", () => Button(false));
            Reg("Switch", Switch);
            Reg("Turret", Turret);
        }

        static GameObject FloorPrefab<T>(string name, Tags tag) where T : FloorBaseMechanic
        {
            GameObject go = Piece(name, null, 0, Floor, tag);
            Art(go);
            Box(go, 1, 1);
            FloorMasks(go.AddComponent<T>());
            return go;
        }

        // Child 0 takes the factory's drain sprite, its child the glow that fades; two LED sets.
        static GameObject DrainFloor()
        {
            GameObject go = Piece("FloorDrain", null, 0, Floor, Tags.DrainFloor);
            Box(go, 1, 1);
            GameObject sprite = Piece("Sprite", go.transform);
            Art(sprite);
            Art(Piece("Glow", sprite.transform));
            DrainTileMechanic drain = go.AddComponent<DrainTileMechanic>();
            FloorMasks(drain);
            Build.Set(drain, "_drainJointLayer", Mask(DrainJoint));
            for (int v = 0; v < 2; v++)
            {
                List<GameObject> leds = new List<GameObject>();
                for (int i = 0; i < 2; i++)
                {
                    GameObject led = Piece("Led" + v + i, go.transform);
                    Art(led, 0.1f);
                    Build.Set(led.AddComponent<LedLightMechanic>(), "_ledColors", new List<Color> { Color.red, Color.yellow });
                    leds.Add(led);
                }
                Build.Set(drain, "_ledsVersion" + v, leds);
            }
            return go;
        }

        static GameObject Bar<T>(string name, int layer, Tags tag, bool visible, bool solid) where T : WallBaseMechanic
        {
            GameObject go = Piece(name, null, 0, layer, tag);
            Art(go).enabled = visible;
            Box(go, 0.1f, 1, 0, solid);
            go.AddComponent<T>();
            Piece("Left", go.transform, -0.05f);
            Piece("Right", go.transform, 0.05f);
            return go;
        }

        // The laser (child 0) shows the closed state; the TriggerColliderDoor child lets a rotator find
        // the door while it is open and its own collider is off.
        static GameObject Door()
        {
            GameObject go = Piece("Door", null, 0, Blockable, Tags.Door);
            Box(go, 0.1f, 1);
            Art(Piece("Laser", go.transform));
            Box(Piece("TriggerColliderDoor", go.transform, 0, DoorTrigger, Tags.TriggerColliderDoor), 0.1f, 1);
            DoorNormalMechanic door = go.AddComponent<DoorNormalMechanic>();
            Build.Set(door, "_playerLayer", Mask(PlayerLayer));
            Build.Set(door, "_floorLayer", Mask(Floor));
            Build.Set(door, "_timerPrefab", P("Timer"));
            Highlight(door);
            return go;
        }

        // Knob (child 0), timer mask holder (child 1) and the Direction marker half a tile out.
        static GameObject Button(bool timed)
        {
            GameObject go = Piece("ButtonWall", null, 0, Blockable, Tags.ButtonWall);
            Box(go, 0.2f, 0.6f, 0.1f);
            Art(Piece("Knob", go.transform, 0.1f));
            GameObject mask = Art(Piece("Mask", Piece("Timer", go.transform, 0.1f).transform)).gameObject;
            WallButtonMechanic button = go.AddComponent<WallButtonMechanic>();
            Build.Set(button, "_playerLayer", Mask(PlayerLayer));
            Build.Set(button, "_directionPosition", Piece("Direction", go.transform, 0.5f).transform);
            if (timed)
            {
                Build.Set(button, "_maskSpriteTransform", mask.transform);
            }
            return go;
        }

        static GameObject Switch()
        {
            GameObject go = Piece("WallSwitch", null, 0, Blockable, Tags.WallSwitch);
            Box(go, 0.2f, 0.6f, 0.1f);
            Art(Piece("Lever", go.transform, 0.1f));
            WallSwitchMechanic wallSwitch = go.AddComponent<WallSwitchMechanic>();
            Build.Set(wallSwitch, "_playerLayer", Mask(PlayerLayer));
            Build.Set(wallSwitch, "_directionPosition", Piece("Direction", go.transform, 0.5f).transform);
            return go;
        }

        // Child 0 is the muzzle: the shot's spawn point and direction, clear of the turret's collider.
        static GameObject Turret()
        {
            GameObject go = Piece("TurretWall", null, 0, Blockable, Tags.TurretWall);
            Box(go, 0.2f, 0.6f, 0.1f);
            Piece("Muzzle", go.transform, 0.4f);
            GameObject barrel = Piece("Barrel", go.transform, 0.1f);
            Art(barrel);
            WallTurretMechanic turret = go.AddComponent<WallTurretMechanic>();
            Build.Set(turret, "_projectilePrefab", P("Projectile"));
            Build.Set(turret, "_barrelObject", barrel);
            Build.Set(turret, "_imgLedLight", Art(Piece("Led", go.transform, 0.05f), 0.1f));
            Build.Set(turret, "_timerPrefab", P("Timer"));
            Highlight(turret);
            return go;
        }
    }
}

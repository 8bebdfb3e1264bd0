// Player: the LevelBuilder with its 18 factories, and the level prefabs they build from, made in code as the game's prefab assets hold them.
using System;
using System.Collections.Generic;
using General.Extensions;
using MazeGame.Core;
using MazeGame.Factories;
using UnityEngine;
using UnityEngine.Host;

namespace Player
{
    public static partial class LevelPrefabs
    {
        // Layers the mechanics' masks name: the Layermasks ones, and unnamed project layers for the rest.
        // Blockable: what stops a move (river joints, doors, rotator walls, wall buttons/switches/turrets,
        // boxes, pacman doors). Floor: floor tiles only (a ray over one tile meets exactly two).
        const int Default = 0, Blockable = 8, Floor = 9, BlockBox = 10, DrainJoint = 11, PlayerLayer = 12, MovingBox = 13,
            Direction = 14, PressurePlate = 15, Breakable = 16, WalkOver = 17, DoorTrigger = 18, EnemyLayer = 19;

        const string Root = "Player/Level/";
        static bool _registered;

        // The LevelBuilder on a new child of parent; every factory builds under level. Its
        // _hudBattery (the Game scene's HUD battery) is left for the scene to set.
        public static LevelBuilder Create(Transform parent, Transform level)
        {
            Register();
            LevelBuilder builder = Build.Go("LevelBuilder", parent).AddComponent<LevelBuilder>();
            FactoryFloor floor = Factory<FactoryFloor>(builder, "_factoryFloor", level, "_floorNormalPrefab", "Floor",
                "_floorIcePrefab", "FloorIce", "_floorBreakablePrefab", "FloorBreakable", "_floorDrainPrefab", "FloorDrain");
            Build.Set(floor, "_drainSprites", new[] { Sprite("Drain0"), Sprite("Drain1") });
            Factory<FactoryJoint>(builder, "_factoryJoint", level, "_jointNormalPrefab", "Joint", "_jointIcePrefab", "JointIce",
                "_jointBreakablePrefab", "JointBreak", "_jointDrainPrefab", "JointDrain");
            Factory<FactoryRotatorWall>(builder, "_factoryRotatorWall", level, "_rotatorWallPrefab", "RotatorWall");
            FactoryKey key = Factory<FactoryKey>(builder, "_factoryKey", level, "_keyNormalPrefab", "Key");
            foreach (string c in new[] { "A", "B", "C", "D" })
            {
                Build.Set(key, "_Color" + c, Sprite("Key" + c));
            }
            Factory<FactoryKeyPacman>(builder, "_factoryKeyPacman", level, "_keyPacmanPrefab", "KeyPacman");
            Factory<FactoryMoveBox>(builder, "_factoryMoveBox", level, "_moveboxNormalPrefab", "MoveBox", "_moveBoxExplosivePrefab", "MoveBoxExplosive");
            Factory<FactoryNumber>(builder, "_factoryNumber", level, "_numberPrefab", "Number");
            FactoryPortal portal = Factory<FactoryPortal>(builder, "_factoryPortal", level, "_portalPrefab", "Portal");
            Build.Set(portal, "_colors", new[] { new Color(0, 1, 1, 1), new Color(1, 0, 1, 1), Color.yellow, Color.green, Color.red, new Color(0, 0, 1, 1) });
            Factory<FactoryPressurePlate>(builder, "_factoryPressurePlate", level, "_pressurePlatePrefab", "PressurePlate");
            Factory<FactoryRotator>(builder, "_factoryRotator", level, "_rotatorPrefab", "Rotator");
            Factory<FactorySpikeFloor>(builder, "_factorySpikeFloor", level, "_spikeFloorPrefab", "Spike");
            Factory<FactoryStopTile>(builder, "_factoryStopTile", level, "_stopTilePrefab", "StopTile");
            Factory<FactoryTutorial>(builder, "_factoryTutorial", level, "_tutorialPrefab", "Tutorial");
            Factory<FactoryButton>(builder, "_factoryButton", null, "_buttonTimedPrefab", "ButtonTimed", "_buttonShootPrefab", "ButtonShoot");
            Factory<FactorySwitch>(builder, "_factorySwitch", null, "_switchPrefab", "Switch");
            Factory<FactoryTurret>(builder, "_factoryTurret", null, "_turretPrefab", "Turret");
            Factory<FactoryPickUp>(builder, "_factoryPickUp", level, "_currencyPrefab", "Coin", "_bridgePrefab", "Walkway", "_batteryPrefab", "Battery");
            Factory<FactoryPlayer>(builder, "_factoryPlayer", level, "_playerPrefab", "Player", "_playerLowResPrefab", "Player", "_playerHiResPrefab", "Player");
            Build.Set(builder, "_doorPrefab", P("Door"));
            Build.Set(builder, "_directionPrefab", P("Direction"));
            Build.Set(builder, "_enemyPrefab", P("Enemy"));
            Build.Set(builder, "_pacmanDoorPrefab", P("PacmanDoor"));
            Build.Set(builder, "_finishPrefab", P("Finish"));
            return builder;
        }

        // A level prefab by name, for the scene's inventory items: "WalkWayBuilder" (the dragged walkway),
        // "BridgeValid" and "BridgeInvalid" (its drop previews).
        public static GameObject Prefab(string name)
        {
            Register();
            return P(name);
        }

        static T Factory<T>(LevelBuilder builder, string field, Transform level, params string[] prefabs) where T : MonoBehaviour
        {
            T factory = builder.gameObject.AddComponent<T>();
            if (level != null)
            {
                Build.Set(factory, "_parent", level);
            }
            for (int i = 0; i < prefabs.Length; i += 2)
            {
                Build.Set(factory, prefabs[i], P(prefabs[i + 1]));
            }
            Build.Set(builder, field, factory);
            return factory;
        }

        static GameObject P(string name) => Resources.Load<GameObject>(Root + name);

        // The floor tiles' layer, for what raycasts them from outside the level (the walkway item).
        internal static LayerMask FloorMask => Mask(Floor);

        static void Reg(string name, Func<GameObject> build) => Prefabs.Register(Root + name, build);

        #region Building blocks
        // A prefab piece: sizes are in tiles, since the factories scale every root to the tile size.
        static GameObject Piece(string name, Transform parent = null, float x = 0, int layer = Default, Tags tag = Tags.None)
        {
            GameObject go = Build.Go(name, parent);
            go.transform.localPosition = new Vector3(x, 0, 0);
            go.layer = layer;
            if (tag != Tags.None)
            {
                go.tag = tag.ToString();
            }
            return go;
        }

        static Sprite Sprite(string name, float size = 1f) => new Sprite { name = name, rect = new Rect(0, 0, 100 * size, 100 * size) };

        static SpriteRenderer Art(GameObject go, float size = 1f)
        {
            SpriteRenderer r = go.AddComponent<SpriteRenderer>();
            r.sprite = Sprite(go.name, size);
            return r;
        }

        // Level colliders are triggers: the code reads them with raycasts and OnTrigger messages only.
        static BoxCollider2D Box(GameObject go, float w, float h, float offsetX = 0, bool enabled = true)
        {
            BoxCollider2D c = go.AddComponent<BoxCollider2D>();
            c.size = new Vector2(w, h);
            c.offset = new Vector2(offsetX, 0);
            c.isTrigger = true;
            c.enabled = enabled;
            return c;
        }

        static CircleCollider2D Circle(GameObject go, float radius)
        {
            CircleCollider2D c = go.AddComponent<CircleCollider2D>();
            c.radius = radius;
            c.isTrigger = true;
            return c;
        }

        // An animator whose controller holds clips of these names (Utility.AnimationLength reads them).
        internal static Animator Anim(GameObject go, params string[] clips)
        {
            Animator a = go.AddComponent<Animator>();
            a.runtimeAnimatorController = new RuntimeAnimatorController
            {
                animationClips = Array.ConvertAll(clips, c => new AnimationClip { name = c, length = 0.5f })
            };
            return a;
        }

        static LayerMask Mask(params int[] layers)
        {
            int mask = 0;
            foreach (int l in layers)
            {
                mask |= 1 << l;
            }
            return mask;
        }

        // Hidden highlight sprite of a linked mechanic (_imgHighlight, _increaseOrderSprites).
        static void Highlight(MonoBehaviour m, bool image = true)
        {
            SpriteRenderer r = Art(Piece("Highlight", m.transform));
            r.color = new Color(1, 1, 1, 0);
            if (image)
            {
                Build.Set(m, "_imgHighlight", r);
            }
            Build.Set(m, "_increaseOrderSprites", new List<SpriteRenderer> { r });
        }

        // The bobbing look of pickups: children Sprite (0), Shadow (1) and the hidden flight Trail (2).
        static void Bobbing(MonoBehaviour m, bool trailField = true)
        {
            Build.Set(m, "_spriteTransform", Art(Piece("Sprite", m.transform)).transform);
            Build.Set(m, "_shadowTransform", Art(Piece("Shadow", m.transform)).transform);
            GameObject trail = Piece("Trail", m.transform);
            trail.AddComponent<TrailRenderer>();
            trail.SetActive(false);
            if (trailField)
            {
                Build.Set(m, "_trailObject", trail);
            }
        }

        static void FloorMasks(FloorBaseMechanic floor)
        {
            Build.Set(floor, "_decalPrefab", P("Decal"));
            Build.Set(floor, "_blockableLayer", Mask(Blockable));
            Build.Set(floor, "_floorLayer", Mask(Floor));
            Build.Set(floor, "_directionLayer", Mask(Direction));
        }
        #endregion

        static void Register()
        {
            if (_registered)
            {
                return;
            }
            _registered = true;
            RegisterFloorsAndWalls();
            RegisterItems();
            Prefabs.Register("Prefabs/HintBadge", HintBadge);
            Reg("Particle", () => Piece("Particle").AddComponent<ParticleSystem>().gameObject);
            Reg("Decal", () => Art(Piece("Decal")).gameObject);
            Reg("Timer", () =>
            {
                GameObject timer = Build.Ui("Timer", null, typeof(MazeGame.UI.UiButtonTimer));
                Build.Set(timer.GetComponent<MazeGame.UI.UiButtonTimer>(), "_fillImage", Build.Image("Fill", timer.transform).gameObject);
                return timer;
            });
        }

        // Five hidden badges, each with its number text and swipe arrow.
        static GameObject HintBadge()
        {
            HintBadgeManager badge = Piece("HintBadge").AddComponent<HintBadgeManager>();
            for (int i = 1; i <= 5; i++)
            {
                GameObject step = Piece("Step" + i, badge.transform);
                Piece("txtStepNumber", step.transform).AddComponent<TMPro.TextMeshPro>();
                Art(Piece("Arrow", step.transform));
                step.SetActive(false);
                Build.Set(badge, "_hintStep" + i, step);
            }
            return badge.gameObject;
        }
    }
}

// Player: level prefabs of what stands on floors: the player, mechanics, pickups, projectiles and the walkway pieces.
using System.Collections.Generic;
using General.Character;
using General.Extensions;
using MazeGame.Animations;
using MazeGame.Core;
using TMPro;
using UnityEngine;

namespace Player
{
    public static partial class LevelPrefabs
    {
        // Pieces on a floor stay inside their tile (at most 0.8 tiles wide), so only the tile they
        // stand on overlaps them and a ray from the next tile's centre meets them within one tile.
        static void RegisterItems()
        {
            Reg("Player", PlayerPrefab);
            Reg("Enemy", Enemy);
            Reg("Key", () => Pickup<KeyNormalMechanic>("Key", Tags.Key, true, m => Build.Set(m, "_floorLayer", Mask(Floor))));
            Reg("KeyPacman", () => Pickup<PacmanKeyMechanic>("KeyPacman", Tags.PacmanKey, false, null));
            Reg("Battery", () => Pickup<BatteryChargeMechanic>("Battery", Tags.Battery, true, null, false));
            Reg("Walkway", () => Pickup<WalkWayPickUp>("Walkway", Tags.PickUp, true, null));
            Reg("Coin", () =>
            {
                GameObject go = Piece("Coin", null, 0, Default, Tags.PickUp);
                Art(go);
                Circle(go, 0.3f);
                Build.Set(go.AddComponent<CurrencyPickUp>(), "_coinPickupSprites", new[] { Sprite("CoinLow"), Sprite("CoinMid"), Sprite("CoinHigh") });
                return go;
            });
            Reg("MoveBox", () => MoveBox("MoveBox", false));
            Reg("MoveBoxExplosive", () => MoveBox("MoveBoxExplosive", true));
            Reg("Number", Number);
            Reg("Portal", Portal);
            Reg("PressurePlate", () =>
            {
                GameObject go = Piece("PressurePlate", null, 0, PressurePlate, Tags.PressurePlateBox);
                Art(go);
                Box(go, 0.8f, 0.8f);
                Build.Set(go.AddComponent<PressurePlateMechanic>(), "_activatedSprite", Sprite("PressurePlateOn"));
                return go;
            });
            Reg("Rotator", () =>
            {
                GameObject go = Tile("Rotator", Default, Tags.RotatorFloor, 0.8f);
                RotatorMechanic rotator = go.AddComponent<RotatorMechanic>();
                Build.Set(rotator, "_blockableLayer", Mask(Blockable));
                Build.Set(rotator, "_doorTriggerLayer", Mask(DoorTrigger));
                Build.Set(rotator, "_directionTileLayer", Mask(Direction));
                Highlight(rotator);
                return go;
            });
            Reg("Spike", () =>
            {
                GameObject go = Tile("Spike", Default, Tags.SpikeFloor, 0.8f);
                Anim(go, "SpikeIn", "SpikeOut");
                SpikeMechanic spike = go.AddComponent<SpikeMechanic>();
                Build.Set(spike, "_timerPrefab", P("Timer"));
                Highlight(spike, false);
                return go;
            });
            Reg("Direction", () =>
            {
                GameObject go = Tile("Direction", Direction, Tags.DirectionFloor, 0.5f);
                Anim(go);
                DirectionMechanic direction = go.AddComponent<DirectionMechanic>();
                Build.Set(direction, "_blockableLayer", Mask(Blockable));
                Highlight(direction);
                return go;
            });
            Reg("StopTile", () => Tile("StopTile", Default, Tags.StopTile, 0.5f));
            Reg("Tutorial", () =>
            {
                GameObject go = Tile("Tutorial", Default, Tags.Tutorial, 0.5f);
                go.AddComponent<TutorialMechanic>();
                return go;
            });
            Reg("PacmanDoor", () =>
            {
                GameObject go = Piece("PacmanDoor", null, 0, Blockable, Tags.PacmanDoor);
                Piece("Amount", go.transform).AddComponent<TextMeshPro>();
                Art(go);
                Box(go, 0.8f, 0.8f);
                Anim(go, "OpenDoor");
                Build.Set(go.AddComponent<PacmanDoorMechanic>(), "_blockableLayer", Mask(Blockable));
                return go;
            });
            Reg("Finish", Finish);
            Reg("Projectile", Projectile);
            Reg("WalkWayBuilder", () =>
            {
                GameObject go = Piece("WalkWayBuilder");
                Art(go);
                WalkWayBuilderMechanic builder = go.AddComponent<WalkWayBuilderMechanic>();
                Build.Set(builder, "_walkOverPrefab", P("WalkOver"));
                Build.Set(builder, "_blockableLayer", Mask(Blockable));
                Build.Set(builder, "_floorLayer", Mask(Floor));
                return go;
            });
            // A plank across the joint it bridges (long side along local x); when its floor breaks it
            // leaves a river joint in its place.
            Reg("WalkOver", () =>
            {
                GameObject go = Piece("WalkOver", null, 0, WalkOver, Tags.WalkOver);
                Art(go);
                Box(go, 0.8f, 0.3f);
                Build.Set(go.AddComponent<WalkOverMechanic>(), "_blockableJoint", P("Joint"));
                return go;
            });
            Reg("BridgeValid", () => Art(Piece("BridgeValid")).gameObject);
            Reg("BridgeInvalid", () => Art(Piece("BridgeInvalid")).gameObject);
        }

        static GameObject Tile(string name, int layer, Tags tag, float size)
        {
            GameObject go = Piece(name, null, 0, layer, tag);
            Art(go);
            Box(go, size, size);
            return go;
        }

        static GameObject Pickup<T>(string name, Tags tag, bool circle, System.Action<T> setup, bool trailField = true) where T : MonoBehaviour
        {
            GameObject go = Piece(name, null, 0, Default, tag);
            if (circle)
            {
                Circle(go, 0.3f);
            }
            else
            {
                Box(go, 0.5f, 0.5f);
            }
            T pickup = go.AddComponent<T>();
            Bobbing(pickup, trailField);
            setup?.Invoke(pickup);
            return go;
        }

        // Circle trigger on the Player layer; the model (holder > base, pivot > socket, eye) and the
        // hidden teleport look are what PlayerAnimation drives.
        static GameObject PlayerPrefab()
        {
            GameObject go = Piece("Player", null, 0, PlayerLayer, Tags.Player);
            Circle(go, 0.3f);
            go.AddComponent<Rigidbody2D>();
            GameObject holder = Piece("PlayerHolder", go.transform);
            SpriteRenderer body = Art(Piece("Base", holder.transform));
            GameObject pivot = Piece("RotateAroundPoint", holder.transform);
            SpriteRenderer socket = Art(Piece("Socket", pivot.transform), 0.5f);
            SpriteRenderer eye = Art(Piece("Eye", pivot.transform), 0.3f);
            GameObject teleport = Piece("Teleport", go.transform);
            Art(teleport);
            Piece("Particles", teleport.transform).AddComponent<ParticleSystem>();
            teleport.SetActive(false);

            PlayerMechanic player = go.AddComponent<PlayerMechanic>();
            Build.Set(player, "_blockableLayer", Mask(Blockable));
            Build.Set(player, "_floorLayer", Mask(Floor));
            Build.Set(player, "_pressurePlateLayer", Mask(PressurePlate));
            Build.Set(player, "_drainEffectPrefab", P("Particle"));
            go.AddComponent<UserInputController>();
            PlayerAnimation animation = go.AddComponent<PlayerAnimation>();
            Build.Set(animation, "_baseGameObject", body.gameObject);
            Build.Set(animation, "_teleportGameObject", teleport);
            Build.Set(animation, "_playerHolder", holder);
            Build.Set(animation, "_rotateAroundPoint", pivot.transform);
            Build.Set(animation, "_baseImage", body);
            Build.Set(animation, "_socketImage", socket);
            Build.Set(animation, "_eyeImage", eye);
            Build.Set(animation, "_spawnParticlePrefab", P("Particle"));
            return go;
        }

        // Its own layer, inside its own blockable mask (the route checks count the enemy's hit) and
        // outside the player's, so the player can step into it.
        static GameObject Enemy()
        {
            GameObject go = Piece("Enemy", null, 0, EnemyLayer, Tags.Enemy);
            Circle(go, 0.35f);
            Art(Piece("BottomBlade", go.transform));
            Art(Piece("TopBlade", go.transform));
            Art(Piece("CenterSphere", go.transform), 0.5f);
            EnemyMechanic enemy = go.AddComponent<EnemyMechanic>();
            Build.Set(enemy, "_floorLayer", Mask(Floor));
            Build.Set(enemy, "_blockableLayer", Mask(Blockable, EnemyLayer));
            Build.Set(enemy, "_moveBlockableLayer", Mask(Blockable, MovingBox));
            Build.Set(enemy, "_pressurePlateLayer", Mask(PressurePlate));
            Build.Set(enemy, "_blockableBreakableFloor", Mask(Blockable, Breakable));
            Build.Set(enemy, "_deathParticle", P("Particle"));
            return go;
        }

        // The collider stays off until the level has loaded (MoveBoxMechanic turns it on). An
        // explosive box has four blast waves (children 0-3) and the explosion pivot (4).
        static GameObject MoveBox(string name, bool explosive)
        {
            GameObject go = Piece(name, null, 0, Blockable, Tags.MoveBox);
            Art(go);
            Box(go, 0.8f, 0.8f, 0, false);
            if (explosive)
            {
                for (int i = 0; i < 4; i++)
                {
                    Art(Piece("BlastWave" + i, go.transform)).gameObject.SetActive(false);
                }
                Art(Piece("ExplodePivot", go.transform));
            }
            GameObject arrow = Piece("Arrow", go.transform);
            Art(arrow, 0.6f);
            arrow.SetActive(false);
            MoveBoxMechanic box = go.AddComponent<MoveBoxMechanic>();
            Build.Set(box, "_blockableLayer", Mask(Blockable));
            Build.Set(box, "_floorLayer", Mask(Floor));
            Build.Set(box, "_multiBlockableLayersheck", Mask(Blockable, MovingBox, BlockBox, EnemyLayer));
            Build.Set(box, "_directionLayer", Mask(Direction));
            Build.Set(box, "_playerLayer", Mask(PlayerLayer));
            Build.Set(box, "_movingBoxLayer", Mask(MovingBox));
            Build.Set(box, "_layerToHit", Mask(Blockable, PlayerLayer, EnemyLayer));
            Build.Set(box, "_pressurePlateLayer", Mask(PressurePlate));
            Build.Set(box, "_arrowBox", arrow);
            Build.Set(box, "_explodeBoxParticle", P("Particle"));
            return go;
        }

        // Label (0) > count text, doors (1), and the enemy (2) > body > base, spinning blades.
        static GameObject Number()
        {
            GameObject go = Tile("Number", Default, Tags.NumberFloor, 0.8f);
            Anim(go, "OpenDoors", "CloseDoors");
            Piece("Text", Piece("Label", go.transform).transform).AddComponent<TextMeshPro>();
            Art(Piece("Doors", go.transform));
            GameObject body = Piece("Body", Piece("Enemy", go.transform).transform);
            Art(Piece("Base", body.transform));
            Art(Piece("Blades", body.transform));
            FloorMasks(go.AddComponent<NumberMechanic>());
            return go;
        }

        // Colour ring (0), the animated gate (1) and the teleport particles.
        static GameObject Portal()
        {
            GameObject go = Piece("Portal", null, 0, Default, Tags.PortalFloor);
            Circle(go, 0.3f);
            Art(Piece("Color", go.transform));
            Anim(Piece("Gate", go.transform), "PortalOpen", "PortalClose");
            ParticleSystem particles = Piece("TeleportParticle", go.transform).AddComponent<ParticleSystem>();
            PortalMechanic portal = go.AddComponent<PortalMechanic>();
            Build.Set(portal, "_teleportParticle", particles);
            Build.Set(portal, "_particlesToScale", new List<ParticleSystem> { particles });
            Highlight(portal);
            return go;
        }

        static GameObject Finish()
        {
            GameObject go = Piece("Finish", null, 0, Default, Tags.Finish);
            Art(go);
            Circle(go, 0.3f);
            FinishRingMechanic[] rings = new FinishRingMechanic[4];
            for (int i = 0; i < rings.Length; i++)
            {
                GameObject ring = Piece("Ring" + i, go.transform);
                ring.transform.localScale = new Vector3(2, 2, 0);
                Art(ring, 0.5f);
                rings[i] = ring.AddComponent<FinishRingMechanic>();
            }
            FinishMechanic finish = go.AddComponent<FinishMechanic>();
            Build.Set(finish, "_rings", rings);
            Build.Set(finish, "_blockableLayer", Mask(Blockable));
            Build.Set(finish, "_floorLayer", Mask(Floor));
            Build.Set(finish, "_finishParticle", P("Particle"));
            return go;
        }

        // Steps tile by tile: walls ahead come from the Blockable ray, direction tiles from the point
        // test on arrival; players, enemies, boxes and spikes from the trigger.
        static GameObject Projectile()
        {
            GameObject go = Piece("Projectile", null, 0, Default, Tags.TurretProjectile);
            Art(go, 0.3f);
            Circle(go, 0.15f);
            go.AddComponent<Rigidbody2D>();
            ProjectileMechanic projectile = go.AddComponent<ProjectileMechanic>();
            Build.Set(projectile, "_floorLayer", Mask(Floor));
            Build.Set(projectile, "_blockableLayer", Mask(Blockable));
            Build.Set(projectile, "_directionLayer", Mask(Direction));
            Build.Set(projectile, "_explodeParticle", P("Particle"));
            Build.Set(projectile, "_positionExplode", Piece("ExplodePosition", go.transform, 0.15f).transform);
            return go;
        }
    }
}

/*
 * A collectible key sitting on a floor. Start records the floor beneath the key and begins an
 * endless bob of its sprite and shadow. PickUp moves the key from world space into UI camera space
 * and puts it on the UI layer. It then registers the pickup with the level and the game screen,
 * and tweens the key to its matching inventory slot along a sideways arc, destroying the key when
 * the arc ends. In hint play mode it also leaves a numbered hint badge. Initialize must set the
 * colour first, because IndexNr picks the inventory slot.
 */
using System.Collections;
using System.Collections.Generic;
using General.Extensions;
using UnityEngine;
using DG.Tweening;
using MazeGame.Managers;
using MazeGame.Util.Extensions;
using MazeGame.UI;

namespace MazeGame.Core
{
    public class KeyNormalMechanic : FloorPuzzleElementBaseMechanic
    {
        [SerializeField]
        private Transform _shadowTransform;
        [SerializeField]
        private Transform _spriteTransform;
        [SerializeField]
        private GameObject _trailObject;
        [SerializeField]
        private LayerMask _floorLayer;

        /// <summary>
        /// Seconds of flight per tile of distance.
        /// </summary>
        private const float TWEEN_MOVE_SPEED = 0.08f;
        /// <summary>
        /// Key scale as a fraction of screen height. For example, 1080 pixels gives 0.071 × 1080 =
        /// 76.68.
        /// </summary>
        private const float SCALE_MULTIPLIER = 0.071f;
        public KeyColor KeyColor { get; private set; }
        public int IndexNr { get; set; }
        public FloorBaseMechanic CurrentFloor { get; private set; }

        private ActiveLevel _currentLevel;

        private void Awake()
        {
            base.Awake();
        }

        void Start()
        {
            _currentLevel = levelManager.CurrentActiveLevel;
            SetCurrentFloor();
            ScaleSpriteAndShadow(Random.Range(0, 1));
        }

        private void OnDestroy()
        {
            _shadowTransform.DOKill();
            _spriteTransform.DOKill();
        }

        public void Initialize(KeyColor color)
        {
            KeyColor = color;
            // The colour's integer value, used as the index into the game screen's InventoryKeys.
            IndexNr = (int)color;
        }

        public void SetCurrentFloor()
        {
            // Point query at the key's centre on the floor layer. If nothing is hit, CurrentFloor
            // keeps its previous value.
            RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.zero, 0.1f, _floorLayer);
            if (hit.collider != null)
            {
                CurrentFloor = hit.collider.GetComponent<FloorBaseMechanic>();
            }
        }

        private void SpawnBadge()
        {
            // Badges appear only in hint mode. The level counter is raised before use, so each
            // badge gets the next number.
            if (_currentLevel.CurrentPlayMode != ActiveLevel.LevelPlayMode.Hint) { return; }

            Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentHintBadgeNr++;

            GameObject newHintBadge = Instantiate(Resources.Load("Prefabs/HintBadge")) as GameObject;
            newHintBadge.transform.rotation = transform.rotation;
            newHintBadge.transform.SetParent(transform.parent);
            newHintBadge.transform.position = transform.position;
            // Uses the key's y scale for both x and y.
            newHintBadge.transform.localScale = new Vector3(transform.localScale.y, transform.localScale.y, transform.localScale.z);
            newHintBadge.GetComponent<HintBadgeManager>().AddBadge(Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentHintBadgeNr, transform, false, SwipeDirection.NONE);
        }

        public void PickUp()
        {
            SpawnBadge();
            //starting coördinates to screen to world
            Vector3 screenposition = Camera.main.WorldToScreenPoint(transform.position);
            //convert to world
            Vector3 worldscreenposition = GameObject.FindWithTag("UICAMERA").GetComponent<Camera>().ScreenToWorldPoint(screenposition);
            worldscreenposition.z = 0;
            transform.position = worldscreenposition;

            _trailObject.SetActive(true);
            if (Manager<MenuManager>.Instance.GetCurrentPopUp() == null)
            {
                Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxGamePickupCollect);
            }
            // Disabling the collider stops the key from being picked up a second time.
            gameObject.GetComponent<CircleCollider2D>().enabled = false;

            foreach (Transform child in transform) { child.gameObject.layer = LayerMask.NameToLayer(Layermasks.UI.ToString()); }
            gameObject.layer = LayerMask.NameToLayer(Layermasks.UI.ToString());
            transform.localScale = new Vector3(SCALE_MULTIPLIER * Screen.height, SCALE_MULTIPLIER * Screen.height, 0);

            _trailObject.GetComponent<TrailRenderer>().widthMultiplier = transform.localScale.x;

            Vector2 endPosition = Manager<MenuManager>.Instance.GetScreen(ScreenType.InGame).GetComponent<GameScreen>().InventoryKeys[IndexNr].transform.GetChild(1).position;

            float distanceToEnd = Vector2.Distance(transform.position, endPosition);
            Vector2 transformToEnd = endPosition - (Vector2)transform.position;

            // Distance in tiles, clamped to between 4 and 50, times 0.08 gives 0.32 to 4 seconds.
            // For example, 10 tiles gives 0.8 seconds, and 2 tiles clamps to 4 and gives 0.32
            // seconds.
            float keyPickupTime = Mathf.Clamp(Vector3.Distance(endPosition, transform.position) / levelManager.CurrentActiveLevel.Properties.TileSize, 4, 50) * TWEEN_MOVE_SPEED;

            // The pickup is registered at once, before the flight begins.
            Manager<LevelManager>.Instance.CurrentActiveLevel.PickupKey(this);
            Manager<MenuManager>.Instance.GetScreen(ScreenType.InGame).GetComponent<GameScreen>().PickUpKeyVisual(IndexNr);
            // Blendable, so the sideways tween below adds to this straight move instead of
            // replacing it.
            transform.DOBlendableMoveBy(new Vector3(transformToEnd.x, transformToEnd.y), keyPickupTime / 1).SetEase(Ease.Linear);

            if (transform.position.x <= Screen.width / 2)
            {
                // Pushes out by one eighth of the distance over half the flight time, then yoyos
                // back over the other half. The offset returns to zero as the straight move ends,
                // and only then is the key destroyed.
                transform.DOBlendableMoveBy(new Vector3(distanceToEnd / 8, 0, 0), (keyPickupTime / 2)).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
                {
                    Destroy(gameObject);
                });

                return;
            }

            transform.DOBlendableMoveBy(new Vector3(-distanceToEnd / 8, 0, 0), (keyPickupTime / 2)).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
            {
                Destroy(gameObject);
            });
        }

        /// <summary>
        /// Waits, then makes the same two calls PickUp makes directly: the inventory visual update
        /// and the level pickup.
        /// </summary>
        IEnumerator AnimationCompleted(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            Manager<MenuManager>.Instance.GetScreen(ScreenType.InGame).GetComponent<GameScreen>().PickUpKeyVisual(IndexNr);
            levelManager.CurrentActiveLevel.PickupKey(this);
        }

        private void ScaleSpriteAndShadow(float delay)
        {
            // Passing true completes any running punch tweens before new ones start.
            _shadowTransform.DOKill(true);
            _spriteTransform.DOKill(true);

            // Three-second punches with zero vibrato and elasticity: the sprite grows while the
            // shadow shrinks and dips. The shadow's completion restarts the cycle with no delay,
            // so it loops until OnDestroy kills the tweens.
            _spriteTransform.DOPunchScale(new Vector3(0.1f, 0.1f, 0.1f), 3f, 0, 0).SetEase(Ease.Linear).SetDelay(delay);
            _shadowTransform.DOPunchPosition(new Vector3(0, -0.05f, 0), 3f, 0, 0).SetEase(Ease.Linear).SetDelay(delay);
            _shadowTransform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 3f, 0, 0).SetDelay(delay).SetEase(Ease.Linear).OnComplete(() =>
            {
                ScaleSpriteAndShadow(0);
            });
        }
    }
}

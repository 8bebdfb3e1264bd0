/*
 * Animates pick-ups flying into the in-game inventory with DOTween. Each tween grows the object to
 * 1.5 times its scale, then shrinks it back while moving it to the target. The move time is
 * proportional to the pixel distance converted to centimetres. When a key arrives, the game screen
 * shows it and the current level records it. A bridge copy instead adds one to the first inventory
 * pick-up item and is destroyed.
 */
namespace MazeGame.UI
{
    using System.Diagnostics;
    using DG.Tweening;
    using General.Extensions;
    using General.Util;
    using MazeGame.Core;
    using MazeGame.Managers;
    using MazeGame.Util.Extensions;
    using UnityEngine;
    using UnityEngine.UI;
    using Debug = UnityEngine.Debug;

    public class TweenIngameItems : MonoBehaviour
    {
        [SerializeField] 
        private RectTransform[] _pacmanKeys;

        [SerializeField] 
        private RectTransform[] _pickUps;

        [SerializeField] 
        private GameObject _bridgePrefab;

        [SerializeField] private Transform _tweenParent;

        public RectTransform[] PickUps => _pickUps;

        private const float TWEEN_MOVE_SPEED = 0.06f;

        /// <summary>
        /// Duration in seconds of the initial grow step.
        /// </summary>
        private const float TWEEN_SCALE_SPEED = 0.2f;

        // Start is called before the first frame update
        private void Start()
        {
        }

        /// <summary>
        /// Tweens items which increases the inventory on the UI
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="typePickUp"></param>
        /// <param name="startPos"></param>
        /// <param name="endPos"></param>
        public void TweenItemInventory(RectTransform obj, PickUpTweenType typePickUp, Vector2 startPos, Vector2 endPos, int amount, KeyNormalMechanic keyToTween)
        {
            // set speed
            float distance = Utility.PixelsToCentimeters(Vector2.Distance(startPos, endPos));
            // E.g. a distance that converts to 10 cm gives 0.6 s of travel.
            float moveTime = distance * TWEEN_MOVE_SPEED;

            // set active
            obj.gameObject.SetActive(true);

            // kill the previus tween
            obj.transform.DOKill(true);

            obj.transform.position = startPos;

            // The X scale is taken as the uniform base size: after the 1.5x grow, shrinking by
            // half of it ends at the original size, e.g. 2 → 3 → 2.
            float originalSize = obj.transform.localScale.x;
            float extraSize = originalSize / 2;

            Sequence s = DOTween.Sequence();

            s.Append(obj.transform.DOScale(originalSize * 1.5f, TWEEN_SCALE_SPEED));

            // The move starts in OnPlay of the shrink step, so flying and shrinking run together
            // over moveTime.
            s.Append(obj.transform.DOBlendableScaleBy(new Vector3(-extraSize, -extraSize, -extraSize), moveTime).OnPlay(delegate
            {
                obj.transform.DOMove(endPos, moveTime).OnComplete(delegate
                {
                    PickUpTweenType pickUpType = typePickUp;
                    // Each key case shows the key using its enum value as an index and hands
                    // keyToTween to the active level; any other type only hides the object.
                    switch (pickUpType)
                    {
                        case PickUpTweenType.KeyA:
                            Manager<MenuManager>.Instance.GetScreen(ScreenType.InGame).GetComponent<GameScreen>().PickUpKeyVisual((int)pickUpType);
                            Manager<LevelManager>.Instance.CurrentActiveLevel.PickupKey(keyToTween);
                            break;
                        case PickUpTweenType.KeyB:
                            Manager<MenuManager>.Instance.GetScreen(ScreenType.InGame).GetComponent<GameScreen>().PickUpKeyVisual((int)pickUpType);
                            Manager<LevelManager>.Instance.CurrentActiveLevel.PickupKey(keyToTween);
                            break;
                        case PickUpTweenType.KeyC:
                            Manager<MenuManager>.Instance.GetScreen(ScreenType.InGame).GetComponent<GameScreen>().PickUpKeyVisual((int)pickUpType);
                            Manager<LevelManager>.Instance.CurrentActiveLevel.PickupKey(keyToTween);
                            break;
                        case PickUpTweenType.KeyD:
                            Manager<MenuManager>.Instance.GetScreen(ScreenType.InGame).GetComponent<GameScreen>().PickUpKeyVisual((int)pickUpType);
                            Manager<LevelManager>.Instance.CurrentActiveLevel.PickupKey(keyToTween);
                            break;
                    }
                    // The passed-in object is hidden rather than destroyed, unlike the bridge
                    // copy.
                    obj.gameObject.SetActive(false);
                });
            }));
        }

        public void TweenBridge(Vector2 startPos)
        {
            // A fresh bridge copy is made under _tweenParent on each call, so several can fly at
            // once.
            GameObject newBridge = Instantiate(_bridgePrefab, startPos, Quaternion.identity, _tweenParent);

            // The target is the first inventory pick-up item, which must exist on the game screen.
            Vector2 endPos = (Vector2)Manager<MenuManager>.Instance.GetScreen(ScreenType.InGame).GetComponent<GameScreen>().InventoryPickUpItems[0].transform.position;

            // set speed
            float distance = Utility.PixelsToCentimeters(Vector2.Distance(startPos, endPos));
            float moveTime = distance * TWEEN_MOVE_SPEED;

            float originalSize = newBridge.transform.localScale.x;
            float extraSize = originalSize / 2;

            Sequence s = DOTween.Sequence();

            s.Append(newBridge.transform.DOScale(originalSize * 1.5f, TWEEN_SCALE_SPEED));

            s.Append(newBridge.transform.DOBlendableScaleBy(new Vector3(-extraSize, -extraSize, -extraSize), moveTime).OnPlay(delegate
            {
                newBridge.transform.DOMove(endPos, moveTime).OnComplete(delegate
                {
                    // On arrival the first inventory item gains one and the flying copy is
                    // destroyed.
                    Manager<MenuManager>.Instance.GetScreen(ScreenType.InGame).GetComponent<GameScreen>().InventoryPickUpItems[0].GetComponent<WalkWayPickUpItem>().PickUpItem(1);
                    Destroy(newBridge.gameObject);
                });
            }));
        }
    }
}

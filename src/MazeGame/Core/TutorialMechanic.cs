/*
 * Shows a tutorial popup whose content depends on the type set by Initialize. StartTutorial picks,
 * per type, whether the panel can be skipped and whether an animated hand points at a world
 * position, then opens the Tutorial popup through the MenuManager and passes the hand target on.
 * The DoorKey type rewrites itself to DoorKeyPickedUp once a key is held, and the Zoom type shows
 * nothing for a player who has zoomed before.
 */
namespace MazeGame.Core
{
    using System.Collections.Generic;
    using General.Extensions;
    using MazeGame.Managers;
    using MazeGame.Util.Extensions;
    using UI;
    using UnityEngine;

    public class TutorialMechanic : MonoBehaviour
    {
        [SerializeField]
        private List<Sprite> TutorialSprites = default;

        private TutorialType _tutorialType = default;
        private PlayerMechanic _player = default;

        public void Initialize(TutorialType tutorialType)
        {
            _tutorialType = tutorialType;
        }

        /// <summary>
        /// When the player leaves the trigger its collider is switched off, so the trigger area
        /// fires no further events.
        /// </summary>
        private void OnTriggerExit2D(Collider2D collision)
        {
            if (collision.tag == Tags.Player.ToString())
            {
                GetComponent<BoxCollider2D>().enabled = false;
            }
        }

        public void StartTutorial()
        {
            Sprite sprite = null;
            bool showHand = false;
            // These defaults apply to any type without its own case: skippable panel, no hand.
            bool skipable = true;
            Vector3 handPosition = Vector3.zero;

            switch (_tutorialType)
            {
                case TutorialType.Move:
                    showHand = true;
                    float tileSize = Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.TileSize;
                    // The hand is animated to the position four tiles up and two tiles to the right.
                    handPosition = transform.position + Vector3.up * 4 * tileSize + Vector3.right * 2 * tileSize;
                    skipable = false;
                    break;
                case TutorialType.DoorKey:
                    // Without a collected key the DoorKey tutorial shows the panel alone.
                    if (Manager<LevelManager>.Instance.CurrentActiveLevel.CollectedKeys.Count > 0)
                    {
                        // FindWithTag returns null when no object carries the tag, so a player
                        // object must exist here.
                        GameObject player = GameObject.FindWithTag(Tags.Player.ToString());
                        showHand = true;
                        handPosition = player.transform.position;
                        // The changed type stays on the component and is passed to the panel and
                        // hand; later calls fall through to the defaults.
                        _tutorialType = TutorialType.DoorKeyPickedUp;
                    }
                    break;
                case TutorialType.HighLight:
                    // Requires an object tagged ButtonWall; the hand points at its position.
                    GameObject buttonWall = GameObject.FindWithTag(Tags.ButtonWall.ToString());
                    showHand = true;
                    handPosition = buttonWall.transform.position;
                    break;
                case TutorialType.MoveBoxUndo:
                    GameObject moveBox = GameObject.FindWithTag(Tags.MoveBox.ToString());
                    showHand = true;
                    handPosition = moveBox.GetComponent<MoveBoxMechanic>().CurrentNewBoxPosition;
                    skipable = false;
                    break;
                case TutorialType.Zoom:
                    // A stored value of 1 means the player zoomed before, so movement is
                    // re-enabled and no panel is shown.
                    if (UserDataManager.PlayerHasZoomed == 1)
                    {
                        Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.Player.MoveIsNotAllowed = false;
                        return;
                    }
                    // The hand target stays Vector3.zero for this type.
                    showHand = true;
                    skipable = false;
                    break;
                case TutorialType.Battery:
                    break;
            }

            // The panel is opened before the hand, so both act on the popup shown here.
            ShowTutorialPanel(sprite, skipable);

            if (showHand)
            {
                ShowTutorialHand(handPosition);
            }
        }

        private void ShowTutorialBattery()
        {
            // Asks the Tutorial component on the tutorial popup to show its battery content.
            Manager<MenuManager>.Instance.GetPopUp(PopUpType.Tutorial).GetComponent<Tutorial>().ShowBattery();
        }

        private void ShowTutorialHand(Vector3 MoveToPosition)
        {
            Manager<MenuManager>.Instance.GetPopUp(PopUpType.Tutorial).GetComponent<Tutorial>().EnableHandAnimation(MoveToPosition, _tutorialType);
        }

        private void ShowTutorialPanel(Sprite sprite, bool skipable)
        {
            // The popup is shown first, then its Tutorial component receives the sprite, type and
            // skip flag to start its animation.
            Manager<MenuManager>.Instance.ShowPopUp(PopUpType.Tutorial, true);
            Manager<MenuManager>.Instance.GetPopUp(PopUpType.Tutorial).GetComponent<Tutorial>().StartAnimationClippy(sprite, _tutorialType, skipable);
        }
    }
}

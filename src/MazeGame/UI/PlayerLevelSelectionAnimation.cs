/*
 * Animates the player avatar on the level selection map. Each Move method builds world positions
 * from level buttons, their reward pickup children, extra waypoint objects and bonus buttons, then
 * tweens the transform through them with DOTween. While a move runs, the avatar is swapped for a
 * teleporting visual, the screen's scroll rect is locked and PlayerIsMoving is set. The tween's
 * completion plays an arrival sound, updates CurrentPlayerPositionButton, unlocks and scrolls to
 * the target. Paths whose ends lie more than a screen height apart are shortened and the avatar
 * jumps ahead. Between moves Update counts down to eye blinks, and trigger contacts collect map
 * rewards.
 */
using System.Collections.Generic;
using DG.Tweening;
using General.Util;
using MazeGame.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace MazeGame.UI
{
    public class PlayerLevelSelectionAnimation : MonoBehaviour
    {
        #region CONST

        /// <summary>
        /// Seconds until the next blink, set after each blink that Update triggers.
        /// </summary>
        private const float TIME_PER_BLINK = 8.0f;

        #endregion

        #region SERIALIZED FIELDS

        /// <summary>
        /// Screen that owns the level buttons; it supplies the movement speed, child lookups,
        /// scroll-rect locking and the position state this class writes.
        /// </summary>
        [SerializeField] private LevelSelectionScreen _levelSelectionScreen;
        /// <summary>
        /// Shown in place of _playerObj while a move tween runs, and tinted with the current skin
        /// colour.
        /// </summary>
        [SerializeField] private GameObject           _playerTransporting;
        [SerializeField] private GameObject           _playerObj;

        /// <summary>
        /// Bounds for the random wait BlinkEye sets; Random.Range on floats can return either
        /// bound.
        /// </summary>
        [SerializeField] private float _minWaitTimeEyeBlink = 1.0f;
        [SerializeField] private float _maxWaitTimeEyeBlink = 3.0f;

        [Header("Eye settings")]
        [SerializeField] private GameObject _pupil;
        
        /// <summary>
        /// When the pupil's Image shows this sprite, a blink reopens the pupil to a Y scale of 2.5
        /// rather than 1.
        /// </summary>
        [SerializeField] private Sprite _playPupil;

        #endregion

        #region PRIVATE FIELDS

        /// <summary>
        /// Starts at TIME_PER_BLINK, though the first BlinkEye call in Start replaces it with a
        /// random wait.
        /// </summary>
        private float   _currentBlinkTimer = TIME_PER_BLINK;
        private float   _currentBoredTimer;
        /// <summary>
        /// Scale captured in Start; JumpPlayerStartPlay restores it before punching so repeated
        /// punches do not build on each other.
        /// </summary>
        private Vector3 _startScale;

        #endregion

        #region UNITY METHODS

        private void Start()
        {
            _startScale = transform.localScale;
            // Blinks at once, which leaves a random wait between the two serialized bounds before
            // the next blink.
            BlinkEye();
        }

        private void Update()
        {
            _currentBlinkTimer -= Time.deltaTime;
            // The reset comes after BlinkEye, so every later wait is TIME_PER_BLINK seconds and
            // not the random value BlinkEye just stored.
            if (_currentBlinkTimer <= 0.0f)
            {
                BlinkEye();
                _currentBlinkTimer = TIME_PER_BLINK;
            }
        }

        #endregion

        #region OWN METHODS

        /// <summary>
        /// Shrinks the avatar to zero with a zero-length tween, places it at posToGo, grows it to
        /// 2.5 over 0.8 s and then settles it at 1.5 over 0.6 s, 1.4 s in all.
        /// </summary>
        public void BackInLevelAnimation(Vector3 posToGo)
        {
            transform.DOScale(Vector3.zero, 0.0f);
            // As the last sibling, the avatar draws above the other children of the same parent in
            // the UI.
            transform.SetAsLastSibling();
            transform.position = posToGo;
            transform.DOScale(new Vector3(2.5f, 2.5f, 2.5f), 0.8f).OnComplete(() =>
            {
                transform.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 0.6f);
            });
        }

        /// <summary>
        /// Walks in a straight line from the current spot to buttons[0], so the list needs at least
        /// one entry.
        /// </summary>
        public void MoveFromStart(List<GameObject> buttons)
        {
            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxLevelSelectMoveToLevel);
            // Removing before adding leaves ShowStartLevelPopup subscribed exactly once, however
            // many moves have been started.
            _levelSelectionScreen.OnFinishScrollRectFocusOnTargetLevelAnimation -= _levelSelectionScreen.ShowStartLevelPopup;
            _levelSelectionScreen.OnFinishScrollRectFocusOnTargetLevelAnimation += _levelSelectionScreen.ShowStartLevelPopup;
            
            GameObject targetLevelButton = buttons[0];
            // SetParent keeps the world position, so the avatar stays where it is but now follows
            // the target button's transform.
            transform.SetParent(targetLevelButton.transform);
            ShowTeleportingAnimationAndHideZalteVik();
            LockInteraction();
            // playerMovementSpeed multiplies distance, so it acts as seconds per unit: 400 units
            // at 0.002 gives 0.8 s.
            float duration =
                    Vector2.Distance(transform.position, targetLevelButton.transform.position) *
                    _levelSelectionScreen.playerMovementSpeed;

            // Keeps the avatar's own z so only x and y change.
            Vector3 final =
                    new Vector3(targetLevelButton.transform.position.x, targetLevelButton.transform.position.y,
                                transform.position.z);
            transform.DOMove(final, duration).OnComplete(() =>
            {
                Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxLevelSelectionArriveAtLevel);
                _levelSelectionScreen.CurrentPlayerPositionButton = buttons[0];
                DisableTeleportingAnimationAndShowZalteVik();
                UnlockInteraction();
                // Centres the scroll view on the reached button once the avatar has arrived.
                _levelSelectionScreen.AnimateScrollRectVerticalPositionToTargetLevel(targetLevelButton.GetComponent<RectTransform>(), true);
            });
        }

        /// <summary>
        ///     This moves the player from level to level
        /// </summary>
        /// <param name="buttons">All buttons</param>
        /// <param name="indexToGo">From this index, we are going to the other parent</param>
        /// <param name="indexNow">From this index, we started our move</param>
        public void MoveToNormalLevel(int indexToGo, int indexNow, List<GameObject> buttons)
        {
            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxLevelSelectMoveToLevel);
            _levelSelectionScreen.OnFinishScrollRectFocusOnTargetLevelAnimation -= _levelSelectionScreen.ShowStartLevelPopup;
            _levelSelectionScreen.OnFinishScrollRectFocusOnTargetLevelAnimation += _levelSelectionScreen.ShowStartLevelPopup;
            
            GameObject targetLevelButton = buttons[indexToGo];

            // Only a forward move (higher index) reparents here; a backward move stays under the
            // current parent transform.
            if (indexToGo > indexNow)
            {
                transform.SetParent(targetLevelButton.transform);
            }

            // Returns 2 × |indexNow − indexToGo| points, ending on the target button.
            Vector3[] wayPoints = GetWayPointsNormalLevel(indexToGo, indexNow, buttons);
            ShowTeleportingAnimationAndHideZalteVik();
            LockInteraction();
            
            if (wayPoints.Length >= 13 &&
                Vector2.Distance(buttons[indexNow].transform.position, targetLevelButton.transform.position) > Screen.height)
            {
                // Paths longer than a screen are cut to their last 12 points and the avatar jumps
                // to the point just before them. This needs at least 13 waypoints, so shorter
                // paths are played whole.
                transform.position = wayPoints[wayPoints.Length - 13];
                Vector3[] temp = wayPoints;
                wayPoints = new Vector3[12];
                int counter = 0;
                // With 20 waypoints the avatar is placed on wayPoints[7] and this loop copies
                // indexes 8 to 19.
                for (int i = temp.Length - 12; i < temp.Length; i++)
                {
                    wayPoints[counter] = temp[i];
                    counter++;
                }
            }


            
            // The summed length includes the leg from the current position to the first waypoint,
            // so after a jump the time is shorter too.
            float duration = CalculateDistanceOfPath(wayPoints) * _levelSelectionScreen.playerMovementSpeed;
            // CatmullRom curves through every waypoint, resolution 10 sets how finely each segment
            // is sampled, and the linear ease keeps the pace even.
            transform.DOPath(wayPoints, duration, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.Linear)
                     .OnComplete(() =>
                     {
                         Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxLevelSelectionArriveAtLevel);
                         _levelSelectionScreen.CurrentPlayerPositionButton = targetLevelButton;
                         DisableTeleportingAnimationAndShowZalteVik();
                         UnlockInteraction();
                         _levelSelectionScreen.AnimateScrollRectVerticalPositionToTargetLevel(targetLevelButton.GetComponent<RectTransform>(), true);
                     });
        }

        /// <summary>
        ///     This method is for moving from level to the bonus, indexToGo must be the same as the for the normal level
        ///     indexNow is the level from which we started off
        ///     indexToGoBonus where to go from that level
        /// </summary>
        public void MoveToBonusLevelFromLevel(int indexToGo, int indexNow, List<GameObject> buttons, int indexToGoBonus)
        {
            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxLevelSelectMoveToLevel);
            _levelSelectionScreen.OnFinishScrollRectFocusOnTargetLevelAnimation -= _levelSelectionScreen.ShowStartLevelPopup;
            _levelSelectionScreen.OnFinishScrollRectFocusOnTargetLevelAnimation += _levelSelectionScreen.ShowStartLevelPopup;
            // Records the direction for GetIndexOfFirstLevelButtonOutOfScreen: a higher target
            // index counts as moving down the map.
            bool movingDown = false;
            if (indexToGo > indexNow)
            {
                transform.SetParent(buttons[indexToGo].transform);
                movingDown = true;
            }

            // First collect the extra waypoints that we need to pass through.
            GameObject        targetLevelButton = buttons[indexToGo];

            // Extra waypoints under the target level button, in the order GetItemsFromParent
            // returns them; they bridge from the level to its bonus buttons.
            List<GameObject> wayPointsObjects = _levelSelectionScreen.GetItemsFromParent("LsExtraWaypoints", targetLevelButton);
            Vector3[]        parentWayPoints    = new Vector3[wayPointsObjects.Count];

            for (int i = 0; i < parentWayPoints.Length; i++)
            {
                parentWayPoints[i] = wayPointsObjects[i].transform.position;
            }

            // Now collect the bonus waypoints that we need to pass through.
            List<GameObject> bonusLevels  = _levelSelectionScreen.GetItemsFromParent("LsBonusBtn", targetLevelButton);
            // Every bonus button up to and including the target is visited: indexToGoBonus 2 takes
            // bonus buttons 0, 1 and 2, so bonusLevels must hold at least that many.
            Vector3[]        bonusWayPoints = new Vector3[indexToGoBonus + 1];
            for (int i = 0; i < bonusWayPoints.Length; i++)
            {
                bonusWayPoints[i] = bonusLevels[i].transform.position;
            }

            // Get the waypoints for normal level, so the player can travel to the correct level first.
            Vector3[] normalLevelWayPoints = GetWayPointsNormalLevel(indexToGo, indexNow, buttons);

            // When the start level and the target bonus are more than a screen height apart, the
            // normal-level leg starts at the waypoint GetIndexOfFirstLevelButtonOutOfScreen picks,
            // and the avatar is placed there first.
            if (Vector2.Distance(buttons[indexNow].transform.position, bonusLevels[indexToGoBonus].transform.position) > Screen.height)
            {
                int index = GetIndexOfFirstLevelButtonOutOfScreen(normalLevelWayPoints, movingDown);
                transform.position = normalLevelWayPoints[index];
                Vector3[] temp = normalLevelWayPoints;
                // Example: 10 waypoints and index 3 keep waypoints 3 to 9, seven points.
                normalLevelWayPoints = new Vector3[temp.Length - index];
                int counter = 0;
                for (int i = index; i < temp.Length; i++)
                {
                    normalLevelWayPoints[counter] = temp[i];
                    counter++;
                }
            }

            LockInteraction();
            ShowTeleportingAnimationAndHideZalteVik();

            // Path order is the normal-level leg, then the extra waypoints, then the bonus
            // buttons.
            Vector3[] totalWayPoints = new Vector3[normalLevelWayPoints.Length + bonusWayPoints.Length + parentWayPoints.Length];
            normalLevelWayPoints.CopyTo(totalWayPoints, 0);
            parentWayPoints.CopyTo(totalWayPoints,      normalLevelWayPoints.Length);
            bonusWayPoints.CopyTo(totalWayPoints,       normalLevelWayPoints.Length + parentWayPoints.Length);

            float duration = CalculateDistanceOfPath(totalWayPoints) * _levelSelectionScreen.playerMovementSpeed;
            transform.DOPath(totalWayPoints, duration, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.Linear)
                     .OnComplete(() =>
                     {
                         Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxLevelSelectionArriveAtLevel);
                         // The bonus button, not the level button, becomes the current position.
                         _levelSelectionScreen.CurrentPlayerPositionButton = bonusLevels[indexToGoBonus];
                         DisableTeleportingAnimationAndShowZalteVik();
                         UnlockInteraction();
                         _levelSelectionScreen.AnimateScrollRectVerticalPositionToTargetLevel(bonusLevels[indexToGoBonus].GetComponent<RectTransform>(), true);
                     });
        }
        
        /// <summary>
        /// Checks only odd indexes, which hold level button positions in any
        /// GetWayPointsNormalLevel result. It returns two below the first one whose screen y passes
        /// the test for the direction: below the top edge when moving down, above the bottom edge
        /// when moving up. Example: if index 5 matches first, 3 is returned; a match at index 1
        /// gives -1, clamped to 0. With no match it returns the last index, and an empty array
        /// gives -1.
        /// </summary>
        private int GetIndexOfFirstLevelButtonOutOfScreen(Vector3[] waypoints, bool movingDown)
        {
            for (int i = 0; i < waypoints.Length; i++)
            {
                // We can only check the level buttons so we only care for uneven items on the array.
                if (i % 2 == 1)
                {
                    Vector3 current = waypoints[i];
                    // Camera.main projects the world position to pixel coordinates, which are
                    // compared against 0 and Screen.height.
                    Vector2 screenPos =  Camera.main.WorldToScreenPoint(current);
                    if (movingDown)
                    {
                        if (screenPos.y < Screen.height)
                        {
                            return Mathf.Clamp(i - 2, 0, waypoints.Length);
                        }
                    }
                    else
                    {
                        if (screenPos.y > 0)
                        {
                            return Mathf.Clamp(i - 2, 0, waypoints.Length);
                        }
                    }
                }
            }

            return waypoints.Length - 1;
        }

        /// <summary>
        ///     This moves the player from the bonus level in the level
        /// </summary>
        /// <param name="indexParent">parent index</param>
        /// <param name="indexToGo">index where we are going from the parent</param>
        /// <param name="buttons">All level buttons</param>
        /// <param name="indexCurrentBonus">The bonus level we are leaving from</param>
        public void MoveBonusTowardsLevel(int indexParent, int indexToGo, List<GameObject> buttons, int indexCurrentBonus)
        {
            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxLevelSelectMoveToLevel);
            _levelSelectionScreen.OnFinishScrollRectFocusOnTargetLevelAnimation -= _levelSelectionScreen.ShowStartLevelPopup;
            _levelSelectionScreen.OnFinishScrollRectFocusOnTargetLevelAnimation += _levelSelectionScreen.ShowStartLevelPopup;
            
            // A forward move reparents to the target level; otherwise the avatar goes under the
            // parent level whose bonus branch it is leaving.
            if (indexToGo > indexParent)
            {
                transform.SetParent(buttons[indexToGo].transform);
            }
            else
            {
                transform.SetParent(buttons[indexParent].transform);
            }

            List<GameObject>      bonusButtons   = _levelSelectionScreen.GetItemsFromParent("LsBonusBtn", buttons[indexParent]);
            // Stored as the first point of the full return path built further down.
            Vector2               firstBonusButtonPos = bonusButtons[0].transform.position;
            bool                  hasToMove      = false;
            // First lets get the waypoints for going back to the level
            Vector3[] waypointsForLevel = GetWayPointsNormalLevel(indexToGo, indexParent, buttons);
            // One slot longer than the level waypoints, so the parent level button's position can
            // lead the path.
            Vector3[] levelPath         = new Vector3[waypointsForLevel.Length + 1];
            levelPath[0] = buttons[indexParent].transform.position;
            waypointsForLevel.CopyTo(levelPath, 1);

            // Check if the target level is more than 1 screen away
            if (Vector2.Distance(buttons[indexToGo].transform.position, bonusButtons[indexCurrentBonus - 1].transform.position) >
                Screen.height)
            {
                // Reached when the target level and bonus button indexCurrentBonus − 1 are more
                // than a screen height apart, so indexCurrentBonus must be at least 1; the bonus
                // leg is then skipped.
                hasToMove = true;
                if (levelPath.Length < 13)
                {
                    // A path under 13 points cannot be cut to 12 plus a jump point, so the plain
                    // level-to-level move runs instead, and the return stops a second tween from
                    // starting here.
                    MoveToNormalLevel(indexToGo, indexParent, buttons);

                    return;
                }
                else
                {
                    // Example: 15 points put the avatar on levelPath[2] and keep points 3 to 14.
                    transform.position = levelPath[levelPath.Length - 13];
                    Vector3[] temp = levelPath;
                    levelPath = new Vector3[12];

                    int counter = 0;
                    for (int i = temp.Length - 12; i < temp.Length; i++)
                    {
                        levelPath[counter] = temp[i];
                        counter++;
                    }
                }
            }

            // Extra waypoints under the parent level, which the loop below reads back to front.
            List<GameObject> wayPointObjects = _levelSelectionScreen.GetItemsFromParent("LsExtraWaypoints", buttons[indexParent]);
            int              bonusWaypointIndex = 0;
            Vector3[]        bonusWaypoints  = new Vector3[wayPointObjects.Count];

            // Waypoints are not in line, so we have to reverse the order (bottom to top)
            for (int i = wayPointObjects.Count - 1; i >= 0; i--)
            {
                bonusWaypoints[bonusWaypointIndex] = wayPointObjects[i].transform.position;
                bonusWaypointIndex++;
            }

            ShowTeleportingAnimationAndHideZalteVik();
            LockInteraction();
            // After a long-distance cut, only the shortened level leg is played.
            if (hasToMove)
            {
                float levelPathDuration = CalculateDistanceOfPath(levelPath) * _levelSelectionScreen.playerMovementSpeed;
                transform.DOPath(levelPath, levelPathDuration, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.Linear)
                         .OnComplete(() =>
                         {
                             Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxLevelSelectionArriveAtLevel);
                             _levelSelectionScreen.CurrentPlayerPositionButton = buttons[indexToGo];
                             DisableTeleportingAnimationAndShowZalteVik();
                             UnlockInteraction();
                             _levelSelectionScreen.AnimateScrollRectVerticalPositionToTargetLevel(buttons[indexToGo].GetComponent<RectTransform>(), true);
                         });
            }
            else
            {
                // The extra slot holds firstBonusButtonPos, the first bonus button, which starts
                // the walk back along the reversed extra waypoints.
                Vector3[] totalPath = new Vector3[bonusWaypoints.Length + levelPath.Length + 1];
                //Path 1, from top level towards parent level
                totalPath[0] = firstBonusButtonPos;
                bonusWaypoints.CopyTo(totalPath, 1);

                //Path 2, from parent level towards the new level
                levelPath.CopyTo(totalPath, bonusWaypoints.Length + 1);

                // The duration counts from the avatar's current position to firstBonusButtonPos
                // and then along the whole path.
                float totalDur = CalculateDistanceOfPath(totalPath) * _levelSelectionScreen.playerMovementSpeed;
                transform.DOPath(totalPath, totalDur, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.Linear)
                         .OnComplete(() =>
                         {
                             Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxLevelSelectionArriveAtLevel);
                             _levelSelectionScreen.CurrentPlayerPositionButton = buttons[indexToGo];
                             DisableTeleportingAnimationAndShowZalteVik();
                             UnlockInteraction();
                             _levelSelectionScreen.AnimateScrollRectVerticalPositionToTargetLevel(buttons[indexToGo].GetComponent<RectTransform>(), true);
                         });
            }
        }

        /// <summary>
        /// Collects what the moving avatar touches on the map. Each tag is tested in turn and the
        /// first match returns; battery and coin share LevelSelectionRewardPickup, while the
        /// divider uses its own component.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.CompareTag("UIBattery"))
            {
                other.GetComponent<LevelSelectionRewardPickup>().CollectReward();

                return;
            }

            if (other.CompareTag("UICoin"))
            {
                other.GetComponent<LevelSelectionRewardPickup>().CollectReward();
                
                return;
            }

            if (other.CompareTag("UIRegionDivider"))
            {
                other.GetComponent<LevelSelectionRegionDivider>().CollectReward();
            }
        }

        /// <summary>
        ///     This method moves the player from one bonus level to another bonus level of the same parent level.
        /// </summary>
        /// <param name="indexNow">Index of the bonus level we start from</param>
        /// <param name="indexToGoBonus">Index of the bonus level we are going to</param>
        /// <param name="parent">The parent level button</param>
        public void MoveBonusToBonus(int indexNow, int indexToGoBonus, GameObject parent)
        {
            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxLevelSelectMoveToLevel);
            _levelSelectionScreen.OnFinishScrollRectFocusOnTargetLevelAnimation -= _levelSelectionScreen.ShowStartLevelPopup;
            _levelSelectionScreen.OnFinishScrollRectFocusOnTargetLevelAnimation += _levelSelectionScreen.ShowStartLevelPopup;
            
            List<GameObject> bonusLevelButtons = _levelSelectionScreen.GetItemsFromParent("LsBonusBtn", parent);
            GameObject       targetButton      = bonusLevelButtons[indexToGoBonus];
            // Reparents to the parent level and moves last in sibling order, so the avatar draws
            // above that level's bonus buttons.
            transform.SetParent(parent.transform);
            transform.SetAsLastSibling();
            Vector3 final = targetButton.transform.position;
            LockInteraction();
            ShowTeleportingAnimationAndHideZalteVik();
            // The duration is measured from the start bonus button's position, not from the
            // avatar's own.
            float duration = Vector2.Distance(bonusLevelButtons[indexNow].transform.position,
                                              final) *
                             _levelSelectionScreen.playerMovementSpeed;
            transform.DOMove(final, duration).OnComplete(() =>
            {
                Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxLevelSelectionArriveAtLevel);
                // The parent level button, not the target bonus button, becomes the current
                // position, while the scroll still centres on the bonus button.
                _levelSelectionScreen.CurrentPlayerPositionButton = parent;
                UnlockInteraction();
                DisableTeleportingAnimationAndShowZalteVik();
                _levelSelectionScreen.AnimateScrollRectVerticalPositionToTargetLevel(targetButton.GetComponent<RectTransform>(), true);
            });
        }

        /// <summary>
        /// Grows to 2.5 over 0.8 s, shrinks to zero over 0.6 s, and only then calls LoadLevel with
        /// -1 as its third argument, 1.4 s after the call.
        /// </summary>
        public void SelectLevel(int levelToLoad, int bonusLevel)
        {
            transform.DOScale(new Vector3(2.5f, 2.5f, 2.5f), 0.8f).OnComplete(() =>
            {
                transform.DOScale(new Vector3(0.0f, 0.0f, 0.0f), 0.6f).OnComplete(() =>
                {
                    _levelSelectionScreen.LoadLevel(levelToLoad, bonusLevel, -1);
                });
            });
        }

        public void JumpPlayerStartPlay()
        {
            // DOKill stops any running tween on this transform, so it cannot fight the reset scale
            // or the punch.
            transform.DOKill();
            transform.localScale = _startScale;
            // Punches by half the start scale over 0.75 s, with vibrato and elasticity both 0.
            transform.DOPunchScale(transform.localScale * 0.5f, 0.75f, 0, 0).SetEase(Ease.InOutBack);
        }

        #region PRIVATE METHODS

        private void ShowTeleportingAnimationAndHideZalteVik()
        {
            _playerObj.SetActive(false);
            _playerTransporting.SetActive(true);
            // "#" is prepended to BaseColor so TryParseHtmlString reads it as a hex HTML colour.
            ColorUtility.TryParseHtmlString("#" + Manager<SkinManager>.Instance.GetCurrentSkin().Skin.BaseColor,
                                            out Color color);
            // Only the Image on the first child of the teleporting object is tinted.
            _playerTransporting.transform.GetChild(0).GetComponent<Image>().color = color;
            // PlayerIsMoving stays true until a move's completion callback calls
            // DisableTeleportingAnimationAndShowZalteVik.
            _levelSelectionScreen.PlayerIsMoving                                  = true;
        }

        private void DisableTeleportingAnimationAndShowZalteVik()
        {
            _playerObj.SetActive(true);
            _playerTransporting.SetActive(false);
            _levelSelectionScreen.PlayerIsMoving = false;
            // Takes this avatar out of MenuManager's list of animating level selection items.
            Manager<MenuManager>.Instance.AnimatingLevelSelectionItems.Remove(gameObject);
        }

        private void LockInteraction()
        {
            _levelSelectionScreen.LockScrollRect();
        }

        private void UnlockInteraction()
        {
            _levelSelectionScreen.UnLockScrollRect();
        }

        private void BlinkEye()
        {
            // The wait set here holds unless the caller overwrites it, as Update does.
            _currentBlinkTimer = Random.Range(_minWaitTimeEyeBlink, _maxWaitTimeEyeBlink);
            // The blink sound plays only while no popup is open; the animation runs either way.
            if (Manager<MenuManager>.Instance.GetCurrentPopUp() == null)
            {
                Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxPlayerBlink);
            }

            // Squashes the pupil to a Y scale of 0.02 over 0.1 s, then reopens it over another 0.1
            // s.
            _pupil.transform.DOScaleY(0.02f, 0.1f).SetEase(Ease.InFlash).OnComplete(() =>
            {
                if (_pupil.GetComponent<Image>().sprite == _playPupil)
                {
                    _pupil.transform.DOScaleY(2.5f, 0.1f).SetEase(Ease.OutFlash);
                }
                else
                {
                    _pupil.transform.DOScaleY(1f, 0.1f).SetEase(Ease.OutFlash);
                }
            });
        }

        /// <summary>
        ///     Collects the waypoints between the current level and the target level
        /// </summary>
        private Vector3[] GetWayPointsNormalLevel(int indexToGo, int indexNow, List<GameObject> buttons)
        {
            // Two points for each level stepped over, a button and its pnlRewardPickupItem child;
            // equal indexes give an empty array.
            int       difLevels = indexNow - indexToGo;
            Vector3[] waypoints = new Vector3[Mathf.Abs(difLevels * 2)];

            int count = 0;
            // Forward, for example from indexNow 2 to indexToGo 5: pickup 2, button 3, pickup 3,
            // button 4, pickup 4, button 5, six points from the current level's pickup to the
            // target button.
            if (difLevels < 0)
            {
                for (int i = indexNow; i <= indexToGo; i++)
                {
                    if (i == indexNow)
                    {
                        waypoints[count] = Utility.GetChildWithName("pnlRewardPickupItem", buttons[i]).transform.position;
                        count++;
                    }
                    else if (i == indexToGo)
                    {
                        waypoints[count] = buttons[i].transform.position;
                        count++;
                    }
                    else
                    {
                        waypoints[count] = buttons[i].transform.position;
                        count++;
                        waypoints[count] = Utility.GetChildWithName("pnlRewardPickupItem", buttons[i]).transform.position;
                        count++;
                    }
                }
            }
            else
            {
                // Backward, for example from 5 to 3: pickup 4, button 4, pickup 3, button 3. The
                // current level adds nothing, and each level's pickup comes before its button.
                for (int i = indexNow - 1; i >= indexToGo; i--)
                {
                    waypoints[count] = Utility.GetChildWithName("pnlRewardPickupItem", buttons[i]).transform.position;
                    count++;
                    waypoints[count] = buttons[i].transform.position;
                    count++;
                }
            }

            return waypoints;
        }

        /// <summary>
        ///     Calculates the distance between the waypoints in a path
        /// </summary>
        private float CalculateDistanceOfPath(Vector3[] path)
        {
            // Adds the gap from the avatar's current position to path[0] and then each consecutive
            // gap, using Vector2.Distance so z is ignored. From (0,0), the path (3,4),(3,10) gives
            // 5 + 6 = 11, and an empty path gives 0.
            float distance = 0.0f;
            for (int i = 0; i < path.Length; i++)
            {
                if (i == 0)
                {
                    distance += Vector2.Distance(path[0], transform.position);
                }
                else
                {
                    distance += Vector2.Distance(path[i - 1], path[i]);
                }
            }

            return distance;
        }
        #endregion

        #endregion
    }
}

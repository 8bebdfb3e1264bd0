/*
 * Extends the level button for normal levels with three features: a slow drift around the button's
 * start position, friend panels spawned as children, and the path animation that leads to the
 * first bonus button. Friend events are subscribed in Awake and removed in OnDestroy. Start caches
 * the drift centre and radius and starts the drift; OnEnable restarts it on later enables, and
 * OnDisable kills it. AnimatePathToFirstBonusLevelButton blocks input, grows a masked line in two
 * steps, unlocks the bonus button, then re-enables input after 0.5 s.
 */
using System.Collections.Generic;
using DG.Tweening;
using General.Util;
using MazeGame.Managers;
using UnityEngine;

namespace MazeGame.UI
{
    public class LevelSelectionNormalLevelButton : LevelSelectionLevelButton
    {
        /// <summary>
        /// Friend panels currently shown on this button; entries are matched by Friend.Id.
        /// </summary>
        private List<LevelSelectionFacebookFriendPanel> _currentFacebookFriends = new List<LevelSelectionFacebookFriendPanel>();
        private RectTransform _myRecttransform;
        /// <summary>
        /// The drift alternates between this local position and a random point at most
        /// _maxFloatOffset away on each axis.
        /// </summary>
        private Vector3 _localStartLocation;
        private float _maxFloatOffset;
        /// <summary>
        /// Unity calls OnEnable before Start on the first enable, so this flag keeps OnEnable from
        /// starting the drift before _myRecttransform and the drift values exist.
        /// </summary>
        private bool isInstantiated;

        private void Awake()
        {
            // Subscribed in Awake and unsubscribed in OnDestroy.
            Manager<FacebookManager>.Instance.OnFacebookFriendUpdateEvent += UpdateFacebookFriend;
            Manager<FacebookManager>.Instance.OnFacebookLoggedInEvent += ToggleFacebookLogIn;
            Manager<FacebookManager>.Instance.OnFacebookFriendDeleteEvent += DeleteFacebookFriend;
        }

        private void OnDestroy()
        {
            Manager<FacebookManager>.Instance.OnFacebookFriendUpdateEvent -= UpdateFacebookFriend;
            Manager<FacebookManager>.Instance.OnFacebookLoggedInEvent -= ToggleFacebookLogIn;
            Manager<FacebookManager>.Instance.OnFacebookFriendDeleteEvent -= DeleteFacebookFriend;
        }

        ///<summary>
        /// Start is used to initilize data.
        /// </summary>
        private void Start()
        {
            _myRecttransform = GetComponent<RectTransform>();

            _localStartLocation = _myRecttransform.localPosition;

            Vector3[] corners = new Vector3[4];
            _myRecttransform.GetWorldCorners(corners);

            // Corners 0 and 1 are the bottom-left and top-left corners in world space, so this is
            // the button's height. One eighth of it becomes the drift radius; for example, a
            // height of 160 gives 20 before conversion to reference units.
            _maxFloatOffset = corners[1].y - corners[0].y;
            _maxFloatOffset = _maxFloatOffset / 8;
            _maxFloatOffset = Utility.ConvertToReferenceHeight(_maxFloatOffset);

            FloatTowardsNewPoint();
            isInstantiated = true;
        }

        ///<summary>
        /// Updates the facebook friends visible on this button.
        /// </summary>
        private void ToggleFacebookLogIn(bool loggedIn)
        {
            // On logout, every panel is destroyed and the list is replaced with an empty one; a
            // login (true) changes nothing here.
            if (!loggedIn)
            {
                foreach (LevelSelectionFacebookFriendPanel facebookFriend in _currentFacebookFriends)
                {
                    Debug.Log(this.LevelNr + " destroys: " + facebookFriend.Friend.Name);
                    if (facebookFriend != null)
                    {
                        Destroy(facebookFriend.gameObject);
                    }
                }
                _currentFacebookFriends = new List<LevelSelectionFacebookFriendPanel>();
            }
        }

        ///<summary>
        /// Updates the facebook friends visible on this button.
        /// </summary>
        public void UpdateFacebookFriend(FacebookPerson friend)
        {
            // When the friend is now on another level, their panel here is removed. When the
            // friend is on this level, a new panel is created and any older panel with the same Id
            // is removed, so a repeated update replaces rather than duplicates. The search runs
            // before CreateFriend adds the new panel, so the new one is never the one destroyed.
            LevelSelectionFacebookFriendPanel facebookPersonToDestroy = null;

            //Deletes friend on this level button, if it exists
            foreach (LevelSelectionFacebookFriendPanel facebookPerson in _currentFacebookFriends)
            {
                if (facebookPerson.Friend.Id == friend.Id && this.LevelNr != friend.LevelNr)
                {
                    facebookPersonToDestroy = facebookPerson;

                }
            }

            //Spawn the friend on this button
            if (friend.LevelNr == this.LevelNr)
            {
                foreach (LevelSelectionFacebookFriendPanel facebookPerson in _currentFacebookFriends)
                {
                    if (facebookPerson.Friend.Id == friend.Id)
                    {
                        facebookPersonToDestroy = facebookPerson;
                    }
                }

                CreateFriend(friend);
            }

            // Only the last matching panel is removed in one call.
            if (facebookPersonToDestroy != null)
            {
                _currentFacebookFriends.Remove(facebookPersonToDestroy);
                Destroy(facebookPersonToDestroy.gameObject);
            }
        }

        /// <summary>
        /// Removes the last panel whose Friend.Id matches, whatever level the friend is on.
        /// </summary>
        public void DeleteFacebookFriend(FacebookPerson friend)
        {
            LevelSelectionFacebookFriendPanel facebookPersonToDestroy = null;

            foreach (LevelSelectionFacebookFriendPanel facebookPerson in _currentFacebookFriends)
            {
                if (facebookPerson.Friend.Id == friend.Id)
                {
                    facebookPersonToDestroy = facebookPerson;
                }
            }

            if (facebookPersonToDestroy != null)
            {
                _currentFacebookFriends.Remove(facebookPersonToDestroy);
                Destroy(facebookPersonToDestroy.gameObject);
            }
        }

        private void CreateFriend(FacebookPerson friend)
        {
            // The prefab is loaded from Resources on every call and must carry a
            // LevelSelectionFacebookFriendPanel. After parenting, its scale is reset to one and it
            // is centred on the button.
            GameObject facebookFriend = Instantiate(Resources.Load("Prefabs/MazeGamePrefabs/UI/LevelSelection/facebookFriend")) as GameObject;
            facebookFriend.transform.SetParent(this.transform);
            facebookFriend.transform.localScale = Vector3.one;
            facebookFriend.GetComponent<LevelSelectionFacebookFriendPanel>().SetInformation(friend);
            _currentFacebookFriends.Add(facebookFriend.GetComponent<LevelSelectionFacebookFriendPanel>());
            facebookFriend.transform.localPosition = Vector3.zero;
        }

        ///<summary>
        /// DoTween motion to move the button to a random nearby point and back again.
        /// </summary>
        private void FloatTowardsNewPoint()
        {
            // Running tweens on this rect are killed and completed first, so repeated calls from
            // Start and OnEnable do not stack moves.
            _myRecttransform.DOKill(true);
            // Each move ends by calling this method again, so the button moves out to a random
            // point and back to the start in turn until the tweens are killed.
            if (_myRecttransform.localPosition == _localStartLocation)
            {
                float y = Random.Range(_localStartLocation.y - _maxFloatOffset, _localStartLocation.y + _maxFloatOffset);
                float x = Random.Range(_localStartLocation.x - _maxFloatOffset, _localStartLocation.x + _maxFloatOffset);

                _myRecttransform.DOLocalMove(new Vector3(x, y, _myRecttransform.position.z), Random.Range(4, 5), false).SetDelay(Random.Range(0, 1)).SetEase(Ease.Linear).OnComplete(FloatTowardsNewPoint);
            }
            else
            {
                _myRecttransform.DOLocalMove(_localStartLocation, Random.Range(4, 5), false).SetEase(Ease.Linear).OnComplete(FloatTowardsNewPoint);
            }
        }

        ///<summary>
        /// Parent Class LevelSelectionLevelButton onEnable overidden.
        /// </summary>
        public override void OnEnable()
        {
            // The base call restarts the glow first; the drift then restarts only after Start has
            // cached its values.
            base.OnEnable();
            if (isInstantiated)
            {
                FloatTowardsNewPoint();
            }
        }

        ///<summary>
        /// Kills all dotween stuff.
        /// </summary>
        private void OnDisable()
        {
            // Stops the drift; OnEnable starts it again.
            _myRecttransform.DOKill();
        }

        /// <summary>
        /// Shows the finished path to the bonus track at once, without animation. It needs a child
        /// named BonusBeginTrack(Clone): child 0 (the dotted path) is hidden, and child 1 (the
        /// mask) is shown. The mask width runs from the button's screen x to the right screen edge,
        /// and its height covers the vertical distance to the bonus button.
        /// </summary>
        public void EnablePathToFirstBonusLevelButton(GameObject firstBonusButton)
        {
            BonusLevelsAreUnlocked = true;
            GameObject bonusMainTrack = Utility.GetChildWithName("BonusBeginTrack(Clone)", gameObject);
            bonusMainTrack.transform.GetChild(0).gameObject.SetActive(false);
            var mask = bonusMainTrack.transform.GetChild(1).gameObject;
            mask.SetActive(true);

            float widthToGo = Utility.ConvertToReferenceHeight(Mathf.Abs(Screen.width - this.gameObject.transform.position.x));
            float heightToGo = Utility.ConvertToReferenceHeight(Mathf.Abs(firstBonusButton.transform.position.y - this.gameObject.transform.position.y));
            mask.GetComponent<RectTransform>().sizeDelta = new Vector2(widthToGo, heightToGo);
        }

        public void AnimatePathToFirstBonusLevelButton(float animationTime, GameObject firstBonusButton)
        {
            //Handle animation of unlock bonus level.
            Manager<MenuManager>.Instance.UserCanInteract = false;
            // The bonus button stays in the animating list until its own Unlock completion in
            // PlayUnlockAnimation removes it.
            Manager<MenuManager>.Instance.AnimatingLevelSelectionItems.Add(firstBonusButton);

            GameObject bonusMainTrack = Utility.GetChildWithName("BonusBeginTrack(Clone)", gameObject);

            GameObject maskDottedPath = bonusMainTrack.transform.GetChild(0).gameObject;
            var line = bonusMainTrack.transform.GetChild(1);
            line.gameObject.SetActive(true);

            // The first step grows only the width, to the horizontal distance between the two
            // buttons, and keeps the current height. Each step takes a third of animationTime, so
            // a 3 s call runs 1 s per step.
            float widthToGo = Utility.ConvertToReferenceHeight(Mathf.Abs(firstBonusButton.transform.position.x - this.transform.position.x));

            // These flags let each OnKill handler tell a kill from a normal finish. When a step is
            // killed early, its handler still hides the dotted path and unlocks the bonus button.
            bool task1Completed = false;
            bool task2Completed = false;
            RectTransform maskedLinePathRectTransform = line.GetComponent<RectTransform>();
            Vector2 newPathSize = new Vector2(widthToGo, maskedLinePathRectTransform.sizeDelta.y);
            maskedLinePathRectTransform.DOSizeDelta(newPathSize, animationTime / 3.0f).OnComplete(() => {
                task1Completed = true;
                // The second step widens the mask to the right screen edge and grows its height to
                // the bonus button's row, matching the final size used by
                // EnablePathToFirstBonusLevelButton.
                float width = Utility.ConvertToReferenceHeight(Mathf.Abs(this.transform.position.x - Screen.width));
                float height = Utility.ConvertToReferenceHeight(Mathf.Abs(this.transform.position.y - firstBonusButton.transform.position.y));
                Vector2 newPathSize1 = new Vector2(width, height);
                maskedLinePathRectTransform.DOSizeDelta(newPathSize1, animationTime / 3.0f).OnComplete(() => {
                    task2Completed = true;
                    maskDottedPath.SetActive(false);
                    // Input returns 0.5 s later, the same length as the bonus button's Unlock
                    // animation started on the next line.
                    StartCoroutine(WaitForEnableInteractions());
                    firstBonusButton.GetComponent<LevelSelectionBonusLevelButton>().Unlock(0.5f);
                }).OnKill(() => {
                    if (!task2Completed)
                    {
                        maskDottedPath.SetActive(false);
                        firstBonusButton.GetComponent<LevelSelectionBonusLevelButton>().Unlock(0.5f);
                    }
                });
            }).OnKill(() => {
                if (!task1Completed)
                {
                    maskDottedPath.SetActive(false);
                    firstBonusButton.GetComponent<LevelSelectionBonusLevelButton>().Unlock(0.5f);
                }
            });
        }

        /// <summary>
        /// Waits for 0.5 seconds to enable interacting with the Menu.
        /// </summary>
        private IEnumerator<WaitForSeconds> WaitForEnableInteractions()
        {
            yield return new WaitForSeconds(0.5f);
            Manager<MenuManager>.Instance.UserCanInteract = true;
        }
    }
}

namespace MazeGame.Core
{
    using System;
    using UnityEngine;
    using MazeGame.Managers;
    using System.Collections.Generic;
    using DG.Tweening;
    using UnityEngine.SocialPlatforms;

    /// <summary>
    /// The wall button type.
    /// </summary>
    public class WallButtonMechanic : WallPuzzleElementBaseMechanic, IInteractableInterface
    {
        #region PrivateConstants
        /// <summary>
        /// This value is declared but nothing in this class reads it.
        /// </summary>
        private const float HIGHLIGHTTIME = 2f;
        #endregion
        #region PrivateVariables
        [SerializeField] private LayerMask _playerLayer;
        [SerializeField] private Transform _directionPosition;
        [SerializeField] private Transform _maskSpriteTransform;
        #endregion
        #region PublicProperties
        /// <summary>
        /// Gets or sets the timer of the wall.
        /// </summary>
        public float TimerButton { get; set; }
        #endregion

        #region Private Variables
        /// <summary>
        /// Set only by Initialize, which must run before any interaction.
        /// </summary>
        private List<ILinkedMechanicInterface> _linkedObjects;
        #endregion

        #region Local Variables
        private float _startPositionXButton;

        private MazeGame.Managers.LevelManager _levelManager;
        private ActiveLevel _currentActiveLevel;

        private float _tileSize;
        private bool _isTimed;

        private float _startScaleYMask;

        private GameObject _hintBadge;
        private HintBadgeManager _hintBadgeManager;
        #endregion
        #region PublicMethods
        /// <summary>
        /// This will initialize all the necessary and specific values of the WallButtonMechanic.
        /// </summary>
        /// <param name="linkedObjects">The linked object that the wall needs to interact with.</param>
        /// <param name="timer">The time needed before the last door closes.</param>
        /// <param name="tileSize">The size of the tile.</param>
        /// <param name="isTimed">If the button is timed.</param>
        public void Initialize(List<ILinkedMechanicInterface> linkedObjects, float timer, float tileSize, bool isTimed)
        {
            this._tileSize = tileSize;
            this._isTimed = isTimed;

            this._linkedObjects = linkedObjects;
            this.TimerButton = timer;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// <see href="https://docs.unity3d.com/ScriptReference/MonoBehaviour.Start.html">Unity Doc of the Start</see>
        /// </summary>
        private void Start()
        {
            // The knob is child 0, and its resting local x is stored so every animation returns
            // the knob to that same spot.
            this._startPositionXButton = this.gameObject.transform.GetChild(0).transform.localPosition.x;

            if (_maskSpriteTransform != null)
            {
                // Child 1's child 0 is the timer mask, and its full height is kept so the timed
                // fill can grow back to it.
                _startScaleYMask = _maskSpriteTransform.localScale.y;
            }

            this._levelManager = Manager<LevelManager>.Instance;
            this._currentActiveLevel = this._levelManager.CurrentActiveLevel;
        }

        private bool IsPlayerNextToMe()
        {
            Vector2 _directionToPlayer = Vector2.zero;
            GameObject _player = this._levelManager.CurrentActiveLevel.Properties.Player.gameObject;
            // The direction comes from a marker transform, so only the side the button faces
            // counts.
            _directionToPlayer = (_directionPosition.position - this.transform.position).normalized;

            // The ray reaches half a tile, so it finds only a player standing right against the
            // button.
            RaycastHit2D _hit = Physics2D.Raycast((Vector2)this.transform.position, _directionToPlayer, _tileSize / 2, _playerLayer);

            if (_hit.collider != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks the distance from this object to another position.
        /// </summary>
        /// <param name="fromPosition">The other position.</param>
        /// <returns>The distance between both positions.</returns>
        public float Distance(Vector2 fromPosition)
        {
            return Vector2.Distance(this.transform.position, fromPosition);
        }

        /// <summary>
        /// This will execute the actual button action.
        /// </summary>
        /// <param name="fromPlayer">If the action comes from the player or not.</param>
        public void UseItem(bool fromPlayer)
        {
            if (fromPlayer)
            {
                InteractWithObject(fromPlayer);
            }
            else
            {
                // Without the player, the button works only when the player stands next to it.
                if (IsPlayerNextToMe())
                {
                    InteractWithObject(fromPlayer);
                }
            }
        }

        /// <summary>
        /// Spawns the prefab badge and the update the counter of the badges.
        /// </summary>
        private void SpawnBadge()
        {
            if (_currentActiveLevel.CurrentPlayMode != ActiveLevel.LevelPlayMode.Hint)
            {
                return;
            }
            // The level-wide counter rises before the badge is added, so badges are numbered from
            // the counter's value plus one.
            Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentHintBadgeNr++;


            // One badge object is made per button, and later presses add numbers to that same
            // manager.
            if (_hintBadge == null)
            {
                _hintBadge = Instantiate(Resources.Load("Prefabs/HintBadge")) as GameObject;
                _hintBadge.transform.rotation = this.transform.rotation;
                _hintBadge.transform.SetParent(this.transform);
                _hintBadge.transform.localPosition = Vector3.zero;
                // Using the y scale for both x and y keeps the badge uniform even when the button
                // is stretched.
                _hintBadge.transform.localScale = new Vector3(this.transform.localScale.y, this.transform.localScale.y, this.transform.localScale.z);

                _hintBadgeManager = _hintBadge.GetComponent<HintBadgeManager>();
                _hintBadgeManager.AddBadge(Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentHintBadgeNr, this.transform, true, SwipeDirection.NONE);

                return;
            }
            _hintBadgeManager.AddBadge(Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentHintBadgeNr, this.transform, true, SwipeDirection.NONE);
        }

        /// <summary>
        /// Interacts with the walls that are linked to the button.
        /// </summary>
        /// <param name="fromPlayer">If the interaction comes from the player or not.</param>
        public void InteractWithObject(bool fromPlayer)
        {
            if (fromPlayer)
            {
                SpawnBadge();
            }

            foreach (var item in _linkedObjects)
            {
                // A destroyed Unity object compares equal to null here and is skipped, so later
                // linked walls are still processed.
                if (item.Equals(null))
                {
                    continue;
                }

                // Stopping the knob tween first lets a new press cut short a running timer
                // animation.
                this.transform.GetChild(0).DOKill();

                if (this._isTimed)
                {
                    // Timed buttons pass false with the timer, while untimed buttons pass true
                    // with zero.
                    item.ExecuteMechanic(false, TimerButton);
                }
                else
                {
                    item.ExecuteMechanic(true, 0);
                }
            }

            if (this._isTimed)
            {
                AnimateButtonTimed();
            }
            else
            {
                AnimateButtonNonTimed();
            }
        }

        /// <summary>
        /// This method is to animate the activator button sprite. It will visually move the knob in the middle of the button.
        /// </summary>
        private void AnimateButtonTimed()
        {
            this.transform.GetChild(0).transform.DOComplete();
            // A zero duration snaps the knob 0.08 local units to the left straight away.
            this.transform.GetChild(0).DOLocalMoveX(this._startPositionXButton - 0.08f, 0);
            //Mask
            this.transform.GetChild(1).GetChild(0).transform.DOComplete();
            // The mask drops to zero height at once and then fills up over TimerButton seconds,
            // showing how much time is left.
            this.transform.GetChild(1).GetChild(0).DOScaleY(0, 0);
            //Mask
            this.transform.GetChild(1).GetChild(0).DOScaleY(this._startScaleYMask, TimerButton).SetEase(Ease.Linear);
            // The knob returns to rest over the same time as the mask, so both finish when the
            // timer runs out.
            this.transform.GetChild(0).DOLocalMoveX(this._startPositionXButton, this.TimerButton).SetEase(Ease.Linear);
        }

        /// <summary>
        /// This method is to animate the activator button sprite that is non timed. It will visually move the knob in the middle of the button.
        /// </summary>
        public void AnimateButtonNonTimed()
        {
            this.transform.GetChild(0).transform.DOComplete();
            this.transform.GetChild(0).DOLocalMoveX(this._startPositionXButton - 0.08f, 0);
            // Untimed presses always spring back in half a second.
            this.transform.GetChild(0).DOLocalMoveX(this._startPositionXButton, 0.5f).SetEase(Ease.Linear);
        }

        #endregion

    }
}

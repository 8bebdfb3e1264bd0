namespace MazeGame.Core
{
    using DG.Tweening;
    using MazeGame.Managers;
    using System.Collections.Generic;
    using UnityEngine;


    /// <summary>
    /// Wall switch
    /// </summary>
    public class WallSwitchMechanic : WallPuzzleElementBaseMechanic, IInteractableInterface
    {

        #region PrivateConstants
        private const float HIGHLIGHTTIME = 2f;
        /// <summary>
        /// The lever tilts this many degrees each way from upright.
        /// </summary>
        private const float LEVERANGLE = 17f;
        #endregion
        #region PrivateVariables
        [SerializeField] private LayerMask _playerLayer;
        [SerializeField] private Transform _directionPosition;
        #endregion

        #region Local Variables
        private MazeGame.Managers.LevelManager _levelManager;
        private List<ILinkedMechanicInterface> _linkedObjects;

        private Vector3 _leverDown;
        private Vector3 _leverUp;

        /// <summary>
        /// The lever starts in the up position, which Start applies to the sprite.
        /// </summary>
        private bool _switchIsUp = true;

        private Transform _lever;

        private Vector2 _clickPosition;

        private float _tileSize;
        #endregion

        private GameObject _hintBadge;
        private HintBadgeManager _hintBadgeManager;
        private ActiveLevel _currentActiveLevel;

        #region PublicMethods
        /// <summary>
        /// This will initialize all the necessary and specific values of the WallSwitchMechanic.
        /// </summary>
        /// <param name="linkedObjects">The linked object that the wall needs to interact with.</param>
        /// <param name="tileSize">The size of the tile.</param>
        public void Initialize(List<ILinkedMechanicInterface> linkedObjects, float tileSize)
        {
            this._tileSize = tileSize;
            this._linkedObjects = linkedObjects;
            this._leverDown = new Vector3(0, 0, -LEVERANGLE);
            this._leverUp = new Vector3(0, 0, LEVERANGLE);
            // The lever is child 0, so Initialize has to run before Start or Start fails.
            this._lever = this.transform.GetChild(0);
        }
        #endregion

        #region PrivateMethods

        #region UnityMethods
        /// <summary>
        /// <see href="https://docs.unity3d.com/ScriptReference/MonoBehaviour.Start.html">Unity Doc of the Start</see>
        /// </summary>
        private void Start()
        {
            this._levelManager = Manager<LevelManager>.Instance;
            this._currentActiveLevel = this._levelManager.CurrentActiveLevel;
            // The lever angle is reset on Start no matter how the prefab was saved.
            this._lever.localRotation = Quaternion.Euler(this._leverUp);
        }
        #endregion

        private bool IsPlayerNextToMe()
        {
            Vector2 _directionToPlayer = Vector2.zero;
            GameObject _player = this._levelManager.CurrentActiveLevel.Properties.Player.gameObject;
            _directionToPlayer = (_directionPosition.position - this.transform.position).normalized;

            // The ray reaches half a tile toward the marker, so only a player right next to the
            // lever counts.
            RaycastHit2D _hit = Physics2D.Raycast((Vector2)this.transform.position, _directionToPlayer, _tileSize / 2, _playerLayer);

            if (_hit.collider != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks the distance form this object to another object.
        /// </summary>
        /// <param name="fromPosition">The second objects position.</param>
        /// <returns>A float value of the distance between those items.</returns>
        public float Distance(Vector2 fromPosition)
        {
            return Vector2.Distance(this.transform.position, fromPosition);
        }

        /// <summary>
        /// This will execute the actual switch action.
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
            // This counter is shared by the whole level, so buttons and switches draw from one
            // sequence of numbers.
            _currentActiveLevel.CurrentHintBadgeNr++;

            if (_hintBadge == null)
            {
                // The badge is loaded from Resources and parented to the switch so it moves and
                // rotates with it.
                _hintBadge = Instantiate(Resources.Load("Prefabs/HintBadge")) as GameObject;
                _hintBadge.transform.rotation = this.transform.rotation;
                _hintBadge.transform.SetParent(this.transform);
                _hintBadge.transform.localPosition = Vector3.zero;
                _hintBadge.transform.localScale = new Vector3(this.transform.localScale.y, this.transform.localScale.y, this.transform.localScale.z);

                _hintBadgeManager = _hintBadge.GetComponent<HintBadgeManager>();
                _hintBadgeManager.AddBadge(Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentHintBadgeNr, this.transform, true, SwipeDirection.NONE);

                return;
            }

            _hintBadgeManager.AddBadge(Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentHintBadgeNr, this.transform, true, SwipeDirection.NONE);
        }

        /// <summary>
        /// Interacts with the walls that are linked to the switch.
        /// </summary>
        /// <param name="_fromPlayer">If the interaction comes from the player or not.</param>
        public void InteractWithObject(bool _fromPlayer)
        {
            if (_fromPlayer)
            {
                SpawnBadge();
            }

            foreach (var item in this._linkedObjects)
            {
                // A destroyed linked wall is skipped, and the walls after it are still toggled.
                if (item.Equals(null))
                {
                    continue;
                }

                // Switches always call the mechanic with false and zero, so every switch works
                // untimed.
                item.ExecuteMechanic(false, 0);

            }

            // The lever sprite flips on every interaction.
            ToggleSprites();
        }

        private void ToggleSprites()
        {
            if (this._switchIsUp)
            {
                Sequence _sequence = DOTween.Sequence();
                // The lever swings down over 0.2 seconds and then wobbles with a punch of a
                // quarter of its angle.
                _ = _sequence.Append(this._lever.DOLocalRotate(this._leverDown, 0.2f));
                _ = _sequence.Append(_lever.DOPunchRotation(-this._leverDown * 0.25f, 0.3f, 6, 10));

                Sequence _sequenceSound = DOTween.Sequence();
                // A short x nudge, to -0.628 and back to -0.528, adds a knock as the lever moves
                // down.
                _ = _sequenceSound.Append(this._lever.DOLocalMoveX(-0.628f, 0.1f));
                _ = _sequenceSound.Append(this._lever.DOLocalMoveX(-0.528f, 0.1f));

                this._switchIsUp = false;
            }
            else
            {
                Sequence s = DOTween.Sequence();
                // Turning to minus the down angle equals the up angle, so the lever goes back to
                // its start position.
                _ = s.Append(this._lever.DOLocalRotate(-this._leverDown, 0.2f));
                _ = s.Append(_lever.DOPunchRotation(this._leverDown * 0.25f, 0.3f, 6, 10));

                this._switchIsUp = true;
            }
        }
        #endregion

    }
}

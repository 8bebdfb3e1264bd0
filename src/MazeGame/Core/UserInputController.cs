using General.Util;
using MazeGame.Managers;
using MazeGame.Util.Extensions;
using UnityEngine;

namespace MazeGame.Core
{
    /// <summary>
    /// Reads the pointer (mouse or touch) and hands swipes to the PlayerMechanic on the same
    /// object. With the remote SwipeType "swipe" a swipe counts when the pointer is released;
    /// otherwise a held drag moves the player as soon as it is long enough, once per direction.
    /// The first swipe of a level starts play.
    /// </summary>
    public class UserInputController : MonoBehaviour
    {
        #region Beta swipe tests
        /// <summary>
        /// Swipe tests: the shortest swipe in centimetres. Index 0 is the default.
        /// </summary>
        private static readonly float[] SwipeTestDistances = { 0.6f, 0.4f, 0.9f };

        /// <summary>
        /// Direction tests: 0 takes the direction of the whole drag, 1 the direction the drag had
        /// once it was half the shortest swipe long.
        /// </summary>
        private const int DIRECTIONTESTS = 2;

        /// <summary>
        /// Angle tests: the largest angle in degrees between a swipe and its axis; 45 takes every
        /// swipe.
        /// </summary>
        private static readonly float[] AngleTests = { 45f, 35f, 25f };

        // Kept across levels, because every level brings a new player object.
        private static int _swipeTestIndex;
        private static int _directionTestIndex;
        private static int _angleTestIndex;
        #endregion

        private PlayerMechanic _player;
        private bool _isPressed;
        private bool _pressedOnPlayer;
        private Vector2 _startPosition;
        private SwipeDirection _earlyDirection;
        private SwipeDirection _lastSwipeDirection;
        private readonly int[] _interactionCounts = new int[4];

        public int CurrentSwipeTestIndex => _swipeTestIndex;
        public int CurrentDirectionTestIndex => _directionTestIndex;
        public int CurrentAngleTestIndex => _angleTestIndex;

        #region Unity methods
        private void Awake()
        {
            _player = GetComponent<PlayerMechanic>();
        }

        private void Update()
        {
            if (!CanTakeSwipes())
            {
                _isPressed = false;
                return;
            }

            Vector2 pointer = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                _isPressed = true;
                _pressedOnPlayer = IsOnPlayer(pointer);
                _lastSwipeDirection = SwipeDirection.NONE;
                RestartSwipeAt(pointer);
            }

            if (!_isPressed)
            {
                return;
            }

            bool released = Input.GetMouseButtonUp(0);
            if (released || !Manager<LevelManager>.Instance.UseSwipeOnlyMovement)
            {
                SwipeDirection direction = ReadSwipe(pointer);
                if (direction != SwipeDirection.NONE && direction != _lastSwipeDirection)
                {
                    Swipe(direction, released);
                    RestartSwipeAt(pointer);
                }
            }

            if (released)
            {
                _isPressed = false;
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// A direction tile turned the player: the drag is measured again from here, so a drag
        /// still held in the old direction does not undo the turn.
        /// </summary>
        public void StartNewSwipe(Vector2 direction)
        {
            RestartSwipeAt(Input.mousePosition);
            _lastSwipeDirection = NearestDirection(direction);
        }

        /// <summary>
        /// Stores the way of swiping the user used most in this level on the active level.
        /// </summary>
        public void SetInteractionTypeResult()
        {
            int mostUsed = 0;
            for (int i = 1; i < _interactionCounts.Length; i++)
            {
                if (_interactionCounts[i] > _interactionCounts[mostUsed])
                {
                    mostUsed = i;
                }
            }
            Manager<LevelManager>.Instance.CurrentActiveLevel.UserInteractionType = (InteractionType)mostUsed;
        }

        public void NextSwipeTest()
        {
            _swipeTestIndex = (_swipeTestIndex + 1) % SwipeTestDistances.Length;
        }

        public void NextDirectionTest()
        {
            _directionTestIndex = (_directionTestIndex + 1) % DIRECTIONTESTS;
        }

        public void NextAngleTest()
        {
            _angleTestIndex = (_angleTestIndex + 1) % AngleTests.Length;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Swipes count only for this level's player while it loads or plays, and not while a
        /// pop-up is open, an inventory item is being placed or the level is over.
        /// </summary>
        private bool CanTakeSwipes()
        {
            ActiveLevel level = Manager<LevelManager>.Instance.CurrentActiveLevel;
            if (level == null || level.Properties.Player != _player || level.LevelIsFinished || level.GameOver || _player.GamePaused)
            {
                return false;
            }
            if (level.CurrentGamePlayMode != ActiveLevel.GamePlayMode.LOADING && level.CurrentGamePlayMode != ActiveLevel.GamePlayMode.PLAYING)
            {
                return false;
            }
            MenuManager menuManager = Manager<MenuManager>.Instance;
            return menuManager.GetCurrentPopUp() == null && !menuManager.ItemIsSelect;
        }

        private bool IsOnPlayer(Vector2 pointer)
        {
            Vector2 worldPointer = Camera.main.ScreenToWorldPoint(pointer);
            return Vector2.Distance(worldPointer, (Vector2)transform.position) <= Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.TileSize;
        }

        private void RestartSwipeAt(Vector2 pointer)
        {
            _startPosition = pointer;
            _earlyDirection = SwipeDirection.NONE;
        }

        /// <summary>
        /// Returns NONE while the drag is shorter than the shortest swipe or too far off its axis.
        /// </summary>
        private SwipeDirection ReadSwipe(Vector2 pointer)
        {
            Vector2 drag = pointer - _startPosition;
            float shortestSwipe = Utility.CentimetersToPixels(SwipeTestDistances[_swipeTestIndex]);

            if (_directionTestIndex == 1 && _earlyDirection == SwipeDirection.NONE && drag.magnitude >= shortestSwipe / 2f)
            {
                _earlyDirection = AxisDirection(drag);
            }
            if (drag.magnitude < shortestSwipe)
            {
                return SwipeDirection.NONE;
            }
            return _directionTestIndex == 1 && _earlyDirection != SwipeDirection.NONE ? _earlyDirection : AxisDirection(drag);
        }

        private SwipeDirection AxisDirection(Vector2 drag)
        {
            float along = Mathf.Max(Mathf.Abs(drag.x), Mathf.Abs(drag.y));
            float angleToAxis = Mathf.Acos(System.Math.Min(1f, along / drag.magnitude)) * Mathf.Rad2Deg;
            if (angleToAxis > AngleTests[_angleTestIndex])
            {
                return SwipeDirection.NONE;
            }
            return NearestDirection(drag);
        }

        private SwipeDirection NearestDirection(Vector2 vector)
        {
            if (vector == Vector2.zero)
            {
                return SwipeDirection.NONE;
            }
            if (Mathf.Abs(vector.x) >= Mathf.Abs(vector.y))
            {
                return vector.x > 0 ? SwipeDirection.RIGHT : SwipeDirection.LEFT;
            }
            return vector.y > 0 ? SwipeDirection.UP : SwipeDirection.DOWN;
        }

        /// <param name="released">True for a swipe ended by lifting the pointer, false for a drag.</param>
        private void Swipe(SwipeDirection direction, bool released)
        {
            _lastSwipeDirection = direction;

            LevelManager levelManager = Manager<LevelManager>.Instance;
            if (levelManager.CurrentActiveLevel.CurrentGamePlayMode == ActiveLevel.GamePlayMode.LOADING)
            {
                levelManager.UserStartedPlayingLevel(true);
            }
            if (_player.MoveIsNotAllowed)
            {
                return;
            }

            InteractionType interactionType;
            if (_pressedOnPlayer)
            {
                interactionType = released ? InteractionType.SwipeFromBob : InteractionType.DragFollowBob;
            }
            else
            {
                interactionType = released ? InteractionType.SwipeWithoutBob : InteractionType.DragWithoutBob;
            }
            _interactionCounts[(int)interactionType]++;

            _player.HandleSwipe(direction);
        }
        #endregion
    }
}

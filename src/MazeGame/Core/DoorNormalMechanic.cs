/*
 * A laser door that blocks a grid passage. When closed, its BoxCollider2D is enabled and the first
 * child, the laser, is at full X scale; when open, the collider is off and the laser is scaled to
 * zero. Initialize supplies the closed flag, colour and tile size, and Start reads these to record
 * the default state, shrink an initially open laser and find the floor tiles on either side.
 * Linked mechanics toggle the door through ExecuteMechanic, optionally as a timed toggle that
 * Update reverts when the countdown ends. A tap beside the door, or UseItem, opens it when the
 * level allows doors of its colour to be opened, and GoDefaultState snaps it back to the recorded
 * default.
 */
using DG.Tweening;
using General.Extensions;
using MazeGame.Managers;
using MazeGame.UI;
using UnityEngine;

namespace MazeGame.Core
{
    public class DoorNormalMechanic : MonoBehaviour, ILinkedMechanicInterface, IInteractableInterface
    {
        private const float DOORANIMATIONTIME = 0.1f; // animation time for door to (dis)appear
        /// <summary>
        /// The player layer is probed to test adjacency; the floor layer is used to find the floor
        /// tiles either side.
        /// </summary>
        [SerializeField] private LayerMask _playerLayer;
        [SerializeField] private LayerMask _floorLayer;
        [SerializeField] private SpriteRenderer _imgHighlight;
        [SerializeField] private System.Collections.Generic.List<SpriteRenderer> _increaseOrderSprites;
        [SerializeField] private GameObject _timerPrefab;
        /// <summary>
        /// Mechanic canvas taken from MenuManager in Start; timer UI is spawned under it.
        /// </summary>
        private GameObject _timerParent;

        /// <summary>
        /// Timer UI for the running countdown. It is destroyed whenever a new timer starts, the
        /// door toggles or the door is destroyed.
        /// </summary>
        private GameObject _currentTimer;
        private Coroutine _disableHighLightWait;

        public bool IsHorizontal { get; private set; } // decides which tiles the player can press should be up and down or left and right

        
        private bool _isDoorClosed; // decides if the door is currently closed if this is false it is closing
        private bool _defaultClosed; // is the door normally closed or not
        /// <summary>
        /// Together with _currentTimerTime, this drives the countdown in Update; when the time
        /// reaches zero the door toggles once more.
        /// </summary>
        private bool _timerIsRunning;
        private float _currentTimerTime;
        
        private DoorColor _doorColor;
        
        private BoxCollider2D _colliderBox;
        
        private Transform _doorLaser;

        private SpriteRenderer _laserRenderer;

        private float _timeActivateOpen;
        
        
        public string Id { get; private set; }

        /// <summary>
        /// Floor tiles on the two sides of the door, in slots 0 and 1. A slot stays null when no
        /// floor lies within one tile.
        /// </summary>
        public Transform[] FloorTransform { get; private set; }

        private Vector2 _clickPosition;
        private float _tileSize;

        void Start()
        {
            // The z angle is truncated to int, so only a z in [0, 1) counts as unrotated; any
            // other angle marks the door horizontal.
            if ((int)transform.localRotation.eulerAngles.z == 0)
            {
                IsHorizontal = false;
            }
            else
            {
                IsHorizontal = true;
            }

            _timerParent = MenuManager.Instance.MechanicCanvas;

            FloorTransform = new Transform[2];
            _colliderBox = GetComponent<BoxCollider2D>();
            _doorLaser = transform.GetChild(0);
            _laserRenderer = _doorLaser.GetComponent<SpriteRenderer>();
            // _defaultClosed is set only here, from whatever _isDoorClosed holds when Start runs.
            if (_isDoorClosed)
            {
                _defaultClosed = true;
                _colliderBox.enabled = true;

            }
            else
            {

                _colliderBox.enabled = false;
                // An initially open door's laser shrinks to zero width over 0.5 s rather than
                // instantly.
                _doorLaser.transform.DOScaleX(0f, .5f);
            }

            SetFloorTransforms();

        }

        public void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                // The press position is stored in screen space for the tap test on release.
                _clickPosition = Input.mousePosition;
            }

            if (Input.GetMouseButtonUp(0))
            {
                Vector3 releasePos = Input.mousePosition;
                // A release counts as a tap only if the pointer moved less than a tile size in
                // world units.
                if (Vector2.Distance(Camera.main.ScreenToWorldPoint(releasePos), Camera.main.ScreenToWorldPoint(_clickPosition)) < _tileSize) // if not to far away from clicked position
                {
                    releasePos = new Vector3(releasePos.x, releasePos.y, 0);
                    releasePos = Camera.main.ScreenToWorldPoint(releasePos);
                    // The release must also land within a fifth of a tile of the door centre, e.g.
                    // 0.2 world units for a tile size of 1, and the player must stand beside the
                    // door.
                    if (Vector2.Distance(releasePos, transform.position) < _tileSize/5)
                    {
                        if(IsPlayerNextToMe())
                            InteractWithObject(false);
                    }
                }
            }
            
            if (_timerIsRunning)
            {
                // The countdown runs only while a timed toggle is active. On expiry,
                // ExecuteMechanic with time 0 toggles the door back.
                _currentTimerTime -= Time.deltaTime;
                if (_currentTimerTime <= 0)
                {
                    ExecuteMechanic(false, 0);
                    _timerIsRunning = false;
                }
            }
            
            return;
        }
        
        public void Initialize(bool isClosed, DoorColor color, string id, float tileSize)
        {
            Id = id;
            _isDoorClosed = isClosed;
            _doorColor = color;
            _tileSize = tileSize;
        }

        public void SetTimer(float time)
        {
            if (_currentTimer != null)
            {
                Destroy(_currentTimer);
            }
            _currentTimerTime = time;
            _timerIsRunning = true;
            _currentTimer = Instantiate(_timerPrefab, transform.position, Quaternion.identity, _timerParent.transform);
            _currentTimer.transform.localScale = transform.localScale / 2f;
            _currentTimer.GetComponent<UiButtonTimer>().StartTimer(time);
            
            return;
        }

        public void ExecuteMechanic(bool toggleAfterShoot, float time)
        {
            // Worked example: an open door receives time 3, starts a 3 s timer and closes. A
            // second call with time 3 inside those 3 s only restarts the countdown, without
            // toggling. When the countdown expires, Update calls with time 0, which clears the
            // running flag and reopens the door.
            if (_currentTimer != null)
            {
                Destroy(_currentTimer);
            }
            
            // Completing any running laser tween first keeps an earlier toggle's tween from
            // overriding this one.
            _doorLaser.DOKill(true);
            if (time > 0)
            {
                if (_timerIsRunning)
                {
                    _timerIsRunning = false;
                    SetTimer(time);
                    return;
                }
                else
                {
                    SetTimer(time);
                }
            }
            else
            {
                if (_timerIsRunning)
                {
                    _timerIsRunning = false;
                    
                }
            }

            // Sounds in this class are skipped while a popup menu is open.
            if (MenuManager.Instance.GetCurrentPopUp() == null)
                AudioManager.Instance.PlayEffect(AudioManager.Instance.sfxGameDoorOpenClose,1f);
            
            // Collider, laser width and _isDoorClosed are flipped together, so they stay
            // consistent.
            if (!_isDoorClosed)
            {

                _colliderBox.enabled = true;
                _doorLaser.DOScaleX(1f, DOORANIMATIONTIME);
                _isDoorClosed = true;
            }
            else
            {
                _colliderBox.enabled = false;
                _doorLaser.DOScaleX(0f, DOORANIMATIONTIME);
                _isDoorClosed = false;
            }
        }

        public void UseItem(bool fromPlayer)
        {
            // fromPlayer bypasses the adjacency raycast; otherwise the player must be within a
            // tile along the door's axis.
            if (fromPlayer || IsPlayerNextToMe())
            {
                if (LevelManager.Instance.CurrentActiveLevel.CanOpenKeyDoor(_doorColor))
                {
                    if (MenuManager.Instance.GetCurrentPopUp() == null)
                        AudioManager.Instance.PlayEffect(AudioManager.Instance.sfxGameDoorOpenClose,1f);

                    LevelManager.Instance.CurrentActiveLevel.OpenKeyDoor(_doorColor);
                    
                    _colliderBox.enabled = false;
                    _doorLaser.DOKill(true);
                    // Once the laser has retracted, the player is moved along the unit vector from
                    // the player towards the door, through the opening.
                    _doorLaser.DOScaleX(0f, DOORANIMATIONTIME).OnComplete(() =>
                        LevelManager.Instance.CurrentActiveLevel.Properties.Player.MovePlayerInDirection(-getDirectionTowardsPlayer()));
                    
                    
                    // This path records the door as open.
                    _isDoorClosed = false;

                }
                else
                {
                    AnimateDoorCanNotOpen();
                }
            }
        }
        
        private Vector2 getDirectionTowardsPlayer()
        {
            Vector2 vDoor = (Vector2) transform.position;
            return ((Vector2) LevelManager.Instance.CurrentActiveLevel.Properties.Player.gameObject.transform.position - vDoor).normalized;
        }


        public void GoDefaultState()
        {
            // Zero‑duration tweens snap the laser to its default width. DOKill(true) first
            // completes any running laser tween, so it cannot finish afterwards and overwrite the
            // snap.
            if (_defaultClosed)
            {
                _colliderBox.enabled = true;
                _doorLaser.DOKill(true);
                _doorLaser.DOScaleX(1f, 0f);
                _isDoorClosed = true;
            }
            else
            {
                _colliderBox.enabled = false;
                _doorLaser.DOKill(true);
                _doorLaser.DOScaleX(0f, 0f);
                _isDoorClosed = false;
            }
        }

        /// <summary>
        /// returns the distance between the door and a certain point
        /// </summary>
        /// <param name="fromPosition">Position from you want to check the distance</param>
        public float Distance(Vector2 fromPosition)
        {
            return Vector2.Distance(transform.position, fromPosition);
        }
        
        private bool IsPlayerNextToMe()
        {
            // An unrotated door probes left and right, and a rotated one up and down. Each ray is
            // one tile long on the player layer, and a hit on either side counts.
            Vector2[] trackConnections = new Vector2[2];
            if ((int)transform.localRotation.eulerAngles.z == 0)
            {
                trackConnections[0] = Vector2.right;
                trackConnections[1] = Vector2.left;
            }
            else
            {
                trackConnections[0] = Vector2.up;
                trackConnections[1] = Vector2.down;
            }

            for (int i = 0; i < trackConnections.Length; i++)
            {
                if (Physics2D.Raycast(transform.position, trackConnections[i], _tileSize, _playerLayer).collider != null)
                {
                    return true;
                }
            }


            return false;
        }    public bool InteractWithObject(bool fromPlayer)
        {
            // Opens the door like UseItem, but without the adjacency test, the tween kill or
            // moving the player. It returns true only when the door opened; a refusal plays the
            // blocked shake.
            if (LevelManager.Instance.CurrentActiveLevel.CanOpenKeyDoor(_doorColor))
            {
                if (MenuManager.Instance.GetCurrentPopUp() == null)
                    AudioManager.Instance.PlayEffect(AudioManager.Instance.sfxGameDoorOpenClose,1f);
                
                LevelManager.Instance.CurrentActiveLevel.OpenKeyDoor(_doorColor);
                
                _colliderBox.enabled = false;
                _doorLaser.DOScaleX(0f, DOORANIMATIONTIME);
                _isDoorClosed = false;

                return true;
            }
            else
            {
                AnimateDoorCanNotOpen();
            }

            return false;
        }

        private void AnimateDoorCanNotOpen()
        {
            if (MenuManager.Instance.GetCurrentPopUp() == null)
                AudioManager.Instance.PlayEffect(AudioManager.Instance.sfxGameDoorBlock,1f);
            // Completing the previous shake first keeps repeated refusals from leaving the scale
            // offset. The shake squashes on Y by a fifth of the current height for 0.2 s, with 10
            // vibrations and no randomness.
            transform.DOKill(true);
            transform.DOShakeScale(0.2f, new Vector3(0, -(transform.localScale.y / 5f), 0), 10, 0f);

        }
        public void DestroyDoor()
        {
            // Turns off the collider and retracts the laser, but leaves _isDoorClosed and any
            // running timer unchanged.
            _colliderBox.enabled = false;
            _doorLaser.DOScaleX(0f, DOORANIMATIONTIME);
        }
        

        private void OnTriggerEnter2D(Collider2D collision)
        {
            // An enemy inside the door's trigger dims the laser to 20% alpha; leaving restores
            // full alpha.
            if (collision.gameObject.tag == "Enemy")
            {
                _laserRenderer.DOFade(0.2f, DOORANIMATIONTIME);
            }
        }

        private void OnTriggerExit2D(Collider2D collision)
        {
            if (collision.gameObject.tag == "Enemy")
            {
                _laserRenderer.DOFade(1f, DOORANIMATIONTIME);
            }
        }

        void SetFloorTransforms()
        {
            //Loops through all to raycast to check if a tile beside a wall contains a door, this is so when you destory the door you know that you need to check if the player is still on the floor
            Vector2[] directionsEnds = new Vector2[4];

            directionsEnds[0] = Vector2.left;
            directionsEnds[1] = Vector2.right;
            directionsEnds[2] = Vector2.down;
            directionsEnds[3] = Vector2.up;

            // Only a rotation of zero on every axis counts as unrotated here. The left and right
            // floor hits go into slots 0 and 1.
            if (transform.rotation.eulerAngles == new Vector3(0f, 0f, 0f))
            {
                for (int j = 0; j < 2; j++)
                {
                    RaycastHit2D ray = Physics2D.Raycast(transform.position, directionsEnds[j],
                        _tileSize,
                        _floorLayer);
                    if (ray.collider != null)
                    {
                        

                        FloorTransform[j] = ray.collider.transform;
                    }
                    
                    
                }
            }
            else
            {
                // Rotated doors cast down, then up, storing the hits in slots 0 and 1 via j − 2.
                for (int j = 2; j < 4; j++)
                {
                    RaycastHit2D ray = Physics2D.Raycast(transform.position, directionsEnds[j],
                        _tileSize,
                        _floorLayer);
                    if (ray.collider != null)
                    {

                        FloorTransform[j - 2] = ray.collider.transform;
                    }
                    
                }
            }
        }

        public void OnDestroy()
        {
            // The timer UI lives under the mechanic canvas rather than under this door, so it has
            // to be destroyed explicitly.
            if (_currentTimer != null)
            {
                Destroy(_currentTimer);
            }
        }



        public int GetClosestPointIndex(Transform player)
        {
            // With either floor tile missing, the answer defaults to 0.
            if (FloorTransform == null || FloorTransform[0] == null || FloorTransform[1] == null)
                return 0;

            // Returns the index of the floor tile nearer the player; on an exact tie it returns 1.
            if (Vector3.Distance(FloorTransform[0].position, player.position) < Vector3.Distance(FloorTransform[1].position, player.position))
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        public bool ClosestToEndPoint(Vector3 endPosition, int closestIndex)
        {            
            // Missing floor data counts as true. Example: with tiles at x 0 and x 2 and
            // endPosition at x 0.5, closestIndex 0 compares 0.5 < 1.5 and returns true, while
            // closestIndex 1 compares 1.5 < 0.5 and returns false.
            if (FloorTransform == null || FloorTransform[closestIndex] == null)
                return true;
            if (FloorTransform[closestIndex == 0 ? 1 : 0] == null)
                return true;
            
            float distance = Vector3.Distance(FloorTransform[closestIndex].position, endPosition);
            float distance2;
            if (closestIndex == 0)
            {
                distance2 = Vector3.Distance(FloorTransform[1].position, endPosition);
            }
            else
            {
                distance2 = Vector3.Distance(FloorTransform[0].position, endPosition);
            }

            if (distance < distance2)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

}

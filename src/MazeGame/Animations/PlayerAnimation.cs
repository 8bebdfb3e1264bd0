/*
 * Drives the player's visuals and several gameplay handoffs with DOTween: an eye that slides and
 * turns toward each move, idle blinking, spawn, hit, death, out-of-energy, revive, victory, push
 * and portal teleport animations. Start or SpawnAnimation must run first, because both cache the
 * components, the default socket and pupil positions and the base scale that every later tween
 * returns to. Movement flows through NewMoveAnimation, which animates the eye and then calls
 * PlayerMechanic.MovePlayer. Many animations end by handing control back to LevelManager or
 * PlayerMechanic in their completion callbacks.
 */
using DG.Tweening;
using MazeGame.Core;
using MazeGame.Managers;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
namespace MazeGame.Animations
{
    /// <summary>
    /// Animation component that sits on the player object next to PlayerMechanic and
    /// CircleCollider2D, both of which it fetches from the same GameObject.
    /// </summary>
    public class PlayerAnimation : MonoBehaviour
    {
        [SerializeField] private GameObject _baseGameObject;
        [SerializeField] private GameObject _teleportGameObject;
        [SerializeField] private GameObject _playerHolder;
        [SerializeField] private Transform _rotateAroundPoint;
        [SerializeField] private SpriteRenderer _baseImage;
        [SerializeField] private SpriteRenderer _socketImage;
        [SerializeField] private SpriteRenderer _eyeImage;
        [SerializeField] private GameObject _spawnParticlePrefab; 
        
        /// <summary>
        /// Seconds of standing still before the eye recenters; counts down only while
        /// PlayerMechanic.IsMoving is false. It starts at 1 and is reset to AFKTIMERHOLDER by each
        /// move.
        /// </summary>
        private float _afkEyeTimer = 1f;
        /// <summary>
        /// Countdown to the next blink once idle. Moves do not reset it, so a later idle period
        /// resumes from whatever time was left.
        /// </summary>
        private float _afkBlinkTimer = 3f;
        private const float ANIMATIONSPEED = 0.15f;
        /// <summary>
        /// Local Y distance the socket and pupil slide off centre to look toward the move
        /// direction.
        /// </summary>
        private const float ANIMATIONEYEOFFSET = 0.8f;
        private const float AFKTIMERHOLDER = 1.5f;
        private const float BLINK_TIME = 5f;
        /// <summary>
        /// Base model's X scale captured at setup; teleport shrinks the base and restores it to
        /// this value uniformly on all three axes.
        /// </summary>
        private float _playerModelStartScale = 0;
        /// <summary>
        /// Eye colour after the skin is applied, used as the colour to return to after the
        /// invulnerable tint.
        /// </summary>
        private Color _startColor;
        /// <summary>
        /// Holder scale recorded by SpawnAnimation before it zeroes the holder; NewMoveAnimation
        /// snaps the holder back to it.
        /// </summary>
        private Vector3 _startScalePlayerHolder;
        private bool _playerAfk = false;
        
        private Vector3 _defaultSocketPosition;
        private Vector3 _defaultPupilPosition;
        /// <summary>
        /// Z rotation of the last accepted move, compared with the next one to tell a reversal from
        /// a turn.
        /// </summary>
        private Vector3 _currentDirection;
        private CircleCollider2D _myCollider;
        private LevelManager _levelManager;
        private GameObject _player;
        private PlayerMechanic _playerScript;

        private void Start()
        {
            // Hidden until SpawnAnimation grows it back.
            _playerHolder.transform.localScale = Vector3.zero;
            _playerScript = gameObject.GetComponent<PlayerMechanic>();
            _myCollider = gameObject.GetComponent<CircleCollider2D>();
            _player = gameObject;
            _levelManager = Manager<LevelManager>.Instance;
            _playerModelStartScale = _baseGameObject.transform.localScale.x;
            _defaultSocketPosition = _socketImage.transform.localPosition;
            _defaultPupilPosition = _eyeImage.transform.localPosition;
            ShowCurrentPlayer();
            // Read after ShowCurrentPlayer so it holds the skin's eye colour, not the prefab's.
            _startColor = _eyeImage.color;
        }

        private void Update()
        {
            if (!_playerScript.IsMoving)
            {
                // Two phases: first wait for the idle timer, then blink on a repeating interval.
                // With the initial values the eye recenters after 1 s of standing still and first
                // blinks 3 s later, then every 5 s.
                if (!_playerAfk)
                {
                    _afkEyeTimer -= Time.deltaTime;
                    if (_afkEyeTimer <= 0)
                    {
                        _playerAfk = true;
                        PlayIdleAnimation();
                    }
                }
                else
                {
                    _afkBlinkTimer -= Time.deltaTime;
                    if (_afkBlinkTimer <= 0)
                    {
                        BlinkEye();
                        _afkBlinkTimer = BLINK_TIME;
                    }
                }
            }
        }

        /// <summary>
        /// The base image spins forever at 360 degrees per 0.3 s while the sequence moves the
        /// player to endPosition, doubles its scale over 0.4 s and shrinks it to zero over 0.7 s.
        /// Only then is the level flagged finished, the player destroyed and the level's end
        /// animation started.
        /// </summary>
        public void PlayVictoryAnimation(Vector2 endPosition)
        {
            Manager<MenuManager>.Instance.PlayerImpactPopUp.SetActive(false);
            _player.GetComponent<CircleCollider2D>().enabled = false;
            Sequence move = DOTween.Sequence();
            _baseImage.transform.DOBlendableRotateBy(new Vector3(0,0,360), 0.3f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
            // MovementSpeed is used as a duration, so a larger value is slower; a speed of 0.6
            // gives a 0.5 s glide.
            move.Append(_player.transform.DOMove(endPosition, _player.GetComponent<PlayerMechanic>().MovementSpeed/1.2f));
            move.Append(_player.transform.DOScale(_player.transform.localScale.x*2, 0.4f));
            move.Append(_player.transform.DOScale(0, 0.7f)).OnComplete(() =>
            {
                _player.GetComponent<PlayerMechanic>().LevelFinished = true;
                DOTween.Kill(_player.transform);
                Destroy(_player.gameObject);
                _levelManager.CurrentActiveLevel.EndLevelAnimation();
            });
        }

        /// <summary>
        /// Applies the current skin's low-resolution sprites and hex colours to the base, socket
        /// and eye renderers. The TryParseHtmlString results are not checked, so each out colour is
        /// applied as returned.
        /// </summary>
        private void ShowCurrentPlayer()
        {
            var currentSkin = Manager<SkinManager>.Instance.GetCurrentSkin();
            _baseImage.sprite = Manager<SkinManager>.Instance.GetSprite(currentSkin.Skin.BaseSprite,
                SkinManager.SpriteResolution.LOWRES);
            _socketImage.sprite = Manager<SkinManager>.Instance.GetSprite(currentSkin.Skin.SocketSprite,
                SkinManager.SpriteResolution.LOWRES);
            _eyeImage.sprite = Manager<SkinManager>.Instance.GetSprite(currentSkin.Skin.EyeSprite,
                SkinManager.SpriteResolution.LOWRES);
            ColorUtility.TryParseHtmlString("#" + currentSkin.Skin.BaseColor, out var baseSpriteColor);
            ColorUtility.TryParseHtmlString("#" + currentSkin.Skin.SocketColor, out var socketSpriteColor);
            ColorUtility.TryParseHtmlString("#" + currentSkin.Skin.EyeColor, out var eyeSpriteColor);
            _baseImage.color = baseSpriteColor;
            _socketImage.color = socketSpriteColor;
            _eyeImage.color = eyeSpriteColor;
        }
        
        /// <summary>
        /// Doubles the player's scale over 0.5 s, then shrinks it to zero over 0.5 s before failing
        /// the level; the collider is off so nothing else triggers meanwhile.
        /// </summary>
        public void PlayDeathAnimation()
        {
            Manager<MenuManager>.Instance.PlayerImpactPopUp.SetActive(false);
            GetComponent<CircleCollider2D>().enabled = false;
            Sequence move = DOTween.Sequence();
            move.Append(transform.DOScale(transform.localScale.x*2, 0.5f));
            move.Append(transform.DOScale(0, 0.5f)).OnComplete(() =>
            {
                _levelManager.FailLevel();
            });
        }
        
        /// <summary>
        /// Same 1 s grow-and-vanish as the death animation, but it also disables PlayerMechanic so
        /// no input moves the player, and it closes any open popup.
        /// </summary>
        public void PlayNoMoreEnergyLeftAnimation()
        {
            Manager<MenuManager>.Instance.PlayerImpactPopUp.SetActive(false);
            _player.GetComponent<PlayerMechanic>().enabled = false;
            GetComponent<CircleCollider2D>().enabled = false;
            Sequence move = DOTween.Sequence();
            move.Append(transform.DOScale(transform.localScale.x*2, 0.5f));
            // This check and the close run immediately when the method is called, not as a step of
            // the sequence.
            if (Manager<MenuManager>.Instance.GetCurrentPopUp()!=null)
            {
                Manager<MenuManager>.Instance.CloseAllPopupsInSequence();
            }
            move.Append(transform.DOScale(0, 0.5f)).OnComplete(() =>
            {
                _levelManager.FailLevel();
            });
        }
        
        /// <summary>
        /// Spins the base image two full turns over 1.5 s, adding to its local rotation, then tells
        /// LevelManager the player has no energy.
        /// </summary>
        public void PlayReviveAnimation()
        {
            GetComponent<CircleCollider2D>().enabled = false;
            Sequence move = DOTween.Sequence();
            move.Append(_baseImage.transform.DOBlendableRotateBy(new Vector3(0,0,720), 1.5f, RotateMode.LocalAxisAdd).
                OnComplete(() =>
                {
                    Manager<LevelManager>.Instance.PlayerNoMoreEnergy();
                }));
        }
        
        /// <summary>
        /// Shakes the camera and flashes the impact overlay: its alpha is set to 0.8 instantly and
        /// fades to zero over 0.5 s.
        /// </summary>
        public void PlayBeingHitAnimation()
        {
            CameraShake.CameraShakeHit();
            Manager<MenuManager>.Instance.PlayerImpactPopUp.SetActive(true);
            Manager<MenuManager>.Instance.PlayerImpactPopUp.GetComponent<Image>().DOFade(0.8f, 0);
            // Hiding on both kill and complete keeps the overlay from staying visible if the fade
            // is killed early.
            Manager<MenuManager>.Instance.PlayerImpactPopUp.GetComponent<Image>().DOFade(0, 0.5f).OnKill(() =>
            {
                Manager<MenuManager>.Instance.PlayerImpactPopUp.SetActive(false);
            }).OnComplete(() =>
            {
                Manager<MenuManager>.Instance.PlayerImpactPopUp.SetActive(false);
            });
        }
        
        /// <summary>
        /// Animates the eye for a requested move and then starts the move through PlayerMechanic,
        /// choosing between a slide for reversals or same-facing moves and a pivot rotation for
        /// turns. Each path stores the direction used in _currentDirection.
        /// </summary>
        public void NewMoveAnimation(Vector3 newDirection, Vector2 newMove, bool horizontal)
{
    // Forces the holder to full size even if the spawn grow-in has not finished.
    _playerHolder.transform.localScale = _startScalePlayerHolder;
    // Finishing earlier eye and pivot tweens first means the positions read below are final
    // values, not mid-tween ones.
    DOTween.Complete(_socketImage.transform, false);
    DOTween.Complete(_eyeImage.transform, false);
    DOTween.Complete(_rotateAroundPoint.transform, false);
    _playerAfk = false;
    _afkEyeTimer = AFKTIMERHOLDER;
    // Undoes a blink that may still be squashing the eye.
    _eyeImage.transform.localScale = new Vector3(1f, 1f, 1f);

    // Difference in Z rotation between the current and requested facing: plus or minus 180 means a
    // reversal, 0 means the same facing, anything else a turn.
    float deltaDirection = _currentDirection.z - newDirection.z;
    // World-space vector from the pivot to the pupil, normalised below, tells which way the eye
    // currently points.
    Vector3 direction = (_eyeImage.transform.position - _rotateAroundPoint.transform.position);
    float magnitude = direction.magnitude;
    Vector3 unitVector = direction / magnitude;
    
    // Reversal: the pivot is not rotated; the socket and pupil slide to the opposite side along
    // local Y. The offset takes its sign from the socket's up vector. For a move of (0,1) with up
    // (0,1) it is 0.8; if the pivot is at 180 degrees, up.y is -1, giving -0.8, which in that
    // flipped frame points up in the world.
    if (deltaDirection == 180 || deltaDirection == -180)
    {
        var offset = 0f;
        // Both branches below perform the same slide and move.
        if (_socketImage.transform.localPosition == new Vector3(0f, 0f, 0f))
        {

            if (newMove == new Vector2(0f, 1f))
            {
                offset = ANIMATIONEYEOFFSET*_socketImage.transform.up.y;
            }
            else if (newMove == new Vector2(0f, -1f))
            {
                offset = -ANIMATIONEYEOFFSET*_socketImage.transform.up.y;
            }
            else if (newMove == new Vector2(1f, 0f))
            {
                offset = ANIMATIONEYEOFFSET*_socketImage.transform.up.x; 
            }
            else if (newMove == new Vector2(-1f, 0f))
            {
                offset = -ANIMATIONEYEOFFSET*_socketImage.transform.up.x; 
            }
            
            _socketImage.transform.DOLocalMove(new Vector3(_defaultSocketPosition.x, offset, _defaultSocketPosition.z), ANIMATIONSPEED);
            _eyeImage.transform.DOLocalMove(new Vector3(_defaultPupilPosition.x, offset, _defaultPupilPosition.z), ANIMATIONSPEED);
            _playerScript.MovePlayer((int)newMove.x, (int)newMove.y, horizontal);
            _currentDirection = newDirection;
            return;
        }
        else
        {
            if (newMove == new Vector2(0f, 1f))
            {
                offset = ANIMATIONEYEOFFSET*_socketImage.transform.up.y;
            }
            else if (newMove == new Vector2(0f, -1f))
            {
                offset = -ANIMATIONEYEOFFSET*_socketImage.transform.up.y;
            }
            else if (newMove == new Vector2(1f, 0f))
            {
                offset = ANIMATIONEYEOFFSET*_socketImage.transform.up.x; 
            }
            else if (newMove == new Vector2(-1f, 0f))
            {
                offset = -ANIMATIONEYEOFFSET*_socketImage.transform.up.x; 
            }
            _socketImage.transform.DOLocalMove(new Vector3(_defaultSocketPosition.x, offset, _defaultSocketPosition.z), ANIMATIONSPEED);
            _eyeImage.transform.DOLocalMove(new Vector3(_defaultPupilPosition.x, offset, _defaultPupilPosition.z), ANIMATIONSPEED);
            _playerScript.MovePlayer((int)newMove.x, (int)newMove.y, horizontal);
            _currentDirection = newDirection;
            return;
        }
    }
    else if (deltaDirection == 0)
    {
        // Same facing: the eye only needs to move when it does not already point along newMove.
        // Unity's Vector3 equality is approximate, so tiny float error still matches.
        if (unitVector != new Vector3(newMove.x, newMove.y, 0))
        {
            // Socket centred on local Y: slide it out toward the move using the same signed offset
            // as a reversal.
            if (_socketImage.transform.localPosition.y == 0f)
            {
                var offset = 0f;
                if (newMove == new Vector2(0f, 1f))
                {
                    offset = ANIMATIONEYEOFFSET*_socketImage.transform.up.y;
                }
                else if (newMove == new Vector2(0f, -1f))
                {
                    offset = -ANIMATIONEYEOFFSET*_socketImage.transform.up.y;
                }
                else if (newMove == new Vector2(1f, 0f))
                {
                    offset = ANIMATIONEYEOFFSET*_socketImage.transform.up.x; 
                }
                else if (newMove == new Vector2(-1f, 0f))
                {
                    offset = -ANIMATIONEYEOFFSET*_socketImage.transform.up.x; 
                }
                _socketImage.transform.DOLocalMove(new Vector3(_defaultSocketPosition.x, offset, _defaultSocketPosition.z), ANIMATIONSPEED);
                _eyeImage.transform.DOLocalMove(new Vector3(_defaultPupilPosition.x, offset, _defaultPupilPosition.z), ANIMATIONSPEED);
                _playerScript.MovePlayer((int)newMove.x, (int)newMove.y, horizontal);
                _currentDirection = newDirection;
                return;
            }
            else
            {
                // Eye pointing vertically: only vertical moves give an offset. A horizontal move
                // leaves the offset at zero, which slides the socket and pupil back to centre.
                if (unitVector == new Vector3(0f, 1f, 0f) || unitVector == new Vector3(0f, -1f, 0f))
                {
                    var offset = 0f;
                    if (newMove == new Vector2(0f, 1f))
                    {
                        offset = ANIMATIONEYEOFFSET*_socketImage.transform.up.y;
                    }
                    else if (newMove == new Vector2(0f, -1f))
                    {
                        offset = -ANIMATIONEYEOFFSET*_socketImage.transform.up.y;
                    }
                    _socketImage.transform.DOLocalMove(new Vector3(_defaultSocketPosition.x, offset, _defaultSocketPosition.z), ANIMATIONSPEED);
                    _eyeImage.transform.DOLocalMove(new Vector3(_defaultPupilPosition.x, offset, _defaultPupilPosition.z), ANIMATIONSPEED);
                    _playerScript.MovePlayer((int)newMove.x, (int)newMove.y, horizontal);
                }
                else
                {
                    // Eye pointing sideways: only horizontal moves produce an offset. For vertical
                    // moves the eye tweens are skipped, so the eye stays where it is.
                    var offset = 0f;
                    if (newMove == new Vector2(1f, 0f))
                    {
                        offset = ANIMATIONEYEOFFSET*_socketImage.transform.up.x;
                    }
                    else if (newMove == new Vector2(-1f, 0f))
                    {
                        offset = -ANIMATIONEYEOFFSET*_socketImage.transform.up.x;
                    }
                    if (offset != 0)
                    {
                        _socketImage.transform.DOLocalMove(new Vector3(_defaultSocketPosition.x, offset, _defaultSocketPosition.z), ANIMATIONSPEED);
                        _eyeImage.transform.DOLocalMove(new Vector3(_defaultPupilPosition.x, offset, _defaultPupilPosition.z), ANIMATIONSPEED);
                    }
                    _playerScript.MovePlayer((int)newMove.x, (int)newMove.y, horizontal);
                }
                _currentDirection = newDirection;
                return;
            }
        }
        // The eye already faces newMove, so only the player moves.
        _playerScript.MovePlayer((int)newMove.x, (int)newMove.y, horizontal);
        _currentDirection = newDirection;
        return;
    }

    // Turn: the caller's newDirection is replaced by a rotation derived from newMove and the
    // socket's side. With the socket on +Y, zero degrees faces up; for example, a move right
    // becomes -90.
    if (_socketImage.transform.localPosition.y > 0)
    {
        if (newMove == new Vector2(0f, -1f))
        {
            newDirection = new Vector3(0f, 0f, 180f);
        }
        if (newMove == new Vector2(0f, 1f))
        {
            newDirection = new Vector3(0f, 0f, 0f);
        }
        if (newMove == new Vector2(1f, 0f))
        {
            newDirection = new Vector3(0f, 0f, -90f);
        }
        if (newMove == new Vector2(-1f, 0f))
        {
            newDirection = new Vector3(0f, 0f, 90f);
        }
    }
    else
    {
        // With the socket on or below centre the angles are mirrored, since local -Y faces up at
        // 180 degrees. For example, socket Y at -0.8 and a move up (0,1) gives 180.
        if (newMove == new Vector2(0f, -1f))
        {
            newDirection = new Vector3(0f, 0f, 0f);
        }
        else if (newMove == new Vector2(0f, 1f))
        {
            newDirection = new Vector3(0f, 0f, 180f);
        }
        else if (newMove == new Vector2(1f, 0f))
        {
            newDirection = new Vector3(0f, 0f, 90f);
        }
        else if (newMove == new Vector2(-1f, 0f))
        {
            newDirection = new Vector3(0f, 0f, -90f);
        }
        // Socket exactly centred: rotate first, then, if it is still at the origin when the
        // rotation ends, slide socket and pupil down 0.8 so they face the move in the mirrored
        // frame.
        if (_socketImage.transform.localPosition.y == 0f)
        {
            _rotateAroundPoint.transform.DOLocalRotate(newDirection, ANIMATIONSPEED).OnComplete(() =>
            {
                if (_socketImage.transform.localPosition == new Vector3(0f, 0f, 0f))
                {
                    _socketImage.transform.DOLocalMove(new Vector3(_defaultSocketPosition.x, _socketImage.transform.localPosition.y - ANIMATIONEYEOFFSET, _defaultSocketPosition.z), ANIMATIONSPEED);
                    _eyeImage.transform.DOLocalMove(new Vector3(_defaultPupilPosition.x, _eyeImage.transform.localPosition.y - ANIMATIONEYEOFFSET, _defaultPupilPosition.z), ANIMATIONSPEED);
                }
            });
            _playerScript.MovePlayer((int)newMove.x, (int)newMove.y, horizontal);
            _currentDirection = newDirection;
            return;
        }
    }
    // Reached when the socket is off centre: rotating the pivot alone carries the eye to the new
    // heading.
    _rotateAroundPoint.transform.DOLocalRotate(newDirection, ANIMATIONSPEED);

    _playerScript.MovePlayer((int)newMove.x, (int)newMove.y, horizontal);
    _currentDirection = newDirection;
}


        /// <summary>
        /// Nudges the player toward direction and back over 0.4 s. The amplitude is 5% of the
        /// level's tile size, so a tile size of 1 gives 0.05 units. IsMoving stays true meanwhile
        /// so the idle timers pause.
        /// </summary>
        public void PushObject(Vector2 direction, FloorBaseMechanic startFloor)
        {
            _playerScript.IsMoving = true;
            transform.DOPunchPosition(new Vector3(direction.x, direction.y, 0)*Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.TileSize*0.05f, 0.4f, 1, 10f)
                .OnComplete(() =>
                {
                    _playerScript.IsMoving = false;
                });
        }

        /// <summary>
        /// Teleports through the touched portal. Movement stops and is blocked first. If the portal
        /// can teleport, the player snaps to the portal centre, shrinks, glides to the destination,
        /// regrows, and continues in the same direction. If it cannot, the player stays stopped
        /// with moves blocked by this method.
        /// </summary>
        public void TeleportPlayer(Collider2D collider, Vector2 currentMoveDirection)
        {
            // The portal sound plays only while no popup is open.
            if (Manager<MenuManager>.Instance.GetCurrentPopUp() == null)
            {
                Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxGamePortalUse, 1f, 0f);
            }
            float timeToTeleport = 0.1f;
            float timeToGoToOtherPortal = 0;
            _playerScript.StopMoving();
            _playerScript.MoveIsNotAllowed = true;
            if (collider.gameObject.GetComponent<PortalMechanic>().CanTeleport)
            {
                collider.gameObject.GetComponent<PortalMechanic>().SpawnBadge(_playerScript.ConvertVector2ToDirection(currentMoveDirection));
                // Collider off so the player does not trigger portals while travelling.
                _myCollider.enabled = false;
                var newObjectPosition = collider.gameObject.GetComponent<PortalMechanic>().NewPosition(_playerScript.CurrentTile.transform.position);
                transform.position = new Vector3(collider.gameObject.transform.position.x, collider.gameObject.transform.position.y, -1);
                // Travel time is 0.1 s per tile of straight-line distance; portals 5 tiles apart
                // take 0.5 s.
                timeToGoToOtherPortal = Vector2.Distance(newObjectPosition, transform.position)/Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.TileSize*timeToTeleport;
                Sequence teleportation = DOTween.Sequence();
                // At the start both portals are disabled and the teleport effect is shown, with
                // its sprite and particles tinted to the skin's base colour.
                teleportation.InsertCallback(0f,
                    () =>
                    {
                        collider.gameObject.GetComponent<PortalMechanic>().TeleportAnimation(0.3f);
                        collider.gameObject.GetComponent<PortalMechanic>().DisablePortal();
                        collider.gameObject.GetComponent<PortalMechanic>().DestinationPortal().DisablePortal();
                        _teleportGameObject.SetActive(true);
                        ColorUtility.TryParseHtmlString("#" + Manager<SkinManager>.Instance.GetCurrentSkin().Skin.BaseColor, out var baseSpriteColor);
                        _teleportGameObject.GetComponent<SpriteRenderer>().color = baseSpriteColor;
                        var particleSystem = _teleportGameObject.transform.GetChild(0).GetComponent<ParticleSystem>();
                        particleSystem.gameObject.transform.localPosition = Vector3.zero;
                        var mainPS = particleSystem.main;
                        mainPS.startColor = baseSpriteColor;
                        _teleportGameObject.transform.localPosition = Vector3.zero;
                    });
                teleportation.Append(_baseGameObject.transform.DOScale(0.001f, .3f));
                teleportation.Append(transform.DOMove(newObjectPosition, timeToGoToOtherPortal).SetEase(Ease.OutQuad).OnComplete(() =>
                {
                    _myCollider.enabled = true;
                    _playerScript.GetAndSetCurrentTile();
                    _playerScript.SetInvalidDirections(this.transform.position);
                    _playerScript.SetInvalidAutoDirections(this.transform.position);
                    collider.gameObject.GetComponent<PortalMechanic>().EnablePortal();
                    collider.gameObject.GetComponent<PortalMechanic>().DestinationPortal().EnablePortal();
                    collider.gameObject.GetComponent<PortalMechanic>().DestinationPortal().TeleportAnimation(0.3f);
                }));
                // The base regrows after a 0.2 s pause, over 0.3 s.
                teleportation.Append(_baseGameObject.transform.DOScale(_playerModelStartScale, .3f).SetDelay(0.2f));
                teleportation.OnComplete(() =>
                {
                    _teleportGameObject.SetActive(false);
                    // Batching is switched off and moves stay blocked while MovePlayerInDirection
                    // resumes travel in the original direction.
                    _playerScript.MoveIsNotAllowed = true;
                    _playerScript.IsAllowedToBatch = false;
                    _myCollider.enabled = true;
                    _baseGameObject.transform.localScale = new Vector3(_playerModelStartScale, _playerModelStartScale, _playerModelStartScale);
                    _playerScript.MovePlayerInDirection(currentMoveDirection);
                });
                // Runs if the sequence is killed early, and with DOTween's default auto-kill also
                // right after OnComplete. In both cases the effect is hidden, moves are unblocked,
                // and the collider and scale are restored.
                teleportation.OnKill(() =>
                {
                    _teleportGameObject.SetActive(false);
                    _playerScript.MoveIsNotAllowed = false;
                    _myCollider.enabled = true;
                    _baseGameObject.transform.localScale = new Vector3(_playerModelStartScale, _playerModelStartScale, _playerModelStartScale);
                });
            }
        }

        /// <summary>
        /// Recentres socket and pupil vertically over 0.1 s, keeping their default X and Z.
        /// </summary>
        private void PlayIdleAnimation()
        {
            _socketImage.transform.DOLocalMove(new Vector3(_defaultSocketPosition.x, 0, _defaultSocketPosition.z), 0.1f);
            _eyeImage.transform.DOLocalMove(new Vector3(_defaultPupilPosition.x, 0, _defaultPupilPosition.z), 0.1f);
        }

        /// <summary>
        /// Grows a spawn-particle effect at the player, then grows the player holder from zero
        /// after a 0.25 s delay over 0.75 s. Once the holder is full size, the particle shrinks
        /// over 0.5 s and is destroyed. It repeats the setup from Start, so the cached state is
        /// ready whichever of the two runs first.
        /// </summary>
        public void SpawnAnimation()
        {
            var spawnParticle = Instantiate(_spawnParticlePrefab);
            spawnParticle.transform.position = transform.position;
            spawnParticle.transform.localScale = Vector3.zero;
            spawnParticle.transform.DOScale(transform.localScale.x, 0.2f).SetEase(Ease.OutBack);
            // Reparented to the player's parent, so it does not inherit the player's scale and
            // movement.
            spawnParticle.transform.SetParent(transform.parent);
            
            
            // The holder's current scale becomes the target for the grow-in and for
            // NewMoveAnimation's reset, so it must be read before zeroing.
            _startScalePlayerHolder = _playerHolder.transform.localScale;
            _playerHolder.transform.localScale = Vector3.zero;
            _playerScript = gameObject.GetComponent<PlayerMechanic>();
            _myCollider = gameObject.GetComponent<CircleCollider2D>();
            _player = gameObject;
            _levelManager = Manager<LevelManager>.Instance;
            _playerModelStartScale = _baseGameObject.transform.localScale.x;
            _defaultSocketPosition = _socketImage.transform.localPosition;
            _defaultPupilPosition = _eyeImage.transform.localPosition;
            ShowCurrentPlayer();
            _startColor = _eyeImage.color;
            // Moves are blocked while spawning; nothing in this method unblocks them.
            _player.GetComponent<PlayerMechanic>().MoveIsNotAllowed = true;
            _playerHolder.transform.DOScale(_startScalePlayerHolder, 0.75f).SetDelay(0.25f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                spawnParticle.transform.DOScale(0f, 0.5f).OnComplete(() =>
                {
                    Destroy(spawnParticle);
                });
            });
        }

        /// <summary>
        /// Squashes the eye to 2% height in 0.1 s and restores it in 0.1 s. The blink sound plays
        /// only while no popup is open.
        /// </summary>
        private void BlinkEye()
        {
            if (Manager<MenuManager>.Instance.GetCurrentPopUp() == null)
            {
                Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxPlayerBlink, 1f, 0f);
            }
            _eyeImage.transform.DOScaleY(0.02f, 0.1f).SetEase(Ease.InFlash).OnComplete(() =>
            {
                _eyeImage.transform.DOScaleY(1, 0.1f).SetEase(Ease.OutFlash);
            });
        }

        /// <summary>
        /// Tints the eye yellow at once and returns it to the skin colour after timeInvulnerable
        /// seconds plus a 0.1 s fade; 3 s of invulnerability ends the tint at 3.1 s.
        /// </summary>
        public void PlayInvulnerableAnimation(float timeInvulnerable)
        {
            Sequence invulnerableSequence = DOTween.Sequence();
            _eyeImage.color = Color.yellow;
            invulnerableSequence.PrependInterval(timeInvulnerable);
            invulnerableSequence.Append(_eyeImage.DOColor(_startColor, 0.1f));
        }
    }
}

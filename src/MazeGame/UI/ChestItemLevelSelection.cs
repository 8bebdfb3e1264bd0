/*
 * Shows a bonus-level chest on the level selection map as locked, openable with a looping glow, or
 * opened, reading its state from LevelManager by chest id. Initialize stores the id and the world,
 * level and bonus numbers, then sets the sprite and flags. OnEnable works the same state out again
 * each time the object turns active, and OnDisable stops the tweens and resets the scales. A path
 * animation calls PlayAnimationReadyToBeOpened to make the chest openable. A click then opens it,
 * records it as received and hands reward data, looked up with the stored numbers, to the reward
 * screen.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using MazeGame.Managers;
using MazeGame.Util;
using MazeGame.Util.Extensions;
using MazeGame.Util.Logging;

namespace MazeGame.UI
{
	public class ChestItemLevelSelection : MonoBehaviour
	{
        [SerializeField]
        private Sprite _chestOpened;
        [SerializeField]
        private Sprite _chestClosed;
        [SerializeField]
        private Image _imageChest;
        [SerializeField]
        private Transform _transformChest;
        [SerializeField]
        private Transform _transformGlow;

        public string ChestId { get { return _chestId; } }
        public bool CanBeOpened { get; set; }
        /// <summary>
        /// Set to true by every AnimateCanBeOpenedChest call, even one where CanBeOpened is false,
        /// and never set back to false here.
        /// </summary>
        public bool IsAlreadyUnlocked { get; private set; }

        private string _chestId;
        private int _worldNr, _levelNr, _bonusNr;

        public void Initialize ( string chestId, int worldNr, int levelNr, int bonusNr )
        {
            _chestId = chestId;

            _worldNr = worldNr;
            _levelNr = levelNr;
            _bonusNr = bonusNr;

            // The openable check runs first and the received check second, so a chest that is both
            // ends up opened. The glow tween already started then finds CanBeOpened false on
            // completion and does not loop again.
            if ( Manager<LevelManager>.Instance.CanOpenBonusLevelChest( _chestId ) )
            {
                CanBeOpened = true;
                AnimateCanBeOpenedChest();
            }

            if (Manager<LevelManager>.Instance.GetReceivedBonusLevelChest( _chestId ) )
            {
                CanBeOpened = false;
                _imageChest.sprite = _chestOpened;
                _transformGlow.gameObject.SetActive(false);
            }

            // Runs after any sprite swap so the rect matches the sprite now shown.
            _imageChest.SetNativeSize();
        }

        public void BtnClickOnChest ()
        {
            if ( CanBeOpened )
                OpenChest();
            else
            {
                Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxAccessDenied, 1, 0);
                // Completing the previous shake first keeps repeated clicks on a locked chest from
                // stacking scale changes.
                transform.DOKill( complete: true );
                transform.DOShakeScale( 0.2f, 0.25f, 10, 0, true );
            }
        }

        private void OnEnable ()
        {
            // Unlike Initialize, this starts the glow only when the chest is not yet received. It
            // also turns the glow object on again in case it was hidden earlier.
            if ( Manager<LevelManager>.Instance.CanOpenBonusLevelChest( _chestId ) && !Manager<LevelManager>.Instance.GetReceivedBonusLevelChest( _chestId ) )
            {
                CanBeOpened = true;
                _transformGlow.gameObject.SetActive( true );
                AnimateCanBeOpenedChest();
            }
            else if ( Manager<LevelManager>.Instance.GetReceivedBonusLevelChest( _chestId ) )
            {
                CanBeOpened = false;
                _imageChest.sprite = _chestOpened;
                _transformGlow.gameObject.SetActive( false );
            }

            _imageChest.SetNativeSize();
        }

        private void OnDisable ()
        {
            // Killing without completing leaves the scales mid-punch, so they are set back to one.
            // The loop does not restart until OnEnable runs again.
            _transformGlow.DOKill( complete: false );
            _transformChest.DOKill( complete: false );
            _transformGlow.localScale = Vector3.one;
            _transformChest.localScale = Vector3.one;
        }

        public void PlayAnimationReadyToBeOpened ()
        {
            // Removes the chest from MenuManager's list of items still animating. It then stores
            // the openable state before the glow loop starts.
            Manager<MenuManager>.Instance.AnimatingLevelSelectionItems.Remove( this.gameObject );

            Manager<LevelManager>.Instance.SetCanOpenBonusLevelChest(_chestId);
            CanBeOpened = true;
            _transformGlow.gameObject.SetActive(true);
            AnimateCanBeOpenedChest();
        }

        /// <summary>
        /// Each cycle resets the scales, snaps the glow alpha to 1, punches the chest scale over
        /// 1s, grows the glow to 1.6x over 0.9s and fades it to 0.2 over 1s. The fade's completion
        /// calls this method again, so the loop repeats about every second while CanBeOpened stays
        /// true.
        /// </summary>
        private void AnimateCanBeOpenedChest()
        {
            IsAlreadyUnlocked = true;
            if (CanBeOpened)
            {
                _transformChest.localScale = Vector3.one;
                _transformGlow.GetComponent<Image>().DOFade(1f, 0f);
                _transformGlow.localScale = Vector3.one;
                _transformChest.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 1f, 0, 0);
                _transformGlow.DOScale(Vector3.one * 1.6f, 0.9f);
                _transformGlow.GetComponent<Image>().DOFade(0.2f, 1f).OnComplete(AnimateCanBeOpenedChest);
            }
        }

        public void OpenChest()
        {
            _transformGlow.DOKill(complete: false);
            _transformChest.DOKill(complete: false);
            _transformChest.localScale = Vector3.one;
            _transformGlow.gameObject.SetActive(false);
            _imageChest.sprite = _chestOpened;
            _imageChest.SetNativeSize();
            // With CanBeOpened false, any fade still running on the glow Image ends the loop at
            // its completion instead of restarting it.
            CanBeOpened = false;

            // Uses the world, level and bonus numbers stored by Initialize.
            var rewardData = Manager<WorldLevelDefinitionManager>.Instance.GetRewardData( _worldNr, _levelNr, _bonusNr );

            GoToReceiveReward( rewardData );
        }

        private void GoToReceiveReward ( WorldLevelDefinitionManager.RewardData reward )
        {
            // The chest is marked received before the screen changes, so OnEnable later shows it
            // opened.
            Manager<LevelManager>.Instance.SetReceivedBonusLevelChest( _chestId );

            Manager<MenuManager>.Instance.ShowScreen( ScreenType.ReceiveReward );
            AnalyticsHandler.LogDefaultActivityEvent( AnalyticsHandler.LogType.OpenenedChest );
            // The reward goes to the ReceiveRewardScreen component of whichever screen is current
            // after ShowScreen.
            Manager<MenuManager>.Instance.GetCurrentScreenInfo().Screen.GetComponent<ReceiveRewardScreen>().StartCollectReward( reward );
        }
    }
}

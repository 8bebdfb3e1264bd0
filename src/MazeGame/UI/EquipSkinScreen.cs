/*
 * Shows the equipped skin's three layers (base, socket and eye) and animates the switch to a newly
 * chosen skin before returning to a screen chosen by where the player came from. OnEnable draws
 * the current skin straight away. SetDefaultInformation then stores the source screen, makes the
 * new skin current and starts the animation. The rest positions cached in Awake let the animation
 * bring the socket and eye back down. BtnContinue ends any running animation before navigating.
 */
using System;
using DG.Tweening;
using DG.Tweening.Core;
using MazeGame.Managers;
using MazeGame.Util.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace MazeGame.UI
{
	public class EquipSkinScreen : ScreenBase
	{
		#region Constants

		/// <summary>
		/// Duration in seconds of each of the five steps in the swap sequence, so a full swap lasts
		/// 1.75 seconds.
		/// </summary>
		private const float ANIMATION_SPEED = 0.35f;

		#endregion

		#region Fields

		[SerializeField] private Image _playerBaseImage;
		[SerializeField] private Image _playerSocketImage;
		[SerializeField] private Image _playerEyeImage;
		[SerializeField] private TextMeshProUGUI _titleName;
		[SerializeField] private RectTransform _transformToGoSocket;
		[SerializeField] private RectTransform _transformToGoEye;

		/// <summary>
		/// Screen that opened this one, set by SetDefaultInformation and read in
		/// ContinueToNextScreen to pick the return target.
		/// </summary>
		private ScreenType _fromScreen;
		private float _defaultYPositionEye;
		private float _defaultYPositionSocket;
		/// <summary>
		/// Kept so that ContinueToNextScreen can end the swap animation early.
		/// </summary>
		private Sequence _animSequence;

		#endregion


		#region UnityLifeCycle

		/// <summary>
		/// Stores the resting local Y of the eye and socket before any tween moves them, so each
		/// swap returns them to the same place.
		/// </summary>
		private void Awake()
		{
			_defaultYPositionEye = _playerEyeImage.transform.localPosition.y;
			_defaultYPositionSocket = _playerSocketImage.transform.localPosition.y;
		}

		private void OnEnable()
		{
			SetCurrentEquipedSkin();
		}

		#endregion

		#region Buttons
		public void BtnContinue()
		{
			ContinueToNextScreen();
		}

		#endregion

		#region Logic

		/// <summary>
		/// Applies the current skin's sprites and colors at once, with no animation. SetNativeSize
		/// after each swap sizes the image to the new sprite's pixels so the parts are not
		/// stretched.
		/// </summary>
		private void SetCurrentEquipedSkin()
		{
			var skinData = Manager<SkinManager>.Instance.GetCurrentSkin();

			_playerBaseImage.sprite = Manager<SkinManager>.Instance.GetSprite(skinData.Skin.BaseSprite,
				SkinManager.SpriteResolution.HIRES);
			_playerBaseImage.SetNativeSize();

			_playerSocketImage.sprite = Manager<SkinManager>.Instance.GetSprite(skinData.Skin.SocketSprite,
				SkinManager.SpriteResolution.HIRES);
			_playerSocketImage.SetNativeSize();

			_playerEyeImage.sprite = Manager<SkinManager>.Instance.GetSprite(skinData.Skin.EyeSprite,
				SkinManager.SpriteResolution.HIRES);

			_playerEyeImage.SetNativeSize();

			// The skin stores colors as bare hex, and TryParseHtmlString reads hex only with a
			// leading '#'.
			ColorUtility.TryParseHtmlString("#" + skinData.Skin.BaseColor, out Color _baseColor);
			ColorUtility.TryParseHtmlString("#" + skinData.Skin.SocketColor, out Color _socketColor);
			ColorUtility.TryParseHtmlString("#" + skinData.Skin.EyeColor, out Color _eyeColor);

			_playerBaseImage.color = _baseColor;
			_playerSocketImage.color = _socketColor;
			_playerEyeImage.color = _eyeColor;
		}

		/// <summary>
		/// Must run before the animation: the new skin is made current first, so GetCurrentSkin
		/// returns it for the sequence and the title.
		/// </summary>
		public void SetDefaultInformation(ScreenType fromscreen, String newSkinId)
		{
			_fromScreen = fromscreen;

			Manager<SkinManager>.Instance.SetCurrentSkin(newSkinId);
			var skinData = Manager<SkinManager>.Instance.GetCurrentSkin();

			ChangeToNewSkinSequence(skinData);
			_titleName.text = skinData.Id;
		}

		/// <summary>
		/// Runs five steps in order. The eye lifts to its target while tilting, and takes the new
		/// sprite and color when it arrives. The socket does the same. The base fades to the new
		/// color. Then the socket and eye drop back to their cached rest heights, and the eye tilts
		/// back.
		/// </summary>
		public void ChangeToNewSkinSequence(SkinData newSkin)
		{
			ColorUtility.TryParseHtmlString("#" + newSkin.Skin.BaseColor, out Color _baseColor);

			_animSequence = DOTween.Sequence();

			_animSequence.Append(_playerEyeImage.transform.DOLocalMoveY(_transformToGoEye.localPosition.y,
					ANIMATION_SPEED)
				.OnPlay(() =>
				{
					// The tilt is a separate tween that starts with this step. It is not part of
					// the sequence, and its 0.2 s run is shorter than the step.
					_playerEyeImage.transform.DOBlendableRotateBy(new Vector3(-40f, 0f, 0f), 0.2f);
				})
				.OnComplete(() =>
				{
					_playerEyeImage.sprite = Manager<SkinManager>.Instance.GetSprite(newSkin.Skin.EyeSprite,
						SkinManager.SpriteResolution.HIRES);
					_playerEyeImage.SetNativeSize();

					ColorUtility.TryParseHtmlString("#" + newSkin.Skin.EyeColor, out Color _eyeColor);
					_playerEyeImage.color = _eyeColor;
				}));

			_animSequence.Append(_playerSocketImage.transform.DOLocalMoveY(_transformToGoSocket.localPosition.y,
					ANIMATION_SPEED)
				.OnComplete(() =>
				{
					_playerSocketImage.sprite = Manager<SkinManager>.Instance.GetSprite(newSkin.Skin.SocketSprite,
						SkinManager.SpriteResolution.HIRES);
					_playerSocketImage.SetNativeSize();
					ColorUtility.TryParseHtmlString("#" + newSkin.Skin.SocketColor, out Color _socketColor);
					_playerSocketImage.color = _socketColor;
				}));

			_animSequence.Append(_playerBaseImage.DOColor(_baseColor, ANIMATION_SPEED));

			_animSequence.Append(_playerSocketImage.transform.DOLocalMoveY(_defaultYPositionSocket,
				ANIMATION_SPEED));

			_animSequence.Append(_playerEyeImage.transform.DOLocalMoveY(_defaultYPositionEye,
					ANIMATION_SPEED)
				.OnPlay(() => { _playerEyeImage.transform.DOBlendableRotateBy(new Vector3(40f, 0f, 0f), 0.2f); }));
		}

		/// <summary>
		/// Kill(true) completes the sequence before killing it, so pressing Continue mid-swap still
		/// leaves the new skin applied. The eye rotation is reset directly because the tilt tweens
		/// run outside the sequence.
		/// </summary>
		private void ContinueToNextScreen()
		{
			_animSequence.Kill(true);
			_playerEyeImage.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
			
			switch (_fromScreen)
			{
				case ScreenType.CustomizePlayer:
					Manager<MenuManager>.Instance.ShowScreen(ScreenType.CustomizePlayer);
					break;
				// Coming from a reward shown after a completed level returns to the level-completed
				// screen, not to the reward screen; a chest opened on the map hands LevelSelection.
				case ScreenType.ReceiveReward:
					Manager<MenuManager>.Instance.ShowScreen(ScreenType.LevelCompleted);
					break;
				// Any other source screen, including the map chest case, returns to level
				// selection.
				default:
					Manager<MenuManager>.Instance.ShowScreen(ScreenType.LevelSelection);
					break;
			}
		}

		#endregion
	}
}

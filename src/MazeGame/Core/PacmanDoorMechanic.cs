/*
 * Runs a maze door that opens once, when the active level can spend the amount it asks for.
 * Initialize sets that amount and shows it on the first child's TextMeshPro. UseItem opens the
 * door when called from the player, or when the player is within one tile and the door is the
 * first blocking hit. Start must run first, since it caches the Animator.
 */
using MazeGame.Managers;
using UnityEngine;

namespace MazeGame.Core
{
	public class PacmanDoorMechanic : MonoBehaviour,IInteractableInterface
	{
		[SerializeField] private LayerMask _blockableLayer;
		public bool DoorIsOpen { get; private set; }
		public int AmountToOpen { get; set; }
		private float _currentAmount;
		private TMPro.TextMeshPro _textAmount;
		private Animator _animator;
		private Vector2 _clickPosition;
		private float _tileSize;

		public void Start()
		{
			_animator = GetComponent<Animator>();
		}

		public void Initialize(int amount,float tileSize)
		{
			_tileSize = tileSize;
			AmountToOpen = amount;
			_currentAmount = amount;
			_textAmount = transform.GetChild(0).GetComponent<TMPro.TextMeshPro>();
			_textAmount.text = _currentAmount.ToString();
		}

		private bool IsPlayerNextToMe()
		{
			Transform player = LevelManager.Instance.CurrentActiveLevel.Properties.Player.transform;
			Vector2 directionFromPlayerToMe = (transform.position - player.position).normalized;

			// The 1.001 factor lets a neighbour at exactly one tile away pass despite float error;
			// with a tile size of 1, distances up to 1.001 count.
			if(Vector2.Distance(player.position,transform.position) <= _tileSize * 1.001)
			{
				RaycastHit2D rayCast;
				rayCast = Physics2D.Raycast(player.position, directionFromPlayerToMe, _tileSize, _blockableLayer);
				// A ray that hits nothing on the blockable layer falls through to false.
				if (rayCast.collider != null)
				{
					if(rayCast.collider.tag != General.Extensions.Tags.PacmanDoor.ToString())
					{
						return false;
					}
					else
					{
						return true;
					}
				}
			}
			return false;
		}

		public float Distance(Vector2 fromPosition)
		{
			return Vector2.Distance(transform.position, fromPosition);
		}

		public void UseItem(bool fromPlayer)
		{
			// The DoorIsOpen check keeps the amount from being spent twice.
			if ((fromPlayer && !DoorIsOpen) || (IsPlayerNextToMe() && !DoorIsOpen))
			{
				if(LevelManager.Instance.CurrentActiveLevel.CanOpenPacmanDoor(AmountToOpen))
				{
					// The sound plays only while no popup is open.
					if(Manager<MenuManager>.Instance.GetCurrentPopUp() == null)
					{
						Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxGamePacmanDoorOpen, 1, 0);
					}
					LevelManager.Instance.CurrentActiveLevel.OpenPacmanDoor(AmountToOpen);
					DoorIsOpen = true;
					// Disabling the collider lets the player through and stops raycasts from
					// hitting the door.
					GetComponent<BoxCollider2D>().enabled = false;
					_animator.Play("OpenDoor");
					MenuManager.Instance.GetScreen(Util.Extensions.ScreenType.InGame).GetComponent<UI.GameScreen>().UpdatePacmanCoin();
				}

			}
		}

		public void HighLightItems()
		{

		}
	}
}

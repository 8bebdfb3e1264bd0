/*
 * Runs a collectible in the maze. While idle it bobs through self-restarting punch tweens. When a
 * Player-tagged collider enters its trigger, it switches off its collider, sends the player toward
 * its position, credits one item to the first inventory slot of the in-game screen, then flies
 * there and destroys itself. The flight reprojects the object into the UI camera's space so it can
 * travel to an on-screen slot.
 */
using System.Collections;
using MazeGame.Util.Extensions;
using MazeGame.Managers;
using General.Extensions;
using General.Util;
using UnityEngine;
using DG.Tweening;
using MazeGame.UI;

public class WalkWayPickUp : MonoBehaviour
{
	#region Private Variables

	[SerializeField]
	private Transform _spriteTransform;
	[SerializeField]
	private Transform _shadowTransform;
	[SerializeField]
	private GameObject _trailObject;
	
	private int _amount;
	/// <summary>
	/// Seconds per tile of flight distance, applied after the tile count is clamped to 4..50, so a
	/// flight lasts 0.32 to 4 seconds; ten tiles give 0.8 seconds.
	/// </summary>
	private const float TWEEN_MOVE_SPEED = 0.08f;
	/// <summary>
	/// Scale per pixel of screen height; on a 1080-pixel screen the flying object is scaled to
	/// about 76.7.
	/// </summary>
	private const float SCALE_MULTIPLIER = 0.071f;

	#endregion
	
	private void Start()
	{
		FloatTowardsNewPoint(Random.Range(0, 1));
	}

	/// <summary>
	/// Kills the bobbing tweens so their completion callback does not restart them on a destroyed
	/// object.
	/// </summary>
	private void OnDestroy()
	{
		_shadowTransform.DOKill();
		_spriteTransform.DOKill();
	}

	#region Physics

	private void OnTriggerEnter2D(Collider2D collider)
	{
		Tags tag = Utility.ParseEnum(collider.tag, Tags.None);
		switch (tag)
		{
		case Tags.Player:
			// Disabling the collider first keeps a second trigger contact from collecting the item
			// again.
			GetComponent<CircleCollider2D>().enabled = false;
			Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.Player.TweenToTargetPosition(transform.position, false, Vector2.zero);
			AnimateWalkWay();
			break;
		}
	}

	private void AnimateWalkWay()
	{
		Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxGamePickupCollect, 1.0f, 0.0f);
		
		// Going from main-camera world point to screen point to UI-camera world point keeps the
		// object at the same spot on screen while moving it into UI space; z is then zeroed.
		Vector3 V3ScreenPos = Camera.main.WorldToScreenPoint(transform.position);
		Vector3 V3WorldPos = GameObject.FindWithTag("UICAMERA").GetComponent<Camera>().ScreenToWorldPoint(V3ScreenPos);
		V3WorldPos.z = 0.0f;
		transform.position = V3WorldPos;

		// Only direct children are iterated, so deeper descendants keep their layer.
		foreach (Transform t in transform)
		{
			t.gameObject.layer = LayerMask.NameToLayer(       Layermasks.UI.ToString());
		}
		this.gameObject.layer = LayerMask.NameToLayer(       Layermasks.UI.ToString());
		_trailObject.SetActive(true);
		transform.localScale = new Vector3(SCALE_MULTIPLIER * Screen.height, SCALE_MULTIPLIER * Screen.height,0);
		_trailObject.GetComponent<TrailRenderer>().widthMultiplier = transform.localScale.x;
		
		//Fly To UI
		Vector2 targetPosition = Manager<MazeGame.Managers.MenuManager>.Instance.GetScreen(ScreenType.InGame).GetComponent<GameScreen>().InventoryPickUpItems[0].transform.position;

		float distanceToTarget = Vector2.Distance(transform.position, targetPosition);

		Vector2 relativeTargetDistance = targetPosition - (Vector2)transform.position;
		
		var time = Mathf.Clamp(Vector3.Distance(targetPosition,transform.position) / Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.TileSize,4,50) * TWEEN_MOVE_SPEED;

		// The item is credited as the flight starts, not when it arrives.
		Manager<MazeGame.Managers.MenuManager>.Instance.GetScreen(ScreenType.InGame).GetComponent<GameScreen>().InventoryPickUpItems[0].GetComponent<WalkWayPickUpItem>().PickUpItem(1);
		transform.DOBlendableMoveBy(new Vector3(relativeTargetDistance.x, relativeTargetDistance.y, 0), time).SetEase(Ease.Linear);
		
		// A second blendable move adds a sideways bow of one eighth of the distance that yoyos
		// back to zero over the same total time, so the path arcs. It bows right when x is at most
		// half of Screen.width and left otherwise, and its end destroys the object just as the
		// straight move finishes.
		if (transform.position.x <= Screen.width / 2)
		{
			transform.DOBlendableMoveBy(new Vector3((distanceToTarget / 8), 0.0f, 0f), time / 2)
				.SetLoops(2,LoopType.Yoyo).OnComplete(delegate { Destroy(gameObject); });
		}
		else
		{
			transform.DOBlendableMoveBy(new Vector3(-(distanceToTarget / 8), 0.0f, 0f), time / 2)
				.SetLoops(2,LoopType.Yoyo).OnComplete(delegate { Destroy(gameObject); });
		}
	}

	private IEnumerator WaitForExecute()
	{
		yield return null;
		Manager<AudioManager>.Instance.PlayEffect( Manager<AudioManager>.Instance.sfxGamePickupCollect, 1.0f, 0.0f);
		
		Manager<MenuManager>.Instance.GetScreen(MazeGame.Util.Extensions.ScreenType.InGame).GetComponent<TweenIngameItems>().TweenBridge(this.transform.position);

		Destroy(this.gameObject);
	}

	#endregion

	#region Animation

	private void FloatTowardsNewPoint(float delay)
	{
		// Completing any running tweens first prevents overlapping loops; the shadow-scale
		// completion calls this again with no delay, so the bob repeats until OnDestroy kills it.
		_shadowTransform.DOKill(true);
		_spriteTransform.DOKill(true);
		_spriteTransform.DOPunchScale(new Vector3(0.1f,0.1f,0.1f), 3f).SetEase(Ease.Linear).SetDelay(delay);
		_shadowTransform.DOPunchPosition(new Vector3(0f,-0.05f,0f), 3f).SetEase(Ease.Linear).SetDelay(delay);
		_shadowTransform.DOPunchScale(new Vector3(-0.1f,-0.1f,-0.1f), 3f).SetEase(Ease.Linear).SetDelay(delay).OnComplete(delegate { FloatTowardsNewPoint(0); });
	}

	#endregion
}

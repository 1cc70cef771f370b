/*
 * Animates one item dropped in battle and handles its pickup. Drop tweens the object to a landing
 * point while a bounce clip plays, and tapping is turned on only when that tween completes. A tap,
 * or the battle entering Victory or Escape, runs CollectItem once. A consumable marked useOnPickUp
 * plays its effect on the spot; any other item goes into the active inventory and flies to the
 * leader's StevenBC before being pooled.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class LootDrop:MonoBehaviour
{
	public Animator animator;
	
	public tk2dSprite sprite;
	public tk2dUIItem uiItem;
	public Sortable sortable;
	
	public AudioClip pickUpSound;
	
	private Item _item;
	
	/// <summary>
	/// Guards CollectItem, which can be reached from a tap, from state changes and from
	/// OnTweenComplete.
	/// </summary>
	private bool _isCollected = false;
	
	void Awake()
	{
		if(sprite == null) sprite = GetComponent<tk2dSprite>();
		if(uiItem == null) uiItem = GetComponent<tk2dUIItem>();
	}
	
	void OnEnable()
	{
		uiItem.OnDown += HandleOnDown;
		
		if(BattleController.instance != null) BattleController.instance.EnterState += HandleEnterState;
	}
	
	void OnDisable()
	{
		uiItem.OnDown -= HandleOnDown;
		
		sprite.transform.localScale = Vector3.one;
		
		if(BattleController.instance != null) BattleController.instance.EnterState -= HandleEnterState;
	}
	
	public void Drop(Vector3 startPosition, float angle, float distance)
	{
		_isCollected = false;
		
		// Tapping stays off while the drop is in flight; OnTweenComplete turns it back on.
		uiItem.enabled = false;
		
		if(!gameObject.activeSelf) gameObject.SetActive(true);
		
		transform.position = startPosition;
		
		Vector3 endPosition = startPosition;
		
		// The angle is in radians and the vertical spread is halved. With distance 10, angle 0
		// lands 10 units to the right and angle π/2 lands 5 units lower.
		endPosition.x += Mathf.Cos(angle)*distance;
		endPosition.y -= Mathf.Sin(angle)*distance*0.5f;
		
		float duration;
		
		if(Random.value < 0.5f)
		{
			animator.Play("Bounce1");
			duration = 1f;
		}
		else
		{
			animator.Play("Bounce2");
			duration = 7f/6f;
		}
		
		HOTween.To(transform,duration,new TweenParms().Prop("position",endPosition)
			.Ease(EaseType.EaseOutSine)
			.OnComplete(OnTweenComplete));
	}
	
	private void HandleOnDown()
	{
		GFAudioManager.instance.PlayClip(pickUpSound, 1f,false,0f,128,GFAudioManager.SFX_GROUP);
		
		animator.Play("Hit");
		
		CollectItem();
	}
	
	public Item item
	{
		get { return _item; }
		set
		{
			// Refresh reads spriteName, so an assigned item must not be null.
			if(value == _item) return;
			
			_item = value;
			
			Refresh();
		}
	}
	
	private void CollectItem()
	{
		if (_isCollected)
		{
			return;
		}
		
		_isCollected = true;
		
		uiItem.enabled = false;
		
		if(_item is Consumable && (_item as Consumable).useOnPickUp)
		{
			if (!BattleController.instance.battleFinished)
			{
				ActionEffect effect = ObjectPool.instance.GetObjectForType((_item as Consumable).effect.name, false, sprite.transform.position).GetComponent<ActionEffect>();
				
				effect.Init(null, null, BattleController.instance, _item as Consumable);
				
				// Runs on BattleController rather than on this object, which is passed to
				// ObjectPool.PoolObject2 right after.
				BattleController.instance.StartCoroutine(WaitForEffect(effect));
			}
			
			ObjectPool.PoolObject2(gameObject, false);
		}
		else
		{
			PlayerGameState.instance.activeInventory.AddItem(_item, true);
		
			BattleController.instance.StartCoroutine(SendToSteven());
		}
	}
	
	private void HandleEnterState(BattleState state)
	{
		if(state == BattleState.Victory || state == BattleState.Escape)
		{
			CollectItem();
		}
		else if(state == BattleState.Loss)
		{
			uiItem.enabled = false;
		}
	}
	
	private void OnTweenComplete()
	{
		// A drop that lands after the battle has ended may have missed the EnterState event, so
		// the state is applied here. _isCollected prevents a second collection.
		if (BattleController.instance.battleFinished)
		{
			HandleEnterState(BattleController.instance.stateType);
		}
		else
		{
			uiItem.enabled = true;
		}
	}
	
	private IEnumerator WaitForEffect(ActionEffect effect)
	{
		yield return BattleController.instance.StartCoroutine(effect.Play());
		
		effect.Done();
		
		ObjectPool.PoolObject2(effect.gameObject,false);
	}
	
	private IEnumerator SendToSteven()
	{
		StevenBC steven = GameController.instance.leader.battleChar as StevenBC;
		
		// Flies to Steven's center x at the height of his transform. The item is queued on him
		// only after the 0.5 s tween finishes.
		Tweener tween = HOTween.To(transform,0.5f,new TweenParms().Prop("position",new Vector3(steven.center.x,steven.transform.position.y,0f)).Ease(EaseType.EaseInSine));
		
		yield return BattleController.instance.StartCoroutine(tween.WaitForCompletion());
		
		steven.QueueItemDrop(_item);
		
		ObjectPool.PoolObject2(gameObject, false);
	}
	
	private void Refresh()
	{
		sprite.SetSprite(_item.spriteName);
	}
}

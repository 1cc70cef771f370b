/*
 * Keeps a collider on the sprite named linkTo inside an AEAnimationControllerTk2dNew, finding that
 * sprite again whenever the animation changes. The handler picks the linked transform, and
 * LateUpdate then converts its world position into the controller's local space for a 3D box
 * centre or a 2D collider offset.
 */
using UnityEngine;

public class AEAnimationControllerTk2dNewCollider : MonoBehaviour {
	#region public params
	public AEAnimationControllerTk2dNew controller;
	public BoxCollider boxCollider;
	public Collider2D collider2D;
	public string linkTo;
	public Vector3 offset;
	#endregion

	#region private params
	private Transform _linkToTransform;
	#endregion
	
	#region lifecycle
	void Start () {
		if(controller == null){
			controller = GetComponent<AEAnimationControllerTk2dNew>();
		}

		if(boxCollider == null) {
			boxCollider = GetComponent<BoxCollider>();
		}

		if(controller != null)
		{
			HandleOnAnimationChange(controller);
		}
	}

	void OnEnable()
	{
		if(controller == null){
			controller = GetComponent<AEAnimationControllerTk2dNew>();
		}
		if(controller == null) return;

		if(controller.isCompact)
		{
			// The change handler is subscribed only for compact controllers; otherwise the link is
			// looked up only here and in Start.
			controller.OnAnimationChange += HandleOnAnimationChange;
		}
		
		if(controller.sprites != null)
		{
			HandleOnAnimationChange(controller);
		}
	}
	
	void OnDisable()
	{
		controller.OnAnimationChange -= HandleOnAnimationChange;
	}
	
	void LateUpdate () {
		if(_linkToTransform == null) return;
		RefreshPosition();
	}
	#endregion

	#region public methods
	public void RefreshPosition()
	{
		Vector3 localPos = controller.transform.InverseTransformPoint(_linkToTransform.position) + offset;
		
		if(boxCollider != null)
		{
			// Depth is the controller's world z times its z factor, negated: at z 2 with factor 1
			// the centre's z is -2, and after a flip (factor -1) it is 2.
			localPos.z = -controller.transform.position.z * controller.zIndexFactor;
			boxCollider.center = localPos;
		}
		else if(collider2D != null)
		{
			/**
			 * Not sure whether the position of a 2D collider is local or global...
			 **/
			if(collider2D is CircleCollider2D)
			{
				(collider2D as CircleCollider2D).offset = new Vector2(localPos.x, localPos.y);
			}
			else if(collider2D is BoxCollider2D)
			{
				(collider2D as BoxCollider2D).offset = new Vector2(localPos.x, localPos.y);
			}
			else if(collider2D is PolygonCollider2D)
			{
				(collider2D as PolygonCollider2D).transform.localPosition = localPos;
			}
		}
	}
	#endregion
	
	#region event handlers
	private void HandleOnAnimationChange(AEAnimationController obj)
	{
		for(int i = 0, iMax = controller.sprites.Count; i < iMax; i++)
		{
			// The first active sprite with a matching name wins; if none matches, the previous
			// link is kept.
			if(controller.sprites[i].name.Equals(linkTo) && controller.sprites[i].gameObject.activeSelf)
			{
				_linkToTransform = controller.sprites[i].transform;
				break;
			}
		}
	}
	#endregion
}

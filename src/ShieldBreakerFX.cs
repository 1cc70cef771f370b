/*
 * Holds inspector references to an effect's components and has no behaviour of its own.
 */
using UnityEngine;

public class ShieldBreakerFX : MonoBehaviour {
	public SelfDestruct selfDestruct;
	public tk2dSprite sprite;
	public tk2dSpriteAnimator animator;
	public Sortable sortable;
}

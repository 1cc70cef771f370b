/*
 * Enum of projectile kinds, plus a component holding a projectile's type, animator, direction and
 * sorting references.
 */
using UnityEngine;
using I2.Loc;

public enum BlueBossProjectileType
{
	MARIUS_PROJECTILE,
	GIGANOTODON_PROJECTILE,
	LIONFISH_PROJECTILE,
	Fish,
	WaterBall,
	MAX_PROJECTILE,
	NONE
}

public class BlueBossProjectile : MonoBehaviour
{
	public BlueBossProjectileType type;
	public AEAnimationControllerTk2dNew animator;
	public DirectionControls direction;
	public SortableAEAnimationControllerTk2d sortable;
}

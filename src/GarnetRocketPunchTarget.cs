/*
 * Drives a moving crosshair for a rocket punch. While isUpdating is true, each frame the target
 * sprite traces a sine-based path, the container spins, and a circle overlap finds the first enemy
 * on the HitTargets layer that is not underground. The sprite switches to a white version while it
 * has a target and back when it loses one. curTarget exposes the current target, and OnDisable
 * clears it. Stop freezes the motion and plays the Stop animation.
 */
using UnityEngine;

public class GarnetRocketPunchTarget : MonoBehaviour
{
    public tk2dSprite targetSprite;
    public Animator animator;

    public float detectionRadius = 10.0f;

    public float frequencyX = 1.3f;
    public float frequencyY = 3.6f;

    public float distanceX = 100.0f;
    public float distanceY = 70.0f;

    public float rotationSpeed;

    private Transform _targetTransform;
    private BattleCharacter _curTarget;

    private void Awake()
    {
        _targetTransform = targetSprite.transform;
    }

    private void OnDisable()
    {
        targetSprite.SetSprite("garnet_rockets_target");
        _curTarget = null;
    }

	private void Update()
	{
	    if (!isUpdating) return;

	    Vector3 pos = _targetTransform.localPosition;

	    // Independent sines on x and y give a looping figure. With the defaults, x swings ±100 at
	    // 1.3 radians per second and y swings ±70 at 3.6.
	    pos.x = Mathf.Sin(Time.time * frequencyX) * distanceX;
	    pos.y = Mathf.Sin(Time.time * frequencyY) * distanceY;

	    _targetTransform.localPosition = pos;

	    // Rotate
	    Vector3 rot = transform.localRotation.eulerAngles;
	    // rotationSpeed is applied in degrees per frame, not per second.
	    rot.z += rotationSpeed;

	    transform.localRotation = Quaternion.Euler(rot);

	    rot = _targetTransform.localRotation.eulerAngles;
	    // The child is turned back by the same amount, so the sprite keeps its world orientation
	    // while the parent spins.
	    rot.z -= rotationSpeed;

	    _targetTransform.localRotation = Quaternion.Euler(rot);

        // Look for targets
	    Collider2D[] targets = Physics2D.OverlapCircleAll(new Vector2(_targetTransform.position.x, _targetTransform.position.y), detectionRadius, 1 << LayerMask.NameToLayer("HitTargets"));

        Collider2D target;
        HitTarget hitTarget = null;
        BattleCharacter possibleTarget = null;

        for (int i = 0, j = targets.Length; i < j; i++)
        {
            target = targets[i];
            hitTarget = target.GetComponent<HitTarget>();

            if (hitTarget != null)
            {
                if (hitTarget.battleCharacter.tag.Equals("Enemy")) 
                {
                    if (!hitTarget.battleCharacter.properties.isUnderground)
                    {
                        possibleTarget = hitTarget.battleCharacter;
                        // Takes the first enemy found that is above ground and ignores any others
                        // in range.
                        break;
                    }
                }
            }
        }

        // Switches to the white sprite when a new target is acquired, including a switch straight
        // from one enemy to another. It reverts only when nothing is in range.
        if (possibleTarget != null && possibleTarget != _curTarget)
        {
            _curTarget = possibleTarget;
            targetSprite.SetSprite("garnet_rockets_target_white");
        }
        else if (_curTarget != null && possibleTarget == null)
        {
            _curTarget = null;
            targetSprite.SetSprite("garnet_rockets_target");
        }
	}

    /// <summary>
    /// Because this is named Start, Unity also calls it once before the first Update, so updating
    /// begins when the component first runs, as well as on explicit calls.
    /// </summary>
    public void Start()
    {
        if (isUpdating) return;

        isUpdating = true;
    }

    public void Stop()
    {
        if (!isUpdating) return;

        isUpdating = false;

        animator.Play("Stop");
    }

    public BattleCharacter curTarget
    {
        get
        {
            return _curTarget;
        }
    }

    public bool isUpdating
    {
        get;
        set;
    }
}

/*
 * Runs an aimed spear throw. The caster plays a wind-up, then holds a stopped legs clip while a
 * pooled torso animation rotates with the aim GUI until aiming ends. The angle from the GUI's
 * diamond to its centre sets the throw direction. At frame 6 of the throw the GUI is pooled, and a
 * pooled spear placed on the torso is tweened 568 units that way, reporting hits through
 * TargetHit. Afterwards the spear and torso are reset and pooled, and the caster's collider and
 * default animation are restored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*
 * NOTE: The PearlSpearThrow doesn't apply any status effects, at least in this version, so they've been programmed into the character's encounter scripting.
 * */
public class PearlSpearThrow : ActionEffect
{
	public AudioClip guiAppearSound;
	public AudioClip throwSound;
	public AudioClip voSound;

	private AEAnimationTk2dNew torsoAnim;
	private PearlSpearThrowGUI aimGUI;

	// Note: Current setup.
	private Vector3 torsoOffset = new Vector3(-1.5f, 16.25f, 0.0f);
	/// <summary>
	/// Applied in the torso's local space before unparenting, so the spear's angle adds the torso's
	/// aim rotation.
	/// </summary>
	private Vector3 spearRotationOffset = new Vector3(0.0f, 0.0f, 23f);
	/// <summary>
	/// Local to the torso, so it scales, flips and rotates with it.
	/// </summary>
	private Vector3 spearPositionOffset = new Vector3(116f, 66f, 0.0f);
	public float damageModifier = 2.75f;

    public PearlSpearThrow()
    {
    }

    public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
    {
        base.Init(caster, targets, battleController, action);

        // Stays off through Play so the stopped legs pose is not replaced; restored at the end of
        // Play.
        this._caster.animator.returnToDefault = false;
    }

    public override IEnumerator Play()
    {
        base.StartCoroutine(base.Play());
        // Note: No collide whilst handled.
        this._caster.animator.GetComponent<Collider2D>().enabled = false;
        // Note: Pin back.
        this._caster.animator.Play("attack2_ready_throw", false, true, false);
        AEAnimationTk2d anim = this._caster.animator.currentAnim;
        while(anim.isPlaying)
            yield return null;
        // Note: Pin front and stop the animation.
        this._caster.animator.Play("attack2_throw_legs", false, true, false);
        // Holds the legs clip until Play() resumes it at the throw.
        this._caster.animator.Stop();
        this.torsoAnim = ObjectPool.instance.GetObjectForType("PearlTorsoAnimation", false, Vector3.zero, false).GetComponent<AEAnimationTk2dNew>();
        // The field is rewritten on each Play: x is 1.5 when flipped and -1.5 otherwise.
        if(this._caster.animator.flipH)
        {
            this.torsoAnim.flipH = true;
            this.torsoOffset.x = 1.5f;
        }
        else
        {
            this.torsoAnim.flipH = false;
            this.torsoOffset.x = -1.5f;
        }
        // Note: Setting up the torso animation.
        this.torsoAnim.transform.position = this._caster.transform.position + this.torsoOffset;
        this.torsoAnim.gameObject.SetActive(true);
        // Shares the caster's sorting order so the torso draws with the body.
        this.torsoAnim.SortingOrder = this._caster.sortable.sortingOrder;
        // Note: Setting up the GUI.
        this.aimGUI = ObjectPool.instance.GetObjectByComponent<PearlSpearThrowGUI>("PearlSpearThrowGUI", false);
        this.aimGUI.transform.position = this.torsoAnim.transform.position + new Vector3(0.0f, 20f, 0.0f);
        this.aimGUI.flipped = this._caster.animator.flipH;
        this.aimGUI.arrowAnimator.sortingOrder = this._caster.sortable.sortingOrder;
        GFAudioManager.instance.PlayClip(this.guiAppearSound, 1f, false, 0.0f, 128, GFAudioManager.SFX_GROUP);
        // Note: Waiting for the aim GUI to appear.
        yield return base.StartCoroutine(this.aimGUI.Show(22.5f));
        while(this.aimGUI.isAiming)
        {
            // Only z changes: it follows the negated angleDiff each frame while aiming.
            this.torsoAnim.transform.rotation = Quaternion.Euler(this.torsoAnim.transform.eulerAngles.x, this.torsoAnim.transform.eulerAngles.y, -this.aimGUI.angleDiff);
            yield return null;
        }
        // Angle in degrees of the line from the diamond to the GUI centre.
        float throwAngle = Mathf.Atan2(this.aimGUI.cachedTransform.position.y - this.aimGUI.diamondGUI.position.y, this.aimGUI.cachedTransform.position.x - this.aimGUI.diamondGUI.position.x) * Mathf.Rad2Deg;
        // Legs and torso restart together for the throw.
        this._caster.animator.Play();
        this.torsoAnim.GoToAndPlay(0);
        GFAudioManager.instance.PlayClip(this.throwSound, 1f, false, 0.0f, 128, GFAudioManager.SFX_GROUP);
        GFAudioManager.instance.PlayClip(this.voSound, 1f, false, 0.0f, 128, GFAudioManager.SFX_GROUP);
        anim = this._caster.animator.currentAnim;
        // Note: Time to throw the spear.
        while(anim.currentFrame < 6)
            yield return null;
        // The GUI is returned to its default scale, flip and rotation before pooling, so the next
        // use starts from that state.
        this.aimGUI.mainGUI.localScale = Vector3.one;
        this.aimGUI.flipped = false;
        this.aimGUI.cachedTransform.localRotation = Quaternion.identity;
        ObjectPool.PoolObject2(this.aimGUI.gameObject, false);
        PearlSpear spear = ObjectPool.instance.GetObjectByComponent<PearlSpear>("PearlSpear", false);
        // Unsubscribed once the tween ends so the pooled spear no longer calls into this effect.
        spear.TargetHit += HandleTargetHit;
        spear.transform.localScale = this.torsoAnim.transform.localScale;
        // Parenting turns the offsets into world space; unparenting keeps that world pose while
        // the spear moves alone.
        spear.transform.parent = this.torsoAnim.transform;
        spear.transform.localRotation = Quaternion.Euler(this.spearRotationOffset);
        spear.transform.localPosition = this.spearPositionOffset;
        spear.transform.parent = null;
        Vector3 direction;
        direction.x = Mathf.Cos(throwAngle * Mathf.Deg2Rad);
        direction.y = Mathf.Sin(throwAngle * Mathf.Deg2Rad);
        float distance2D = 568f;
        float throwSpeed = 1200f;
        Vector3 destination = spear.transform.position;
        // Example: 0 degrees puts the destination 568 units right; 30 degrees gives about +492 x
        // and +284 y.
        destination.x += (direction.x * distance2D);
        destination.y += (direction.y * distance2D);
        spear.gameObject.SetActive(true);
        spear.checkForHits = true;
        // SpeedBased makes 1200 units per second, so the 568-unit throw takes about 0.47 s.
        Holoville.HOTween.Tweener tween = Holoville.HOTween.HOTween.To(spear.transform, throwSpeed, new Holoville.HOTween.TweenParms().Prop("position", destination).SpeedBased());
        yield return this._battleController.StartCoroutine(tween.WaitForCompletion());
        spear.TargetHit -= HandleTargetHit;
        spear.transform.localScale = Vector3.one;
        spear.transform.rotation = Quaternion.identity;
        ObjectPool.PoolObject2(spear.gameObject, false);
        this.torsoAnim.GoToAndStop(0);
        this.torsoAnim.transform.rotation = Quaternion.identity;
        this.torsoAnim.flipH = false;
        ObjectPool.PoolObject2(this.torsoAnim.gameObject, false);
        // Re-enables the collider that was turned off at the start of Play.
        this._caster.animator.GetComponent<Collider2D>().enabled = true;
        this._caster.animator.returnToDefault = true;
        this._caster.animator.PlayDefault(true);
    }

    void HandleTargetHit(BattleCharacter target)
    {
        // Underground targets take no damage from the spear.
        if(!target.properties.isUnderground)
        {
            this.HitTarget(this._caster, target, this.damageModifier, false, false);
            if(target.stats.isDead)
            {
                target.MarkAsDead();
            }
        }
    }
}

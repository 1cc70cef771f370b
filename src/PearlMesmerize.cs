/*
 * Runs the caster's mesmerize move: a pooled GUI is placed near the bottom of the camera view and
 * spun, then the caster's mesmerize animation and a pooled hologram play, and the hologram is
 * tweened toward the single target. Init must run before Play, since it picks the target and
 * fetches the GUI and hologram from the pool. Reset pools both again and removes the hologram from
 * the sort list that Play adds it to. Once the hologram stops closing in on the target, a
 * non-elite target gets Mesmerize and an elite one shows an IMMUNE message.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PearlMesmerize : ActionEffect
{
	public AudioClip attackSound;
	public float attackSoundDelay;

	private BattleCharacter target;
	private PearlMesmerizeGUI gui;
	private PearlMesmerizeHologram hologram;

	public float hologramDistance = 750.0f;

	public PearlMesmerize()
	{
	}

	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		// Only the first entry of the targets list is used; an empty list would throw here.
		this.target = this._targets[0];
		this.gui = ObjectPool.instance.GetObjectByComponent<PearlMesmerizeGUI>("Pearl_MesmerizeGUI", false);
		this.hologram = ObjectPool.instance.GetObjectByComponent<PearlMesmerizeHologram>("PearlMesmerizeHologram", false);
		this.hologram.flipped = this._caster.animator.flipH;
	}

	public override IEnumerator Play()
	{
		base.StartCoroutine(base.Play());
		// Keeps the caster on the mesmerize clip rather than its default; turned back on once the
		// reversed playback starts.
		this._caster.animator.returnToDefault = false;
		Vector3 newPos = this.gui.transform.position;
		newPos.x = GameCamera.instance.position.x;
		// Note: Position fix for wide screens.
		newPos.y = GameCamera.instance.position.y + ((GameCamera.instance.cameraTk2d.ScreenExtents.height * -0.5f) + 100.0f);
		this.gui.transform.position = newPos;
		this.gui.upgradeLevel = this._caster.GetAbilityUpgradeLevel(this._action);
		this.gui.Show();
		yield return new WaitForSeconds(0.2f);
		// Note: GUI will now resolve at this point.
		yield return base.StartCoroutine(this.gui.Spin());
		this.gui.gameObject.SetActive(false);
		this._caster.animator.Play("mesmerize", false, true, false);
		// Subtracting the animator's local offset puts the hologram's animation, not its root, on
		// the caster's position.
		this.hologram.transform.position = this._caster.transform.position - this.hologram.animator.transform.localPosition;
		this.hologram.gameObject.SetActive(true);
		this.hologram.animator.GoToAndPlay(0);
		this._battleController.sortManager.sortList.Add(this.hologram.sortable);
		GFAudioManager.instance.PlayClip(this.attackSound, 1f, false, this.attackSoundDelay, 128, GFAudioManager.SFX_GROUP);
		AEAnimationTk2d anim = this._caster.animator.currentAnim;
		while(anim.isPlaying)
			yield return null;
		AEClipTemplate clip = this._caster.animator.GetClipByName("mesmerize");
		// The backwards flag stays on the clip until the last line of Play clears it, so the next
		// mesmerize plays forward.
		clip.anim.PlayBackwards = true;
		this._caster.animator.PlayFromFrame(clip.name, 15, true);
		this._caster.animator.returnToDefault = true;
		while(this.hologram.animator.currentFrame < 73)
			yield return null;
		Vector3 direction = this.target.transform.position - this.hologram.transform.position;
		direction.Normalize();
		// The move is relative, so the hologram travels hologramDistance past its start along this
		// line. Example: a target 300 units to the right gives (750, 0, 0), overshooting it.
		direction *= this.hologramDistance;
		// Note: Move the hologram towards the target, continue to do so until it has passed.
		Holoville.HOTween.Tweener tween = Holoville.HOTween.HOTween.To(this.hologram.transform, this.hologram.animator.frameDuration * (this.hologram.animator.lastFrame - this.hologram.animator.currentFrame), new Holoville.HOTween.TweenParms().Prop("position", direction, true).Ease(Holoville.HOTween.EaseType.EaseInSine));
		float prevDistance = Vector3.Distance(this.target.transform.position, this.hologram.transform.position);
		do
		{
			yield return null;
			// The first frame the distance grows means the closest point has passed.
			float newDistance = Vector3.Distance(this.target.transform.position, this.hologram.transform.position);
			// Note: This will mean it has reached it's target, which means it has attempted to hit, so continue onwards.
			if(newDistance > prevDistance || tween.isComplete)
			{
				break;
			}
			prevDistance = newDistance;
		}while(true);

		// Note: Current hit registry.
		this.target.FlashHit(0.15f);
		if(!this.target.properties.isElite)
		{
			this.target.AddStatusEffect(typeof(Mesmerize), this.gui.numTurns + 1, string.Empty);
		}
		else
		{
            ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage", false).Show(BattleMessageType.Other, "IMMUNE", this.target.center);
		}
		// Play ends only after the tween finishes, so the hologram is in place until Reset.
		yield return base.StartCoroutine(tween.WaitForCompletion());
		clip.anim.PlayBackwards = false;
	}

	protected override void Reset()
	{
		base.Reset();
		ObjectPool.PoolObject2(this.gui.gameObject, false);
		this.gui = null;
		this._battleController.sortManager.sortList.Remove(this.hologram.sortable);
		ObjectPool.PoolObject2(this.hologram.gameObject, false);
		this.hologram = null;
	}
}

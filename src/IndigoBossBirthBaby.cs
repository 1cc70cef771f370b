/*
 * Makes the boss body give birth to a scorpion minion. At spawnFrame of the birth animation, a
 * pooled IndigoScorpion appears beside the body on its facing side and joins the scene's draw
 * sorting. It is registered as the body's minion, runs to its assigned minion slot and only then
 * is added to the battle's enemies. The caster must be an IndigoBossTailGem whose body drives the
 * animation.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

public class IndigoBossBirthBaby : ActionEffect
{
	public AudioClip birthSound;
	public int spawnFrame = 23;
	public float minionScale = 1f;
	private IndigoBossTailGem _tail;
	
	public override void Init(BattleCharacter caster, System.Collections.Generic.List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		
		_tail = _caster as IndigoBossTailGem;
	}
	
	public override IEnumerator Play()
	{
		StartCoroutine(base.Play());
		
		GFAudioManager.instance.PlayClip(birthSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
		
		_tail.body.PlayBirthBaby();
		
		AEAnimationTk2d anim = _tail.body.animator.currentAnim;
		
		while (anim.currentFrame < spawnFrame) yield return null;
		
		// The spawn point is 100 units toward the body's facing side (+x when facing east) and 40
		// units below it.
		Vector3 spawnPos = _tail.body.transform.position +
			(_tail.body.direction.direction == Direction.East ? new Vector3(100f, -40f, 0f) : new Vector3(-100f, -40f, 0f)
		);
		
		BattleCharacter newScorpion = ObjectPool.instance.GetObjectForType("IndigoScorpion", false, spawnPos, true).GetComponent<BattleCharacter>();
		newScorpion.transform.parent = _tail.body.transform.parent.parent;
		
		newScorpion.direction.direction = _tail.body.direction.direction;
		
		_battleController.sortManager.sortList.Add(newScorpion.animator.GetComponent<Sortable>());
		
		yield return new WaitForSeconds(0.5f);
		
		_tail.body.AddMinion(newScorpion);
		
		yield return StartCoroutine(newScorpion.movement.RunTo(_tail.body.GetMinionPosition(newScorpion).position, _tail.direction.direction));
		
		_battleController.AddEnemy(newScorpion);
	}
}

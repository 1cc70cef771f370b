/*
 * Battle character whose death hides its animator object and hands the visual over to a pooled
 * GreenGemDeath object placed at its position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Glow;

public class GreenGemBC : BattleCharacter
{
	public Character character;

	protected override IEnumerator PlayDeathSequence()
	{
		animator.gameObject.SetActive(false);
		GreenGemDeath gemDeath = ObjectPool.instance.GetObjectByComponent<GreenGemDeath>("GreenGemDeath", false);
		gemDeath.greenGemBC = this;
		gemDeath.transform.position = transform.position;
		gemDeath.gameObject.SetActive(true);

		StopCurrentSequence(true);

		// The sequence is already ended above; yield break only makes the method an iterator.
		yield break;
	}
}

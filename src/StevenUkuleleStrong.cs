/*
 * A ukulele song that plays the heal effect on each target and gives it AttackUp for numTurns
 * turns.
 */
using UnityEngine;
using Holoville.HOTween;

public class StevenUkuleleStrong : StevenUkulele
{
	public int numTurns = 2;

	protected override void ApplySong ()
	{
		int len = _targets.Count;
		for (int i = 0; i < len; i++)
		{
			_targets[i].PlayHeal();
			_targets[i].AddStatusEffect(typeof(AttackUp), numTurns, string.Empty);
		}
	}
}

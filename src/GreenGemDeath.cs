using UnityEngine;
using System.Collections;

/// <summary>
/// A green gem's pooled shatter effect: plays once where the gem died, then goes back to the pool.
/// </summary>
public class GreenGemDeath : MonoBehaviour {
	public AEAnimationTk2dNew anim;
	public GreenGemBC greenGemBC;

	private void OnEnable() {
		anim.GoToAndPlay(0);
		StartCoroutine(PoolWhenDone());
	}

	private IEnumerator PoolWhenDone() {
		while(anim.isPlaying) {
			yield return null;
		}
		greenGemBC = null;
		ObjectPool.PoolObject2(gameObject, false);
	}
}

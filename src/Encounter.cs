/*
 * Holds the data for one battle: options, the enemies to spawn, and the objects that decide and
 * stage its end. BattleEvent is a coroutine hook that does nothing on its own. The three boss end
 * events share one sequence: freeze the boss and flash the screen twice, and have the party leader
 * raise a prism sprite. The boss's death particles fly into the prism under screen shake, and then
 * the sprite is pooled and the leader goes back to its default animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Serializable, so its fields are edited inline on whatever component holds it.
/// </summary>
[System.Serializable]
public class Encounter {

	public bool playBattleMusic = true;
	public AudioClip battleMusic;

	public bool playBattleStartSound = true;
	public AudioClip battleStartSound;

	public bool itemsEnabled = true;

	public bool additionalLootDropsEnabled = true;

	public bool escapeEnabled = true;

	public Direction enemySide = Direction.East;

	public List<EnemyDefinition> enemies = new List<EnemyDefinition>();

	/// <summary>
	/// Hidden from the inspector and created empty by the constructor, so it is never null after
	/// construction.
	/// </summary>
	[HideInInspector]
	public List<BattleCharacter> battleChars;

	/// <summary>
	/// These are components referenced from the encounter rather than data stored in it.
	/// </summary>
	public EndBattleConditions endConditions;
	public BattleEvent endEvent;

	public List<string> drawWeaponVOSounds;

	public Encounter() {
		battleChars = new List<BattleCharacter>();
	}
}

/// <summary>
/// Per-enemy settings: a prefab, facing, level, scale and XP reward, each with a separate diamond
/// variant. Item and chance lists are hidden from the inspector.
/// </summary>
public class EnemyDefinition : MonoBehaviour {
	public GameObject enemyPrefab;
	public Direction direction;
	public int level = 1;
	public float scale = 1f;
	public int xpReward = -1;

	public int diamondLevel = 1;
	public float diamondScale = 1f;
	public int diamondXPReward = -1;

	public bool includeDefaultLootDrops = true;

	[HideInInspector]
	public List<Item> items = new List<Item>();
	[HideInInspector]
	public List<int> chances = new List<int>();

	/// <summary>
	/// Copies facing and name from an existing character, so a definition can be built from an
	/// enemy already in a scene.
	/// </summary>
	public void Init(BattleCharacter enemy) {
		direction = enemy.direction.initialDirection;
		name = enemy.name;
	}
}

/// <summary>
/// The base event finishes on its first step, so running it adds no delay to the battle's end.
/// </summary>
public class BattleEvent : MonoBehaviour {
	public virtual IEnumerator Play(BattleController controller) {
		yield break;
	}
}

public class BlueBossEndEvent : BattleEvent {
	
	public override IEnumerator Play(BattleController controller) {
		
		// Takes the first BlueBossBC among the starting enemies. If there is none, the Stop call
		// below throws.
		BlueBossBC blueBoss = null;
		int len = controller.startingEnemies.Count;
		for (int a = 0; a < len; a++) {
			if (controller.startingEnemies[a] is BlueBossBC) {
				blueBoss = controller.startingEnemies[a] as BlueBossBC;
				break;
			}
		}

		// Freezes the boss on its current frame before the flashes.
		blueBoss.animator.currentAnim.Stop(false);
		
		yield return new WaitForSeconds(1f);
		
		GameCamera.instance.screenFlasher.FlashScreen(0.25f);
		yield return new WaitForSeconds(0.25f);
		GameCamera.instance.screenFlasher.FlashScreen(0.25f);
		yield return new WaitForSeconds(0.5f);

		PlayerCharacter steven = GameController.instance.leader;
		// The captured anim is the intro, so the loop waits only for the intro and not the queued
		// hold.
		steven.animator.Play("itemCollect_intro", true, true);
		steven.animator.AddToQueue("itemCollect_hold", true, true);
		AEAnimationTk2d anim = steven.animator.currentAnim;
		
		while (anim.isPlaying) {
			yield return null;
		}
		
		// Takes a sprite from the pool and shows the prism 56 units above the leader on the
		// Effects sorting layer.
		tk2dSprite prismSprite = ObjectPool.instance.GetObjectByComponent<tk2dSprite>("GameSpriteSprite");
		prismSprite.transform.position = steven.transform.position + new Vector3(0f, 56f, 0);
		prismSprite.SetSprite("item_prism");
		prismSprite.GetComponent<Renderer>().sortingLayerName = "Effects";
		prismSprite.gameObject.SetActive(true);
		
		// The shake starts faint at 0.1 and tweens up to 2 over one second while the boss plays
		// its death.
		GameCamera.instance.screenShaker.StartShaking(new Vector3(0.1f, 0.1f));
		Holoville.HOTween.HOTween.To(GameCamera.instance.screenShaker, 1f, new Holoville.HOTween.TweenParms().Prop("positionIntensity", new Vector3(2f, 2f, 0f)));
		
		blueBoss.PlayDeath();
		
		// The pool key is the name of the boss's death particle prefab. The particles start at the
		// boss's center and are drawn toward the prism.
		BossDeathParticles deathParticles = ObjectPool.instance.GetObjectByComponent<BossDeathParticles>(blueBoss.effects.deathParticlePrefab.name);
		deathParticles.transform.position = blueBoss.center;
		deathParticles.gameObject.SetActive(true);
		// This runs on the controller as its own coroutine with a six-second cap, so it proceeds
		// alongside the death animation.
		controller.StartCoroutine(deathParticles.Play(prismSprite.gameObject, 0.05f, 6f));
		
		anim = blueBoss.animator.currentAnim;
		
		while (anim.isPlaying) {
			yield return null;
		}
		
		// Once the death animation ends, a strong shake of 6 eases down to 1 over one second.
		GameCamera.instance.screenShaker.StartShaking(new Vector3(6f, 6f, 0));
		Holoville.HOTween.HOTween.To(GameCamera.instance.screenShaker, 1f, new Holoville.HOTween.TweenParms().Prop("positionIntensity", new Vector3(1f, 1f, 0f)));
		
		// Holds the shake until the particle object is no longer active.
		while (deathParticles.gameObject.activeSelf) {
			yield return null;
		}
		
		GameCamera.instance.screenShaker.StopShake();
		yield return new WaitForSeconds(0.5f);
		
		// The prism goes back to the pool before the leader's outro starts.
		ObjectPool.PoolObject2(prismSprite.gameObject);
		
		steven.animator.Play("itemCollect_outro", true, true);
		
		anim = steven.animator.currentAnim;
		
		while (anim.isPlaying) {
			yield return null;
		}
		
		steven.animator.PlayDefault(true);
	}
}

public class GreenBossEndEvent : BattleEvent {

	public override IEnumerator Play(BattleController controller) {
		
		// Same sequence as the blue boss, with a five-second cap on the particles.
		GreenBossBC greenBoss = null;
		int len = controller.startingEnemies.Count;
		for (int a = 0; a < len; a++) {
			if (controller.startingEnemies[a] is GreenBossBC) {
				greenBoss = controller.startingEnemies[a] as GreenBossBC;
				break;
			}
		}
		
		greenBoss.animator.currentAnim.Stop(false);
		
		yield return new WaitForSeconds(1f);
		
		GameCamera.instance.screenFlasher.FlashScreen(0.25f);
		yield return new WaitForSeconds(0.25f);
		GameCamera.instance.screenFlasher.FlashScreen(0.25f);
		yield return new WaitForSeconds(0.5f);
		
		PlayerCharacter steven = GameController.instance.leader;
		steven.animator.Play("itemCollect_intro", true, true);
		steven.animator.AddToQueue("itemCollect_hold", true, true);
		AEAnimationTk2d anim = steven.animator.currentAnim;
		
		while (anim.isPlaying) {
			yield return null;
		}
		
		tk2dSprite prismSprite = ObjectPool.instance.GetObjectByComponent<tk2dSprite>("GameSpriteSprite");
		prismSprite.transform.position = steven.transform.position + new Vector3(0f, 56f, 0);
		prismSprite.SetSprite("item_prism");
		prismSprite.GetComponent<Renderer>().sortingLayerName = "Effects";
		prismSprite.gameObject.SetActive(true);
		
		GameCamera.instance.screenShaker.StartShaking(new Vector3(0.1f, 0.1f));
		Holoville.HOTween.HOTween.To(GameCamera.instance.screenShaker, 1f, new Holoville.HOTween.TweenParms().Prop("positionIntensity", new Vector3(2f, 2f, 0f)));
		
		greenBoss.PlayDeath();
		
		BossDeathParticles deathParticles = ObjectPool.instance.GetObjectByComponent<BossDeathParticles>(greenBoss.effects.deathParticlePrefab.name);
		deathParticles.transform.position = greenBoss.center;
		deathParticles.gameObject.SetActive(true);
		controller.StartCoroutine(deathParticles.Play(prismSprite.gameObject, 0.05f, 5f));
		
		anim = greenBoss.animator.currentAnim;
		
		while (anim.isPlaying) {
			yield return null;
		}
		
		GameCamera.instance.screenShaker.StartShaking(new Vector3(6f, 6f, 0));
		Holoville.HOTween.HOTween.To(GameCamera.instance.screenShaker, 1f, new Holoville.HOTween.TweenParms().Prop("positionIntensity", new Vector3(1f, 1f, 0f)));
		
		while (deathParticles.gameObject.activeSelf) {
			yield return null;
		}
		
		GameCamera.instance.screenShaker.StopShake();
		yield return new WaitForSeconds(0.5f);

		ObjectPool.PoolObject2(prismSprite.gameObject);

		steven.animator.Play("itemCollect_outro", true, true);

		anim = steven.animator.currentAnim;

		while (anim.isPlaying) {
			yield return null;
		}

		steven.animator.PlayDefault(true);

		// The achievement unlocks only if no character in numFalls has a count above zero.
		bool noFalls = true;
		foreach (Character c in controller.numFalls.Keys) {
			if (controller.numFalls[c] > 0) {
				noFalls = false;
				break;
			}
		}

		if (noFalls) {
			SocialSystem.UnlockAchievementId("SUATL_bossbeateruppers");
		}
	}
}

public class IndigoBossEndEvent : BattleEvent {
	public override IEnumerator Play(BattleController controller) {
		
		// The indigo boss has three tails, and each one has its own animator and tail animator.
		// All of these are stopped along with the body.
		IndigoBossBody body = null;
		int len = controller.startingEnemies.Count;
		for (int a = 0; a < len; a++) {
			if (controller.startingEnemies[a] is IndigoBossBody) {
				body = controller.startingEnemies[a] as IndigoBossBody;
				break;
			}
		}

		body.animator.currentAnim.Stop(false);
		body.tail1.animator.currentAnim.Stop(false);
		body.tail1.tailAnimator.Stop();
		body.tail2.animator.currentAnim.Stop(false);
		body.tail2.tailAnimator.Stop();
		body.tail3.animator.currentAnim.Stop(false);
		body.tail3.tailAnimator.Stop();
		
		yield return new WaitForSeconds(1f);
		
		GameCamera.instance.screenFlasher.FlashScreen(0.25f);
		yield return new WaitForSeconds(0.25f);
		GameCamera.instance.screenFlasher.FlashScreen(0.25f);
		yield return new WaitForSeconds(0.5f);
		
		PlayerCharacter steven = GameController.instance.leader;
		steven.animator.Play("itemCollect_intro", true, true);
		// Unlike the other two events, the hold is queued with false as its second argument.
		steven.animator.AddToQueue("itemCollect_hold", false, true);
		AEAnimationTk2d anim = steven.animator.currentAnim;
		
		while (anim.isPlaying) {
			yield return null;
		}
		
		tk2dSprite prismSprite = ObjectPool.instance.GetObjectByComponent<tk2dSprite>("GameSpriteSprite");
		prismSprite.transform.position = steven.transform.position + new Vector3(0f, 56f, 0);
		prismSprite.SetSprite("item_prism");
		prismSprite.GetComponent<Renderer>().sortingLayerName = "Effects";
		prismSprite.gameObject.SetActive(true);
		
		GameCamera.instance.screenShaker.StartShaking(new Vector3(0.1f, 0.1f));
		Holoville.HOTween.HOTween.To(GameCamera.instance.screenShaker, 1f, new Holoville.HOTween.TweenParms().Prop("positionIntensity", new Vector3(2f, 2f, 0f)));
		
		body.PlayDeath();
		
		BossDeathParticles deathParticles = ObjectPool.instance.GetObjectByComponent<BossDeathParticles>(body.effects.deathParticlePrefab.name);
		deathParticles.transform.position = body.center;
		deathParticles.gameObject.SetActive(true);
		controller.StartCoroutine(deathParticles.Play(prismSprite.gameObject, 0.05f, 6f));
		
		anim = body.animator.currentAnim;
		
		while (anim.isPlaying) {
			yield return null;
		}
		
		GameCamera.instance.screenShaker.StartShaking(new Vector3(6f, 6f, 0));
		Holoville.HOTween.HOTween.To(GameCamera.instance.screenShaker, 1f, new Holoville.HOTween.TweenParms().Prop("positionIntensity", new Vector3(1f, 1f, 0f)));
		
		while (deathParticles.gameObject.activeSelf) {
			yield return null;
		}
		
		GameCamera.instance.screenShaker.StopShake();
		yield return new WaitForSeconds(0.5f);
		
		ObjectPool.PoolObject2(prismSprite.gameObject);
		
		steven.animator.Play("itemCollect_outro", true, true);
		
		anim = steven.animator.currentAnim;
		
		while (anim.isPlaying) {
			yield return null;
		}
		
		steven.animator.PlayDefault(true);
	}
}

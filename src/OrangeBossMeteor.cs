/*
 * A pooled meteor that falls on a BattleCharacter when enabled with that character set. Fall shows
 * a target marker, picks a landing point near the character, starts the meteor startDistance away
 * along a random angle on the character's facing side, and tweens it in at a fixed speed. It
 * raises BonusCheck 0.35 seconds before impact and Hit on impact, then hides the marker and
 * returns itself to the pool. OnDisable restores the sprite and clears the character and Hit.
 */
using UnityEngine;
using System.Collections;
using System;

public class OrangeBossMeteor : MonoBehaviour {
	public float minAngle;
	public float maxAngle;
	public float startDistance;
	public tk2dSprite sprite;
	public BattleCharacter character;
	public float targetRadius = 20;
	public float speed = 400;
	public float minScale = 1.5f;
	public float maxScale = 1.5f;
	public event Action<BattleCharacter> Hit;
	public event Action<BattleCharacter,float> BonusCheck;
	public Vector3 shakeIntensity = new Vector3(4,4,0);
	private ProjectileTarget projectileTarget;

	/// <summary>
	/// character must be set before the object is enabled; an enabled meteor without one does
	/// nothing.
	/// </summary>
	void OnEnable() {
		if(character != null) {
			StartCoroutine(Fall());	
		}
	}

	void OnDisable() {
		sprite.gameObject.SetActive(true);
		character = null;
		Hit = null;
	}

	IEnumerator Fall() {
		projectileTarget = ObjectPool.instance.GetObjectByComponent<ProjectileTarget>("Projectile_Target");
		projectileTarget.transform.position = character.transform.position;
		projectileTarget.Show();

		float angle = UnityEngine.Random.Range(0,Mathf.PI * 2);
		float radius = UnityEngine.Random.Range(0,targetRadius);

		Vector3 targetPos = character.transform.position;
		targetPos.x += Mathf.Round(radius * Mathf.Sin(angle));
		// Halving the vertical offset turns the landing circle into an ellipse, for example a
		// radius of 20 giving at most ±10 on y.
		targetPos.y += Mathf.Round(radius * Mathf.Cos(angle)) * 0.5f;
		
		// The approach angle is mirrored for characters facing west.
		if(character.direction.direction == Direction.West) {
			angle = UnityEngine.Random.Range(minAngle,maxAngle);
			angle = 90 - angle;
			angle = -angle;
		} else {
			angle = UnityEngine.Random.Range(minAngle,maxAngle);
			angle = 90 - angle;
		}
		
		Vector3 startPos = targetPos;
		startPos.x += Mathf.Round(startDistance * Mathf.Sin(angle * Mathf.Deg2Rad));
		startPos.y += Mathf.Round(startDistance * Mathf.Cos(angle * Mathf.Deg2Rad));
		
		transform.position = startPos;
		transform.localRotation = Quaternion.Euler(0,0,(90 - angle) - 180);
	
		float newScale = UnityEngine.Random.Range(minScale,maxScale);
		sprite.scale = new Vector3(newScale,newScale,1);

		Holoville.HOTween.Tweener tween = Holoville.HOTween.HOTween.To(transform,speed,
			new Holoville.HOTween.TweenParms()
			.Prop("position", targetPos)
			.SpeedBased()
			);
		
		float distance = Vector3.Distance(transform.position, targetPos);
		// overflow measures how late the first frame past this mark arrived, so BonusCheck
		// handlers can allow for frame timing.
		float blockStartTime = (distance / speed) - 0.35f;
		while(tween.elapsed < blockStartTime) {
			yield return null;
		}
		
		float overflow = tween.elapsed - blockStartTime;
		if(BonusCheck != null) BonusCheck(character, overflow);
	
		yield return StartCoroutine(tween.WaitForCompletion());
		GameCamera.instance.screenShaker.Shake(0.25f,shakeIntensity,true,1);
		GameCamera.instance.screenFlasher.FlashScreen(0.1f, false);
		
		sprite.gameObject.SetActive(false);
		
		Transform effect = ObjectPool.instance.GetObjectForType("OrangeTurtleProjectileFX",false,targetPos).transform;
		effect.transform.localRotation = Quaternion.Euler(-90,0,-90);
		
		if(Hit != null) Hit(character);
		Hit = null;
		BonusCheck = null;
		
		projectileTarget.Hide();
		ObjectPool.PoolObject2(gameObject);
	}
}

/*
 * Makes a battle character trail a leader. It starts moving once it is farther than maxDistance
 * and keeps moving until it is within minDistance, so the gap between the two thresholds stops
 * start-stop jitter. While following, the heading and run animation are refreshed only every
 * directionDelay seconds, but position advances every frame along the last heading at the
 * character's run speed. Stopping, or disabling the component, returns the animator to its default
 * clip.
 */
using UnityEngine;

public class Follow : MonoBehaviour {

	public Transform leader;
	public float minDistance = 40f;
	public float maxDistance = 60f;
	public float directionDelay = 0.5f;
	
	private BattleCharacter battleCharacter;
	private bool following;
	private float directionDelayCount;
	private Vector3 direction;
	/// <summary>
	/// Added to the leader-minus-self vector, so the heading aims slightly above the leader's
	/// position.
	/// </summary>
	private static Vector3 OFFSET = new Vector3(0.0f, 1.5f, 0.0f);
	
	void Awake() {
		battleCharacter = GetComponent<BattleCharacter>();
		directionDelayCount = 0.0f;
	}
	
	void Update() {
		if (leader == null) {
			return;
		}
		
		var wasFollowing = following;
		if (following) {
			following = Vector3.Distance(transform.position, leader.position) > minDistance;
		} else {
			following = Vector3.Distance(transform.position, leader.position) > maxDistance;
		}
		
		if (following) {
			directionDelayCount -= Time.deltaTime;
			
			// The count starts at zero, so the first following frame picks a heading at once.
			// Adding the delay rather than resetting to it keeps a steady cadence.
			if (directionDelayCount < 0.0f) {
				directionDelayCount += directionDelay;
				direction = (leader.position - transform.position + OFFSET).normalized;
				battleCharacter.direction.FacePosition(transform.position + direction);
				// North and south use dedicated clips only when the animator has them; every other
				// case falls back to run_side.
				if (battleCharacter.direction.direction == Direction.North && battleCharacter.animator.ContainsClip("run_north")) {
					battleCharacter.animator.Play("run_north", false, true, false);
				} else if (battleCharacter.direction.direction == Direction.South && battleCharacter.animator.ContainsClip("run_south")) {
					battleCharacter.animator.Play("run_south", false, true, false);
				} else {
					battleCharacter.animator.Play("run_side", false, true, false);
				}
			}
		
			// Any running action sequence is stopped on every frame of following, before the move
			// is applied.
			battleCharacter.StopCurrentSequence(true);
			transform.position += direction * battleCharacter.movement.runSpeed * Time.deltaTime;
		} else if (wasFollowing) {
			directionDelayCount = 0.0f;
			battleCharacter.animator.Play(battleCharacter.animator.defaultClip.name, false, true, false);
		}
	}
	
	void OnDisable() {
		battleCharacter.animator.Play(battleCharacter.animator.defaultClip.name, false, true, false);
		directionDelayCount = 0.0f;
		following = false;
	}
}

/*
 * Serializable lists of audio clips for each battle event. Each list starts as an empty list
 * rather than null, so it can be iterated without first being assigned.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class BattleCharacterSounds {
	
	public List<AudioClip> activateSounds = new List<AudioClip>();
	public List<AudioClip> deactivateSounds = new List<AudioClip>();
	
	public List<AudioClip> blockSounds = new List<AudioClip>();
	
	public List<AudioClip> hurtSounds = new List<AudioClip>();
	public List<AudioClip> lowHealthSounds = new List<AudioClip>();
	public List<AudioClip> healedSounds = new List<AudioClip>();
	public List<AudioClip> deathSounds = new List<AudioClip>();
}

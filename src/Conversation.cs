using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A dialogue asset: lines shown one after another by a DialogueTree. Speaker, text and choices are keys of
/// the language sheet; a line with choices waits for the player to pick one instead of a tap.
/// </summary>
public class Conversation : ScriptableObject {
	[Serializable]
	public class Line {
		public string speaker = string.Empty;
		public string text = string.Empty;
		public List<string> choices = new List<string>();
	}

	public string sheet = "DIALOGUE";
	public List<Line> lines = new List<Line>();
}

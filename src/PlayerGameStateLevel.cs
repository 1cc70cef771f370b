using System;
using System.Collections.Generic;

/// <summary>
/// Progress kept for one level: completion and the secrets found in it.
/// </summary>
[Serializable]
public class PlayerGameStateLevel {
	public bool isComplete;
	public List<string> chestsOpened = new List<string>();
	public List<string> environmentGlintsComplete = new List<string>();
	public List<int> hiddenRoomsEntered = new List<int>();
	public List<string> puzzleDoorsSolved = new List<string>();
	public List<string> otherTriggers = new List<string>();
}

/*
 * Unity component that only holds a serialized list of BattleCharacter references.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleCharacterMulti : MonoBehaviour
{
	public List<BattleCharacter> battleCharacters = new List<BattleCharacter>();
}

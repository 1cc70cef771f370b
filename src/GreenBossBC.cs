/*
 * Declares a BattleCharacter subclass that adds no members of its own.
 */
using UnityEngine;

public class GreenBossBC : BattleCharacter 
{
}

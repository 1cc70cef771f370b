/// <summary>
/// Adds nothing; all behaviour comes from GreenBeetleStompAttack.
/// </summary>
public class RedBeetleStompAttack : GreenBeetleStompAttack
{
}

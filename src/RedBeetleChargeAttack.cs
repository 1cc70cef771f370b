/// <summary>
/// Adds nothing; all behaviour comes from GreenBeetleChargeAttack.
/// </summary>
public class RedBeetleChargeAttack : GreenBeetleChargeAttack
{
}

/// <summary>
/// Adds nothing; all behaviour comes from GreenBeetleCharge.
/// </summary>
public class RedBeetleCharge : GreenBeetleCharge
{
}

/// <summary>
/// Class to store the result of an action.
/// </summary>
public class ActionResult
{
}

namespace GameActions {
	/// <summary>
	/// The base of the game's menu actions (ViewItemsAction). It sits in its own namespace so that it
	/// doesn't hide System.Action in the files that declare `event Action`.
	/// </summary>
	public class Action {
	}
}

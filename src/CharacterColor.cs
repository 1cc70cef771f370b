/// <summary>
/// Seven colours, in rainbow order from red to violet, valued 0 to 6.
/// </summary>
public enum CharacterColor { Red, Orange, Yellow, Green, Blue, Indigo, Violet }

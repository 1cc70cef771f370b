/// <summary>
/// Colour of a light-door key; keys of a type open the keypads of the same type.
/// </summary>
public enum KeyType { Red, Orange, Green, Blue, Indigo }

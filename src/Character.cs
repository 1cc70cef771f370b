/// <summary>
/// The party characters; None is 0 and so the default value.
/// </summary>
public enum Character { None, Steven, Garnet, Amethyst, Pearl }

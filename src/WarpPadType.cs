/// <summary>
/// An Entrance pad beams the party in at the start of a stage; an Exit pad ends it.
/// </summary>
public enum WarpPadType { Entrance, Exit }

/// <summary>
/// Chapter a level belongs to; None means no chapter, optional holds the side levels.
/// </summary>
public enum LevelChapter { None, BlueSeaSpire, optional }

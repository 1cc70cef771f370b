/// <summary>
/// Six character emotions; Default is 0 and so the enum's default.
/// </summary>
public enum CharacterEmotion { Default, Happy, Sad, Hurt, Crazy, Crying }

// Stands in for 2D Toolkit's tk2dSystem: the asset platform ("1x", "2x", ...) sprites are loaded for.
public static class tk2dSystem {
	public static string CurrentPlatform;
}

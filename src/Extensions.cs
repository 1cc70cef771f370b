using UnityEngine;

/// <summary>
/// Extension methods the game calls on engine types.
/// </summary>
public static class Extensions {
	/// <summary>
	/// "RRGGBB" or "RRGGBBAA", with or without a leading '#'.
	/// </summary>
	public static Color HexToColor(this string hex) {
		hex = hex.TrimStart('#');
		float a = hex.Length >= 8 ? System.Convert.ToInt32(hex.Substring(6, 2), 16) / 255f : 1f;
		return new Color(System.Convert.ToInt32(hex.Substring(0, 2), 16) / 255f,
			System.Convert.ToInt32(hex.Substring(2, 2), 16) / 255f,
			System.Convert.ToInt32(hex.Substring(4, 2), 16) / 255f, a);
	}

	public static void SetLayerRecursively(this GameObject gameObject, int layer) {
		gameObject.layer = layer;
		Transform t = gameObject.transform;
		for (int i = 0, len = t.childCount; i < len; i++) {
			t.GetChild(i).gameObject.SetLayerRecursively(layer);
		}
	}

	public static bool LayerCullingIncludes(this Camera camera, string layerName) {
		int layer = LayerMask.NameToLayer(layerName);
		return layer >= 0 && (camera.cullingMask & (1 << layer)) != 0;
	}
}

using UnityEngine;

/// <summary>
/// Extension methods the game calls on engine types.
/// </summary>
public static class Extensions {
	/// <summary>
	/// An opaque colour from "RRGGBB".
	/// </summary>
	public static Color HexToColor(this string hex) {
		return new Color(System.Convert.ToInt32(hex.Substring(0, 2), 16) / 255f,
			System.Convert.ToInt32(hex.Substring(2, 2), 16) / 255f,
			System.Convert.ToInt32(hex.Substring(4, 2), 16) / 255f, 1f);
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

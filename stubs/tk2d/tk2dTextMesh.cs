// Stands in for 2D Toolkit's tk2dTextMesh: keeps its text, colour, scale and order; wraps and measures text
// with a nominal glyph size; draws nothing.
using System.Text;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour {
	const float GlyphWidth = 10f, LineHeight = 20f;

	[SerializeField] string _text = "";
	[SerializeField] Color _color = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;
	public int wordWrapWidth;

	public string text { get { return _text; } set { _text = value; } }
	public Color color { get { return _color; } set { _color = value; } }
	public Vector3 scale { get { return _scale; } set { _scale = value; } }
	public int SortingOrder {
		get { return GetComponent<Renderer>().sortingOrder; }
		set { GetComponent<Renderer>().sortingOrder = value; }
	}

	// Rebuilds the mesh in the toolkit; here there is no mesh.
	public void Commit() {}

	// Breaks lines after the last space that fits in wordWrapWidth (0: no wrapping); a word keeps its trailing space.
	public string FormatText(string source) {
		if (wordWrapWidth <= 0 || string.IsNullOrEmpty(source)) {
			return source;
		}
		StringBuilder sb = new StringBuilder();
		float x = 0f;
		int i = 0;
		while (i < source.Length) {
			if (source[i] == '\n') {
				sb.Append('\n');
				x = 0f;
				i++;
				continue;
			}
			int end = i;
			while (end < source.Length && source[end] != ' ' && source[end] != '\n') {
				end++;
			}
			float wordWidth = (end - i) * GlyphWidth;
			if (end < source.Length && source[end] == ' ') {
				end++;
			}
			if (x > 0f && x + wordWidth > wordWrapWidth) {
				sb.Append('\n');
				x = 0f;
			}
			sb.Append(source, i, end - i);
			x += (end - i) * GlyphWidth;
			i = end;
		}
		return sb.ToString();
	}

	// Bounds of the wrapped string, anchored at its lower left corner.
	public Bounds GetEstimatedMeshBoundsForString(string str) {
		string[] lines = (FormatText(str) ?? "").Split('\n');
		int longest = 0;
		foreach (string line in lines) {
			longest = Mathf.Max(longest, line.Length);
		}
		Vector3 size = new Vector3(longest * GlyphWidth * Mathf.Abs(_scale.x), lines.Length * LineHeight * Mathf.Abs(_scale.y), 0f);
		return new Bounds(size * 0.5f, size);
	}
}

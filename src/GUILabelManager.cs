using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hint labels and pointing hands. A label is a pooled "GUILabel" text put under the GUI anchor
/// that matches its text anchor and found again by its text; a positive duration removes it after
/// that many seconds (real seconds with ignoreTimeScale). One hand points in the GUI and one in
/// the game world at a time; each is a pooled "TutorialHand" that fades out when removed.
/// </summary>
public class GUILabelManager : MonoBehaviour {
	private static GUILabelManager _instance;

	private Dictionary<string, tk2dTextMesh> _labels = new Dictionary<string, tk2dTextMesh>();
	private Dictionary<string, TextAnchor> _anchors = new Dictionary<string, TextAnchor>();
	private TutorialHand _hand;
	private TutorialHand _gameHand;

	public static GUILabelManager instance {
		get {
			if (_instance == null) {
				_instance = new GameObject("GUILabelManager").AddComponent<GUILabelManager>();
			}
			return _instance;
		}
	}

	public void ShowLabel(string text, TextAnchor anchor, Vector3 offset, float duration = -1f, bool ignoreTimeScale = false, string sortingLayerName = "UI", string layerName = "GUI") {
		RemoveLabel(text);
		tk2dTextMesh label = ObjectPool.instance.GetObjectByComponent<tk2dTextMesh>("GUILabel");
		label.text = text;
		label.transform.parent = anchor == TextAnchor.UpperCenter ? GUICamera.instance.anchorUpperCenter
			: anchor == TextAnchor.MiddleCenter ? GUICamera.instance.anchorMiddleCenter : GUICamera.instance.anchorLowerCenter;
		label.transform.localPosition = offset;
		label.GetComponent<Renderer>().sortingLayerName = sortingLayerName;
		label.gameObject.SetLayerRecursively(LayerMask.NameToLayer(layerName));
		_labels[text] = label;
		_anchors[text] = anchor;
		if (duration > 0f) {
			StartCoroutine(RemoveLater(text, label, duration, ignoreTimeScale));
		}
	}

	private IEnumerator RemoveLater(string text, tk2dTextMesh label, float duration, bool ignoreTimeScale) {
		if (ignoreTimeScale) {
			yield return StartCoroutine(IndependentTime.WaitForSeconds(duration));
		} else {
			yield return new WaitForSeconds(duration);
		}
		tk2dTextMesh current;
		if (_labels.TryGetValue(text, out current) && current == label) {
			RemoveLabel(text);
		}
	}

	public void RemoveLabel(string text) {
		tk2dTextMesh label;
		if (_labels.TryGetValue(text, out label)) {
			_labels.Remove(text);
			_anchors.Remove(text);
			ObjectPool.PoolObject2(label.gameObject);
		}
	}

	/// <summary>
	/// Removes every label shown at that anchor.
	/// </summary>
	public void RemoveLabel(TextAnchor anchor) {
		foreach (string text in new List<string>(_anchors.Keys)) {
			if (_anchors[text] == anchor) {
				RemoveLabel(text);
			}
		}
	}

	/// <summary>
	/// A hand in the GUI at the offset from the parent.
	/// </summary>
	public void ShowHand(TutorialHandType type, Vector3 offset, Transform parent, TutorialHandDirection direction, string sortingLayerName = "UI", string layerName = "GUI") {
		RemoveHand();
		_hand = PlaceHand(type, offset, parent, direction, 1f, sortingLayerName);
		_hand.gameObject.SetLayerRecursively(LayerMask.NameToLayer(layerName));
	}

	/// <summary>
	/// A hand in the game world at the offset from the parent (a world position without one).
	/// </summary>
	public void ShowGameHand(TutorialHandType type, Vector3 offset, Transform parent, TutorialHandDirection direction, float scale = 1f, string sortingLayerName = "Default") {
		RemoveGameHand();
		_gameHand = PlaceHand(type, offset, parent, direction, scale, sortingLayerName);
	}

	private TutorialHand PlaceHand(TutorialHandType type, Vector3 offset, Transform parent, TutorialHandDirection direction, float scale, string sortingLayerName) {
		TutorialHand hand = ObjectPool.instance.GetObjectByComponent<TutorialHand>("TutorialHand");
		hand.transform.parent = parent;
		hand.transform.localPosition = offset;
		hand.type = type;
		hand.direction = direction;
		hand.transform.localScale = new Vector3(hand.transform.localScale.x * scale, scale, 1f);
		hand.sortingLayerName = sortingLayerName;
		return hand;
	}

	public void RemoveHand() {
		if (_hand != null) {
			_hand.FadeOut(0.25f);
			_hand = null;
		}
	}

	public void RemoveGameHand() {
		if (_gameHand != null) {
			_gameHand.FadeOut(0.25f);
			_gameHand = null;
		}
	}
}

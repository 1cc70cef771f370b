using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The dialogue box. PlayConversation shows a conversation's lines in order, each until the box is tapped or,
/// for a line with choices, until a choice button is tapped; the picked choice's key is kept in lastChoice.
/// Play does the same on a box taken from the pool and put back afterwards.
/// </summary>
public class DialogueTree : MonoBehaviour {
	public tk2dTextMesh speakerText;
	public tk2dTextMesh lineText;
	public tk2dUIItem tapArea;
	// Each choice button holds the text mesh of its choice.
	public List<tk2dUIItem> choiceButtons = new List<tk2dUIItem>();

	private static string _lastChoice = string.Empty;
	private Conversation.Line _line;
	private bool _tapped;
	private string _choice;

	public static string lastChoice {
		get { return _lastChoice; }
	}

	public static IEnumerator Play(Conversation conversation) {
		DialogueTree tree = ObjectPool.instance.GetObjectForType("DialogueTree", false).GetComponent<DialogueTree>();
		tree.transform.parent = GUICamera.instance.anchorLowerCenter;
		tree.transform.localPosition = Vector3.zero;
		yield return tree.PlayConversation(conversation);
		ObjectPool.PoolObject(tree.gameObject);
	}

	void OnEnable() {
		tapArea.OnClick += HandleTap;
		foreach (tk2dUIItem button in choiceButtons) {
			button.OnClickUIItem += HandleChoice;
		}
	}

	void OnDisable() {
		tapArea.OnClick -= HandleTap;
		foreach (tk2dUIItem button in choiceButtons) {
			button.OnClickUIItem -= HandleChoice;
		}
	}

	public IEnumerator PlayConversation(Conversation conversation) {
		gameObject.SetActive(true);
		_lastChoice = string.Empty;
		foreach (Conversation.Line line in conversation.lines) {
			_line = line;
			_tapped = false;
			_choice = null;
			speakerText.text = Language.Get(line.speaker, conversation.sheet);
			lineText.text = Language.Get(line.text, conversation.sheet);
			for (int i = 0; i < choiceButtons.Count; i++) {
				choiceButtons[i].gameObject.SetActive(i < line.choices.Count);
				if (i < line.choices.Count) {
					choiceButtons[i].GetComponentInChildren<tk2dTextMesh>().text = Language.Get(line.choices[i], conversation.sheet);
				}
			}
			tapArea.enabled = line.choices.Count == 0;
			while (line.choices.Count == 0 ? !_tapped : _choice == null) {
				yield return null;
			}
			if (_choice != null) {
				_lastChoice = _choice;
			}
		}
		_line = null;
		gameObject.SetActive(false);
	}

	private void HandleTap() {
		_tapped = true;
	}

	private void HandleChoice(tk2dUIItem button) {
		if (_line != null) {
			_choice = _line.choices[choiceButtons.IndexOf(button)];
		}
	}
}

/*
 * Fills a panel with an action's name and usage description, shrinking each text horizontally to
 * fit a maximum width. It can also flip the background vertically, moving the texts to match.
 * Awake records the texts' original scales and positions, which Init and Refresh reset to, so Init
 * relies on Awake having run first.
 */
using System;
using UnityEngine;

public class ActionDescriptionBubble : MonoBehaviour
{
	public Animation animator;
	public tk2dSlicedSprite background;
	public tk2dSprite iconSprite;
	public tk2dTextMesh nameText;
	public tk2dTextMesh descriptionText;

	/// <summary>
	/// Compared against the x size of each string's estimated mesh bounds.
	/// </summary>
	public float nameMaxWidth = 100;
	public float descriptionMaxWidth = 100;

	private Vector3 _nameBaseScale = Vector3.one;
	private Vector3 _descriptionBaseScale = Vector3.one;
	private Vector3 _nameBasePosition;
	private Vector3 _descriptionBasePosition;
	private IAction _action;
	private bool _isFlipped;

	private void Awake()
	{
		_nameBaseScale = nameText.scale;
		_descriptionBaseScale = descriptionText.scale;

		_nameBasePosition = nameText.transform.localPosition;
		_descriptionBasePosition = descriptionText.transform.localPosition;

		// The icon starts hidden, and Init only sets its sprite while it is active.
		iconSprite.gameObject.SetActive(false);
	}

	public void Init(IAction action)
	{
		_action = action;

		// Scale is reset first, so a previous action's squeeze doesn't carry into this
		// measurement.
		nameText.scale = _nameBaseScale;
		// A localisation key, when present, overrides the literal name; with neither, the text
		// reads N/A.
		nameText.text = string.IsNullOrEmpty(_action.actionName) ? "N/A" : _action.actionName.ToUpper();

		if (!string.IsNullOrEmpty(_action.actionNameKey))
		{
			nameText.text = Language.Get(_action.actionNameKey, "ITEMS,ABILITIES,ACHIEVEMENTS").ToUpper();
		}

		Bounds bounds = nameText.GetEstimatedMeshBoundsForString(nameText.text);

		if (bounds.size.x > nameMaxWidth)
		{
			Vector3 scale = nameText.scale;
			// Only x is squeezed. For example, max 100 and a 150-wide string multiply the x scale
			// by 0.667 and leave the height unchanged.
			scale.x *= nameMaxWidth / bounds.size.x;

			nameText.scale = scale;
		}

		if (iconSprite.gameObject.activeSelf)
		{
			iconSprite.SetSprite(_action.iconSpriteName);
		}

		descriptionText.scale = _descriptionBaseScale;
		// Same fallback and key override as the name, then the same width fit below.
		descriptionText.text = string.IsNullOrEmpty(_action.useDescription) ? "N/A" : _action.useDescription.ToUpper();

		if (!string.IsNullOrEmpty(_action.useDescriptionKey))
		{
			descriptionText.text = Language.Get(_action.useDescriptionKey, "ITEMS,ABILITIES,ACHIEVEMENTS").ToUpper();
		}

		bounds = descriptionText.GetEstimatedMeshBoundsForString(descriptionText.text);

		if (bounds.size.x > descriptionMaxWidth)
		{
			Vector3 scale = descriptionText.scale;
			scale.x *= descriptionMaxWidth / bounds.size.x;

			descriptionText.scale = scale;
		}
	}

	private void Refresh()
	{
		if (_isFlipped)
		{
			background.scale = new Vector3(1, -1, 1);
			// Flipping mirrors the background in y and moves both texts down 88 units from their
			// recorded base positions.
			nameText.transform.localPosition = _nameBasePosition + new Vector3(0, -88, 0);
			descriptionText.transform.localPosition = _descriptionBasePosition + new Vector3(0, -88, 0);
		}
		else
		{
			background.scale = Vector3.one;
			nameText.transform.localPosition = _nameBasePosition;
			descriptionText.transform.localPosition = _descriptionBasePosition;
		}
	}

	public bool isFlipped
	{
		get
		{
			return _isFlipped;
		}
		set
		{
			// Setting the current value again skips Refresh.
			if (value == _isFlipped)
			{
				return;
			}

			_isFlipped = value;
			Refresh();
		}
	}

	public IAction action
	{
		get
		{
			return _action;
		}
	}
}

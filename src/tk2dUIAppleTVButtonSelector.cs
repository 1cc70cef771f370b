using UnityEngine;

public class tk2dUIAppleTVButtonSelector : MonoBehaviour 
{
	private tk2dUIAppleTVButton _button;
	public tk2dUIAppleTVButton button
	{
		get { return _button; }
		set 
		{
			// skip if it's the value we already have
			if(value == _button)
				return;
			
			_button = value;
		}
	}
	
	public Vector3 offset { get; set; }
	
	/// <summary>
	/// Runs after all Update calls, so the marker sits on the button's final position this frame;
	/// with no button it stays put.
	/// </summary>
	private void LateUpdate()
	{
		// if we have no object, skip this
		if(_button == null)
			return;
		
		// do the slavery
		if(transform.position != _button.trackingTransform.position + offset)
		{
			transform.position = _button.trackingTransform.position + offset;
		}
	}
}

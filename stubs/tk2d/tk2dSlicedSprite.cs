// Stands in for 2D Toolkit's tk2dSlicedSprite: a sprite whose bounds are its dimensions.
using UnityEngine;

public class tk2dSlicedSprite : tk2dBaseSprite {
	[SerializeField] Vector2 _dimensions = new Vector2(NominalSize, NominalSize);

	public Vector2 dimensions { get { return _dimensions; } set { _dimensions = value; } }
	protected override Vector2 Dimensions { get { return _dimensions; } }
}

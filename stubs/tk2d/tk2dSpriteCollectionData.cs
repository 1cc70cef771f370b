// Stands in for 2D Toolkit's tk2dSpriteCollectionData: the names of the sprites in a collection (no textures), an asset
// Resources.Load reads from JSON.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteCollectionData : ScriptableObject {
	public List<string> spriteNames;

	public int GetSpriteIdByName(string name) { return spriteNames.IndexOf(name); }
}

// Stands in for 2D Toolkit's tk2dSpriteDefinition: a sprite's name.
public class tk2dSpriteDefinition {
	public string name;
}

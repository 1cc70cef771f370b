/*
 * Serializable description of one composition: its size, its timing and an ordered list of layers
 * that addLayer appends to.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AECompositionTemplate {
	
	public int							id;
	public float						width;
	public float						height;
	public float						duration;
	public int							totalFrames;
	public float						frameDuration;
	public List<AELayerTemplate>		layers = new List<AELayerTemplate>();
	
	public void addLayer(AELayerTemplate layer)
	{
		layers.Add(layer);
	}

	public AELayerTemplate GetLayer(int index)
	{
		// The index is one-based, so GetLayer(1) returns layers[0]; passing 0 ends up reading
		// position -1 and throws.
		index--;

		return layers[index];
	}
}

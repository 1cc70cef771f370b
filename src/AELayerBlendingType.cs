/// <summary>
/// The blending mode a layer carries, read by AEFootage through its blending property.
/// </summary>
public enum AELayerBlendingType {
	NORMAL,
	ADD
}

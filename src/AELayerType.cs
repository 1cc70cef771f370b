/// <summary>
/// Chooses each nested layer's sprite: COMPOSITION builds an AEComposition, any other value
/// footage.
/// </summary>
public enum AELayerType {
	FOOTAGE,
	COMPOSITION
}

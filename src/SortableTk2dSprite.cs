/// <summary>
/// A sortable 2D Toolkit sprite (on this object or below it).
/// </summary>
public class SortableTk2dSprite : Sortable {
	public tk2dBaseSprite sprite {
		get { return GetComponentInChildren<tk2dBaseSprite>(true); }
	}

	protected override void Apply(int order) {
		sprite.SortingOrder = order;
	}
}

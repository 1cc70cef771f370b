/// <summary>
/// A sortable After Effects animation controller on the same object.
/// </summary>
public class SortableAEAnimationControllerTk2d : Sortable {
	protected override void Apply(int order) {
		GetComponent<AEAnimationControllerTk2d>().sortingOrder = order;
	}
}

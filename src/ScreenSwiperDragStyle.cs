/// <summary>
/// The axis a ScreenSwiper drags along.
/// </summary>
public enum ScreenSwiperDragStyle {
	Horizontal,
	Vertical
}

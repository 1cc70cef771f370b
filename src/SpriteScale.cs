// The factor by which a clip's art was scaled down when exported; composition sizes are divided by it.
public enum SpriteScale {
	x4 = 4
}

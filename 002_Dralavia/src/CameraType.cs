/// <summary>
/// How a 2D camera fits the screen: by the horizontal or vertical extent, or with a size set by
/// hand.
/// </summary>
public enum CameraType
{
	Horizontal,
	Vertical,
	OrthographicManualSize
}

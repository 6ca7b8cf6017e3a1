/// <summary>
/// Sizes shared by the game's tables.
/// </summary>
public static class Define
{
	/// <summary>Rows of scr_stop, the scroll stop areas of a map (ArrayDataInit makes 50).</summary>
	public const int SCREEN_STOP_MAX = 50;
}

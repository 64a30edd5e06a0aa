/// <summary>
/// Game-wide constants; VISITOR_LOVE_MAX is fixed at 10.
/// </summary>
public static class Values
{
	public const int VISITOR_LOVE_MAX = 10;
}

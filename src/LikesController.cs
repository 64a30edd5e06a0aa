/// <summary>
/// Holds the farm's total like count as a plain counter.
/// </summary>
public class LikesController
{
	public int totalLikeCount;
}

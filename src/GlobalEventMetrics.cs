/// <summary>
/// The player's standing in the global events: medals, reported on the medal leaderboard.
/// </summary>
public class GlobalEventMetrics
{
	private static GlobalEventMetrics _instance;
	private int _medals;

	public static GlobalEventMetrics instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GlobalEventMetrics();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Medals times PlayerManager.SCORE_SEGMENT_SIZE plus the farm level, as the global score packs them.
	/// </summary>
	public long GetEncodedMedalsScore(int level)
	{
		return _medals * PlayerManager.SCORE_SEGMENT_SIZE + level;
	}

	public static string GetMedalLeaderboard()
	{
		return Params.GetGeneralGameParam<string>("LEADERBOARD_MEDALS");
	}
}

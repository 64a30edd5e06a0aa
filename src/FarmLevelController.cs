/// <summary>
/// Holds the farm's accumulated experience as a plain counter.
/// </summary>
public class FarmLevelController
{
	public int totalExperience;
}

/// <summary>
/// Holds an id string together with a Reward, with no behaviour of its own.
/// </summary>
public class Achievement
{
	public string id;
	public Reward reward;
}

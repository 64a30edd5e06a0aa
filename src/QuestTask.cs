/// <summary>
/// One quest step, identified by a GameEvent.Type value.
/// </summary>
public class QuestTask
{
	public GameEvent.Type action;
}

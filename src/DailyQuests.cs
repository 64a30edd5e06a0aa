public class DailyQuests
{
	/// <summary>
	/// The quest's group id when it is prioritized, else 0.
	/// </summary>
	public int GetPrioritizedQuestId(Quest quest)
	{
		return quest.isPrioritized ? quest.groupId : 0;
	}
}

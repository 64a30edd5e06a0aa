/*
 * A quest's task list, tutorial and priority flags, and its group id.
 */
using System.Collections.Generic;

public class Quest
{
	public List<QuestTask> tasks = new List<QuestTask>();
	public bool isTutorial;
	public bool isPrioritized;
	public int groupId;
}

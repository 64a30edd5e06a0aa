/// <summary>
/// Holds, as a Type, the kind of chest a personal goal names.
/// </summary>
public class PersonalGoal
{
	public System.Type chestType;
}

/// <summary>
/// The car a visitor comes in; it carries the visiting person.
/// </summary>
public class FarmVisitor : Vehicle
{
	public Person person;
}

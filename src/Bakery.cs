/// <summary>
/// A Building that adds nothing to the base level field.
/// </summary>
public class Bakery : Building
{
}

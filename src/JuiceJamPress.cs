/// <summary>
/// A Building subtype with no members beyond the inherited level.
/// </summary>
public class JuiceJamPress : Building
{
}

/// <summary>
/// An abstract Product kind that declares no members of its own.
/// </summary>
public abstract class FarmTool : Product
{
}

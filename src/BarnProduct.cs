/// <summary>
/// A product kept in the barn; each one names the building that makes it.
/// </summary>
public abstract class BarnProduct : Product
{
    public abstract System.Type GetProductOrigin();
}

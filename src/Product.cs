/// <summary>
/// The abstract base of all products; counts are kept by runtime type.
/// </summary>
public abstract class Product
{
}

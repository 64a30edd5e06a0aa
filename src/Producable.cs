/// <summary>
/// A product that reports, as a Type, where it is produced.
/// </summary>
public interface Producable
{
    System.Type GetProductOrigin();
}

/// <summary>
/// Bakery-origin barn product that, unlike CherryMuffin, does not implement Food.
/// </summary>
public class Cookie : BarnProduct, Producable
{
    public Cookie()
    {
    }

    public override System.Type GetProductOrigin()
    {
        return typeof(Bakery);
    }
}

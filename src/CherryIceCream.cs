/// <summary>
/// Barn product that reports IceCreamMaker as its origin, as ChocolateIceCream does.
/// </summary>
public class CherryIceCream : BarnProduct, Producable
{

    public CherryIceCream()
    {
    }

    public override System.Type GetProductOrigin()
    {
        return typeof(IceCreamMaker);
    }


}

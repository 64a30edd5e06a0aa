/// <summary>
/// Barn product whose GetProductOrigin override reports IceCreamMaker as its origin type.
/// </summary>
public class ChocolateIceCream : BarnProduct, Producable
{

    public ChocolateIceCream()
    {
    }

    public override System.Type GetProductOrigin()
    {
        return typeof(IceCreamMaker);
    }

}

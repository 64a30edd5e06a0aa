/// <summary>
/// Barn product that reports CakeOven as its origin, shared with CheeseCake.
/// </summary>
public class ChocolateCake : BarnProduct, Producable
{

    public ChocolateCake()
    {
    }

    public override System.Type GetProductOrigin()
    {
        return typeof(CakeOven);
    }

}

/// <summary>
/// Cake oven product, sharing that building with ChocolateCake.
/// </summary>
public class CheeseCake : BarnProduct, Producable
{

    public CheeseCake()
    {
    }

    public override System.Type GetProductOrigin()
    {
        return typeof(CakeOven);
    }

}

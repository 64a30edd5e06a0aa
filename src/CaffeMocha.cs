/// <summary>
/// Barn product whose origin, returned by GetProductOrigin, is the CoffeeStand type.
/// </summary>
public class CaffeMocha : BarnProduct, Producable
{

    public CaffeMocha()
    {
    }

    public override System.Type GetProductOrigin()
    {
        return typeof(CoffeeStand);
    }


}

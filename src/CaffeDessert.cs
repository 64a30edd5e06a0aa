/// <summary>
/// Barn product whose GetProductOrigin override reports CoffeeStand as its origin type.
/// </summary>
public class CaffeDessert : BarnProduct, Producable
{

    public CaffeDessert()
    {
    }

    public override System.Type GetProductOrigin()
    {
        return typeof(CoffeeStand);
    }


}

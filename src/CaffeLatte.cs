/// <summary>
/// Barn product that reports CoffeeStand as its origin, like CaffeDessert and CaffeMocha.
/// </summary>
public class CaffeLatte : BarnProduct, Producable
{

    public CaffeLatte()
    {
    }

    public override System.Type GetProductOrigin()
    {
        return typeof(CoffeeStand);
    }


}

/// <summary>
/// Barn product whose GetProductOrigin override reports Stove as its origin type.
/// </summary>
public class ChocolatePopcorn : BarnProduct, Producable
{

    public ChocolatePopcorn()
    {
    }

    public override System.Type GetProductOrigin()
    {
        return typeof(Stove);
    }
}

/// <summary>
/// Candy machine product, sharing that building with Chocolate.
/// </summary>
public class CaramelApple : BarnProduct, Producable
{

    public CaramelApple()
    {
    }

    public override System.Type GetProductOrigin()
    {
        return typeof(CandyMachine);
    }


}

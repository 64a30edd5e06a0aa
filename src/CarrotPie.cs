/// <summary>
/// Barn product whose GetProductOrigin override reports PieOven as its origin type.
/// </summary>
public class CarrotPie : BarnProduct, Producable
{

    public CarrotPie()
    {
    }
    public override System.Type GetProductOrigin()
    {
        return typeof(PieOven);
    }


}

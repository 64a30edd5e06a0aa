/// <summary>
/// Barn product whose GetProductOrigin override reports Dairy as its origin type.
/// </summary>
public class Cheese : BarnProduct, Producable
{

    public Cheese()
    {
    }

    public override System.Type GetProductOrigin()
    {
        return typeof(Dairy);
    }

}

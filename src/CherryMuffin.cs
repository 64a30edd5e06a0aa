/// <summary>
/// Bakery-origin barn product that also implements Food, whose IsDrink always returns false.
/// </summary>
public class CherryMuffin : BarnProduct, Producable, Food
{

    public CherryMuffin()
    {
    }
    public override System.Type GetProductOrigin()
    {
        return typeof(Bakery);
    }

    public bool IsDrink()
    {
        return false;
    }
}

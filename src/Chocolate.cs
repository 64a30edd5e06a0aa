/// <summary>
/// Barn product that reports CandyMachine as its origin, shared with CaramelApple.
/// </summary>
public class Chocolate : BarnProduct, Producable
{

    public Chocolate()
    {
    }
    public override System.Type GetProductOrigin()
    {
        return typeof(CandyMachine);
    }


}

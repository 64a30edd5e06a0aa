/*
 * Barn product from JuiceJamPress that, as a JuiceJamProduct, also reports a juice colour.
 */
using UnityEngine;

public class CarrotJuice : BarnProduct, Producable, JuiceJamProduct
{

    public CarrotJuice()
    {
    }

    /// <summary>
    /// The colour comes from the shared Colors.JUICE_CARROT constant.
    /// </summary>
    public Color GetJuiceColor()
    {
        return Colors.JUICE_CARROT;
    }

    public override System.Type GetProductOrigin()
    {
        return typeof(JuiceJamPress);
    }

}

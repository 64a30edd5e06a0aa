/*
 * Barn product from JuiceJamPress that, as a JuiceJamProduct, also reports a juice colour.
 */
using UnityEngine;

public class CherryJam : BarnProduct, Producable, JuiceJamProduct
{

    public CherryJam()
    {
    }

    /// <summary>
    /// The colour comes from the shared Colors.JUICE_CHERRY constant.
    /// </summary>
    public Color GetJuiceColor()
    {
        return Colors.JUICE_CHERRY;
    }

    public override System.Type GetProductOrigin()
    {
        return typeof(JuiceJamPress);
    }

}

/*
 * A product that gives the colour of its juice or jam.
 */
using UnityEngine;

public interface JuiceJamProduct
{
    Color GetJuiceColor();
}

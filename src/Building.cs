/*
 * A scene component holding a building's level, which starts at 1.
 */
using UnityEngine;

public class Building : MonoBehaviour
{
    public int currentLevel = 1;
}

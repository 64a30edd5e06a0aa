using UnityEngine;

/// <summary>
/// A scene component flagging whether its engine is on; it is off by default.
/// </summary>
public class Vehicle : MonoBehaviour
{
	public bool engineOn;
}

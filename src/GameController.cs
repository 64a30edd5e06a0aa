using UnityEngine;

/// <summary>
/// The game's start: creates the game's parts, holds the statics the scripts read, and sets them going.
/// </summary>
public class GameController : MonoBehaviour {

	public static ProductBank productBank;

	private void Awake() {
		productBank = new ProductBank();
	}
}

/*
 * A product count whose successful spends are held by the game's product bank until Confirm is
 * called with this same instance.
 */
using UnityEngine;

public class ConfirmableProductCount : ProductCount {

	public ConfirmableProductCount(System.Type t, int count) : this(System.Activator.CreateInstance(t) as Product, count) { }

	public ConfirmableProductCount(Product p, int count) : base(p, count) { }
	public override bool Spend() {
		bool spent = base.Spend();
		if (spent) {
			// Only successful spends are held for confirmation; a failed spend is returned as
			// false with nothing kept.
			GameController.productBank.KeepUntilConfirm(this);
		}
		return spent;
	}

	public void Confirm() {
		GameController.productBank.Confirm(this);
	}
}

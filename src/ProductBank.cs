/*
 * Counts products by runtime Type, and a type never added counts as 0. Spend takes all or nothing:
 * holding 3 and spending 5 returns false and leaves 3. Counts awaiting confirmation sit in a
 * separate list that never changes the totals.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The barn's stock: how many of each product type the farm holds.
/// </summary>
public class ProductBank {

	private Dictionary<Type, int> _counts = new Dictionary<Type, int>();
	public List<ProductCount> unconfirmed = new List<ProductCount>();

	public int GetCount(Type type) {
		int count;
		return _counts.TryGetValue(type, out count) ? count : 0;
	}

	public void Add(ProductCount pc) {
		_counts[pc.type] = GetCount(pc.type) + pc.count;
	}

	public bool Spend(ProductCount pc) {
		if (GetCount(pc.type) < pc.count) {
			return false;
		}
		_counts[pc.type] = GetCount(pc.type) - pc.count;
		return true;
	}

	public void KeepUntilConfirm(ProductCount pc) {
		unconfirmed.Add(pc);
	}

	public void Confirm(ProductCount pc) {
		unconfirmed.Remove(pc);
	}
}

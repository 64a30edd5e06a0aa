/*
 * A reward as a list of product counts, empty when created.
 */
using System.Collections.Generic;

public class Reward
{
	public List<ProductCount> items = new List<ProductCount>();
}

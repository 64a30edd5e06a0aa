/*
 * Checks product facts: the building type each product comes from, juice colours and food traits,
 * and how a confirmable spend takes stock from the shared product bank. Each pair in the table is
 * a product type and then its building type. Each product is created with its parameterless
 * constructor.
 */
using System;
using UnityEngine;
using Xunit;

public class ProductTests : GameTest
{
	[Fact]
	public void EachProductAnswersItsBuildingColourAndFood()
	{
		StartGame();
		var origins = new (Type, Type)[] {
			(typeof(CaffeDessert), typeof(CoffeeStand)), (typeof(CaffeLatte), typeof(CoffeeStand)), (typeof(CaffeMocha), typeof(CoffeeStand)),
			(typeof(CaramelApple), typeof(CandyMachine)), (typeof(Chocolate), typeof(CandyMachine)), (typeof(CarrotJuice), typeof(JuiceJamPress)),
			(typeof(CherryJam), typeof(JuiceJamPress)), (typeof(CarrotPie), typeof(PieOven)), (typeof(Cheese), typeof(Dairy)),
			(typeof(CheeseCake), typeof(CakeOven)), (typeof(ChocolateCake), typeof(CakeOven)), (typeof(CherryIceCream), typeof(IceCreamMaker)),
			(typeof(ChocolateIceCream), typeof(IceCreamMaker)), (typeof(CherryMuffin), typeof(Bakery)), (typeof(Cookie), typeof(Bakery)),
			(typeof(ChocolatePopcorn), typeof(Stove)) };
		foreach (var (product, building) in origins)
			Assert.Equal(building, ((Producable) Activator.CreateInstance(product)).GetProductOrigin());
		Assert.Equal(Colors.JUICE_CARROT, new CarrotJuice().GetJuiceColor());
		Assert.Equal(Colors.JUICE_CHERRY, new CherryJam().GetJuiceColor());
		Assert.False(new CherryMuffin().IsDrink());
		Assert.False(new Cookie() is Food);
	}

	[Fact]
	public void ConfirmableSpendIsHeldUntilConfirmed()
	{
		StartGame();
		GameController.productBank.Add(new ProductCount(new Cheese(), 5));
		var spend = new ConfirmableProductCount(typeof(Cheese), 3);
		// Spend removes the 3 at once, leaving 2 of 5, and keeps the spend in unconfirmed until
		// Confirm is called.
		Assert.True(spend.Spend());
		Assert.Equal(2, GameController.productBank.GetCount(typeof(Cheese)));
		Assert.Contains(spend, GameController.productBank.unconfirmed);
		spend.Confirm();
		Assert.Empty(GameController.productBank.unconfirmed);

		var tooMany = new ConfirmableProductCount(typeof(Cheese), 10);
		// Asking for 10 with only 2 in stock fails and leaves both the count and the unconfirmed
		// list as they were.
		Assert.False(tooMany.Spend());
		Assert.Equal(2, GameController.productBank.GetCount(typeof(Cheese)));
		Assert.Empty(GameController.productBank.unconfirmed);
	}
}

/*
 * Checks how game events turn into GameAnalytics calls. It reads the shared test log that GameTest
 * fills and keeps only the lines for that class. Each test starts the game, fires events through
 * Events.Trigger and compares the whole ordered list of calls, so an extra, missing or reordered
 * call fails. The tests cover progression, design, resource and business calls, store receipts,
 * and the rule that reporting stops once the game quits.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using StoreProduct = UnityEngine.Purchasing.Product;
using Xunit;

public class AnalyticsTests : GameTest
{
	/// <summary>
	/// A tool subclass, which the achievement reward reports under FarmTool rather than under its
	/// own name.
	/// </summary>
	private class Shovel : FarmTool { }
	/// <summary>
	/// Nested, so its full type name carries the "AnalyticsTests+" prefix seen in the expected
	/// collectible event.
	/// </summary>
	private class GoldenEgg : CollectibleProduct { }

	/// <summary>The GameAnalytics calls logged so far, without the class name.</summary>
	private List<string> analytics
	{
		// Strips the prefix so the expected strings stay short; ToList takes a snapshot, so log
		// lines added later don't change a list already read.
		get { return _log.Where(l => l.StartsWith("GameAnalytics.")).Select(l => l.Substring("GameAnalytics.".Length)).ToList(); }
	}

	[Fact]
	public void GameEventsBecomeAnalyticsCallsUntilTheGameQuits()
	{
		StartGame();
		Events.Trigger(GameEvent.Type.FARM_LEVEL, null);
		Events.Trigger(GameEvent.Type.BUILDING_LEVEL_UP, new GameObject("Bakery").AddComponent<Bakery>());
		// Of these two reward items only the two tools appear in the expected calls, with their
		// count of 2.
		var reward = new Reward { items = { new ProductCount(new Shovel(), 2), new ProductCount(new Cheese(), 1) } };
		Events.Trigger(GameEvent.Type.ACHIEVEMENT_REWARDED, new Achievement { id = "ach-1", reward = reward });
		Events.Trigger(GameEvent.Type.WATCH_MOVIE, typeof(Cheese));
		Events.Trigger(GameEvent.Type.AD_WATCHED, typeof(Cookie));
		// Called directly rather than through an event; the spend way appears twice in the
		// expected call.
		MyGameAnalytics.LogResourceSpend(new ProductCount(new Cheese(), 3), MyGameAnalytics.RESOURCE_SPEND_WAY.Building);
		Assert.Equal(new[] {
			"NewProgressionEvent(Complete, FARM_LEVEL, 1)", "NewDesignEvent(FARM_LEVEL:1)",
			"NewDesignEvent(BUILDING_LEVEL_UP:Bakery:1)",
			"NewResourceEvent(Source, FarmTool, 2, Achievement, ach-1)",
			"NewDesignEvent(WATCH_MOVIE:Cheese)", "NewProgressionEvent(Complete, WATCH_MOVIE)",
			"NewDesignEvent(WATCH_MOVIE:Cookie)", "NewProgressionEvent(Complete, WATCH_MOVIE)",
			"NewResourceEvent(Sink, Cheese, 3, Building, Building)" }, analytics);

		// After the quit the same event types must log nothing, and clearing the log first makes
		// any leftover call show up.
		Engine.Quit();
		_log.Clear();
		Events.Trigger(GameEvent.Type.AD_WATCHED, typeof(Cookie));
		Events.Trigger(GameEvent.Type.FARM_LEVEL, null);
		Assert.Empty(analytics);
	}

	[Fact]
	public void PurchasesAreReportedInMinorUnitsWithGooglePlayReceipts()
	{
		StartGame();
		// Prices are decimal major units, and the expected calls carry minor units: 4.99 becomes
		// 499 and 1.99 becomes 199.
		Events.Trigger(GameEvent.Type.IAP_PURCHASED, new StoreProduct(StoreInventory.fishingPack, 4.99m, "EUR", null));
		Events.Trigger(GameEvent.Type.IAP_PURCHASED, new StoreProduct("gems_100", 1.99m, "EUR", null));
		// Only with the store set to GooglePlay does a receipt produce the GooglePlay business
		// call, carrying the json and signature values from the payload.
		StandardPurchasingModule.Instance().appStore = AppStore.GooglePlay;
		try
		{
			string receipt = "{\"Store\": \"GooglePlay\", \"Payload\": \"{\\\"json\\\": \\\"order-1\\\", \\\"signature\\\": \\\"sig-1\\\"}\"}";
			Events.Trigger(GameEvent.Type.IAP_PURCHASED, new StoreProduct("gems_500", 4.99m, "USD", receipt));
		}
		finally
		{
			// Restored in finally because the module instance is shared and the other calls expect
			// NotSpecified.
			StandardPurchasingModule.Instance().appStore = AppStore.NotSpecified;
		}
		Assert.Equal(new[] {
			"NewBusinessEvent(EUR, 499, Multiple, fishing_pack, cartType)", "NewDesignEvent(IAP:fishing_pack)",
			"NewBusinessEvent(EUR, 199, Gems, gems_100, cartType)", "NewDesignEvent(IAP:gems_100)",
			"NewBusinessEventGooglePlay(USD, 499, Gems, gems_500, cartType, order-1, sig-1)", "NewDesignEvent(IAP:gems_500)" }, analytics);
	}

	[Fact]
	public void OnlyCollectiblesAndTutorialOrPrioritizedQuestsAreReported()
	{
		StartGame();
		// An ordinary product raises no call; only the CollectibleProduct subclass below is
		// reported.
		Events.Trigger(GameEvent.Type.PRODUCT_COLLECTED, new ProductCount(new Cheese(), 1));
		Assert.Empty(analytics);
		Events.Trigger(GameEvent.Type.PRODUCT_COLLECTED, new ProductCount(new GoldenEgg(), 1));
		Assert.Equal(new[] { "NewDesignEvent(COLLECTIBLE_COLLECTED:AnalyticsTests+GoldenEgg)" }, analytics);

		_log.Clear();
		var tutorial = new Quest { isTutorial = true, tasks = { new QuestTask { action = GameEvent.Type.FARM_RENAMED } } };
		// A tutorial quest adds the TUTORIAL_COMPLETED progression and no prioritized-quest event.
		Events.Trigger(GameEvent.Type.QUEST_FINISHED, tutorial);
		Assert.Contains("NewProgressionEvent(Complete, TUTORIAL_COMPLETED)", analytics);
		Assert.DoesNotContain(analytics, l => l.Contains("PRIORITIZED_QUEST"));

		_log.Clear();
		var prioritized = new Quest { isPrioritized = true, groupId = 3, tasks = { new QuestTask { action = GameEvent.Type.FARM_RENAMED } } };
		// A prioritized quest yields the task design event, the group-based design event and a
		// completion, in that order.
		Events.Trigger(GameEvent.Type.QUEST_FINISHED, prioritized);
		Assert.Equal(new[] {
			"NewDesignEvent(QUEST_FINISHED:FARM_RENAMED)", "NewDesignEvent(PRIORITIZED_QUEST:3_T_Build_windmill)",
			"NewProgressionEvent(Complete, QUEST_FINISHED)" }, analytics);
	}
}

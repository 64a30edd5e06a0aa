/*
 * Forwards game events and purchases to GameAnalytics as progression, design, business and
 * resource events. OnGameInitialized registers one handler per GameEvent type, and OnDestroy
 * unregisters exactly those types, so a new handler needs its type added to both. Handlers turn
 * event payloads into strings, mostly runtime type names, and pass them to the static Log helpers,
 * which other code can also call directly. Design event ids are the parts joined with colons, and
 * resource events name the item by its product type.
 */
using UnityEngine;
using System.Collections.Generic;
using GameAnalyticsSDK;
using System;
using Facebook.Unity;
using UnityEngine.Purchasing;
using Firebase;
using Firebase.Messaging;
/// <summary>
/// Wraps calls to GameAnalytics so that everything is kept in one place, for
/// consistency and manageability.
/// </summary>
public class MyGameAnalytics : LazyMonoBehaviour
{
	/// <summary>
	/// ToString of the chosen value is sent as the resource event's item type and, by default, as
	/// the item id, so renaming a member changes the reported name.
	/// </summary>
	public enum RESOURCE_GET_WAY
	{
		IAP,
		BirdTreasure,
		TreasureChest,
		RoadsideShop,
		Casino,
		Cinema,
		Jackpot,
		ProductionOrConstruction,
		Quest,
		Truck,
		Tractor,
		Train,
        Achievement
    }

	/// <summary>
	/// Used the same way as the get ways, but for sink events that record spending.
	/// </summary>
	public enum RESOURCE_SPEND_WAY
	{
		Building,
		Decoration,
		BuildingUpgrade,
		PetFeed,
		Rushing,
		ProductOrResource,
		ExchangeForChestOrCoins,
		PromoGuy,
		Casino,
		DaylightExtend
	}

	/// <summary>
	/// Each handler reads the event payload as the type that event carries: an object, a Type, a
	/// Product, a Quest and so on.
	/// </summary>
	protected override void OnGameInitialized()
	{
		base.OnGameInitialized();

		Events.Register( e => 
	    {
		    // The farm level is reported twice, as a progression event and as a design event whose
		    // value is the level.
		    LogProgression(GameEvent.Type.FARM_LEVEL.ToString(), GameController.farmLevel);
		    LogDesign(GameEvent.Type.FARM_LEVEL.ToString(), GameController.farmLevel.ToString());
	    }, GameEvent.Type.FARM_LEVEL);
		
		Events.Register( e => 
	    {
		    // Type.ToString gives the full type name, namespace included, so that is what appears
		    // in these event ids.
		    LogProgression(GameEvent.Type.REPAIR_BUILDING.ToString(), e.GetObject().GetType().ToString(), GAProgressionStatus.Complete);
		    LogDesign("Building Repaired", e.GetObject().GetType().ToString(), GameController.farmLevel.ToString());
	    }, GameEvent.Type.REPAIR_BUILDING);

        Events.Register(e =>
        {
            LogDesign("Building Construction", e.GetObject().GetType().ToString(), GameController.farmLevel.ToString());
        }, GameEvent.Type.BUILDING_CONSTRUCTION_STARTED);

        Events.Register( e => 
	    {
		    // Unlike the other handlers, this uses the payload's own ToString, not its type name.
		    LogProgression(GameEvent.Type.PET_CHOSEN.ToString(), e.GetObject().ToString(), GAProgressionStatus.Complete);
	    }, GameEvent.Type.PET_CHOSEN);
		
		Events.Register( e =>
		{
			var building = e.GetObject<Building>();
			// The design id ends with the building's current level, e.g. BUILDING_LEVEL_UP:Barn:3
			// for a building type named Barn at level 3.
			LogDesign(GameEvent.Type.BUILDING_LEVEL_UP.ToString(), building.GetType().ToString(), building.currentLevel.ToString());
		}, GameEvent.Type.BUILDING_LEVEL_UP);
		
		Events.Register( e =>
		{
			var product = e.GetObject<UnityEngine.Purchasing.Product>();
			var id = product.definition.id;
			string itemType;
			// Only these four bundle ids count as Multiple; every other product id is logged as
			// Gems.
			if (id == StoreInventory.welcomePack || id == StoreInventory.cardsPack || id == StoreInventory.coinsPack || id ==  StoreInventory.fishingPack)
			{
				itemType = "Multiple";
			}
			else	
			{
				itemType = "Gems";
			}
			// The localised price is turned into hundredths and truncated, so a price of 4.99 is
			// sent as 499.
			int amount = (int)(product.metadata.localizedPrice * 100);
			LogIAP(product.metadata.isoCurrencyCode, amount, itemType, id, product.receipt);
			LogDesign("IAP", id);
		}, GameEvent.Type.IAP_PURCHASED);

		Events.Register(e => 
		{
			// Passing null makes LogProgression send a one-level progression with just the event
			// name.
			LogProgression(GameEvent.Type.LAND_EXPANDED.ToString(), null, GAProgressionStatus.Complete);
		}, GameEvent.Type.LAND_EXPANDED);
		
		Events.Register( e => 
	    {
		    LogDesign(GameEvent.Type.TREASURE_CHEST_SPAWNED.ToString(), GetTreasureChestShortName(e.GetObject().GetType()));
	    }, GameEvent.Type.TREASURE_CHEST_SPAWNED);

		Events.Register( e =>
		{
			LogProgression(GameEvent.Type.TRAIN_CARGO_COMPLETED.ToString(), null, GAProgressionStatus.Complete);
		}, GameEvent.Type.TRAIN_CARGO_COMPLETED);

		Events.Register( e =>
		{
			LogProgression(GameEvent.Type.TRACTOR_ORDER_STARTED.ToString(), null, GAProgressionStatus.Complete);
		}, GameEvent.Type.TRACTOR_ORDER_STARTED);

		Events.Register( e =>
		{
			LogProgression(GameEvent.Type.TRACTOR_ORDER_COMPLETED.ToString(), null, GAProgressionStatus.Complete);
		}, GameEvent.Type.TRACTOR_ORDER_COMPLETED);

		Events.Register( e =>
		{
			LogProgression(GameEvent.Type.TRUCK_ORDER_COMPLETED.ToString(), null, GAProgressionStatus.Complete);
		}, GameEvent.Type.TRUCK_ORDER_COMPLETED);

		Events.Register( e => 
	    {
		    var quest = e.GetObject<Quest>();
		    // Only the first task's action is logged, with any ITEM_SOLD text removed from its
		    // name, so the quest must hold at least one task.
		    LogDesign(GameEvent.Type.QUEST_FINISHED.ToString(), quest.tasks[0].action.ToString().Replace("ITEM_SOLD", string.Empty));
		    // The tutorial counts as complete when a tutorial quest whose first task is
		    // FARM_RENAMED finishes.
		    if (quest.isTutorial && quest.tasks[0].action == GameEvent.Type.FARM_RENAMED)
				LogProgression("TUTORIAL_COMPLETED", null, GAProgressionStatus.Complete);
		    if (quest.isPrioritized)
		    {
			    var questId = GameController.dailyQuests.GetPrioritizedQuestId(quest);
			    // Only positive ids are mapped to names; the finished-quest progression below is
			    // logged for every quest.
			    if (questId > 0)
				    LogDesign("PRIORITIZED_QUEST", MapQuestIdToName(questId));
		    }
		    LogProgression(GameEvent.Type.QUEST_FINISHED.ToString(), null, GAProgressionStatus.Complete);
	    }, GameEvent.Type.QUEST_FINISHED);
		
		Events.Register(e => LogProgression(GameEvent.Type.POO_COLLECTED.ToString(), null, GAProgressionStatus.Complete), GameEvent.Type.POO_COLLECTED);
		Events.Register(e =>
		{
			LogDesign(GameEvent.Type.PERSONAL_GOAL_REACHED.ToString(), e.GetObject<PersonalGoal>().chestType.ToString());
		}, GameEvent.Type.PERSONAL_GOAL_REACHED);
		
		Events.Register(e => LogProgression(GameEvent.Type.OBSTACLE_REMOVED.ToString(), null, GAProgressionStatus.Complete), GameEvent.Type.OBSTACLE_REMOVED);
		Events.Register(e => LogProgression(GameEvent.Type.LOVE_COLLECTED.ToString(), null, GAProgressionStatus.Complete), GameEvent.Type.LOVE_COLLECTED);

		Events.Register( e => 
	    {
		    // LOVE_COMPLETED carries a Type rather than an instance, so the chest name comes
		    // straight from it.
		    LogDesign(GameEvent.Type.LOVE_COMPLETED.ToString(), GetTreasureChestShortName(e.GetObject<Type>()));
	    }, GameEvent.Type.LOVE_COMPLETED);

		Events.Register( e => 
	    {
		    LogDesign(GameEvent.Type.PET_PLAY.ToString(), e.GetObject().GetType().ToString());
	    }, GameEvent.Type.PET_PLAY);

		Events.Register( e =>
		{
			LogDesign(GameEvent.Type.WEARABLE_PUT_ON.ToString(), e.GetObject().GetType().ToString());
		}, GameEvent.Type.WEARABLE_PUT_ON);
                
		Events.Register( e =>
		{
			var pc = e.GetObject<ProductCount>();
			// Product collections are logged only when the type is CollectibleProduct or derives
			// from it; all others are ignored here.
			if (typeof(CollectibleProduct).IsAssignableFrom(pc.type))
				LogDesign("COLLECTIBLE_COLLECTED", pc.type.ToString());
		}, GameEvent.Type.PRODUCT_COLLECTED);

		Events.Register( e =>
		{
			var collectible = e.GetObject<CollectibleProduct>();
			LogDesign(GameEvent.Type.COLLECTIBLE_ITEM_UNLOCKED.ToString(), collectible.GetType().ToString());
		}, GameEvent.Type.COLLECTIBLE_ITEM_UNLOCKED);

		Events.Register( e =>
		{
			LogProgression(GameEvent.Type.SPIN_FORTUNE_WHEEL.ToString(), null, GAProgressionStatus.Complete);
		}, GameEvent.Type.SPIN_FORTUNE_WHEEL);

		Events.Register( e =>
		{
			// This handler serves both WATCH_MOVIE and AD_WATCHED, and both are reported under the
			// WATCH_MOVIE name with the payload Type as value.
			LogDesign(GameEvent.Type.WATCH_MOVIE.ToString(), e.GetObject<Type>().ToString());
			LogProgression(GameEvent.Type.WATCH_MOVIE.ToString(), null, GAProgressionStatus.Complete);
		}, GameEvent.Type.WATCH_MOVIE, GameEvent.Type.AD_WATCHED);
		
		Events.Register( e =>
		{
			LogProgression(GameEvent.Type.PET_SELECTION_RUSHED.ToString(), null, GAProgressionStatus.Complete);
		}, GameEvent.Type.PET_SELECTION_RUSHED);
		
		Events.Register( e =>
		{
			// The event's own type name is the id, and the payload's ToString is the value.
			LogDesign(e.type.ToString(), e.GetObject().ToString());
		}, GameEvent.Type.MEDAL_GIVEN);
		
		Events.Register( e =>
		{
			LogDesign(e.type.ToString(), e.GetObject().ToString());
		}, GameEvent.Type.PLAYER_LIKE_CLAIMED);

        Events.Register(e =>
        {
            var achievement = e.GetObject<Achievement>();
            // Only the first reward item is logged, with the achievement id as the item id.
            LogResourceGet(achievement.reward.items[0], RESOURCE_GET_WAY.Achievement, achievement.id);
        }, GameEvent.Type.ACHIEVEMENT_REWARDED);
    }

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// The list matches the types registered in OnGameInitialized one for one.
		Events.UnregisterAll(GameEvent.Type.FARM_LEVEL, GameEvent.Type.REPAIR_BUILDING, GameEvent.Type.PET_CHOSEN, 
			GameEvent.Type.BUILDING_LEVEL_UP, GameEvent.Type.IAP_PURCHASED, GameEvent.Type.LAND_EXPANDED, 
			GameEvent.Type.TREASURE_CHEST_SPAWNED, GameEvent.Type.TRAIN_CARGO_COMPLETED, GameEvent.Type.TRACTOR_ORDER_STARTED, 
			GameEvent.Type.TRACTOR_ORDER_COMPLETED, GameEvent.Type.TRUCK_ORDER_COMPLETED, GameEvent.Type.QUEST_FINISHED, 
			GameEvent.Type.POO_COLLECTED, GameEvent.Type.PERSONAL_GOAL_REACHED, GameEvent.Type.OBSTACLE_REMOVED, 
			GameEvent.Type.LOVE_COLLECTED, GameEvent.Type.LOVE_COMPLETED, GameEvent.Type.PET_PLAY, GameEvent.Type.WEARABLE_PUT_ON,
            GameEvent.Type.PRODUCT_COLLECTED, GameEvent.Type.COLLECTIBLE_ITEM_UNLOCKED, GameEvent.Type.SPIN_FORTUNE_WHEEL,
            GameEvent.Type.WATCH_MOVIE, GameEvent.Type.AD_WATCHED, GameEvent.Type.PET_SELECTION_RUSHED, GameEvent.Type.MEDAL_GIVEN, GameEvent.Type.PLAYER_LIKE_CLAIMED,
            GameEvent.Type.ACHIEVEMENT_REWARDED, GameEvent.Type.BUILDING_CONSTRUCTION_STARTED);
	}

	private string GetTreasureChestShortName(Type chestType)
	{
		// Every occurrence of Treasure in the full type name is removed, so a type named
		// GoldTreasure becomes Gold.
		return chestType.ToString().Replace("Treasure", string.Empty);
	}
	
	public static void LogIAP(string currency, int amount, string itemType, string itemId, string receipt)
	{
		// On Google Play the receipt is unpacked so its json and signature go along with the
		// purchase; elsewhere only currency, amount and ids are sent. The literal cartType is
		// passed as the cart type on both paths.
		if (StandardPurchasingModule.Instance().appStore == AppStore.GooglePlay)
		{
			var signature = ParseGooglePlayReceipt(receipt);
			GameAnalytics.NewBusinessEventGooglePlay(currency, amount, itemType, itemId, "cartType", signature.value1, signature.value2);
		}
		else
		{
			GameAnalytics.NewBusinessEvent(currency, amount, itemType, itemId, "cartType");
		}
		LogFirebaseIAP(currency, amount, itemType, itemId, string.Empty);
	}

	private static void LogFirebaseIAP(string currency, int amount, string itemType, string itemId, string receipt)
	{
	}

	private static Pair<string, string> ParseGooglePlayReceipt(string receipt)
	{
		// The store receipt is JSON whose Payload field is itself a JSON string, so it is decoded
		// twice before json and signature are read.
		var receiptDict = (Dictionary<string, object>) MiniJson.JsonDecode(receipt);
		var payload = (string) receiptDict["Payload"];
		var payloadDict = (Dictionary<string, object>) MiniJson.JsonDecode(payload);
		return new Pair<string, string>((string) payloadDict["json"], (string) payloadDict["signature"]);
	}

	public static void LogProgression(string eventName, int score)
	{
		// The number goes in as the second progression string, so a score of 5 becomes the text 5
		// under the event name rather than a numeric score.
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, eventName, score.ToString());
	}
	
	public static void LogProgression(string eventName, string value = null, GAProgressionStatus status = GAProgressionStatus.Complete)
	{
		// With no value the event has a single level; with one, the value becomes the second
		// level.
		if (value != null)
			GameAnalytics.NewProgressionEvent(status, eventName, value);
		else
			GameAnalytics.NewProgressionEvent(status, eventName);
	}

	public static void LogDesign(string eventName, string value, string value2 = null)
	{
		// Parts are joined with colons: LogDesign("IAP", "pack") gives IAP:pack, and a third part
		// adds a third segment.
		if (value2 == null)
			GameAnalytics.NewDesignEvent(string.Format("{0}:{1}", eventName, value));
		else
			GameAnalytics.NewDesignEvent(string.Format("{0}:{1}:{2}", eventName, value, value2));
	}

	public static void LogResourceGet(ProductCount pc, RESOURCE_GET_WAY way)
	{
		// Without an explicit id the way's name doubles as the item id.
		LogResourceGet(pc, way, way.ToString());
	}
    
    public static void LogResourceGet(ProductCount pc, RESOURCE_GET_WAY way, string itemId)
	{
		var itemName = pc.type;
		// Every FarmTool subtype is reported under FarmTool itself, so all tools share one
		// resource name.
		if (typeof(FarmTool).IsAssignableFrom(itemName))
			itemName = typeof(FarmTool);
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, itemName.ToString(), pc.count, way.ToString(), itemId);
	}

	private static void LogFirebaseItemGet(RESOURCE_GET_WAY way, Type type, int count, string itemId)
	{
	}
	
	public static void LogResourceGet(Reward reward, MyGameAnalytics.RESOURCE_GET_WAY way)
	{
		LogResourceGet(reward, way, way.ToString());
	}
	
	public static void LogResourceGet(Reward reward, MyGameAnalytics.RESOURCE_GET_WAY way, string itemId)
	{
		// One source event per reward item; a reward with no items logs nothing.
		foreach (var pc in reward.items)
		{
			var itemName = pc.type;
			if (typeof(FarmTool).IsAssignableFrom(itemName))
				itemName = typeof(FarmTool);
			GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, itemName.ToString(), pc.count, way.ToString(), itemId);
			LogFirebaseItemGet(way, itemName, pc.count, itemId);
		}
	}

	public static void LogResourceSpend(ProductCount pc, RESOURCE_SPEND_WAY way)
	{
		LogResourceSpend(pc, way, way.ToString());
	}

	public static void LogResourceSpend(ProductCount pc, RESOURCE_SPEND_WAY way, string itemId)
	{
		// Spending is a sink flow, and the item name is the product type as it stands.
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, pc.type.ToString(), pc.count, way.ToString(), itemId);
	}

	private string MapQuestIdToName(int groupId)
	{
		// Maps prioritized quest ids to fixed labels; any id without a case, such as 31, yields
		// "UnrecognisedID: 31".
		switch (groupId)
		{
			case 1: return "1_T_Repair_buildings";
			case 2: return "2_T_Place_fields";
			case 3: return "3_T_Build_windmill";
			case 4: return "4_T_Build_henhouse";
			case 5: return "5_T_Eggs_truck_order";
			case 6: return "6_T_Farm_renamed";
			case 7: return "7_B_Truck_orders";
			case 8: return "8_P_Pet_chosen";
			case 9: return "9_P_Pet_products";
			case 10: return "10_P_Pet_feed_heal";
			case 11: return "11_P_Pet_chest";
			case 12: return "12_P_Pet_wearables";
			case 13: return "13_H_Obstacles_removed";
			case 14: return "14_H_Decorations";
			case 15: return "15_B_Casino_Cinema";
			case 16: return "16_F_Apple_tree";
			case 17: return "17_F_Tree_watered";
			case 18: return "18_Bridge";
			case 19: return "19_WaterMill";
			case 20: return "20_TrainStation";
			case 21: return "21_Tractor";
			case 22: return "22_B_Shop";
			case 23: return "23_F_Fields_crops";
			case 24: return "24_F_Chickens";
			case 25: return "25_F_Cows";
			case 27: return "27_P_Love_collected";
			case 28: return "28_B_Bird_treasures";
			case 29: return "29_B_Truck_orders_2";
			case 30: return "30_F_Dairy";
			default: return "UnrecognisedID: " + groupId;
		}
	}
}

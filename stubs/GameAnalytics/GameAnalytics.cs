// Stand-in for the GameAnalytics SDK: each call logs one line through Debug.Log naming the call and its
// values, in place of sending it to the analytics service.
using UnityEngine;

namespace GameAnalyticsSDK
{
	/// <summary>
	/// Every event method forwards its arguments unchanged to Send. Nothing is validated, queued or
	/// delivered, unlike the real SDK, which sends events to its service.
	/// </summary>
	public enum GAProgressionStatus { Undefined, Start, Complete, Fail }

	public enum GAResourceFlowType { Undefined, Source, Sink }

	public static class GameAnalytics
	{
		private static void Send(string call, params object[] values)
		{
			Debug.Log("GameAnalytics." + call + "(" + string.Join(", ", values) + ")");
		}

		public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
		{
			Send("NewBusinessEvent", currency, amount, itemType, itemId, cartType);
		}

		public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
		{
			Send("NewBusinessEventGooglePlay", currency, amount, itemType, itemId, cartType, receipt, signature);
		}

		public static void NewDesignEvent(string eventName)
		{
			Send("NewDesignEvent", eventName);
		}

		public static void NewProgressionEvent(GAProgressionStatus status, string progression01)
		{
			Send("NewProgressionEvent", status, progression01);
		}

		public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02)
		{
			Send("NewProgressionEvent", status, progression01, progression02);
		}

		public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
		{
			Send("NewResourceEvent", flowType, currency, amount, itemType, itemId);
		}
	}
}

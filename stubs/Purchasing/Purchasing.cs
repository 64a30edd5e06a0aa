// Stand-in for Unity IAP (UnityEngine.Purchasing): the purchased product as the store hands it on, the
// store the app runs in (none: NotSpecified, unless a test sets it) and IAP's MiniJson.
namespace UnityEngine.Purchasing
{
	public class ProductDefinition
	{
		public string id;
	}

	public class ProductMetadata
	{
		public decimal localizedPrice;
		public string isoCurrencyCode;
	}

	public class Product
	{
		public readonly ProductDefinition definition;
		public readonly ProductMetadata metadata;
		public readonly string receipt;

		public Product(string id, decimal localizedPrice, string isoCurrencyCode, string receipt)
		{
			definition = new ProductDefinition { id = id };
			metadata = new ProductMetadata { localizedPrice = localizedPrice, isoCurrencyCode = isoCurrencyCode };
			this.receipt = receipt;
		}
	}

	public enum AppStore { NotSpecified, GooglePlay, AppleAppStore }

	public class StandardPurchasingModule
	{
		private static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance() { return _instance; }

		public AppStore appStore { get; set; } = AppStore.NotSpecified;
	}

	public static class MiniJson
	{
		public static object JsonDecode(string json) { return MiniJSON.Json.Deserialize(json); }
	}
}

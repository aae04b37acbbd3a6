// Stand-in for UnityEngine.Purchasing products: a product's id, its store data and, once bought, its transaction.
namespace UnityEngine.Purchasing
{
	public class ProductDefinition
	{
		internal ProductDefinition(string id)
		{
			this.id = id;
			storeSpecificId = id;
		}

		public string id { get; }
		public string storeSpecificId { get; }
	}

	public class ProductMetadata
	{
		internal ProductMetadata(string localizedPriceString, decimal localizedPrice, string isoCurrencyCode)
		{
			this.localizedPriceString = localizedPriceString;
			this.localizedPrice = localizedPrice;
			this.isoCurrencyCode = isoCurrencyCode;
		}

		public string localizedPriceString { get; }
		public decimal localizedPrice { get; }
		public string isoCurrencyCode { get; }
	}

	public class Product
	{
		internal Product(ProductDefinition definition, ProductMetadata metadata)
		{
			this.definition = definition;
			this.metadata = metadata;
		}

		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; }

		/// <summary>
		/// Null until the product is bought.
		/// </summary>
		public string transactionID { get; internal set; }
	}

	public enum PurchaseFailureReason
	{
		PaymentDeclined,
		UserCancelled
	}
}

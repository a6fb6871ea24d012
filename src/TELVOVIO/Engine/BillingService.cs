/*
 * Billing interface: start and end a listener-based connection, then make asynchronous calls that
 * query unconsumed purchases, consume by payload, fetch product details or buy by sku, each
 * reporting to its own listener.
 */
using System.Collections.Generic;

namespace TELVOVIO.Engine
{
	public interface BillingService {

		void StartConnection(BillingListener listener);

		void EndConnection();

		

		void GetUnconsumedPurchasesAsync(UnconsumedPurchasesListener listener);

		void ConsumePurchaseAsync(string payload, ConsumeListener listener);

		

		void GetProductsDetailsAsync(List<string> productIDs, ProductsDetailsListener listener);

		void PurchaseProduct(string sku, PurchaseListener listener);
	}
}

/*
 * Product details callbacks: the details as strings, a response-code failure, or an error message.
 */
using System.Collections.Generic;

namespace TELVOVIO.Engine
{
	public interface ProductsDetailsListener {
		void OnProductsDetailsReceive(List<string> productsDetails);

		void OnProductsDetailsReceiveFailure(BillingResponseCode responseCode);

		void OnProductsDetailsReceiveError(string errorMessage);
	}
}

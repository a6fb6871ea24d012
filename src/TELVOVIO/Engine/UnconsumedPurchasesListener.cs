/*
 * Callbacks for an unconsumed purchases query: a list of Purchase, a response-code failure, or an
 * error message.
 */
using System.Collections.Generic;

namespace TELVOVIO.Engine
{
	public interface UnconsumedPurchasesListener {
		void OnReceiveUnconsumedPurchases(List<Purchase> purchases);

		void OnReceiveUnconsumedPurchasesFailure(BillingResponseCode responseCode);

		void OnReceiveUnconsumedPurchasesError(string errorMessage);
	}
}

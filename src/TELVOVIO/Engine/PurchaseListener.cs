/*
 * Purchase outcome callbacks: a Purchase on success, a cancel, a response-code failure, or error
 * text.
 */
namespace TELVOVIO.Engine
{
	public interface PurchaseListener {
		void OnPurchaseSuccess(Purchase purchase);

		void OnPurchaseCancel();

		void OnPurchaseFailure(BillingResponseCode responseCode);

		void OnPurchaseError(string errorMessage);
	}
}

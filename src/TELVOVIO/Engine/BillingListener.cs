/*
 * Callbacks for a billing connection; the connect callback receives the billing service.
 */
namespace TELVOVIO.Engine
{
	public interface BillingListener {
		void OnConnect(BillingService billingService);
		

		void OnDisconnect();
	}
}

/*
 * Consume outcome callbacks: success, a response-code failure, or an error message.
 */
namespace TELVOVIO.Engine
{
	public interface ConsumeListener {
		void OnConsumeSuccess();

		void OnConsumeFailure(BillingResponseCode responseCode);

		void OnConsumeError(string errorMessage);
	}
}

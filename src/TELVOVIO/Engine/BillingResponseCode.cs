namespace TELVOVIO.Engine
{
	/// <summary>
	/// Value 2 is not defined, so the codes are not consecutive and must not index arrays.
	/// </summary>
	public enum BillingResponseCode {

		/**
		 * Success
		 */
		OK = 0,

		/**
		 * User pressed back or canceled a dialog
		 */
		USER_CANCELED = 1,

		/**
		 * The service that handle billing is unavailable
		 */
		BILLING_UNAVAILABLE = 3,

		/**
		 * The requested item is not available for purchase
		 */
		ITEM_UNAVAILABLE = 4,

		/**
		 * Problem occurs in the api. This can happen if you didn't send all the required information through the functions of the api.
		 */
		DEVELOPER_ERROR = 5,

		/**
		 * Fatal error during the API action
		 */
		ERROR = 6,

		/**
		 * Failure to purchase since item is already owned
		 */
		ALREADY_OWNED = 7,

		/**
		 * Failure to consume purchase since purchase isn't owned
		 */
		ITEM_NOT_OWNED = 8
	}
}

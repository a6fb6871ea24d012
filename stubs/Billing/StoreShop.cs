// Billing stand-in for the store: answers unpaid. StartPurchase reports a cancel at once unless a
// test's own call has set Paid, which nothing in the game sets.
namespace TELVOVIO.Engine
{
	public class StoreShop : Shop
	{
		/// <summary>
		/// For tests only: true makes purchases succeed.
		/// </summary>
		public bool Paid;

		public void StartPurchase(string productId, ShopPurchaseListener shopPurchaseListener)
		{
			if (Paid)
				shopPurchaseListener.OnSuccess();
			else
				shopPurchaseListener.OnCancel();
		}

		public void Dispose()
		{
		}
	}
}

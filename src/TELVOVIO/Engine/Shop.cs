/*
 * Disposable shop that starts a purchase by product ID and reports to a listener.
 */
using System;

namespace TELVOVIO.Engine
{
	public interface Shop : IDisposable {

		void StartPurchase(string productId, ShopPurchaseListener shopPurchaseListener);
	}
}

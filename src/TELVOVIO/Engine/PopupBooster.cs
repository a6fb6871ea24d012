namespace TELVOVIO.Engine
{
	/// <summary>
	/// Offer to buy one booster. Its buy button calls Buy, which goes through Shop; only a paid
	/// purchase runs onBuy. onClose runs whenever the popup closes.
	/// </summary>
	public class PopupBooster : PopupUI, ShopPurchaseListener
	{
		/// <summary>
		/// Set by the scene.
		/// </summary>
		public Shop Shop { get; set; }

		private string m_type;
		private EventDelegate m_onBuy;

		/// <summary>
		/// Returns whether the popup opened; it does not when missing or already open.
		/// </summary>
		public static bool ShowBooster(string type, EventDelegate onBuy, EventDelegate onClose)
		{
			PopupBooster popup = FindObjectOfType<PopupBooster>(true);
			if (popup == null || popup.gameObject.activeInHierarchy)
				return false;

			popup.m_type = type;
			popup.m_onBuy = onBuy;
			popup.OpenPopup(() => onClose.Execute());
			return true;
		}

		public void Buy()
		{
			Shop.StartPurchase(m_type, this);
		}

		public void Close()
		{
			ClosePopup();
		}

		public void OnSuccess()
		{
			m_onBuy.Execute();
			Close();
		}

		public void OnCancel()
		{
		}

		public void OnError(string errorMessage)
		{
		}
	}
}

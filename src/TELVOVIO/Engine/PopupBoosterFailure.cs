using System;

namespace TELVOVIO.Engine
{
	/// <summary>
	/// Excuse offer. Its apply and cancel buttons call Apply and Cancel, and the matching action
	/// runs once the popup has closed.
	/// </summary>
	public class PopupBoosterFailure : PopupUI
	{
		private Action m_onApply;
		private Action m_onCancel;

		public static void Toggle(Action onApply, Action onCancel)
		{
			PopupBoosterFailure popup = FindObjectOfType<PopupBoosterFailure>(true);
			popup.m_onApply = onApply;
			popup.m_onCancel = onCancel;
			popup.OpenPopup();
		}

		public void Apply()
		{
			m_closureCallback = m_onApply;
			ClosePopup();
		}

		public void Cancel()
		{
			m_closureCallback = m_onCancel;
			ClosePopup();
		}
	}
}

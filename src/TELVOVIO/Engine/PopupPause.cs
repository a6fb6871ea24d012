using System;

namespace TELVOVIO.Engine
{
	/// <summary>
	/// Pause popup. Its resume button calls Resume, and the resume action runs once it has closed.
	/// </summary>
	public class PopupPause : PopupUI
	{
		/// <summary>
		/// Opens the popup. PauseButton calls this only when pausing; an open popup stays open.
		/// </summary>
		public static void Toggle(Action resume)
		{
			FindObjectOfType<PopupPause>(true).OpenPopup(resume);
		}

		public void Resume()
		{
			ClosePopup();
		}

		// While open, the back key resumes, as its button does.
		private void OnEnable()
		{
			AndroidKeysManager.PushMethod(Resume);
		}

		private void OnDisable()
		{
			AndroidKeysManager.RemoveMethod(Resume);
		}
	}
}

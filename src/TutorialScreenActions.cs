using System;

/// <summary>
/// The tutorial screen: a popup in the scene with a short how-to-play text and a close button.
/// Closing it runs the action given to ShowTutorial.
/// </summary>
public class TutorialScreenActions : PopupUI
{
	private bool m_disabled;

	/// <summary>
	/// Opens the tutorial screen; once DisableTutorial has been called it opens nothing and
	/// onClosed runs at once.
	/// </summary>
	public static void ShowTutorial(string first, Action onClosed)
	{
		TutorialScreenActions tutorial = FindObjectOfType<TutorialScreenActions>(true);
		if (tutorial.m_disabled)
			onClosed();
		else
			tutorial.OpenPopup(onClosed);
	}

	public static void DisableTutorial()
	{
		FindObjectOfType<TutorialScreenActions>(true).m_disabled = true;
	}
}

using System;

/// <summary>
/// This build has no tutorial screen: showing it reports it closed at once.
/// </summary>
public static class TutorialScreenActions
{
	public static void ShowTutorial(string first, Action onClosed)
	{
		onClosed();
	}

	public static void DisableTutorial()
	{
	}
}

using UnityEngine;

/// <summary>
/// The score screen that follows a game: a popup in the scene showing the final score. Its
/// replay button closes it, and closing it starts a new game from the start screen.
/// </summary>
public class ScoreScreenActions : PopupUI
{
	public UILabel ScoreLabel;

	public static int LastFinalScore { get; private set; }

	/// <summary>
	/// Keeps the final score, writes it to the log and opens the score screen showing it.
	/// </summary>
	public static void EndGame(int finalScore)
	{
		LastFinalScore = finalScore;
		Debug.Log("Final score: " + finalScore);

		ScoreScreenActions screen = FindObjectOfType<ScoreScreenActions>(true);
		screen.ScoreLabel.text = finalScore.ToString();
		screen.OpenPopup(() => GameManager.Instance.InitGame(true));
	}
}

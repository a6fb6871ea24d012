using UnityEngine;

public static class ScoreScreenActions
{
	public static int LastFinalScore { get; private set; }

	/// <summary>
	/// Keeps the final score and writes it to the log.
	/// </summary>
	public static void EndGame(int finalScore)
	{
		LastFinalScore = finalScore;
		Debug.Log("Final score: " + finalScore);
	}
}

using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays through the example's own scene and commands, as a player would.
/// </summary>
public static class Play
{
	/// <summary>
	/// A fresh scene, past the tutorial, with a generated map; with avatar set, the avatar is chosen
	/// and the player stands on the entry.
	/// </summary>
	public static GameScene Start(int seed = 3, bool avatar = true, string debug = null)
	{
		Host.Reset();
		Random.InitState(seed);
		GameScene scene = GameScene.Build(debug);
		Program.Settle();
		Do("click TutorialClose");
		if (avatar)
			Do("click Boy");
		return scene;
	}

	public static string Do(params string[] commands)
	{
		return string.Concat(commands.Select(Program.Run));
	}

	public static GameManager Game { get { return GameManager.Instance; } }

	/// <summary>
	/// A reachable tile beside the player, of the wanted kind, not yet answered.
	/// </summary>
	public static QuestionMapTile Next<T>() where T : QuestionMapTile
	{
		return Game.Player.CurrentTile.DirectNeighbors.OfType<T>().FirstOrDefault(t => t.GetType() == typeof(T) && t.Reachable && !t.Answered);
	}

	public static void Click(MapTile tile)
	{
		Do(string.Format("click ({0},{1})", tile.Coords.x, tile.Coords.y));
	}

	/// <summary>
	/// Clicks the right or a wrong answer of the open question.
	/// </summary>
	public static void Answer(bool right)
	{
		QuestionButtonUI button = QuestionManager.Instance.UI.AnswerButtons.First(b => QuestionUI.Current.IsCorrectAnswer(b.Label.text) == right);
		Do("click " + button.name);
	}

	/// <summary>
	/// Asks the tile and answers it.
	/// </summary>
	public static void Step(QuestionMapTile tile, bool right = true)
	{
		Click(tile);
		Answer(right);
	}
}

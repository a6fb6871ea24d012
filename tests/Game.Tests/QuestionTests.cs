using System.Linq;
using UnityEngine;
using Xunit;

public class QuestionTests
{
	// Job 7: a question.
	[Fact]
	public void RightAnswerMovesThePlayerAndScores()
	{
		Play.Start();
		QuestionMapTile tile = Play.Next<QuestionMapTile>();
		Play.Click(tile);
		Assert.True(QuestionManager.Instance.UI.gameObject.activeSelf);
		Assert.True(Timer.Running);

		Play.Answer(true);

		Assert.Same(tile, Play.Game.Player.CurrentTile);
		Assert.Equal(Play.Game.GoodAnswerBonus, Play.Game.Score);
		Assert.Equal(1, Play.Game.Moves);
		Assert.False(QuestionManager.Instance.UI.gameObject.activeSelf);
	}
}

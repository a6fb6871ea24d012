/*
 * Drives whole games through the Play helper and checks what the player would see: the tutorial
 * and avatar choice, the replay cycle, special tiles, the par bar, the excuse popup and the
 * game-over results. PathTo runs a breadth-first search over the tiles' neighbours to find a
 * shortest route from the player's current tile, and WalkTo steps through it with Play.Step. Most
 * tests begin with Play.Start and then read state through Game, which returns Play.Game on every
 * access. Pars are shifted with ChangePar, which takes a difference, or set directly when a test
 * needs exact values.
 */
using System.Collections.Generic;
using System.Linq;
using TELVOVIO.Engine;
using UnityEngine;
using Xunit;

public class GameFlowTests
{
	private static GameManager Game { get { return Play.Game; } }

	/// <summary>
	/// A shortest way from the player to the target through plain question tiles.
	/// </summary>
	private static List<QuestionMapTile> PathTo(WalkableMapTile target)
	{
		// Breadth-first search: from maps each reached tile to the tile it was reached from, and
		// start maps to null. Only tiles of exactly type QuestionMapTile, or the target itself,
		// are entered, so special tiles are never passed through. If the target cannot be reached,
		// the queue runs dry and Dequeue throws.
		WalkableMapTile start = Game.Player.CurrentTile;
		Dictionary<WalkableMapTile, WalkableMapTile> from = new Dictionary<WalkableMapTile, WalkableMapTile> { { start, null } };
		Queue<WalkableMapTile> queue = new Queue<WalkableMapTile>(new[] { start });
		while (!from.ContainsKey(target))
		{
			WalkableMapTile tile = queue.Dequeue();
			foreach (WalkableMapTile next in tile.DirectNeighbors.Where(n => !from.ContainsKey(n) && (n == target || n.GetType() == typeof(QuestionMapTile))))
			{
				from[next] = tile;
				queue.Enqueue(next);
			}
		}
		List<QuestionMapTile> path = new List<QuestionMapTile>();
		// Walks the links back from the target and inserts each tile at the front, so the path
		// runs from the first step to the target and leaves out the start. For example, with from
		// = {S: null, A: S, T: A}, T is added, then A goes before it to give [A, T], and the loop
		// stops at S. The cast requires the target to be a QuestionMapTile.
		for (WalkableMapTile tile = target; tile != start; tile = from[tile])
			path.Insert(0, (QuestionMapTile)tile);
		return path;
	}

	private static void WalkTo(WalkableMapTile target)
	{
		foreach (QuestionMapTile tile in PathTo(target))
			Play.Step(tile);
	}

	// Job 6: the tutorial is the first screen and closes into the avatar choice; once disabled it
	// shows no more.
	[Fact]
	public void TheTutorialClosesIntoTheAvatarChoice()
	{
		// Resetting, building and settling by hand brings up the scene's first screen with no
		// click made.
		Host.Reset();
		GameScene.Build();
		Program.Settle();
		Assert.NotNull(Object.FindObjectOfType<TutorialScreenActions>());
		Assert.False(Game.AvatarSelectionUI.gameObject.activeSelf);

		Play.Do("click TutorialClose");
		Assert.Null(Object.FindObjectOfType<TutorialScreenActions>());
		Assert.True(Game.AvatarSelectionUI.gameObject.activeSelf);

		bool closed = false;
		// Once the tutorial is disabled, ShowTutorial calls the close callback straight away,
		// before any Settle, and builds no screen.
		TutorialScreenActions.DisableTutorial();
		TutorialScreenActions.ShowTutorial(null, () => closed = true);
		Assert.True(closed);
		Assert.Null(Object.FindObjectOfType<TutorialScreenActions>());
	}

	// Job 6: the game waits for the avatar choice, then places the player on the entry.
	[Fact]
	public void TheAvatarChoiceStartsTheGameOnTheEntry()
	{
		// With avatar: false the avatar choice stays open, so the player is not on any tile yet.
		Play.Start(avatar: false);
		Assert.True(Game.AvatarSelectionUI.gameObject.activeSelf);
		Assert.Null(Game.Player.CurrentTile);
		// Each par is the map's Par times 1.5, 2.5 and 4, rounded. For example, Par 10 gives 15,
		// 25 and 40.
		Assert.Equal(new[] { 1.5f, 2.5f, 4f }.Select(f => Mathf.RoundToInt(Game.CurrentMap.Par * f)), new[] { Game.InTimePar, Game.LatePar, Game.ExpelledPar });

		Play.Do("click Girl");

		GenderManager.GenderDependency look = GenderManager.Instance.Dependencies[0];
		Assert.Equal(GenderManager.Gender.GIRL, GenderManager.Instance.m_currentGender);
		Assert.Same(look.Girl, look.Texture.mainTexture);
		Assert.False(Game.AvatarSelectionUI.gameObject.activeSelf);
		Assert.Same(Game.CurrentMap.Entry, Game.Player.CurrentTile);
		Assert.All(Game.CurrentMap.Entry.DirectNeighbors, t => Assert.Equal(TileState.ACTIVE, t.State));
		Assert.False(MapTile.MasterLock);
	}

	// With no panel to animate the start, the avatar choice places the player at once.
	[Fact]
	public void WithNoStartAnimationTheAvatarChoicePlacesThePlayer()
	{
		Play.Start(avatar: false);
		// All three start-animation panels are removed, so the placement has to happen within the
		// click itself.
		Game.TopPanel = null;
		Game.PauseTrigger = null;
		Game.BoostersListUI = null;

		Play.Do("click Boy");
		Assert.Same(Game.CurrentMap.Entry, Game.Player.CurrentTile);
		Assert.False(MapTile.MasterLock);
	}

	// Job 6, 10: a game over opens the score screen with the final score; its Replay, there only
	// then, shows the start screen over a new map, and Play starts it.
	[Fact]
	public void ReplayStartsANewGameFromTheStartScreen()
	{
		Play.Start();
		// Before a game over, Replay is not on screen, and Play.Do returns a message instead of
		// clicking it.
		Assert.StartsWith("Nothing named Replay", Play.Do("click Replay"));
		WalkTo(Game.CurrentMap.Exit);
		Play.Do("click InTimeOK");
		ScoreScreenActions screen = Object.FindObjectOfType<ScoreScreenActions>();
		// An in-time result shows the game score doubled.
		Assert.Equal((Game.Score * 2).ToString(), screen.ScoreLabel.text);

		Play.Do("click Replay");
		Assert.False(screen.gameObject.activeSelf);
		// After a replay every booster stays locked until the new game starts.
		Assert.All(Game.BoostersManager.Boosters, b => Assert.True(b.Locked));

		Assert.True(Game.StartScreen.gameObject.activeSelf);
		Assert.Equal(1f, Game.StartScreen.PlayButton.GetComponent<UISprite>().alpha);
		Assert.False(Game.GameStarted);
		Assert.DoesNotContain(Game.CurrentMap.Tiles.OfType<QuestionMapTile>(), t => t.Answered);

		Play.Do("click Play", "click Boy");
		Assert.False(Game.StartScreen.gameObject.activeSelf);
		Assert.True(Game.GameStarted);
		Assert.Equal(0, Game.Moves);
		Assert.Equal(0, Game.Score);
		Assert.Same(Game.CurrentMap.Entry, Game.Player.CurrentTile);
	}

	// A replay resets lateBonus, cantBeLate and Failure, and the par bar shows its late step again.
	[Fact]
	public void AReplayForgetsTheLastGamesExcuse()
	{
		Play.Start();
		Game.FailureBooster.GetComponent<ExcuseScript>().InfiniteMove = true;
		// ChangePar takes a difference, so this brings LatePar to exactly 2. With InfiniteMove
		// set, Apply then makes the student unable to be late, and ending the game gives the
		// just-in-time result.
		Game.ChangePar(2 - Game.LatePar);
		Play.Step(Play.Next<QuestionMapTile>());
		Play.Do("click Apply");
		Game.EndGame();
		Program.Settle();
		Play.Do("click JustInTimeOK", "click Replay", "click Play", "click Boy");

		Assert.False(Game.cantBeLate);
		Assert.False(Game.Failure);
		Assert.True(Game.TopPanel.ParBar.m_step2.gameObject.activeSelf);
	}

	// Job 8: a special tile shows its result, then applies its effect and lets the player in.
	[Theory]
	[InlineData(5, SpecialEffect.SCORE_SILVER, 500, 0)]
	[InlineData(6, SpecialEffect.LATE_NOTICE, 0, 2)]
	public void ASpecialTileShowsItsResultThenAppliesItsEffect(int seed, SpecialEffect effect, int bonus, int par)
	{
		// Seeds 5 and 6 build maps that hold the wanted effect. The bonus is added to the score
		// and the par value to LatePar.
		Play.Start(seed);
		SpecialMapTile tile = Game.CurrentMap.Tiles.OfType<SpecialMapTile>().First(t => t.Effect == effect);
		List<QuestionMapTile> path = PathTo(tile);
		int latePar = Game.LatePar;
		foreach (QuestionMapTile step in path)
			Play.Step(step);

		SpecialResultUI popup = QuestionManager.Instance.SpecialUI;
		Assert.True(popup.gameObject.activeSelf);
		Assert.Equal(par > 0, popup.ParBonusLabel.gameObject.activeSelf);
		Assert.Equal(par == 0, popup.ScoreBonusLabel.gameObject.activeSelf);
		Assert.NotSame(tile, Game.Player.CurrentTile);
		// The result popup comes first: the player has not entered the tile yet, and the tile is
		// not drawn.
		Assert.False(tile.ShouldRender);

		Play.Do("click SpecialOK");
		Assert.Same(tile, Game.Player.CurrentTile);
		// Each correctly answered step adds GoodAnswerBonus, and then the effect adds its bonus.
		// For example, two steps to a SCORE_SILVER tile give 2 × GoodAnswerBonus + 500.
		Assert.Equal(path.Count * Game.GoodAnswerBonus + bonus, Game.Score);
		Assert.Equal(latePar + par, Game.LatePar);
	}

	[Theory]
	[InlineData(SpecialEffect.SCORE_GOLD, 1000)]
	[InlineData(SpecialEffect.SCORE_BRONZE, 100)]
	public void AScoreEffectAddsItsBonus(SpecialEffect effect, int bonus)
	{
		Play.Start();
		Game.CurrentMap.Tiles.OfType<SpecialMapTile>().First().ApplyEffect(effect);
		Assert.Equal(bonus, Game.Score);
	}

	[Fact]
	public void AFailedSpecialTileComesBackAsAPlainQuestion()
	{
		Play.Start(5);
		QuestionMapTile special = Play.Next<SpecialMapTile>();
		CasualUtilities.Index2D at = special.Coords;
		// The special tile's question fails, so the tile loses its child object. Answering the
		// next question renews the tile, which is why the test looks it up again by its
		// coordinates rather than reusing the old reference.
		Play.Step(special, false);
		Assert.Null(special.ChildObject);

		Play.Click(Play.Next<QuestionMapTile>());
		QuestionMapTile renewed = (QuestionMapTile)Game.CurrentMap.Tiles[at.x, at.y];
		Assert.Equal(typeof(QuestionMapTile), renewed.GetType());
		Assert.False(renewed.Failed);
	}

	// Job 9: the par bar follows the moves, and the almost-late popup opens at the in-time par.
	[Fact]
	public void TheParBarFollowsTheMovesAndWarnsAtTheInTimePar()
	{
		Play.Start();
		ParProgressBarUI bar = Game.TopPanel.ParBar;
		Assert.Equal(Game.LatePar.ToString(), bar.m_step2.text);
		// The bar is 400 units wide, split at the pars. For example, InTimePar 15, LatePar 25 and
		// ExpelledPar 40 give a green part of 150 and a red part of 400 × 15 / 40 = 150.
		Assert.Equal(Mathf.RoundToInt(400f * Game.InTimePar / Game.ExpelledPar), bar.m_greenPart.width);
		Assert.Equal(Mathf.RoundToInt(400f * (Game.ExpelledPar - Game.LatePar) / Game.ExpelledPar), bar.m_redPart.width);

		// Moves InTimePar down to 1, so the first step reaches it and opens the almost-late popup.
		Game.ChangePar(1 - Game.InTimePar);
		Assert.Equal("1", bar.m_step1.text);
		Play.Step(Play.Next<QuestionMapTile>());
		// After one move, the progress is 1 / ExpelledPar, and the thumb shows the move count as
		// two digits.
		Assert.Equal(1f / Game.ExpelledPar, bar.m_progressBar.value, 3);
		Assert.Equal("01", bar.m_parThumb.CurrentValueLabel.text);
		Assert.True(Game.AlmostLatePopup.gameObject.activeSelf);
	}

	[Theory]
	[InlineData("Apply", false, 10)]
	[InlineData("Apply", true, 0)]
	[InlineData("Cancel", false, 0)]
	public void TheExcuseIsOfferedOneMoveBeforeLate(string choice, bool infinite, int added)
	{
		Play.Start();
		Game.FailureBooster.GetComponent<ExcuseScript>().InfiniteMove = infinite;
		// LatePar becomes 2, so a single step leaves the student one move short of late, which is
		// when the excuse popup opens.
		Game.ChangePar(2 - Game.LatePar);
		int expelledPar = Game.ExpelledPar;
		Play.Step(Play.Next<QuestionMapTile>());
		Assert.True(Object.FindObjectOfType<PopupBoosterFailure>().gameObject.activeSelf);

		Play.Do("click " + choice);
		// Apply without InfiniteMove adds 10 to LatePar and ExpelledPar alike. Apply with
		// InfiniteMove adds nothing, sets cantBeLate and hides the late step. Cancel changes
		// nothing.
		Assert.Equal(2 + added, Game.LatePar);
		Assert.Equal(expelledPar + added, Game.ExpelledPar);
		Assert.Equal(infinite, Game.cantBeLate);
		Assert.Equal(!infinite, Game.TopPanel.ParBar.m_step2.gameObject.activeSelf);

		// One move later the student is late, unless excused.
		Play.Step(Play.Next<QuestionMapTile>());
		Assert.Equal(choice == "Cancel", Game.LatePopup.gameObject.activeSelf);
	}

	// Job 10: reaching the exit ends the game in time; closing the result restarts with the final score.
	[Fact]
	public void ReachingTheExitEndsTheGameInTime()
	{
		Play.Start();
		WalkTo(Game.CurrentMap.Exit);

		Assert.True(Game.GameOver);
		// Every step is a correct answer, and the exit adds its own bonus on top.
		Assert.Equal(Game.Moves * Game.GoodAnswerBonus + Game.ExitQuestionBonus, Game.Score);
		Assert.True(Game.GameOverUI.m_inTime.gameObject.activeSelf);
		Assert.Equal((Game.Score * 2).ToString(), Game.GameOverUI.m_inTime.ScoreValueLabel.text);

		Play.Do("click InTimeOK");
		Assert.False(Game.GameOverUI.gameObject.activeSelf);
		Assert.False(Game.GameStarted);
		Assert.Equal(Game.Score * 2, ScoreScreenActions.LastFinalScore);
	}

	// A rise too small to count up shows the final score at once.
	[Fact]
	public void AFinalScoreTooCloseToCountUpShowsAtOnce()
	{
		Play.Start();
		// Even with a very long count-up duration, the final score is already on the label right
		// after the last step.
		Game.GameOverUI.m_inTime.ScoreAnimDuration = 10000f;
		WalkTo(Game.CurrentMap.Exit);
		Assert.Equal((Game.Score * 2).ToString(), Game.GameOverUI.m_inTime.ScoreValueLabel.text);
	}

	[Theory]
	[InlineData(0, 5, 10, false, GameOverResult.IN_TIME)]
	[InlineData(-1, 1, 10, false, GameOverResult.JUST_IN_TIME)]
	[InlineData(-2, 0, 10, false, GameOverResult.LATE)]
	[InlineData(-3, -2, 0, false, GameOverResult.EXPELLED)]
	[InlineData(-3, -2, 0, true, GameOverResult.JUST_IN_TIME)]
	public void TheResultComparesTheMovesWithThePars(int inTime, int late, int expelled, bool cantBeLate, GameOverResult result)
	{
		Play.Start();
		List<QuestionMapTile> path = PathTo(Game.CurrentMap.Exit);
		int moves = path.Count;
		foreach (QuestionMapTile tile in path.Take(moves - 1))
			Play.Step(tile);
		// The offsets are relative to the full path length, which is applied on the last step.
		// InTimePar is moved by a difference. LatePar and ExpelledPar are then set outright, which
		// overrides the shift ChangePar gave them. For example, the row (-1, 1, 10) with 6 moves
		// gives pars 5, 7 and 16: one move over in time, under late, so the result is
		// JUST_IN_TIME.
		Game.ChangePar(moves + inTime - Game.InTimePar);
		Game.LatePar = moves + late;
		Game.ExpelledPar = moves + expelled;
		Game.cantBeLate = cantBeLate;
		Play.Step(path.Last());

		GameOverPopupUI popup = Game.GameOverUI;
		// Panels and multipliers are picked by the enum's number, which assumes the order IN_TIME,
		// JUST_IN_TIME, LATE, EXPELLED. For example, a score of 500 that is just in time shows
		// 750.
		GameOverResultUI panel = new[] { popup.m_inTime, popup.m_justInTime, popup.m_late, popup.m_expelled }[(int)result];
		int final = Mathf.RoundToInt(Game.Score * new[] { 2f, 1.5f, 1f, 1f }[(int)result]);
		Assert.True(panel.gameObject.activeSelf);
		Assert.Equal(final.ToString(), panel.ScoreValueLabel.text);
	}

	[Fact]
	public void TooManyMovesExpelTheStudentBeforeTheExit()
	{
		Play.Start();
		Play.Step(Play.Next<QuestionMapTile>());
		// One move has been made, so the second step reaches the lowered ExpelledPar before the
		// exit.
		Game.ExpelledPar = 2;
		Play.Step(Play.Next<QuestionMapTile>(), false);

		Assert.True(Game.GameOverUI.m_expelled.gameObject.activeSelf);
		Assert.Equal("250", Game.GameOverUI.m_expelled.ScoreValueLabel.text);
	}
}

/*
 * Tests the question flow and the question bank. The first tests play the example scene through
 * Play. A click on a reachable question tile opens QuestionManager's UI and starts the static
 * Timer. The answer click, or a time-out, then decides whether the player moves, scores or fails
 * the tile. The remaining tests wake a lone QuestionManager through Bank, fed CSV text per
 * language. They check which file is loaded, how rows are validated and numbered, and how random
 * draws rotate through the questions.
 */
using System.Collections.Generic;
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
		// Opening a question shows the UI and starts the timer before any answer is given.
		Assert.True(QuestionManager.Instance.UI.gameObject.activeSelf);
		Assert.True(Timer.Running);

		Play.Answer(true);

		// A right answer moves the player onto the tile, adds GoodAnswerBonus, counts one move and
		// closes the UI.
		Assert.Same(tile, Play.Game.Player.CurrentTile);
		Assert.Equal(Play.Game.GoodAnswerBonus, Play.Game.Score);
		Assert.Equal(1, Play.Game.Moves);
		Assert.False(QuestionManager.Instance.UI.gameObject.activeSelf);
	}

	[Fact]
	public void AQuestionOpensThroughItsTweensShufflesItsAnswersAndLabelsTheScore()
	{
		Play.Start();
		QuestionMapTile tile = Play.Next<QuestionMapTile>();
		QuestionUI ui = QuestionManager.Instance.UI;
		Program.Click(string.Format("({0},{1})", tile.Coords.x, tile.Coords.y));
		Assert.True(ui.gameObject.activeSelf);
		// This click comes while the UI is still opening. The answer button ignores it, and the
		// timer has not started yet.
		Assert.Equal("Answer1 does not respond.\n", Program.Click("Answer1"));
		Assert.False(Timer.Running);

		// Once settled, the UI shows the tile's question with its answers in some order. The timer
		// runs at ChronoDefaultTime, and its label shows the whole seconds left.
		Program.Settle();
		Question question = tile.CurrentQuestion;
		string[] shown = ui.AnswerButtons.Select(b => b.Label.text).ToArray();
		Assert.Equal(question.Statement, ui.StatementLabel.text);
		Assert.Equal(question.Answers.OrderBy(a => a), shown.OrderBy(a => a));
		// The right answer comes last in the file; shuffled, it shows elsewhere with this seed.
		Assert.NotEqual(question.CorrectAnswer, shown[3]);
		Assert.Equal(Play.Game.ChronoDefaultTime, Timer.Duration);
		Assert.Equal(Timer.RemainingTimeAsInt.ToString(), Play.Game.TopPanel.Chrono.m_chronoLabel.text);

		Program.Click(ui.AnswerButtons.First(b => question.IsCorrectAnswer(b.Label.text)).name);
		// Advancing one second lets the floating score label appear, and the test expects only one
		// such label.
		Host.Run(1f);
		Assert.Equal("+250", Object.FindObjectsOfType<FloatingLabel>().Single().GetComponent<UILabel>().text);
	}

	[Fact]
	public void AWrongAnswerCostsAMoveAndFailsTheTileUntilAnotherIsAsked()
	{
		Play.Start();
		QuestionMapTile tile = Play.Next<QuestionMapTile>();
		// A wrong answer leaves the player on the entry but still counts a move. It scores nothing
		// and marks the tile failed.
		Play.Step(tile, false);

		Assert.Same(Play.Game.CurrentMap.Entry, Play.Game.Player.CurrentTile);
		Assert.Equal(1, Play.Game.Moves);
		Assert.Equal(0, Play.Game.Score);
		Assert.True(tile.Failed);
		// A failed tile can't be asked again: clicking it opens no question.
		Play.Click(tile);
		Assert.False(QuestionManager.Instance.UI.gameObject.activeSelf);

		// Asking any other tile clears the failed mark and makes the first tile reachable again.
		Play.Click(Play.Next<QuestionMapTile>());
		Assert.False(tile.Failed);
		Assert.True(tile.Reachable);
	}

	[Fact]
	public void TheChronoWarnsThenATimeOutFailsTheTile()
	{
		Play.Start();
		QuestionMapTile tile = Play.Next<QuestionMapTile>();
		ChronoUI chrono = Play.Game.TopPanel.Chrono;
		Play.Click(tile);
		// The label starts in defaultColor. After 10 seconds of play it turns warningColor and
		// still shows the whole seconds left.
		Assert.Equal(chrono.defaultColor, chrono.m_chronoLabel.color);

		Play.Do("wait 10");
		Assert.Equal(Timer.RemainingTimeAsInt.ToString(), chrono.m_chronoLabel.text);
		Assert.Equal(chrono.warningColor, chrono.m_chronoLabel.color);

		// An answer clicked while the timed-out question closes is too late.
		for (int i = 0; i < 300 && Timer.Running; ++i)
			Host.Frame();
		// The timer has run out, but the UI may still be closing. This answer must change nothing:
		// the tile stays failed, one move is counted and the player stays on the entry.
		Play.Answer(true);
		Assert.False(Timer.Running);
		Assert.False(QuestionManager.Instance.UI.gameObject.activeSelf);
		Assert.True(tile.Failed);
		Assert.Equal(1, Play.Game.Moves);
		Assert.Same(Play.Game.CurrentMap.Entry, Play.Game.Player.CurrentTile);
	}

	// An answer button's label gets back its own colour after the button was hidden and shown again.
	[Fact]
	public void AnAnswerLabelKeepsItsColourAcrossReactivation()
	{
		Play.Start();
		Play.Click(Play.Next<QuestionMapTile>());
		QuestionButtonUI button = QuestionManager.Instance.UI.AnswerButtons[0];
		Color colour = button.Label.color;
		// ChangeState recolours the label. Hiding the button, showing it again and then calling
		// Reset must bring back the colour read before.
		button.ChangeState(Color.red, Color.red, true);
		button.gameObject.SetActive(false);
		button.gameObject.SetActive(true);
		button.Reset();
		Assert.Equal(colour, button.Label.color);
	}

	/// <summary>
	/// Every CSV text must start with this header. A file whose header differs is skipped, as
	/// AFileWithABadHeaderIsSkippedAndLaterFilesAppend checks.
	/// </summary>
	private const string Header = "id,theme,statement,answer1,answer2,answer3,answer4\n";

	/// <summary>
	/// A question bank alone, its files given as language and CSV text, loaded when it wakes.
	/// </summary>
	private static QuestionManager Bank(string language, params string[] files)
	{
		Host.Reset();
		GameObject managers = new GameObject("Managers");
		// Both managers sit on one inactive object, so Language and the files are in place when
		// Awake loads them.
		managers.SetActive(false);
		managers.AddComponent<LocalizationManager>().Language = language;
		QuestionManager bank = managers.AddComponent<QuestionManager>();
		// The files arrive as pairs of language name and CSV text, so an odd count would read past
		// the end of the array.
		for (int i = 0; i < files.Length; i += 2)
			bank.m_questionsFiles.Add(new QuestionManager.CSVByLanguage { Language = files[i], File = new TextAsset(files[i + 1]) });
		managers.SetActive(true);
		return bank;
	}

	// Job 5: the question bank of the current language, else of the default one.
	[Fact]
	public void LoadsTheCurrentLanguageElseTheDefault()
	{
		string french = Header + "1,Arts,Qui a peint la Joconde ?,Monet,Manet,Picasso,Vinci";
		string english = Header + "1,Arts,Who painted the Mona Lisa?,Monet,Manet,Picasso,Vinci";

		// With French current, the French file is used. German has no file, so the English one is
		// used instead. A bank holding only French, with German current, has no question at all
		// and returns null.
		Assert.Equal("Qui a peint la Joconde ?", Bank("French", "English", english, "French", french).GetRandomQuestion().Statement);
		Assert.Equal("Who painted the Mona Lisa?", Bank("German", "English", english, "French", french).GetRandomQuestion().Statement);
		Assert.Null(Bank("German", "French", french).GetRandomQuestionByTheme(QuestionTheme.ARTS));
	}

	[Theory]
	[InlineData("1,History,Q,a,b,c", "1,History,Q,a,b,c")]
	[InlineData("x,History,Q,a,b,c,d", "x")]
	[InlineData("1,None,Q,a,b,c,d", "None")]
	[InlineData("1,History,,a,b,c,d", "")]
	[InlineData("1,History,Q,a,b,,d", "")]
	public void DescriptorRejectsABadRow(string row, string data)
	{
		// In the first case the row has six cells instead of seven, so the whole row is reported.
		// A non-numeric id reports "x", the theme None reports "None", and an empty statement or
		// answer reports the empty cell.
		InvalidQuestionDataException error = Assert.Throws<InvalidQuestionDataException>(() => new QuestionDescriptor(1, row.Split(',')));
		Assert.Equal(data, error.QuestionData);
	}

	[Fact]
	public void BadRowsAreSkippedWithoutTakingAnId()
	{
		// Rows 1 and x are bad, so only rows 3 and 5 load. They receive IDs 1 and 2 in load order,
		// not the ids written in the file.
		QuestionManager bank = Bank("English", "English", Header
			+ "1,History,Too few cells?,a,b,c\n"
			+ "3,history,\"Rome, Italy or Paris?\",Paris,Lyon,Nice,\"Rome, Italy\"\n"
			+ "x,History,Bad id?,a,b,c,d\n"
			+ "5,HISTORY,Second?,a,b,c, d \n");

		List<Question> drawn = Enumerable.Range(0, 2).Select(i => bank.GetRandomQuestionByTheme(QuestionTheme.HISTORY)).OrderBy(q => q.QuestionID).ToList();

		Assert.Equal(new[] { 1, 2 }, drawn.Select(q => q.QuestionID));
		// The quoted cell keeps its comma, and the theme matches whatever its case. The last
		// answer column is the correct one, and " d " is trimmed to "d".
		Assert.Equal("Rome, Italy or Paris?", drawn[0].Statement);
		Assert.Equal("Rome, Italy", drawn[0].CorrectAnswer);
		Assert.Equal("d", drawn[1].CorrectAnswer);
		Assert.Equal(QuestionTheme.HISTORY, bank.GetRandomTheme());
	}

	[Fact]
	public void AFileWithABadHeaderIsSkippedAndLaterFilesAppend()
	{
		// The second file has a three-column header and is skipped, so there is no science
		// question. The third file appends after the first, and its question is numbered 2.
		QuestionManager bank = Bank("English",
			"English", Header + "1,History,First?,a,b,c,d",
			"English", "id,theme,statement\n1,Science,Skipped?,a,b,c,d",
			"English", Header + "1,Arts,Appended?,a,b,c,d");

		Assert.Null(bank.GetRandomQuestionByTheme(QuestionTheme.SCIENCE));
		Assert.Equal(2, bank.GetRandomQuestionByTheme(QuestionTheme.ARTS).QuestionID);
		Assert.Equal(1, bank.GetRandomQuestionByTheme(QuestionTheme.HISTORY).QuestionID);
	}

	[Fact]
	public void DrawsSkipExclusionsAndRotateTheLeastUsed()
	{
		QuestionManager bank = Bank("English", "English", Header
			+ "1,History,A?,a,b,c,d\n2,History,B?,a,b,c,d\n3,History,C?,a,b,c,d\n4,Arts,D?,a,b,c,d");
		// Excluding HISTORY leaves ARTS. Excluding every theme still returns a real theme, not
		// NONE.
		Assert.Equal(QuestionTheme.ARTS, bank.GetRandomTheme(new List<QuestionTheme> { QuestionTheme.HISTORY }));
		Assert.NotEqual(QuestionTheme.NONE, bank.GetRandomTheme(new List<QuestionTheme> { QuestionTheme.HISTORY, QuestionTheme.ARTS }));

		// Each question once, then the one not excluded, then the two used least.
		List<Question> first = Enumerable.Range(0, 3).Select(i => bank.GetRandomQuestionByTheme(QuestionTheme.HISTORY)).ToList();
		// Three draws over three history questions give three distinct ones.
		Assert.Equal(3, first.Select(q => q.QuestionID).Distinct().Count());
		// Excluding the first two questions leaves the third, which is then drawn a second time.
		Assert.Equal(first[2].QuestionID, bank.GetRandomQuestionByTheme(QuestionTheme.HISTORY, first.Take(2).ToList()).QuestionID);
		// The third question has now been used twice, so the next two draws are the first two, in
		// any order.
		int[] next = { bank.GetRandomQuestionByTheme(QuestionTheme.HISTORY).QuestionID, bank.GetRandomQuestionByTheme(QuestionTheme.HISTORY).QuestionID };
		Assert.Equal(first.Take(2).Select(q => q.QuestionID).OrderBy(i => i), next.OrderBy(i => i));
	}
}

using System.Linq;
using CasualUtilities;
using TELVOVIO.Engine;
using UnityEngine;
using Xunit;

public class UiTests
{
	/// <summary>
	/// Taps the right answer of the open question without letting the frames run.
	/// </summary>
	private static void TapRightAnswer()
	{
		Program.Click(QuestionManager.Instance.UI.AnswerButtons.First(b => QuestionUI.Current.IsCorrectAnswer(b.Label.text)).name);
	}

	// Job 13: the pause button pauses behind the pause popup; Resume goes on.
	[Fact]
	public void PauseAndResume()
	{
		Play.Start();
		PauseButton button = Play.Game.pauseButton;
		Play.Do("click PauseButton");
		Assert.True(Play.Game.GamePaused);
		Assert.True(button.Overlay.enabled && button.On.activeSelf);
		Assert.NotNull(Object.FindObjectOfType<PopupPause>());

		Play.Do("click Resume");
		Assert.False(Play.Game.GamePaused);
		Assert.False(button.Overlay.enabled || button.On.activeSelf);
		Assert.Null(Object.FindObjectOfType<PopupPause>());
	}

	// Job 13: a toggle within 0.7 s of the last one, and any toggle while locked, is ignored.
	[Fact]
	public void PauseIgnoresQuickRepeatsAndLocks()
	{
		Play.Start();
		PauseButton button = Play.Game.pauseButton;
		button.ToggleGamePause();
		button.ToggleGamePause();
		Assert.True(Play.Game.GamePaused);
		Play.Do("wait 1", "click Resume");

		Play.Click(Play.Next<QuestionMapTile>());
		Play.Do("click PauseButton");
		Assert.False(Play.Game.GamePaused);
		Assert.True(button.On.activeSelf);
	}

	// Job 13: the back key pauses, then resumes through the pause popup.
	[Fact]
	public void BackKeyPausesAndResumes()
	{
		Play.Start();
		Play.Do("key Escape");
		Assert.True(Play.Game.GamePaused);
		Assert.NotNull(Object.FindObjectOfType<PopupPause>());

		Play.Do("key Escape");
		Assert.False(Play.Game.GamePaused);
		Assert.Null(Object.FindObjectOfType<PopupPause>());
	}

	// Job 13: the question timer stands still while the game is paused.
	[Fact]
	public void QuestionTimerStopsWhilePaused()
	{
		Play.Start();
		Play.Click(Play.Next<QuestionMapTile>());
		float elapsed = Timer.ElapsedTime;
		Play.Game.GamePaused = true;
		Play.Do("wait 3");
		Assert.Equal(elapsed, Timer.ElapsedTime);

		Play.Game.GamePaused = false;
		Play.Do("wait 1");
		Assert.True(Timer.ElapsedTime > elapsed);
	}

	// Job 14: a right answer plays its two sounds on free channels beside the music.
	[Fact]
	public void RightAnswerPlaysItsSounds()
	{
		Play.Start();
		Play.Click(Play.Next<QuestionMapTile>());
		TapRightAnswer();
		AudioSource[] playing = SoundManager.Instance.GetComponents<AudioSource>().Where(s => s.isPlaying).ToArray();
		Assert.Equal(new[] { "music", "good_answer", "success_small" }, playing.Select(s => s.clip.name));
	}

	// Job 14: a sound takes its collection's settings under the master volume; mutes and Stop.
	[Fact]
	public void SoundSettingsMutesAndStop()
	{
		Play.Start();
		SoundManager sounds = SoundManager.Instance;
		SoundsCollection late = sounds.m_initSoundsCollectionsList.First(c => c.CollectionName == "late");
		late.m_volume = 0.3f;
		late.m_pitch = 1.5f;
		late.m_loop = true;
		late.m_priority = 10;
		sounds.Play("late");
		sounds.Play("unknown");
		AudioSource source = sounds.GetAudioSource("late");
		Assert.True(source.isPlaying);
		Assert.Equal((0.3f, 1.5f, true, 10), (source.volume, source.pitch, source.loop, source.priority));
		sounds.m_masterVolume = 0.2f;
		sounds.UpdateSourcesSettings();
		Assert.Equal(0.2f, source.volume);

		AudioSource music = sounds.GetComponents<AudioSource>()[0];
		sounds.SoundsOnlyMuted = true;
		Assert.True(source.mute && !music.mute);
		sounds.AllSoundsMuted = true;
		Assert.True(music.mute && sounds.AllSoundsMuted);

		sounds.Stop("late");
		Assert.False(source.isPlaying);
	}

	// Job 15: the chrono takes the par bar's place while a question is open; the new score bounces.
	[Fact]
	public void TopPanelSwapsAndScoreBounces()
	{
		Play.Start();
		TopPanelUI panel = Play.Game.TopPanel;
		UILabel score = panel.Score.ScoreLabel;
		int depth = score.depth;
		Play.Click(Play.Next<QuestionMapTile>());
		Assert.True(panel.Chrono.gameObject.activeSelf);
		Assert.False(panel.ParBar.gameObject.activeSelf);

		TapRightAnswer();
		for (int i = 0; i < 300 && score.text == "0"; ++i)
			Host.Frame();
		Assert.Equal("250", score.text);
		Assert.Equal((121, UILabel.Effect.Outline), (score.depth, score.effectStyle));
		Assert.True(panel.ParBar.gameObject.activeSelf);
		Assert.False(panel.Chrono.gameObject.activeSelf);

		Program.Settle();
		Assert.Equal((depth, UILabel.Effect.None), (score.depth, score.effectStyle));
	}

	// Without a par bar the chrono still comes in, and goes with the score released.
	[Fact]
	public void WithoutAParBarTheChronoStillSwaps()
	{
		Play.Start();
		TopPanelUI panel = Play.Game.TopPanel;
		panel.ParBar = null;
		Play.Click(Play.Next<QuestionMapTile>());
		Assert.True(panel.Chrono.gameObject.activeSelf);

		TapRightAnswer();
		Program.Settle();
		Assert.False(panel.Chrono.gameObject.activeSelf);
		Assert.False(panel.Score.Hold);
	}

	// Job 16: the start screen's play button shrinks while pressed.
	[Fact]
	public void PlayButtonShrinksWhilePressed()
	{
		Play.Start();
		Play.Game.RestartGame();
		Play.Do("click Replay");
		GameObject play = Play.Game.StartScreen.PlayButton.gameObject;
		Assert.True(play.activeInHierarchy);

		play.SendMessage("OnPress", true);
		Assert.Equal(0.9f, play.transform.localScale.x);
		play.SendMessage("OnPress", false);
		Program.Settle();
		Assert.Equal(1f, play.transform.localScale.x);
	}

	// Job 16: the right-answer effect plays its emitter whenever it shows.
	[Fact]
	public void ParticleRefPlaysItsEmitter()
	{
		Play.Start();
		Play.Click(Play.Next<QuestionMapTile>());
		GameObject effect = QuestionManager.Instance.UI.CorrectAnswerEffect;
		ParticleSystem emitter = effect.GetComponent<UIParticleSystemRef>().Emitter;
		Assert.False(emitter.isPlaying);

		effect.SetActive(true);
		Assert.True(emitter.isPlaying);
	}

	// Job 16: strings, the main camera's screen in world units, and its render event.
	[Fact]
	public void StringAndCameraHelpers()
	{
		Play.Start();
		Assert.Equal("Hello", "hELLO".CapitalizeFirstLetter());

		Rect screen = ScreenWorldUtilities.Rect();
		Assert.Equal((-5f, 10f), (screen.y, screen.height));
		Assert.Equal(new Vector3(640f, 360f, 0f), ScreenWorldUtilities.WorldToScreen(Vector3.zero));
		Assert.True(ScreenWorldUtilities.IsOutOfScreen(new Vector3(9f, 0f, 0f)));
		Assert.False(ScreenWorldUtilities.IsOutOfScreen(new Vector3(8f, 4f, 0f)));

		int rendered = 0;
		Camera.main.GetComponent<CameraPostRenderingUtilities>().OnCameraRendered += () => ++rendered;
		Host.Frame();
		Assert.Equal(1, rendered);
	}

	// Job 17: the public types that nothing here calls still compile.
	[Fact]
	public void UncalledPublicTypesCompile()
	{
		System.Type[] types =
		{
			typeof(BillingListener), typeof(ConsumeListener), typeof(ProductsDetailsListener), typeof(PurchaseListener),
			typeof(UnconsumedPurchasesListener), typeof(BillingService),
			typeof(CloudBuilderUnity.CloudBuilderDelegate), typeof(CloudBuilderUnity.MatchResultDelegate),
			typeof(DeltaDNA.IEventStore), typeof(IEncryption), typeof(IHTMLFilter),
			typeof(ChartboostSDK.CBStatusBarBehavior), typeof(ChartboostSDK.CBLevelType), typeof(ChartboostSDK.CBClickError),
		};
		Assert.All(types, t => Assert.True(t.IsPublic));
		// The LitJson package has delegates of the same names, so the game's are named by string.
		string[] litJson = { "LitJson.WrapperFactory", "LitJson.ExporterFunc`1", "LitJson.ImporterFunc`2" };
		Assert.All(litJson, n => Assert.True(typeof(GameManager).Assembly.GetType(n).IsPublic));
	}
}

/*
 * Runs one play session of a question maze. Start builds the booster copies and passes
 * InitGame(false) to the tutorial as its callback; InitGame starts map generation, and
 * ReadyToStart then either waits for the start screen button or calls StartGame. StartGame resets
 * the counters, derives three par thresholds from the map par, subscribes to question and avatar
 * events, and plays intro tweens whose completion places the player. Steps and wrong answers raise
 * Moves, and PlayerMovementComplete compares it with the thresholds to warn, offer an excuse or
 * call EndGame. Update counts down the delay before TriggerGameOver picks a multiplier and
 * RestartGame reports FinalScore.
 */
using UnityEngine;
using System.Collections.Generic;
using TELVOVIO.Engine;
using CasualUtilities;


public class GameManager : Singleton<GameManager>
{
	#region Score and Moves

	public int Score
	{
		get
		{
			// Example: 4 good answers at the default 250 and 2 wrong answers with the default
			// malus of 0 give 1000; an exit bonus of 1000 in m_specialBonus raises Score to 2000.
			int score = GoodAnswers * GoodAnswerBonus - WrongAnswers * WrongAnswerMalus;
			return score + m_specialBonus;
		}
	}

	public int FinalScore
	{
		// m_multiplicator stays 1 until TriggerGameOver sets it, so with a 2000 Score an in-time
		// finish (default 2) yields 4000 and a just-in-time finish (1.5) yields 3000.
		get { return Mathf.RoundToInt(Score * m_multiplicator); }
	}

	/// <summary>
	/// Raised both by each step in PlayerStartedMoving and by each wrong answer in
	/// OnQuestionAnswered, then compared against the three par thresholds.
	/// </summary>
	public int Moves { get; private set; }
	public int GoodAnswers { get; private set; }
	public int WrongAnswers { get; private set; }

	[Space(10)]
	public int GoodAnswerBonus = 250;
	public int ExitQuestionBonus = 1000;

	/// <summary>
	/// Accumulated by AddBonus and cleared by StartGame; it is added to Score unscaled and only
	/// multiplied in FinalScore.
	/// </summary>
	private int m_specialBonus = 0;
	private float m_multiplicator = 1f;

	#endregion

	#region Boosters

	//other
	public PauseButton pauseButton;
    public int indexButtonAchatBooster;
	public GameObject btnAchatBooster;

	[Space(10)]
	//used to instantiate a new copy of each selected booster
	public List<GameObject> AvailableBoosters = new List<GameObject>();
	/// <summary>
	/// Null until Start runs, so StartGame, EndGame and OnAchatBooster all need Start to have
	/// happened first.
	/// </summary>
	public QRBoostersManager BoostersManager { get; private set; }

	#endregion

	#region Game Management

	[Space(5)]
	public PlayerAvatar Player;
	public Map CurrentMap;

	public bool GameStarted { get; private set; }
	public bool GameOver { get; private set; }

	private bool m_paused = false;
	/// <summary>
	/// The failed tile Update has already handled, so each failure is processed once; it is cleared
	/// again when the question is renewed.
	/// </summary>
	private QuestionMapTile m_lastErrorChecked;

	public bool GamePaused
	{
		get { return m_paused; }
		set
		{
			// Pause requests before StartGame are ignored, and each accepted value is also pushed
			// to Timer.
			if (!GameStarted) return;

			m_paused = value;
			Timer.Paused = m_paused;
		}
	}

	// What gets the player is late
	public bool lateBonus = false;
	/// <summary>
	/// Set only by an infinite-move excuse; it disables the LATE and EXPELLED outcomes and the
	/// expelled early end.
	/// </summary>
	public bool cantBeLate = false;
	// Handle late excuses
	public bool Failure = false;

	public int WrongAnswerMalus = 0;

	public GameObject FailureBooster;

	public QRBoosterListUI BoostersListUI;

	#endregion

	#region Par

	public int InTimePar { get; private set; }
	public int LatePar { get; set; }
	public int ExpelledPar { get; set; }

	//par factor
	[Space(10)]
	public float InTimeParFactor = 1.5f;
	public float LateParFactor = 2.5f;
	public float ExpelledParFactor = 4f;

	//multipliers
	[Space(10)]
	public float InTimeScoreMult = 2f;
	public float JustInTimeScoreMult = 1.5f;
	public float LateScoreMult = 1f;
	public float ExpelledScoreMult = 1f;

	#endregion

	#region Timer

	[Space(10)]
	public int ChronoDefaultTime = 15;

	#endregion

	#region Visuals
	[Space(10)]
	public AvatarUI AvatarSelectionUI;
	public GameOverPopupUI GameOverUI;
	public TopPanelUI TopPanel;
	public StartScreenUI StartScreen;
	public PauseButton PauseTrigger;
	public PopupUI AlmostLatePopup;
	public PopupUI LatePopup;

	#endregion

	#region Bootstrap

	protected override void Awake()
	{
		base.Awake();

		GameStarted = false;
		GameOver = false;
		InTimePar = 0;
		LatePar = 0;
		ExpelledPar = 0;
		m_specialBonus = 0;
		m_multiplicator = 1f;
		m_lastErrorChecked = null;
		// A negative m_triggerGameOver means no game-over countdown is pending; EndGame sets it to
		// the delay.
		m_triggerGameOver = -1f;
	}

	void Start()
	{
		BoostersManager = new QRBoostersManager();

		if (BoostersListUI != null)
			BoostersListUI.LinkBoostersManager(BoostersManager);

		foreach (GameObject boosterModel in AvailableBoosters)
		{
			if (boosterModel == null)
				continue;

			GameObject currentBooster = Instantiate(boosterModel);

			if (currentBooster)
				BoostersManager.AddBooster(currentBooster.GetComponent<ContextualBooster>());

			// Copies whose type is not selected in BoosterManager stay registered but are marked
			// Inactive; OnAchatBooster can later activate them by type.
			if (BoosterManager.Instance.IsSelected(boosterModel.GetComponent<CasualUtilities.Booster>().m_type) == false)
				currentBooster.GetComponent<ContextualBooster>().Inactive = true;
		}

		// Boosters stay unusable through the tutorial and map generation until StartGame unlocks
		// them.
		BoostersManager.LockAll();

		TutorialScreenActions.ShowTutorial(null, () => InitGame(false));
	}
	#endregion

	#region Booster
	/// <summary>
	/// Every booster whose m_type equals the given string is made active and unlocked, then the
	/// passive effects are reapplied and the list UI is flagged for refresh.
	/// </summary>
	public void OnAchatBooster(string a_typeBooster)
	{
		foreach ( CasualUtilities.Booster b in BoostersManager.Boosters )
		{
			if ( !a_typeBooster.Equals( b.m_type ) )
				continue;
			
			b.Inactive = false;
			b.Locked = false;
		}
		
		BoostersManager.ApplyPassiveBoosters();
		QRBoosterListUI.Instance.MarkAsChanged();

	}

	public void OnBoosterPopupClose()
	{
		pauseButton.Resume();
	}

	#endregion


	#region Game Logic

	public void InitGame( bool showStartScreen = true )
	{
		// Generation starts only when none is running and no game is active; ReadyToStart
		// unsubscribes itself, so it runs once per generation.
		if (!MapGenerator.Instance.Generating && !GameStarted)
		{
			MapGenerator.Instance.StartMapGeneration(CurrentMap);
			MapGenerator.OnGenerationCompleted += ReadyToStart;
		}

		PrepareStartAnim();

		MapTile.MasterLock.Free();

		if (StartScreen != null)
		{
			// When called from the tutorial with false, no start screen opens here, so
			// ReadyToStart usually calls StartGame directly.
			if ( showStartScreen )
				StartScreen.OpenPopup(StartGame);
		}
	}

	private void ReadyToStart()
	{
		MapGenerator.OnGenerationCompleted -= ReadyToStart;

		if (StartScreen != null && StartScreen.gameObject.activeInHierarchy)
			StartScreen.ShowButton(StartGame);
		else
			StartGame();
	}

	public void StartGame()
	{
		// Returns before GameStarted is set, so a missing player or map leaves the game unstarted
		// and pause requests still ignored.
		if (Player == null || CurrentMap == null) return;
		
		//reset game state
		Moves = 0;
		GoodAnswers = 0;
		WrongAnswers = 0;
		m_specialBonus = 0;
		m_multiplicator = 1f;
		lateBonus = false;
		cantBeLate = false;
		Failure = false;
		
		InTimePar = Mathf.RoundToInt(CurrentMap.Par * InTimeParFactor);
		LatePar = Mathf.RoundToInt(CurrentMap.Par * LateParFactor);
		ExpelledPar = Mathf.RoundToInt(CurrentMap.Par * ExpelledParFactor);
		
		Question.ResetEvents();
		// These handlers are removed again in EndGame.
		Question.OnAsked += OnQuestionAsked;
		Question.OnAnswered += OnQuestionAnswered;
		
		PlayerAvatar.ResetEvents();
		PlayerAvatar.OnPlayerMoveStart += PlayerStartedMoving;
		PlayerAvatar.OnPlayerMoveComplete += PlayerMovementComplete;
		
		BoostersManager.UnlockAll();
		BoostersManager.ApplyPassiveBoosters();
		BoostersManager.SetContext(QRBoosterContext.MAP);
		
		if (AvatarSelectionUI != null)
		{
			// Tiles stay locked while the avatar is chosen; the lock is released in PlacePlayer
			// once the intro tweens finish.
			MapTile.MasterLock.RequireLock(this, false);
			AvatarSelectionUI.OpenPopup(TriggerStartAnim);
		}
		else
			TriggerStartAnim();
		
		if (TopPanel != null && TopPanel.ParBar != null)
		{
			TopPanel.ParBar.Init();
			TopPanel.ParBar.UpdateValue();
		}
		
		// Set last, so GamePaused only takes effect from here on.
		GameStarted = true;
		m_triggerGameOver = -1f;
	}


	#region StartGame animations
	public void PrepareStartAnim()
	{
		if (TopPanel != null)
		{
			TopPanel.PrepareStartAnim();
		}

		if ( PauseTrigger != null )
		{
			PauseTrigger.PrepareStartAnim();
			// The pause button stays locked until PlacePlayer unlocks it.
			PauseTrigger.Locked = true;
		}

		if (BoostersListUI != null)
			BoostersListUI.PrepareStartAnim();
	}
	private int m_tweenCounter = 0;
	public void TriggerStartAnim()
	{
		// Each UI part returns how many tweens it started, and each tween is expected to call
		// StartAnimComplete once it ends.
		m_tweenCounter = 0;

		if (TopPanel != null)
			m_tweenCounter += TopPanel.TriggerStartAnim();

		if (PauseTrigger != null )
			m_tweenCounter += PauseTrigger.TriggerStartAnim();
		
		if (BoostersListUI != null)
			m_tweenCounter += BoostersListUI.TriggerStartAnim();

		// With no tween started, no StartAnimComplete follows: the player is placed at once.
		if (m_tweenCounter <= 0)
			PlacePlayer();
	}

	public void StartAnimComplete()
	{
		// With 3 tweens running, the third call brings the counter to 0 and places the player.
		m_tweenCounter--;

		if ( m_tweenCounter <= 0)
			PlacePlayer();
	}
	#endregion
	private float m_triggerGameOver = -1f;

	public float GameOverDelay = 0.5f;

	private void Update()
	{
		// During the countdown the failed-tile check below is skipped. With a delay of 0, the next
		// frame takes the timer below zero and triggers the game over.
		if (GameOver && m_triggerGameOver >= 0f)
		{
			m_triggerGameOver -= Time.deltaTime;
			if (m_triggerGameOver <= 0f)
				TriggerGameOver();
			return;
		}

		// A failed question tile is handled only when it is new, is not the exit, and has finished
		// rendering and animating.
		if (GameStarted && QuestionMapTile.LastFailed != null
			&& QuestionMapTile.LastFailed.Failed
			&& QuestionMapTile.LastFailed != m_lastErrorChecked
			&& QuestionMapTile.LastFailed != CurrentMap.Exit
			&& !QuestionMapTile.LastFailed.ShouldRender
			&& !QuestionMapTile.LastFailed.Animating)
		{
			m_lastErrorChecked = QuestionMapTile.LastFailed;

			// If the player cannot move, the question is renewed and the marker cleared, so the
			// same tile is handled again if it fails again.
			if (Player.Stuck)
			{
				QuestionMapTile.LastFailed.RenewQuestion();
				m_lastErrorChecked = null;
			}
		}
	}

	/// <summary>
	/// Calls this method when the game ends but only when all animations have stopped
	/// </summary>
	public void EndGame(float delay = 0f)
	{
		MapTile.MasterLock.RequireLock(this, false);

		BoostersManager.LockAll();
		if(PauseTrigger != null)
			PauseTrigger.Locked = true;

		Question.OnAsked -= OnQuestionAsked;
		Question.OnAnswered -= OnQuestionAnswered;
		PlayerAvatar.OnPlayerMoveStart -= PlayerStartedMoving;
		PlayerAvatar.OnPlayerMoveComplete -= PlayerMovementComplete;

		GameOver = true;
		// GameOver also makes PlayerMovementComplete skip its threshold checks while the delay
		// runs.
		m_triggerGameOver = delay;
	}

	private void TriggerGameOver()
	{
		if (GameOverUI != null)
		{
			GameOverResult result = GameOverResult.IN_TIME;

			// Thresholds are tested from worst to best. With Par 10: 40 or more moves gives
			// EXPELLED ×1, 25–39 gives LATE ×1, 16–24 gives JUST_IN_TIME ×1.5, and 15 or fewer
			// gives IN_TIME ×2; with cantBeLate, any count above 15 is JUST_IN_TIME. Without
			// GameOverUI the multiplier stays 1.
			if (Moves >= ExpelledPar && !cantBeLate)
			{
				result = GameOverResult.EXPELLED;
				m_multiplicator = ExpelledScoreMult;
			}
			else if (Moves >= LatePar && !cantBeLate)
			{
				result = GameOverResult.LATE;
				m_multiplicator = LateScoreMult;
			}
			else if (Moves > InTimePar)
			{
				result = GameOverResult.JUST_IN_TIME;
				m_multiplicator = JustInTimeScoreMult;
			}
			else
			{
				result = GameOverResult.IN_TIME;
				m_multiplicator = InTimeScoreMult;
			}

			GameOverUI.Show(result, RestartGame);
		}
		else
		{
			RestartGame();
		}
	}

	public void RestartGame()
	{
		// The score is reported before GameStarted is cleared; the counters themselves are only
		// reset by the next StartGame.
		ScoreScreenActions.EndGame(FinalScore);

		TutorialScreenActions.DisableTutorial();

		GameStarted = false;

		Player.LeaveGame();

		m_triggerGameOver = -1f;
		GameOver = false;
	}

	#endregion

	#region Maze Logic

	private void OnQuestionAnswered(Question p_question)
	{
		if (p_question == null)
			return;

		// Answering returns to the map context and locks the boosters there until
		// PlayerMovementComplete unlocks them.
		BoostersManager.SetContext(QRBoosterContext.MAP);
		BoostersManager.LockAllInContext();

		if (p_question.Failed)
		{
			// A wrong answer costs a move. Passing the current tile as both ends runs the usual
			// release and threshold checks, so a wrong answer can trigger the warnings or end the
			// game.
			++Moves;
			++WrongAnswers;

			// If wrong answer; teleport back to original position
			PlayerMovementComplete(Player.CurrentTile, Player.CurrentTile);
		}
		else
		{
			// A correct answer leaves Moves unchanged. Its label is only registered here and is
			// processed at the next step in PlayerStartedMoving.
			++GoodAnswers;

			FloatingLabelFactory.Instance.RegisterLabel(QuestionMapTile.LastAsked, GoodAnswerBonus, false);

			// Answering the exit question puts ExitQuestionBonus into m_specialBonus.
			if (p_question == CurrentMap.Exit.CurrentQuestion)
				AddBonus(ExitQuestionBonus, CurrentMap.Exit);
		}

		if (TopPanel != null)
		{
			TopPanel.EnableTimer(false);

			if (TopPanel.ParBar != null)
				TopPanel.ParBar.UpdateValue();
		}

		if (PauseTrigger != null)
			PauseTrigger.Locked = false;
	}

	private void OnQuestionAsked(Question p_question)
	{
		// Switches boosters to the question context, starts the timer, blocks pausing and holds
		// the tile lock until a later ReleaseLock(this).
		BoostersManager.SetContext(QRBoosterContext.QUESTION);

		if (TopPanel != null)
			TopPanel.EnableTimer(true);

		if (PauseTrigger != null)
			PauseTrigger.Locked = true;

		MapTile.MasterLock.RequireLock(this, false);
	}

	public void PlacePlayer()
	{
		// Runs after every intro tween has finished, or at once if there were none. It releases
		// the lock taken in StartGame or by the avatar selection.
		Player.EnterGame(CurrentMap.Entry);
		MapTile.MasterLock.ReleaseLock(this);

		if (PauseTrigger != null)
			PauseTrigger.Locked = false;
	}

	public void PlayerStartedMoving(WalkableMapTile from, WalkableMapTile to)
	{
		// Moves rises as a step begins, so the par bar shows the new count during the walk; the
		// tile lock is held until PlayerMovementComplete.
		Moves += 1;
		FloatingLabelFactory.Instance.ProcessRegisteredLabels();

		if (TopPanel != null && TopPanel.ParBar != null)
			TopPanel.ParBar.UpdateValue();

		MapTile.MasterLock.RequireLock(this, false);
	}

	public void PlayerMovementComplete(WalkableMapTile from, WalkableMapTile to)
	{
		//reenable animations
		MapTile.MasterLock.ReleaseLock(this);

		//restore boosters
		BoostersManager.UnlockAllInContext();

		if (from != to)
		{
			QuestionMapTile questionTile = to as QuestionMapTile;

			// Stepping onto an already scored question tile that is not the last one asked is
			// treated as moving back.
			if (questionTile != null && questionTile.Scored && questionTile != QuestionMapTile.LastAsked)
				QuestionMapTile.PlayerMovedBack();
		}

		//stop cycle if we are at the exit tile or game is already over
		if (to == CurrentMap.Exit || GameOver)
			return;

		//check for game end
		if (Moves >= ExpelledPar && !cantBeLate)
		{
			EndGame(GameOverDelay);
		}
		// Player is about to be late
		else if (Moves == InTimePar && AlmostLatePopup != null)
		{
			AlmostLatePopup.OpenPopup();
			CasualUtilities.SoundManager.Instance.Play("late");
		}
		else if (Moves == LatePar - 1 && !Failure && !lateBonus)
		{
			TELVOVIO.Engine.PopupBoosterFailure.Toggle(OnApply, OnCancel);
		}
		// Player is late
		else if (Moves == LatePar && LatePopup != null && !cantBeLate)
		{
			LatePopup.OpenPopup();
			CasualUtilities.SoundManager.Instance.Play("late");
		}
	}
	private void OnCancel()
	{
		// The excuse is refused but still counted as used.
		Failure = true;
	}

	private void OnApply()
	{
		ExcuseScript excuse = FailureBooster.GetComponent<ExcuseScript>();
		if (excuse != null)
		{
			// An infinite-move excuse removes lateness entirely and hides the par bar's second
			// step; otherwise only the late and expelled thresholds move, e.g. an AdditionalMove
			// of 5 turns 25/40 into 30/45 while InTimePar stays 15.
			if (excuse.InfiniteMove)
			{
				cantBeLate = true;

				if (TopPanel != null && TopPanel.ParBar != null)
					TopPanel.ParBar.m_step2.gameObject.SetActive(false);
			}
			else
			{
				LatePar += excuse.AdditionalMove;
				ExpelledPar += excuse.AdditionalMove;

				if (TopPanel != null && TopPanel.ParBar != null)
				{
					TopPanel.ParBar.UpdateValue();
					TopPanel.ParBar.UpdateVisuals(false);
				}
			}
			lateBonus = true;
		}

		// Set even when FailureBooster has no ExcuseScript, in which case lateBonus stays false.
		Failure = true;
	}

	public void AddBonus(int value, MapTile trigger)
	{
		// Goes into Score through m_specialBonus; the label is processed at the player's next
		// step.
		m_specialBonus += value;

		FloatingLabelFactory.Instance.RegisterLabel(trigger, value, true);
	}

	public void ChangePar(int delta)
	{
		// Shifts all three thresholds together, and a negative delta lowers them; the current
		// Moves is only checked against them at the next PlayerMovementComplete.
		InTimePar += delta;
		LatePar += delta;
		ExpelledPar += delta;

		if (TopPanel != null && TopPanel.ParBar != null)
			TopPanel.ParBar.UpdateVisuals(true);
	}

	#endregion
}

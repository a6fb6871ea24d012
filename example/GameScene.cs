// The scene that the editor would hold, built in code: every object, value and link (a tween's
// onFinished or a button's onClick) that the game's scripts expect. Built under an inactive root
// and then activated, as a loaded scene wakes its objects.
using System.Collections.Generic;
using System.IO;
using CasualUtilities;
using TELVOVIO.Engine;
using UnityEngine;

/// <summary>
/// Builds the whole game scene in code and keeps the root, the map and the shop for callers. Build
/// is the only way in. Every Create method is put together from the small helpers at the bottom:
/// Obj, Label, Texture, Button, Tween, Fade, Grow and StartTween.
/// </summary>
public class GameScene
{
	/// <summary>
	/// Position matters here. CreateMap pairs Themes[i] with themeColors[i], so a theme added to
	/// this array needs a colour there too, or the loop indexes past the end of the five colours.
	/// </summary>
	public static readonly QuestionTheme[] Themes = { QuestionTheme.HISTORY, QuestionTheme.GEOGRAPHY, QuestionTheme.SCIENCE, QuestionTheme.ARTS, QuestionTheme.ENTERTAINMENT };
	/// <summary>
	/// Each effect gets a special tile sprite pair in SetupRenderer, named from the lower-cased
	/// value, and a gift texture in CreateSpecialResult, named from the value as it is.
	/// </summary>
	public static readonly SpecialEffect[] Effects = { SpecialEffect.LATE_NOTICE, SpecialEffect.SCORE_GOLD, SpecialEffect.SCORE_SILVER, SpecialEffect.SCORE_BRONZE };

	/// <summary>
	/// Create leaves this root inactive, and only Build activates it, after every field and link
	/// below is set.
	/// </summary>
	public GameObject Root;
	/// <summary>
	/// This is the same object as the GameManager's CurrentMap: a SqrMap when debug is "square" and
	/// a HexMap otherwise.
	/// </summary>
	public Map Map;
	/// <summary>
	/// Only the booster shop popup is given this shop in the code shown.
	/// </summary>
	public StoreShop Shop = new StoreShop();

	/// <param name="debug">null for the NGUI map, "hex" or "square" for the debug views.</param>
	/// <param name="boosters">The booster types chosen before the game, null for the default choice.</param>
	public static GameScene Build(string debug = null, List<string> boosters = null)
	{
		GameScene scene = new GameScene();
		scene.Create(debug, boosters);
		// Activation comes last, so whatever runs as the objects wake already sees every reference
		// that Create filled in.
		scene.Root.SetActive(true);
		return scene;
	}

	/// <summary>
	/// The one atlas shared by the NGUI renderer and the boosters. Sprite() adds names to it on
	/// demand, so it must exist before the first Sprite call.
	/// </summary>
	private UIAtlas m_atlas;
	/// <summary>
	/// This is assigned partway through Create. StartTween and CreateBoosterList link events to it,
	/// so they must run after the GameManager is added.
	/// </summary>
	private GameManager m_game;

	private void Create(string debug, List<string> boosters)
	{
		Root = Obj("Scene", null);
		// The scene children are created active by Obj, but they stay out of the active hierarchy
		// while this root is off.
		Root.SetActive(false);
		m_atlas = Host.CreatePrefab("Atlas").AddComponent<UIAtlas>();

		// The post-rendering helper starts with an empty camera list.
		Obj("Main Camera", Root).AddComponent<Camera>().gameObject.AddComponent<CameraPostRenderingUtilities>().m_cameraToPostRender = new List<Camera>();

		// Managers
		GameObject managers = Obj("Managers", Root);
		LocalizationManager localization = managers.AddComponent<LocalizationManager>();
		localization.DefaultLanguage = SystemLanguage.English;
		localization.Language = "English";
		managers.AddComponent<AccountManager>().gameStartedWithBoostersEnabled = true;
		// By default CampusMap is left out, so its shop button shows.
		managers.AddComponent<BoosterManager>().SelectedBoosters = boosters ?? new List<string> { "Cheat", "Timer", "Rollers", "SelectTheme" };
		managers.AddComponent<AndroidKeysManager>();
		managers.AddComponent<Timer>();
		QuestionManager questions = managers.AddComponent<QuestionManager>();
		// The questions come from the embedded CSV read by LoadQuestions and are registered under
		// "English", the same language set on the localization manager above.
		questions.m_questionsFiles.Add(new QuestionManager.CSVByLanguage { Language = "English", File = LoadQuestions() });
		MapGenerator generator = managers.AddComponent<MapGenerator>();
		generator.StepByStep = false;
		m_game = managers.AddComponent<GameManager>();
		m_game.ChronoDefaultTime = 15;
		SoundManager sounds = managers.AddComponent<SoundManager>();
		sounds.m_masterVolume = 1f;
		sounds.m_channelsCount = 8;
		// A silent one-minute mono clip: 44100 * 60 samples played at 44100 Hz.
		sounds.m_backgroundLoop = AudioClip.Create("music", 44100 * 60, 1, 44100, false);
		sounds.m_initSoundsCollectionsList = new List<SoundsCollection>();
		// Each sound becomes a child object of Managers named after it, holding one half-second
		// clip (22050 samples at 44100 Hz), and is added to the manager's initial list.
		foreach (string sound in new[] { "boosters", "success_big", "success_small", "closed_door", "late", "tile_unlock", "failed", "good_answer", "bad_answer", "special_good_answer" })
		{
			SoundsCollection collection = Obj(sound, managers).AddComponent<SoundsCollection>();
			collection.m_sounds = new List<AudioClip> { AudioClip.Create(sound, 22050, 1, 44100, false) };
			sounds.m_initSoundsCollectionsList.Add(collection);
		}

		// UI
		GameObject ui = Obj("UI Root", Root);
		ui.AddComponent<UIRoot>();
		GameObject overlay = Obj("Overlay", ui);
		UITexture overlayTexture = overlay.AddComponent<UITexture>();
		// One disabled overlay texture is shared by the pause button and by every popup built
		// below.
		overlayTexture.enabled = false;

		// The map is built before the player, the GenderManager and the floating labels, because
		// all of them parent to or point into Map.gameObject.
		m_game.CurrentMap = Map = CreateMap(ui, debug);
		m_game.Player = CreatePlayer(Map.gameObject);
		GenderManager gender = managers.AddComponent<GenderManager>();
		// This needs the player's UITexture, so it must follow CreatePlayer. The boy and girl
		// images are blank 64x64 textures.
		gender.Dependencies.Add(new GenderManager.GenderDependency { Texture = m_game.Player.GetComponent<UITexture>(), Boy = new Texture2D(64, 64), Girl = new Texture2D(64, 64) });

		m_game.TopPanel = CreateTopPanel(ui);
		// The same PauseButton is stored in both GameManager fields.
		m_game.PauseTrigger = m_game.pauseButton = CreatePauseButton(ui, overlayTexture);
		m_game.BoostersListUI = CreateBoosterList(ui);
		questions.UI = CreateQuestionUI(ui);
		questions.SpecialUI = CreateSpecialResult(ui, overlayTexture);

		AvatarUI avatar = Popup<AvatarUI>("AvatarUI", ui, overlayTexture);
		avatar.BoyUI = AvatarButton("Boy", avatar, "OnBoySelected");
		avatar.GirlUI = AvatarButton("Girl", avatar, "OnGirlSelected");
		m_game.AvatarSelectionUI = avatar;

		StartScreenUI start = Popup<StartScreenUI>("StartScreen", ui, overlayTexture);
		Label("Title", start.gameObject, "Cross the campus from its entry to its exit");
		UIStateButton play = Obj("Play", start.gameObject).AddComponent<UIStateButton>();
		// Passing play as the existing button makes Button hook ClosePopup onto it instead of
		// adding a second UIButton. The collider is still added.
		Button(play.gameObject, start, "ClosePopup", play);
		// The button stays transparent until its group-0 fade, set up two lines below, raises
		// alpha to 1 over half a second.
		play.gameObject.AddComponent<UISprite>().alpha = 0f;
		play.tweenTarget = play.gameObject;
		play.PressedScale = new Vector3(0.9f, 0.9f, 1f);
		play.duration = 0.1f;
		Tween<TweenAlpha>(play.gameObject, 0, 0.5f).to = 1f;
		start.PlayButton = play;
		m_game.StartScreen = start;

		m_game.GameOverUI = CreateGameOver(ui, overlayTexture);
		m_game.AlmostLatePopup = MessagePopup("AlmostLatePopup", ui, overlayTexture, "You are almost late!");
		m_game.LatePopup = MessagePopup("LatePopup", ui, overlayTexture, "You are late!");

		PopupPause pause = Popup<PopupPause>("PopupPause", ui, overlayTexture);
		Label("Message", pause.gameObject, "Pause");
		Button(Obj("Resume", pause.gameObject), pause, "Resume");

		PopupBoosterFailure failure = Popup<PopupBoosterFailure>("PopupBoosterFailure", ui, overlayTexture);
		Label("Message", failure.gameObject, "You are about to be late. Use an excuse?");
		Button(Obj("Apply", failure.gameObject), failure, "Apply");
		Button(Obj("Cancel", failure.gameObject), failure, "Cancel");
		// The excuse booster is built as a plain object under Managers. It is separate from
		// AvailableBoosters and is handed to the GameManager as its failure booster.
		GameObject excuse = Obj("Excuse", managers);
		excuse.AddComponent<ExcuseScript>().m_type = "Excuse";
		m_game.FailureBooster = excuse;

		PopupBooster shopPopup = Popup<PopupBooster>("PopupBooster", ui, overlayTexture);
		shopPopup.Shop = Shop;
		Label("Message", shopPopup.gameObject, "Buy this booster?");
		Button(Obj("Buy", shopPopup.gameObject), shopPopup, "Buy");
		Button(Obj("Close", shopPopup.gameObject), shopPopup, "Close");

		ThemeSelectorUI selector = Popup<ThemeSelectorUI>("ThemeSelector", ui, overlayTexture);
		selector.SelectedColor = Color.green;
		// The selector buttons are added in Themes order. Each gets a collider directly, and no
		// onClick link is made here, so clicks reach ThemeSelectButtonUI itself.
		foreach (QuestionTheme theme in Themes)
		{
			ThemeSelectButtonUI button = Obj(theme.ToString(), selector.gameObject).AddComponent<ThemeSelectButtonUI>();
			button.gameObject.AddComponent<BoxCollider>();
			button.Theme = theme;
			button.Background = button.gameObject.AddComponent<UISprite>();
			button.Label = Label("Label", button.gameObject, theme.ToString());
			selector.Buttons.Add(button);
		}

		TutorialScreenActions tutorial = Popup<TutorialScreenActions>("TutorialScreen", ui, overlayTexture);
		Label("HowToPlay", tutorial.gameObject, "Cross the campus from its entry to its exit: tap a tile beside you and answer its question. A right answer moves you on, a wrong one costs a move. Reach the exit within the par to be in time.");
		Button(Obj("TutorialClose", tutorial.gameObject), tutorial, "ClosePopup");

		// The score screen that follows a game: its replay button starts a new one from the start screen.
		ScoreScreenActions score = Popup<ScoreScreenActions>("ScoreScreen", ui, overlayTexture);
		Label("Title", score.gameObject, "Final score");
		// The label starts empty, so Show does not list it until its text is set.
		score.ScoreLabel = Label("ScoreScreenValue", score.gameObject, "");
		Button(Obj("Replay", score.gameObject), score, "ClosePopup");

		FloatingLabelFactory labels = managers.AddComponent<FloatingLabelFactory>();
		labels.NGUIParent = Map.gameObject;
		// Labels with no special prefab use this default one.
		labels.DefaultPrefab = FloatingLabelPrefab("FloatingLabel");
		labels.SpecialPrefabs = new FloatingLabelFactory.SpecialLabelByValueWrapper { PrefabsByValue = new List<FloatingLabelFactory.SpecialLabelByValue>() };
		// Three extra prefabs, named FloatingLabel1000, FloatingLabel500 and FloatingLabel100,
		// each get their value set up front and are listed by that value.
		foreach (int value in new[] { 1000, 500, 100 })
		{
			FloatingLabel prefab = FloatingLabelPrefab("FloatingLabel" + value);
			prefab.SetValue(value);
			labels.SpecialPrefabs.PrefabsByValue.Add(new FloatingLabelFactory.SpecialLabelByValue { Value = value, Prefab = prefab });
		}

		// The order of this list matters: the line after it reaches SelectTheme by index.
		m_game.AvailableBoosters = new List<GameObject>
		{
			BoosterPrefab<CheatBooster>("Cheat", QRBoosterContext.QUESTION),
			BoosterPrefab<TimerBooster>("Timer", QRBoosterContext.QUESTION),
			BoosterPrefab<RollersBooster>("Rollers", QRBoosterContext.MAP),
			BoosterPrefab<CampusMapBooster>("CampusMap", QRBoosterContext.MAP),
			BoosterPrefab<SelectThemeBooster>("SelectTheme", QRBoosterContext.MAP),
		};
		// Index 4 is the fifth entry, SelectTheme. Reordering the list would make GetComponent
		// return null here and the assignment throw.
		m_game.AvailableBoosters[4].GetComponent<SelectThemeBooster>().tileSpriteID = Sprite("question_pick_theme");
	}

	// -----------------------------
	// Map
	// -----------------------------

	private Map CreateMap(GameObject ui, string debug)
	{
		GameObject mapObj = Obj("Map", ui);
		// Only "square" picks SqrMap. A null value, "hex" or any other string gives a HexMap.
		Map map = debug == "square" ? (Map)mapObj.AddComponent<SqrMap>() : mapObj.AddComponent<HexMap>();
		// A 7 by 5 grid, 35 cells in all. The obstacle and special counts below are flagged as
		// percentages rather than tile counts.
		map.Width = 7;
		map.Height = 5;
		map.ObstaclesWanted = 20;
		map.ObstAsPercentage = true;
		map.SpecialsWanted = 10;
		map.SpecAsPercentage = true;
		map.minPar = 6;
		map.maxPar = 12;

		// A null debug value takes the NGUI path and returns early. Any other value falls through
		// to the mesh-based debug view.
		if (debug == null)
		{
			mapObj.AddComponent<UIWidget>();
			// The tile prefab is a 100x100 sprite with a collider, so its copies can be clicked.
			GameObject tile = Host.CreatePrefab("Tile");
			UISprite sprite = tile.AddComponent<UISprite>();
			sprite.SetDimensions(100, 100);
			tile.AddComponent<BoxCollider>();
			mapObj.AddComponent<HexMapBuilderNGUI>().TilePrefab = tile;
			// SetupRenderer names sprites through Sprite(), so it relies on m_atlas already
			// existing.
			SetupRenderer(mapObj.AddComponent<NGUIMapRenderer>());
			return map;
		}

		// Debug view: mesh tiles over a background, coloured by MeshMapRenderer.
		GameObject background = Obj("Background", mapObj);
		background.AddComponent<MeshFilter>();
		background.AddComponent<MeshRenderer>();
		GameObject debugTile = Host.CreatePrefab("DebugTile");
		debugTile.AddComponent<MeshFilter>();
		debugTile.AddComponent<MeshRenderer>();
		debugTile.AddComponent<BoxCollider>();
		// A square tile's mesh is given the four corners of a unit square centred on its origin.
		// Hex tiles get a Hexagon component instead.
		if (debug == "square")
		{
			Mesh quad = new Mesh();
			quad.vertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(0.5f, 0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f) };
			debugTile.GetComponent<MeshFilter>().mesh = quad;
			mapObj.AddComponent<SqrMapBuilderDebug>().TilePrefab = debugTile;
		}
		else
		{
			debugTile.AddComponent<Hexagon>();
			mapObj.AddComponent<HexMapBuilderDebug>().TilePrefab = debugTile;
		}
		MeshMapRenderer meshRenderer = mapObj.AddComponent<MeshMapRenderer>();
		meshRenderer.ActiveTileColor = Color.cyan;
		meshRenderer.EntryColor = Color.green;
		meshRenderer.ExitColor = Color.red;
		meshRenderer.ObstacleColor = Color.black;
		meshRenderer.Questions.ScoredColor = new Color(0.5f, 1f, 0.5f, 1f);
		meshRenderer.Questions.FailedColor = new Color(1f, 0.5f, 0.5f, 1f);
		meshRenderer.Questions.OutOfReachColor = Color.grey;
		// These five colours follow the order of Themes. Each is written at the theme's enum
		// value, so GEOGRAPHY (Themes[1]) gets blue at DefaultColors[(int)GEOGRAPHY], and
		// DefaultColors needs a slot for every theme value.
		Color[] themeColors = { new Color(1f, 1f, 0f, 1f), Color.blue, new Color(1f, 0f, 1f, 1f), new Color(1f, 0.5f, 0f, 1f), new Color(0.5f, 0f, 1f, 1f) };
		for (int i = 0; i < Themes.Length; ++i)
			meshRenderer.Questions.DefaultColors[(int)Themes[i]].TileColor = themeColors[i];
		return map;
	}

	private void SetupRenderer(NGUIMapRenderer renderer)
	{
		renderer.Atlas = m_atlas;
		// Sprites without a given size use Sprite's default of 128x111.
		renderer.Entry = Sprite("tile_entry");
		renderer.Exit = Sprite("tile_exit");
		renderer.Obstacles = new NGUIMapRenderer.ObstacleSprites { TileSprite = Sprite("tile_obstacle") };
		// Obstacle sprites use their own sizes: 60x60 small, 120x60 line, 150x120 big.
		renderer.Obstacles.SmallObstacles.Add(Sprite("obstacle_small_1", 60, 60));
		renderer.Obstacles.SmallObstacles.Add(Sprite("obstacle_small_2", 60, 60));
		renderer.Obstacles.LineObstacles.Add(Sprite("obstacle_line", 120, 60));
		renderer.Obstacles.BigObstaclesUp.Add(Sprite("obstacle_big_up", 150, 120));
		renderer.Obstacles.BigObstaclesDown.Add(Sprite("obstacle_big_down", 150, 120));
		renderer.Questions = new NGUIMapRenderer.QuestionData
		{
			Tiles = new List<NGUIMapRenderer.QuestionData.TilesByTheme>(),
			Scored = Sprite("question_scored"),
			ScoredActive = Sprite("question_scored_active"),
			Failed = Sprite("question_failed"),
			Hidden = Sprite("question_hidden"),
		};
		renderer.Specials = new NGUIMapRenderer.SpecialData
		{
			ChildObjects = new List<NGUIMapRenderer.SpecialData.ObjectsByTheme>(),
			JanitorActive = Sprite("janitor_active", 60, 90),
			JanitorInactive = Sprite("janitor_inactive", 60, 90),
			Tiles = new List<NGUIMapRenderer.SpecialData.TilesByEffect>(),
			Scored = Sprite("special_scored"),
			ScoredActive = Sprite("special_scored_active"),
			Failed = Sprite("special_failed"),
		};
		// Sprite names come from the lower-cased theme. HISTORY gives question_history_current,
		// question_history_active, teacher_history_active and teacher_history_inactive.
		foreach (QuestionTheme theme in Themes)
		{
			string name = theme.ToString().ToLower();
			renderer.Questions.Tiles.Add(new NGUIMapRenderer.QuestionData.TilesByTheme { Theme = theme, Current = Sprite("question_" + name + "_current"), Active = Sprite("question_" + name + "_active") });
			renderer.Specials.ChildObjects.Add(new NGUIMapRenderer.SpecialData.ObjectsByTheme { Theme = theme, PersonaActive = Sprite("teacher_" + name + "_active", 60, 90), PersonaInactive = Sprite("teacher_" + name + "_inactive", 60, 90) });
		}
		// LATE_NOTICE gives special_late_notice_current and special_late_notice_active.
		foreach (SpecialEffect effect in Effects)
		{
			string name = effect.ToString().ToLower();
			renderer.Specials.Tiles.Add(new NGUIMapRenderer.SpecialData.TilesByEffect { Effect = effect, Current = Sprite("special_" + name + "_current"), Active = Sprite("special_" + name + "_active") });
		}
	}

	private PlayerAvatar CreatePlayer(GameObject map)
	{
		GameObject player = Obj("Player", map);
		// This UITexture is the one the GenderManager dependency points at.
		player.AddComponent<UITexture>().SetDimensions(60, 60);
		player.AddComponent<BoxCollider>();
		// The position tween and the fade from 0 to 1 are both in group 0, last 0.3 s, and start
		// disabled.
		Tween<TweenPosition>(player, 0, 0.3f);
		TweenAlpha alpha = Tween<TweenAlpha>(player, 0, 0.3f);
		alpha.from = 0f;
		alpha.to = 1f;
		return player.AddComponent<PlayerAvatar>();
	}

	// -----------------------------
	// HUD
	// -----------------------------

	private TopPanelUI CreateTopPanel(GameObject ui)
	{
		TopPanelUI panel = Obj("TopPanel", ui).AddComponent<TopPanelUI>();
		// The panel slides in from 100 units up in its start group. When the slide ends, it calls
		// the GameManager's StartAnimComplete.
		StartTween(panel.gameObject, panel.StartAnimTweenGroup);

		ParProgressBarUI bar = Obj("ParBar", panel.gameObject).AddComponent<ParProgressBarUI>();
		// The par bar and the chrono cross-fade. The to-timer group fades the bar out (ending in
		// ToTimerSwitchStep) and the chrono in (ending in ToTimerSwitchComplete); the to-par group
		// does the reverse.
		Fade(bar.gameObject, panel.ToTimerTweenGroup, 1f, 0f, panel, "ToTimerSwitchStep");
		Fade(bar.gameObject, panel.ToParTweenGroup, 0f, 1f, panel, "ToParSwitchComplete");
		GameObject progress = Obj("Progress", bar.gameObject);
		progress.AddComponent<UIWidget>().SetDimensions(400, 20);
		bar.m_progressBar = progress.AddComponent<UIProgressBar>();
		bar.m_greenPart = Obj("Green", bar.gameObject).AddComponent<UISprite>();
		bar.m_yellowPart = Obj("Yellow", bar.gameObject).AddComponent<UISprite>();
		bar.m_redPart = Obj("Red", bar.gameObject).AddComponent<UISprite>();
		bar.m_step1 = Label("InTimeStep", bar.gameObject, "");
		bar.m_step2 = Label("LateStep", bar.gameObject, "");
		bar.m_parThumb = Obj("Thumb", bar.gameObject).AddComponent<ParThumbUI>();
		bar.m_parThumb.CurrentValueLabel = Label("ThumbValue", bar.m_parThumb.gameObject, "");
		// Each change of the progress value calls UpdateValue on the thumb.
		EventDelegate.Add(bar.m_progressBar.onChange, new EventDelegate(bar.m_parThumb, "UpdateValue"));
		panel.ParBar = bar;

		ChronoUI chrono = Obj("Chrono", panel.gameObject).AddComponent<ChronoUI>();
		Fade(chrono.gameObject, panel.ToTimerTweenGroup, 0f, 1f, panel, "ToTimerSwitchComplete");
		Fade(chrono.gameObject, panel.ToParTweenGroup, 1f, 0f, panel, "ToParSwitchStep");
		chrono.m_chronoDefaultLabel = Label("ChronoTitle", chrono.gameObject, "Time");
		Tween<TweenAlpha>(chrono.m_chronoDefaultLabel.gameObject, 0, 0.3f).to = 1f;
		chrono.m_chronoLabel = Label("ChronoValue", chrono.gameObject, "");
		Tween<TweenAlpha>(chrono.m_chronoLabel.gameObject, 0, 0.3f).to = 1f;
		chrono.m_chronoIcon = Obj("ChronoIcon", chrono.gameObject).AddComponent<UISprite>();
		panel.Chrono = chrono;

		ScoreUI score = Obj("Score", panel.gameObject).AddComponent<ScoreUI>();
		score.ScoreLabel = Label("ScoreValue", score.gameObject, "0");
		// The score label shrinks from 1.5 to normal scale in 0.3 s, then calls BounceOver.
		TweenScale bounce = Tween<TweenScale>(score.ScoreLabel.gameObject, 0, 0.3f, score, "BounceOver");
		bounce.from = new Vector3(1.5f, 1.5f, 1f);
		bounce.to = Vector3.one;
		panel.Score = score;
		return panel;
	}

	private PauseButton CreatePauseButton(GameObject ui, UITexture overlay)
	{
		GameObject obj = Obj("PauseButton", ui);
		obj.AddComponent<UISprite>();
		PauseButton pause = obj.AddComponent<PauseButton>();
		// Button adds both the collider and the UIButton whose click calls ToggleGamePause.
		Button(obj, pause, "ToggleGamePause");
		// Uses the literal start group 500, where the other start slides take the group from their
		// component's field.
		StartTween(obj, 500);
		pause.Overlay = overlay;
		pause.On = Obj("On", obj);
		pause.Off = Obj("Off", obj);
		return pause;
	}

	private QRBoosterListUI CreateBoosterList(GameObject ui)
	{
		GameObject obj = Obj("BoosterListUI", ui);
		obj.AddComponent<UIWidget>();
		QRBoosterListUI list = obj.AddComponent<QRBoosterListUI>();
		list.HorizontalList = true;
		StartTween(obj, list.StartAnimTweenGroup);

		// The template that QRBoosterListUI is given for its booster icons. Its Shop child gets
		// its own button that opens the booster popup.
		GameObject prefab = Host.CreatePrefab("BoosterUI");
		prefab.AddComponent<UISprite>();
		prefab.AddComponent<BoxCollider>();
		QRBoosterUI boosterUI = prefab.AddComponent<QRBoosterUI>();
		boosterUI.Icon = Obj("Icon", prefab).AddComponent<UISprite>();
		boosterUI.BackgroundOn = Obj("BackgroundOn", prefab).AddComponent<UISprite>();
		boosterUI.BackgroundOff = Obj("BackgroundOff", prefab).AddComponent<UISprite>();
		boosterUI.ShopButton = Obj("Shop", prefab);
		Button(boosterUI.ShopButton, boosterUI, "ShowBoosterPopup");
		// Buying and closing the popup both go to GameManager methods, so m_game must be set
		// before this runs.
		boosterUI.m_onBuyBooster = new EventDelegate(m_game, "OnAchatBooster");
		// Each copy of the icon passes the type of its own booster.
		boosterUI.m_onBuyBooster.parameters[0] = new EventDelegate.Parameter(boosterUI, "boosterType");
		boosterUI.m_onBoosterPopupClose = new EventDelegate(m_game, "OnBoosterPopupClose");
		list.BoosterUIPrefab = boosterUI;
		return list;
	}

	/// <summary>
	/// The type string becomes the prefab name (for example CheatBooster), m_type and the icon name
	/// booster_cheat. The icon is registered at 64x64.
	/// </summary>
	private GameObject BoosterPrefab<T>(string type, QRBoosterContext context) where T : ContextualBooster
	{
		GameObject prefab = Host.CreatePrefab(type + "Booster");
		T booster = prefab.AddComponent<T>();
		booster.m_type = type;
		booster.Context = context;
		booster.m_atlas = m_atlas;
		booster.m_iconName = Sprite("booster_" + type.ToLower(), 64, 64);
		return prefab;
	}

	private FloatingLabel FloatingLabelPrefab(string name)
	{
		GameObject prefab = Host.CreatePrefab(name);
		prefab.AddComponent<UILabel>();
		FloatingLabel label = prefab.AddComponent<FloatingLabel>();
		// Both tweens last one second and are in group 0. Only the fade, from 1 to 0, calls Die
		// when it ends.
		Tween<TweenPosition>(prefab, 0, 1f);
		TweenAlpha fade = Tween<TweenAlpha>(prefab, 0, 1f, label, "Die");
		fade.from = 1f;
		fade.to = 0f;
		return label;
	}

	// -----------------------------
	// Question and popups
	// -----------------------------

	private QuestionUI CreateQuestionUI(GameObject ui)
	{
		// The question panel starts inactive.
		GameObject obj = Obj("QuestionUI", ui, false);
		QuestionUI question = obj.AddComponent<QuestionUI>();
		// Opening grows it from 0 to 1 and then calls StartWarmup. Closing shrinks it from 1 to 0
		// and then calls Deactivate.
		Grow(obj, question.OpeningTweensGroup, 0f, 1f, question, "StartWarmup");
		Grow(obj, question.ClosingTweensGroup, 1f, 0f, question, "Deactivate");

		question.StatementLabel = Label("Statement", obj, "");
		// This fade and the warmup fade of each of the four answers all finish into
		// DisplayAnswers, so five tweens in that group carry the same link.
		Fade(question.StatementLabel.gameObject, question.WarmupTweensGroup, 0f, 1f, question, "DisplayAnswers");

		question.AnswerButtons = new List<QuestionButtonUI>();
		// The answers are named Answer1 to Answer4, and those are the names the click command
		// uses.
		for (int i = 1; i <= 4; ++i)
		{
			GameObject answer = Obj("Answer" + i, obj);
			answer.AddComponent<UISprite>();
			answer.AddComponent<BoxCollider>();
			QuestionButtonUI button = answer.AddComponent<QuestionButtonUI>();
			button.Label = Label("Label", answer, "");
			Fade(answer, question.WarmupTweensGroup, 0f, 1f, question, "DisplayAnswers");
			Fade(button.Label.gameObject, question.AnswerTweensGroup, 0f, 1f, question, "QuestionDisplayed");
			// The result group pops each answer from 1.2 down to normal scale, with no callback.
			Grow(answer, question.ResultTweensGroup, 1.2f, 1f, null, null);
			question.AnswerButtons.Add(button);
		}

		question.CorrectAnswerEffect = AnswerEffect("CorrectEffect", obj, question);
		question.WrongAnswerEffect = AnswerEffect("WrongEffect", obj, question);
		GameObject emitter = Obj("Emitter", obj);
		question.Emitter = emitter.AddComponent<ParticleSystem>();
		// Only the correct-answer effect is tied to the particle emitter.
		question.CorrectAnswerEffect.AddComponent<UIParticleSystemRef>().Emitter = question.Emitter;

		question.TeachersTextures = Teachers(obj);
		question.BooksTextures = new QuestionUI.ThemeTexturesWrapper { QuestionThemeTextures = new List<QuestionUI.UITextureByTheme>() };
		foreach (QuestionTheme theme in Themes)
			question.BooksTextures.QuestionThemeTextures.Add(new QuestionUI.UITextureByTheme { Theme = theme, TextureObj = Texture("Book" + theme, obj) });
		return question;
	}

	private GameObject AnswerEffect(string name, GameObject parent, QuestionUI question)
	{
		GameObject effect = Obj(name, parent, false);
		effect.AddComponent<UISprite>();
		// In the result group, the effect moves to 50 units up over half a second and then calls
		// Hide.
		TweenPosition move = Tween<TweenPosition>(effect, question.ResultTweensGroup, 0.5f, question, "Hide");
		move.to = new Vector3(0f, 50f, 0f);
		return effect;
	}

	/// <summary>
	/// Called twice, for the question panel and the special result. Each call creates its own
	/// janitor and teacher texture objects under the given parent.
	/// </summary>
	private QuestionUI.Teachers Teachers(GameObject parent)
	{
		QuestionUI.Teachers teachers = new QuestionUI.Teachers { SpecialThemeTextures = new List<QuestionUI.UITextureByTheme>(), Janitor = Texture("Janitor", parent) };
		foreach (QuestionTheme theme in Themes)
			teachers.SpecialThemeTextures.Add(new QuestionUI.UITextureByTheme { Theme = theme, TextureObj = Texture("Teacher" + theme, parent) });
		return teachers;
	}

	private SpecialResultUI CreateSpecialResult(GameObject ui, UITexture overlay)
	{
		SpecialResultUI special = Popup<SpecialResultUI>("SpecialResultUI", ui, overlay);
		special.ScoreBonusLabel = Label("ScoreBonus", special.gameObject, "Bonus points!");
		special.ParBonusLabel = Label("ParBonus", special.gameObject, "Late notice: par +2");
		special.Gifts = new SpecialResultUI.GiftsWrapper { _List = new List<SpecialResultUI.UITextureByEffect>() };
		foreach (SpecialEffect effect in Effects)
			special.Gifts._List.Add(new SpecialResultUI.UITextureByEffect { Effect = effect, TextureObj = Texture("Gift" + effect, special.gameObject) });
		special.Teachers = Teachers(special.gameObject);
		Button(Obj("SpecialOK", special.gameObject), special, "ClosePopup");
		return special;
	}

	private GameOverPopupUI CreateGameOver(GameObject ui, UITexture overlay)
	{
		GameOverPopupUI gameOver = Popup<GameOverPopupUI>("GameOverPopup", ui, overlay);
		// The four outcome panels share one popup and start inactive.
		gameOver.m_inTime = GameOverResult("InTime", gameOver, "In time!");
		gameOver.m_justInTime = GameOverResult("JustInTime", gameOver, "Just in time!");
		gameOver.m_late = GameOverResult("Late", gameOver, "Late...");
		gameOver.m_expelled = GameOverResult("Expelled", gameOver, "Expelled!");
		return gameOver;
	}

	private GameOverResultUI GameOverResult(string name, GameOverPopupUI popup, string title)
	{
		GameObject obj = Obj(name, popup.gameObject, false);
		GameOverResultUI result = obj.AddComponent<GameOverResultUI>();
		// Apart from the popup's own opening and closing groups.
		result.ScoreScaleUpGroup = 30;
		result.ScoreScaleDownGroup = 40;
		Label("Title", obj, title);
		// The panel fades in during group 0, then calls MultiplyScore.
		Fade(obj, 0, 0f, 1f, result, "MultiplyScore");
		result.ScoreValueLabel = Label("FinalScore", obj, "");
		// The score grows from 1 to 1.3 for ScoreAnimDuration. The down group shrinks it back in
		// 0.3 s and then calls ActivateButton.
		Grow(result.ScoreValueLabel.gameObject, result.ScoreScaleUpGroup, 1f, 1.3f, null, null).duration = result.ScoreAnimDuration;
		Grow(result.ScoreValueLabel.gameObject, result.ScoreScaleDownGroup, 1.3f, 1f, result, "ActivateButton");
		GameObject ok = Obj(name + "OK", obj);
		Button(ok, popup, "ClosePopup");
		// With its collider off, the OK button makes the click command report that it does not
		// respond. OkButton hands the collider to the result so it can turn it on.
		ok.GetComponent<BoxCollider>().enabled = false;
		// Shown once the count is over, also when there is nothing to count.
		Fade(ok, 0, 0f, 1f, result, "ActivateButton").delay = result.ScoreAnimDuration + 0.5f;
		result.OkButton = ok.GetComponent<BoxCollider>();
		return result;
	}

	private PopupUI MessagePopup(string name, GameObject ui, UITexture overlay, string message)
	{
		PopupUI popup = Popup<PopupUI>(name, ui, overlay);
		Label("Message", popup.gameObject, message);
		// The OK button's name comes from the popup's: AlmostLatePopup gives AlmostLateOK, and
		// LatePopup gives LateOK.
		Button(Obj(name.Replace("Popup", "OK"), popup.gameObject), popup, "ClosePopup");
		return popup;
	}

	private AvatarSwitchButtonUI AvatarButton(string name, AvatarUI avatar, string method)
	{
		AvatarSwitchButtonUI button = Obj(name + "Button", avatar.gameObject).AddComponent<AvatarSwitchButtonUI>();
		button.Unselected = Obj(name, button.gameObject);
		// A click on the unselected image first calls the avatar's method, then Switch on this
		// button, because the delegates run in the order they were added.
		EventDelegate.Add(Button(button.Unselected, avatar, method).onClick, new EventDelegate(button, "Switch"));
		// The selected image starts hidden.
		button.Selected = Obj(name + "Selected", button.gameObject, false);
		return button;
	}

	/// <summary>
	/// An inactive popup with its widget, fading in (opening group) and out (closing group, linked to
	/// OnClosureComplete).
	/// </summary>
	private T Popup<T>(string name, GameObject ui, UITexture overlay) where T : PopupUI
	{
		GameObject obj = Obj(name, ui, false);
		// Depth 100 on the popup's widget.
		obj.AddComponent<UIWidget>().depth = 100;
		T popup = obj.AddComponent<T>();
		popup.Overlay = overlay;
		// Opening only fades in. Closing fades out and then runs OnClosureComplete.
		Fade(obj, popup.OpeningTweensGroup, 0f, 1f, null, null);
		Fade(obj, popup.ClosingTweensGroup, 1f, 0f, popup, "OnClosureComplete");
		return popup;
	}

	// -----------------------------
	// Building blocks
	// -----------------------------

	private static TextAsset LoadQuestions()
	{
		// The resource name must match exactly, in the assembly that holds GameManager. If it is
		// missing, the null stream makes the StreamReader constructor throw.
		using (Stream stream = typeof(GameManager).Assembly.GetManifestResourceStream("Questions_English.csv"))
		using (StreamReader reader = new StreamReader(stream))
		{
			TextAsset asset = new TextAsset(reader.ReadToEnd());
			asset.name = "Questions_English";
			return asset;
		}
	}

	/// <summary>
	/// Each name is registered once, so the first call fixes its size and later calls with other
	/// sizes change nothing. The name itself is returned, so callers store string ids;
	/// question_pick_theme, for example, stays 128x111.
	/// </summary>
	private string Sprite(string name, int width = 128, int height = 111)
	{
		if (m_atlas.GetSprite(name) == null)
			m_atlas.AddSprite(name, width, height);
		return name;
	}

	/// <summary>
	/// With a null parent the object stays at the top level. The active flag is set after
	/// parenting, but an inactive parent still keeps it out of the active hierarchy.
	/// </summary>
	private static GameObject Obj(string name, GameObject parent, bool active = true)
	{
		GameObject obj = new GameObject(name);
		if (parent != null)
			obj.transform.parent = parent.transform;
		obj.SetActive(active);
		return obj;
	}

	/// <summary>
	/// The label's object is always created active.
	/// </summary>
	private static UILabel Label(string name, GameObject parent, string text)
	{
		UILabel label = Obj(name, parent).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	private static UITexture Texture(string name, GameObject parent)
	{
		// The texture's object starts inactive, holding a blank 128x128 texture.
		UITexture texture = Obj(name, parent, false).AddComponent<UITexture>();
		texture.mainTexture = new Texture2D(128, 128);
		return texture;
	}

	private static UIButton Button(GameObject obj, MonoBehaviour target, string method, UIButton button = null)
	{
		// A collider is added even when an existing button is passed in.
		obj.AddComponent<BoxCollider>();
		// A UIButton is added only when none is given.
		if (button == null)
			button = obj.AddComponent<UIButton>();
		// With a null target no click link is made. The button is returned so callers can append
		// more delegates, as AvatarButton does.
		if (target != null)
			EventDelegate.Add(button.onClick, new EventDelegate(target, method));
		return button;
	}

	/// <summary>
	/// A tween that waits, disabled, for the script that plays it; its end runs target.method.
	/// </summary>
	private static T Tween<T>(GameObject obj, int group, float duration, MonoBehaviour target = null, string method = null) where T : UITweener
	{
		T tween = obj.AddComponent<T>();
		tween.tweenGroup = group;
		tween.duration = duration;
		// The tween is created disabled so it does not play as the scene activates. Its group
		// number marks which set it belongs to.
		tween.enabled = false;
		if (target != null)
			EventDelegate.Add(tween.onFinished, new EventDelegate(target, method));
		return tween;
	}

	private static TweenAlpha Fade(GameObject obj, int group, float from, float to, MonoBehaviour target, string method)
	{
		// Every Fade lasts 0.3 s. Only the start and end alpha vary.
		TweenAlpha tween = Tween<TweenAlpha>(obj, group, 0.3f, target, method);
		tween.from = from;
		tween.to = to;
		return tween;
	}

	private static TweenScale Grow(GameObject obj, int group, float from, float to, MonoBehaviour target, string method)
	{
		TweenScale tween = Tween<TweenScale>(obj, group, 0.3f, target, method);
		// Scale changes only on x and y. Z stays at 1.
		tween.from = new Vector3(from, from, 1f);
		tween.to = new Vector3(to, to, 1f);
		return tween;
	}

	/// <summary>
	/// Used by the top panel, the pause button and the booster list, so StartAnimComplete is linked
	/// once for each of them.
	/// </summary>
	private void StartTween(GameObject obj, int group)
	{
		TweenPosition slide = Tween<TweenPosition>(obj, group, 0.5f, m_game, "StartAnimComplete");
		// Only the start point is set. The slide comes from 100 units above, and no end point is
		// assigned here.
		slide.from = new Vector3(0f, 100f, 0f);
	}
}

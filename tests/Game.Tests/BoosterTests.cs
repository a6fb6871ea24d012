using System.Linq;
using CasualUtilities;
using TELVOVIO.Engine;
using UnityEngine;
using Xunit;

public class BoosterTests
{
	private static Booster Get(string type)
	{
		return Play.Game.BoostersManager.Boosters.First(b => b.m_type == type);
	}

	private static QRBoosterUI Icon(string type)
	{
		return Object.FindObjectsOfType<QRBoosterUI>().First(u => u.boosterType == type);
	}

	// Job 11: boosters; Cheat answers the open question.
	[Fact]
	public void CheatResolvesTheOpenQuestion()
	{
		Play.Start();
		QuestionMapTile tile = Play.Next<QuestionMapTile>();
		Play.Click(tile);
		Play.Do("click Cheat");

		Assert.True(Get("Cheat").Used);
		Assert.Same(tile, Play.Game.Player.CurrentTile);
		Assert.Equal(Play.Game.GoodAnswerBonus, Play.Game.Score);
	}

	// Job 11: the list lays its icons out in a row and slides them in.
	[Fact]
	public void ListLaysOutAndAnimatesTheIcons()
	{
		Play.Start();
		QRBoosterListUI list = Play.Game.BoostersListUI;
		QRBoosterUI[] icons = list.GetComponentsInChildren<QRBoosterUI>();
		Assert.Equal(new[] { -130f, -65f, 0f, 65f, 130f }, icons.Select(i => i.transform.localPosition.x));
		Assert.Equal(310, list.GetComponent<UIWidget>().width);
		Assert.Equal("booster_cheat", icons[0].Icon.spriteName);

		int done = 0;
		Vector3 start = list.transform.localPosition;
		Assert.Equal(5, list.AnimateOnStart(() => ++done));
		Program.Settle();

		// Each icon reports; the last one hands the offset over to the list.
		Assert.Equal(5, done);
		Assert.Equal(start.y + 600f, list.transform.localPosition.y);
		Assert.Equal(new[] { 0f, 0f, 0f, 0f, 0f }, icons.Select(i => i.transform.localPosition.y));
	}

	// Job 11: the backgrounds and the shop button follow the state.
	[Fact]
	public void IconsShowTheBoosterStates()
	{
		Play.Start();
		Assert.True(Icon("Cheat").BackgroundOn.gameObject.activeSelf);
		Assert.False(Icon("Cheat").BackgroundOff.gameObject.activeSelf);
		Assert.False(Icon("Cheat").ShopButton.activeSelf);
		Assert.True(Icon("Rollers").BackgroundOff.gameObject.activeSelf);
		Assert.False(Icon("Rollers").BackgroundOn.gameObject.activeSelf);
		Assert.True(Icon("CampusMap").ShopButton.activeSelf);

		// A game started without boosters shows no shop and faded icons on the Off background.
		AccountManager.Instance.gameStartedWithBoostersEnabled = false;
		Host.Frame();
		Assert.False(Icon("CampusMap").ShopButton.activeSelf);
		Assert.True(Icon("Cheat").BackgroundOff.gameObject.activeSelf);
		Assert.Equal(0.6f, Icon("Cheat").Icon.color.a, 3);
	}

	// Job 11: the map context leaves only the map boosters free, a question only the question ones.
	[Fact]
	public void ContextsLockTheOtherBoosters()
	{
		Play.Start();
		string[] types = { "Cheat", "Timer", "Rollers", "CampusMap", "SelectTheme" };
		Assert.Equal(new[] { true, true, false, false, false }, types.Select(t => Get(t).Locked));

		Play.Click(Play.Next<QuestionMapTile>());
		Assert.Equal(new[] { false, false, true, true, true }, types.Select(t => Get(t).Locked));
		Play.Do("click Rollers");
		Assert.False(Get("Rollers").Activated);

		Play.Answer(true);
		Assert.Equal(new[] { true, true, false, false, false }, types.Select(t => Get(t).Locked));
	}

	// Job 11: Timer adds its seconds to the running question, once.
	[Fact]
	public void TimerAddsTimeOnce()
	{
		Play.Start();
		Play.Click(Play.Next<QuestionMapTile>());
		Play.Do("click Timer", "click Timer");

		Assert.Equal(Play.Game.ChronoDefaultTime + 5, Timer.Duration);
		Assert.True(Get("Timer").Used);
	}

	// Job 11: Rollers reveal range 2; a second click before any question aborts and hides it again.
	[Fact]
	public void RollersAbortBeforeAQuestion()
	{
		Play.Start();
		PlayerAvatar player = Play.Game.Player;
		Play.Do("click Rollers");
		Assert.Equal(2, player.MovementRange);
		WalkableMapTile far = player.GetTilesInRange().First(t => t != player.CurrentTile && !player.CurrentTile.DirectNeighbors.Contains(t));
		Assert.Equal(TileState.ACTIVE, far.State);

		Play.Do("click Rollers");
		Assert.Equal(1, player.MovementRange);
		Assert.Equal(TileState.OUTOFREACH, far.State);
		Assert.False(Get("Rollers").Activated || Get("Rollers").Used);
	}

	// Job 11: once a question is asked Rollers cannot be aborted; after the move two tiles away the
	// range is 1 again and only the new tile's neighbours stay active, besides the tile left behind.
	[Fact]
	public void RollersReachTwoTilesAwayThenHide()
	{
		Play.Start();
		PlayerAvatar player = Play.Game.Player;
		Play.Step(Play.Next<QuestionMapTile>());
		WalkableMapTile left = player.CurrentTile;
		Play.Do("click Rollers");
		QuestionMapTile far = player.GetTilesInRange().OfType<QuestionMapTile>().First(t => t.Reachable && !t.Answered && !left.DirectNeighbors.Contains(t));
		Play.Click(far);
		Play.Do("click Rollers");
		Assert.True(Get("Rollers").Activated);

		Play.Answer(true);
		Assert.Same(far, player.CurrentTile);
		Assert.Equal(1, player.MovementRange);
		Assert.True(Get("Rollers").Used);
		// The tile left behind stays active, as a tile left always does.
		Assert.All(Play.Game.CurrentMap.Tiles.OfType<WalkableMapTile>().Where(t => t.State == TileState.ACTIVE && t != left), t => Assert.Contains(t, far.DirectNeighbors));
	}

	// Job 11: SelectTheme lets the player pick the theme of the question on a tile.
	[Fact]
	public void SelectThemeAsksAQuestionOfThePickedTheme()
	{
		Play.Start();
		QuestionMapTile tile = Play.Next<QuestionMapTile>();
		QuestionTheme theme = GameScene.Themes.First(t => t != tile.Theme);
		Play.Do("click SelectTheme");
		Play.Click(tile);
		Assert.False(QuestionManager.Instance.UI.gameObject.activeSelf);
		Assert.NotNull(Object.FindObjectOfType<ThemeSelectorUI>());

		Play.Do("click " + theme);
		Assert.Equal(theme, tile.Theme);
		Assert.Same(tile.CurrentQuestion, QuestionUI.Current);
		Assert.True(Get("SelectTheme").Used);
	}

	// Job 11: a second click aborts SelectTheme; the tile then asks its own question.
	[Fact]
	public void SelectThemeAborts()
	{
		Play.Start();
		QuestionMapTile tile = Play.Next<QuestionMapTile>();
		QuestionTheme theme = tile.Theme;
		Play.Do("click SelectTheme", "click SelectTheme");
		Assert.False(Get("SelectTheme").Activated || Get("SelectTheme").Used);

		Play.Click(tile);
		Assert.Null(Object.FindObjectOfType<ThemeSelectorUI>());
		Assert.Equal(theme, QuestionUI.Current.Theme);
	}

	// Job 12: the shop popup pauses the game; the store answers unpaid, so the booster stays
	// inactive; closing resumes.
	[Fact]
	public void UnpaidPurchaseLeavesTheBoosterInactive()
	{
		Play.Start();
		Play.Do("click CampusMap/Shop");
		PopupBooster popup = Object.FindObjectOfType<PopupBooster>();
		Assert.NotNull(popup);
		Assert.True(Play.Game.GamePaused);

		Play.Do("click Buy");
		Assert.True(Get("CampusMap").Inactive);
		Assert.True(popup.gameObject.activeSelf);

		Play.Do("click Close");
		Assert.False(popup.gameObject.activeSelf);
		Assert.False(Play.Game.GamePaused);
		Assert.True(Icon("CampusMap").ShopButton.activeSelf);
	}

	// Job 12: a paid purchase activates the booster and resumes; Job 11: CampusMap then shows every
	// question and special tile.
	[Fact]
	public void PaidCampusMapRevealsTheMap()
	{
		GameScene scene = Play.Start();
		scene.Shop.Paid = true;
		Play.Do("click CampusMap/Shop", "click Buy");
		Assert.False(Get("CampusMap").Inactive || Get("CampusMap").Locked);
		Assert.Null(Object.FindObjectOfType<PopupBooster>());
		Assert.False(Play.Game.GamePaused);
		Assert.False(Icon("CampusMap").ShopButton.activeSelf);

		QuestionMapTile[] tiles = scene.Map.Tiles.OfType<QuestionMapTile>().ToArray();
		Assert.Contains(tiles, t => t.State == TileState.HIDDEN);
		Play.Do("click CampusMap");
		Assert.DoesNotContain(tiles, t => t.State == TileState.HIDDEN);
	}
}

/*
 * Tests map generation and map geometry. Some tests run the example scene, built by Scene or
 * Play.Start, and watch MapGenerator through its static events and Instance. Others wake a lone
 * HexMap or SqrMap through NewMap and set its cells by hand. Each helper that builds a scene or a
 * map begins with Host.Reset, and a fixed Random seed makes the generated layouts repeat from run
 * to run. CheckLayout is the shared check of a finished map: validity, obstacle count, and the
 * theme and special spacing between neighbours.
 */
using System.Collections.Generic;
using System.Linq;
using CasualUtilities;
using UnityEngine;
using Xunit;

public class MapTests
{
	// The example's scene, built but not started, its tutorial skipped: its map is generated from the first frame on.
	private static GameScene Scene(int seed = 3)
	{
		// Host.Reset clears the static world that earlier tests left behind. The seed set after it
		// fixes which map this scene generates.
		Host.Reset();
		Random.InitState(seed);
		GameScene scene = GameScene.Build();
		TutorialScreenActions.DisableTutorial();
		return scene;
	}

	// A map alone, woken with these settings (Awake sizes its matrices).
	private static T NewMap<T>(int width, int height, int minPar = 0, int maxPar = 0) where T : Map
	{
		Host.Reset();
		GameObject obj = new GameObject("Map");
		// The object stays inactive while the component is added. Awake therefore runs only at
		// SetActive(true), after the width, height and par bounds it reads are set.
		obj.SetActive(false);
		T map = obj.AddComponent<T>();
		map.Width = width;
		map.Height = height;
		map.minPar = minPar;
		map.maxPar = maxPar;
		obj.SetActive(true);
		return map;
	}

	private static int CountOf(TileType[,] types, TileType type)
	{
		return types.Cast<TileType>().Count(t => t == type);
	}

	private static MapGenerator.GenerationAnchor Anchor(TileType type, int x, int y)
	{
		return new MapGenerator.GenerationAnchor { Type = type, Coord = new Index2D(x, y) };
	}

	private static string Cells(IEnumerable<Index2D> cells)
	{
		// Sorting by text makes the result independent of the order GetNeighborsCoordinates
		// returns. For example, "(2,1)" sorts before "(2,2)".
		return string.Join(" ", cells.Select(c => c.ToString()).OrderBy(c => c));
	}

	// A valid map with the wanted obstacles; neighbouring questions never share a theme, specials never touch.
	private static void CheckLayout(Map map)
	{
		TileType[,] types = map.Types;
		QuestionTheme[,] themes = map.Questions;
		Assert.True(map.Valid);
		Assert.Equal(map.ObstacleCount, CountOf(types, TileType.OBSTACLE));
		for (int x = 0; x < map.Width; ++x)
		{
			for (int y = 0; y < map.Height; ++y)
			{
				// Only question and special cells are checked; cells of any other type are
				// skipped.
				if (types[x, y] != TileType.QUESTION && types[x, y] != TileType.SPECIAL)
					continue;
				Assert.NotEqual(QuestionTheme.NONE, themes[x, y]);
				foreach (Index2D n in map.GetNeighborsCoordinates(new Index2D(x, y)))
				{
					if (types[n.x, n.y] == TileType.QUESTION || types[n.x, n.y] == TileType.SPECIAL)
						Assert.NotEqual(themes[x, y], themes[n.x, n.y]);
					// This runs for every neighbour, but it can fail only when both cells are
					// specials.
					Assert.False(types[x, y] == TileType.SPECIAL && types[n.x, n.y] == TileType.SPECIAL, "specials side by side");
				}
			}
		}
	}

	// Job 1: the scene generates one valid map, entry on the left and exit on the right.
	[Fact]
	public void SceneGeneratesAValidMap()
	{
		int started = 0, completed = 0;
		// The counters hang on static events. They are unsubscribed before any assert, so a
		// failing assert leaves no handler for later tests.
		MapGenerator.MapGenerationStateHandler onStart = () => started++, onEnd = () => completed++;
		MapGenerator.OnGenerationStarted += onStart;
		MapGenerator.OnGenerationCompleted += onEnd;
		Map map = Play.Start(avatar: false).Map;
		MapGenerator.OnGenerationStarted -= onStart;
		MapGenerator.OnGenerationCompleted -= onEnd;

		Assert.Equal(1, started);
		Assert.Equal(1, completed);
		// Generating being false shows the run ended, not just that it began.
		Assert.False(MapGenerator.Instance.Generating);
		Assert.Equal(0, map.Entry.Coords.x);
		Assert.Equal(map.Width - 1, map.Exit.Coords.x);
		Assert.Equal(map.SpecialCount, CountOf(map.Types, TileType.SPECIAL));
		CheckLayout(map);
	}

	[Fact]
	public void StepByStepFillsDeadEndsThenReopensAsMany()
	{
		Map map = Scene(1).Map;
		// With StepByStep set, the loop presses Space on each frame to advance generation.
		// OnGenerationStep records map.Types after every step.
		MapGenerator.Instance.StepByStep = true;
		List<TileType[,]> steps = new List<TileType[,]>();
		MapGenerator.MapGenerationStateHandler onStep = () => steps.Add(map.Types);
		MapGenerator.OnGenerationStep += onStep;
		// The frame == 0 clause lets the first frame run before Generating turns true. The
		// 5000-frame cap keeps the loop finite if generation never ends.
		for (int frame = 0; frame < 5000 && (frame == 0 || MapGenerator.Instance.Generating); ++frame)
		{
			Host.PressKey(KeyCode.Space);
			Host.Frame();
		}
		MapGenerator.OnGenerationStep -= onStep;

		// The step with the most obstacles comes once the dead ends are filled: every open inner
		// cell then has two open neighbours at least.
		TileType[,] filled = steps.OrderByDescending(s => CountOf(s, TileType.OBSTACLE)).First();
		Assert.True(CountOf(filled, TileType.OBSTACLE) > map.ObstacleCount);
		// The edge columns 0 and Width - 1, where the entry and exit sit, are left out of this
		// check.
		for (int x = 1; x < map.Width - 1; ++x)
		{
			for (int y = 0; y < map.Height; ++y)
			{
				if (filled[x, y] != TileType.OBSTACLE)
					Assert.True(map.GetNeighborsCoordinates(new Index2D(x, y)).Count(n => filled[n.x, n.y] != TileType.OBSTACLE) >= 2);
			}
		}
		Assert.False(MapGenerator.Instance.Generating);
		CheckLayout(map);
	}

	[Fact]
	public void GenerationRetriesUntilTheParFitsAndIgnoresASecondStart()
	{
		Map map = Scene().Map;
		// Setting both bounds to Width - 1 accepts a single par value, so generation must retry
		// until one map fits.
		map.minPar = map.maxPar = map.Width - 1;
		int started = 0;
		MapGenerator.MapGenerationStateHandler onStart = () => started++;
		MapGenerator.OnGenerationStarted += onStart;
		// The first frame starts generation. The explicit start that follows must be ignored,
		// which the count of one checks.
		Host.Frame();
		MapGenerator.Instance.StartMapGeneration(map);
		Program.Settle();
		MapGenerator.OnGenerationStarted -= onStart;

		Assert.Equal(1, started);
		Assert.False(MapGenerator.Instance.Generating);
		Assert.Equal(map.Width - 1, map.Par);
	}

	// After a thousand attempts generation gives up, and a later start runs again.
	[Fact]
	public void GenerationGivesUpAfterAThousandAttemptsThenStartsAgain()
	{
		Map map = Scene().Map;
		int minPar = map.minPar, maxPar = map.maxPar;
		// A par of 1000 can't fit a map of this size, so attempts fail until the attempt limit
		// stops generation. The 20000-frame cap keeps the loop finite.
		map.minPar = map.maxPar = 1000;
		Host.Frame();
		for (int i = 0; i < 20000 && MapGenerator.Instance.Generating; ++i)
			Host.Frame();
		Assert.False(MapGenerator.Instance.Generating);

		// Restoring the bounds checks that the generator accepts a new start after giving up.
		map.minPar = minPar;
		map.maxPar = maxPar;
		MapGenerator.Instance.StartMapGeneration(map);
		Program.Settle();
		Assert.True(map.Valid);
	}

	[Fact]
	public void AnchorsPlaceEntryExitAndSpecials()
	{
		Map map = Scene().Map;
		// The method and anchors are set before the first frame, so this scene's first generation
		// uses them.
		MapGenerator.Instance.GenAlgorithm = MapGenerator.Method.RandomWithAnchors;
		MapGenerator.Instance.Anchors.AddRange(new[] { Anchor(TileType.ENTRY, 0, 3), Anchor(TileType.EXIT, 6, 1), Anchor(TileType.SPECIAL, 3, 2) });
		Program.Settle();

		Assert.Equal(new Index2D(0, 3), map.Entry.Coords);
		Assert.Equal(new Index2D(6, 1), map.Exit.Coords);
		// A special may land on the anchor cell or on any of its neighbours, so the anchor is
		// added to its own neighbour list.
		List<Index2D> around = map.GetNeighborsCoordinates(new Index2D(3, 2));
		around.Add(new Index2D(3, 2));
		List<MapTile> specials = map.Tiles.Cast<MapTile>().Where(t => t.Type == TileType.SPECIAL).ToList();
		Assert.NotEmpty(specials);
		Assert.All(specials, t => Assert.Contains(t.Coords, around));
		CheckLayout(map);
	}

	// Job 2: the scene's map measures itself, and a path to the exit exists until it is cut.
	[Fact]
	public void SceneMapMeasuresItsSizeCountsAndPath()
	{
		Map map = Play.Start().Map;

		// 7.5 by 4 fits 7 columns and 5 rows: half a column more for the shifted rows, and 1 + 4 ×
		// 0.75 rows high. This matches the 75-unit row spacing checked in RenderTests.
		Assert.Equal(new Vector3(7.5f, 4f, 0f), map.GetRelativeSize());
		// 20% of 35 cells, and 10% of the 26 questions rather than of the cells.
		Assert.Equal(7, map.ObstacleCount);
		Assert.Equal(3, map.SpecialCount);
		Assert.True(map.PathToExitExists(Play.Game.Player.CurrentTile));
		// A null start tile gives false rather than throwing.
		Assert.False(map.PathToExitExists(null));
		// Removing every direct neighbour of the entry cuts it off from the exit.
		foreach (WalkableMapTile tile in map.Entry.DirectNeighbors)
			map.RemoveTile(tile.Coords);
		Assert.False(map.PathToExitExists(map.Entry));
	}

	[Theory]
	[InlineData(false, true, "(0,2) (1,1) (1,3) (2,1) (2,2) (2,3)", 3)]
	[InlineData(false, false, "(0,1) (0,2) (0,3) (1,1) (1,3) (2,2)", 2)]
	[InlineData(true, true, "(0,1) (0,2) (1,1) (1,3) (2,1) (2,2)", 3)]
	[InlineData(true, false, "(0,2) (0,3) (1,1) (1,3) (2,2) (2,3)", 2)]
	public void HexNeighboursFollowTheLayout(bool flatTopped, bool evenLayout, string around, int atCorners)
	{
		HexMap map = NewMap<HexMap>(4, 4);
		map.FlatTopped = flatTopped;
		map.EvenLayout = evenLayout;

		// Cell (1,2) is inner, so it has six neighbours; which cells they are depends on which
		// rows or columns are shifted.
		Assert.Equal(around, Cells(map.GetNeighborsCoordinates(new Index2D(1, 2))));
		// The opposite corners (0,0) and (3,3) get the same count, 3 or 2 depending on the layout.
		Assert.Equal(atCorners, map.GetNeighborsCoordinates(new Index2D(0, 0)).Count);
		Assert.Equal(atCorners, map.GetNeighborsCoordinates(new Index2D(3, 3)).Count);
		// Every neighbour relation must hold both ways.
		for (int x = 0; x < 4; ++x)
			for (int y = 0; y < 4; ++y)
				foreach (Index2D n in map.GetNeighborsCoordinates(new Index2D(x, y)))
					Assert.Contains(new Index2D(x, y), map.GetNeighborsCoordinates(n));
	}

	[Fact]
	public void ParIsTheShortestWayAroundObstacles()
	{
		HexMap map = NewMap<HexMap>(4, 3);
		// On this 4x3 map the path runs from (0,1) to (3,1), three steps along the middle row.
		map.SetPath(new Index2D(0, 1), new Index2D(3, 1), QuestionTheme.HISTORY);
		map.DeterminePar();
		Assert.Equal(3, map.Par);

		// Blocking (1,1) and (2,1) forces a detour through row 0 or row 2, one step longer, so par
		// is 4.
		map.SetObstacle(new Index2D(1, 1));
		map.SetObstacle(new Index2D(2, 1));
		map.DeterminePar();
		Assert.Equal(4, map.Par);
		Assert.False(map.Valid);
		// The maxPar that Awake set is under 4, so the map stays invalid until maxPar is raised.
		map.maxPar = 4;
		Assert.True(map.Valid);

		// Column 1 is now all obstacles, so no path exists and DeterminePar reports -1.
		map.SetObstacle(new Index2D(1, 0));
		map.SetObstacle(new Index2D(1, 2));
		map.DeterminePar();
		Assert.Equal(-1, map.Par);
		Assert.False(map.Valid);

		// Putting both path ends on one cell gives par 0, which is also invalid.
		map.SetPath(new Index2D(0, 0), new Index2D(0, 0), QuestionTheme.HISTORY);
		map.DeterminePar();
		Assert.Equal(0, map.Par);
		Assert.False(map.Valid);
	}

	[Theory]
	[InlineData(9, 2, 2, 9)]
	[InlineData(15, 20, 11, 20)]
	[InlineData(0, 1, 0, 3)]
	public void AwakeOrdersAndBoundsThePar(int minPar, int maxPar, int min, int max)
	{
		// The map is 4x3, 12 cells. In the first case 9 and 2 are swapped. In the second, 15 drops
		// to 11, one under the cell count. In the third, a maxPar of 1 rises to 3, the Width - 1
		// of a straight path.
		HexMap map = NewMap<HexMap>(4, 3, minPar, maxPar);
		Assert.Equal(min, map.minPar);
		Assert.Equal(max, map.maxPar);
	}

	[Fact]
	public void CountsAreClamped()
	{
		SqrMap map = NewMap<SqrMap>(5, 4);
		map.ObstaclesWanted = 100;
		map.ObstAsPercentage = true;
		// The map is 5x4, 20 cells. 100% of them is clamped to 18, two under the cell count.
		Assert.Equal(18, map.ObstacleCount);
		map.ObstAsPercentage = false;
		map.ObstaclesWanted = 3;
		map.SpecialsWanted = 99;
		Assert.Equal(3, map.ObstacleCount);
		// 99 specials clamp to 15, which is 20 cells − 3 obstacles − 2.
		Assert.Equal(15, map.SpecialCount);
	}

	[Fact]
	public void Index2DExcludesMaximaAndComparesByValue()
	{
		Index2D cell = new Index2D(3, 0);
		// Minima are inclusive and maxima exclusive. x = 3 lies in [3,4) but not in [0,3), and the
		// empty y range [0,0) holds nothing.
		Assert.True(cell.IsIn(3, 4, 0, 1));
		Assert.False(cell.IsIn(0, 3, 0, 1));
		Assert.False(cell.IsIn(0, 4, 0, 0));

		Index2D[] cells = { new Index2D(1, 2), new Index2D(2, 1), new Index2D(1, 2) };
		// Equal coordinates compare equal, so Distinct keeps two of the three cells and Except
		// removes both copies of (1,2).
		Assert.Equal(2, cells.Distinct().Count());
		Assert.Equal(new[] { new Index2D(2, 1) }, cells.Except(new[] { new Index2D(1, 2) }));
	}
}

/*
 * Tests how the map's tiles are built and drawn. Maps come from Play.Start, either with the
 * default NGUI builder or with the "hex" or "square" debug view. CheckTiles compares the tile
 * objects under the map with the Types matrix and the neighbour coordinates. Other tests read
 * sprite names, colours, tweens and the static MapTile.MasterLock after playing moves. Others
 * change cells, then rebuild or clear the map, to see the tiles follow the matrix.
 */
using System.Collections.Generic;
using System.Linq;
using CasualUtilities;
using UnityEngine;
using Xunit;

public class RenderTests
{
	private static string Sprite(MapTile tile)
	{
		return tile.GetComponent<UISprite>().spriteName;
	}

	private static string Lower(object name)
	{
		// Turns enum names into the lower-case parts of sprite names.
		return name.ToString().ToLower();
	}

	private static Color Colour(MapTile tile)
	{
		return tile.GetComponent<MeshRenderer>().material.color;
	}

	private static bool Fading(MapTile tile)
	{
		// Tweeners in tweenGroup 10 are counted as the fade tweens.
		return tile.GetComponents<UITweener>().Any(t => t.tweenGroup == 10);
	}

	private static void Near(Vector3 expected, Vector3 actual)
	{
		// Compares with Vector3's == operator and prints both vectors when it fails.
		Assert.True(expected == actual, string.Format("expected {0}, got {1}", expected, actual));
	}

	// Each cell has a tile of its type under the map, linked to its walkable neighbours.
	private static void CheckTiles(Map map)
	{
		MapTile[,] tiles = map.Tiles;
		TileType[,] types = map.Types;
		// There is one tile per cell, so the count of child tiles equals map.Count.
		Assert.Equal(map.Count, map.GetComponentsInChildren<MapTile>().Length);
		for (int x = 0; x < map.Width; ++x)
		{
			for (int y = 0; y < map.Height; ++y)
			{
				MapTile tile = tiles[x, y];
				Assert.Equal(types[x, y], tile.Type);
				Assert.Same(map.transform, tile.transform.parent);
				WalkableMapTile walkable = tile as WalkableMapTile;
				if (walkable != null)
				{
					// DirectNeighbors must equal the walkable tiles at the neighbour coordinates.
					// Both lists are sorted by text, so order does not matter.
					IEnumerable<WalkableMapTile> around = map.GetNeighborsCoordinates(tile.Coords).Select(c => tiles[c.x, c.y]).OfType<WalkableMapTile>();
					Assert.Equal(around.Select(t => t.Coords).OrderBy(c => c.ToString()), walkable.DirectNeighbors.Select(t => t.Coords).OrderBy(c => c.ToString()));
				}
			}
		}
	}

	// Job 3: the NGUI builder lays out one linked tile per cell, rows drawn over the rows above.
	[Fact]
	public void NGUIBuilderLaysOutOneTilePerCell()
	{
		Map map = Play.Start().Map;
		MapTile[,] tiles = map.Tiles;

		CheckTiles(map);
		// 750 × 400 is the relative size of 7.5 × 4 times the 100-unit tile spacing checked below.
		Assert.Equal(new Vector2(750f, 400f), map.GetComponent<UIWidget>().localSize);
		// Each tile's name starts with its coordinates.
		Assert.StartsWith("(2,3) ", tiles[2, 3].name);
		// For the tile at (2,3), with y = 3, the expected depth is 10 + 3 × 3 = 19.
		Assert.Equal(10 + 3 * 3, tiles[2, 3].GetComponent<UISprite>().depth);
		// Pointy tops: 100 apart in a row, rows 75 apart, even rows shifted right.
		Near(new Vector3(100f, 0f, 0f), tiles[1, 0].transform.localPosition - tiles[0, 0].transform.localPosition);
		Near(new Vector3(-50f, -75f, 0f), tiles[0, 1].transform.localPosition - tiles[0, 0].transform.localPosition);
	}

	[Theory]
	[InlineData(39)]
	[InlineData(35)]
	public void ObstaclesGroupIntoTrianglesAndLines(int seed)
	{
		Map map = Play.Start(seed, false).Map;
		MapTile[,] tiles = map.Tiles;
		foreach (ObstacleMapTile tile in tiles.Cast<MapTile>().OfType<ObstacleMapTile>())
		{
			List<ObstacleMapTile> group = tile.Group;
			string decoration = tile.ChildObject.GetComponent<UISprite>().spriteName;
			bool up = tile.GroupLayout == ObstacleMapTile.GroupType.TRIANGLE_TOP;
			if (up || tile.GroupLayout == ObstacleMapTile.GroupType.TRIANGLE_DOWN)
			{
				// Three touching obstacles, one (up) or two (down) on the top row, share one decoration.
				Assert.Equal(up ? "obstacle_big_up" : "obstacle_big_down", decoration);
				Assert.Equal(3, group.Count);
				// The group's smallest y is its top row.
				Assert.Equal(up ? 1 : 2, group.Count(t => t.Coords.y == group.Min(g => g.Coords.y)));
				Assert.All(group, t => Assert.Same(tile.ChildObject, t.ChildObject));
				// Every group member is either the tile itself or one of its neighbours.
				Assert.All(group, t => Assert.True(t == tile || map.GetNeighborsCoordinates(tile.Coords).Contains(t.Coords)));
				continue;
			}
			// Any other obstacle beside it on its row is in the same line.
			Assert.StartsWith(tile.GroupLayout == ObstacleMapTile.GroupType.LINE ? "obstacle_line" : "obstacle_small_", decoration);
			// Groups that aren't triangles stay on one row.
			Assert.All(group, t => Assert.Equal(tile.Coords.y, t.Coords.y));
			foreach (Index2D cell in map.GetNeighborsCoordinates(tile.Coords).Where(c => c.y == tile.Coords.y))
			{
				ObstacleMapTile side = tiles[cell.x, cell.y] as ObstacleMapTile;
				// Row neighbours that belong to a triangle are left out, since they sit in the
				// triangle's group rather than the line.
				if (side != null && side.GroupLayout != ObstacleMapTile.GroupType.TRIANGLE_TOP && side.GroupLayout != ObstacleMapTile.GroupType.TRIANGLE_DOWN)
				{
					Assert.Equal(ObstacleMapTile.GroupType.LINE, tile.GroupLayout);
					Assert.Equal(tile.GroupID, side.GroupID);
				}
			}
		}
	}

	[Fact]
	public void RendererShowsTypeStateThemeAndEffect()
	{
		Map map = Play.Start().Map;
		List<MapTile> tiles = map.Tiles.Cast<MapTile>().ToList();

		Assert.Equal("tile_entry", Sprite(map.Entry));
		Assert.Equal("tile_exit", Sprite(map.Exit));
		Assert.All(tiles.OfType<ObstacleMapTile>(), t => Assert.Equal("tile_obstacle", Sprite(t)));
		foreach (SpecialMapTile special in tiles.OfType<SpecialMapTile>())
		{
			// Each special shows its effect sprite, and a child sprite of its theme's teacher in
			// the inactive form.
			Assert.Equal("special_" + Lower(special.Effect) + "_active", Sprite(special));
			Assert.Equal("teacher_" + Lower(special.Theme) + "_inactive", special.ChildObject.GetComponent<UISprite>().spriteName);
		}
		// Comparing GetType() exactly keeps only plain QuestionMapTiles and drops any subclass.
		List<QuestionMapTile> questions = tiles.Where(t => t.GetType() == typeof(QuestionMapTile)).Cast<QuestionMapTile>().ToList();
		foreach (QuestionMapTile question in questions)
			Assert.Equal(question.State == TileState.HIDDEN ? "question_hidden" : "question_" + Lower(question.Theme) + "_active", Sprite(question));

		QuestionMapTile first = Play.Next<QuestionMapTile>();
		Play.Step(first, true);
		// After a right answer, the tile the player stands on uses the "_current" sprite.
		Assert.Equal("question_" + Lower(first.Theme) + "_current", Sprite(first));

		// Tiles left out of reach are greyed.
		Assert.Contains(questions, t => t.State == TileState.OUTOFREACH);
		// OUTOFREACH tiles are tinted half grey, and all other visible tiles are white.
		foreach (QuestionMapTile question in questions.Where(t => t.State != TileState.HIDDEN))
			Assert.Equal(question.State == TileState.OUTOFREACH ? new Color(0.5f, 0.5f, 0.5f, 1f) : Color.white, question.GetComponent<UISprite>().color);

		QuestionMapTile failed = Play.Next<QuestionMapTile>();
		Play.Step(failed, false);
		Assert.Equal("question_failed", Sprite(failed));
		// Once the player moves on, the first tile is ACTIVE again and shows the scored sprite.
		Play.Step(Play.Next<QuestionMapTile>(), true);
		Assert.Equal(TileState.ACTIVE, first.State);
		Assert.Equal("question_scored_active", Sprite(first));
	}

	[Fact]
	public void RevealsFadeUnderTheMasterLockAndTheExitBlinks()
	{
		Map map = Play.Start(avatar: false).Map;
		// Clicking directly, then stepping one frame at a time, catches the fade while it runs,
		// within at most 300 frames.
		Program.Click("Boy");
		for (int i = 0; i < 300 && !map.Entry.DirectNeighbors.Any(Fading); ++i)
			Host.Frame();
		// MasterLock is held while the reveal fades run and is released once they end.
		Assert.True(MapTile.MasterLock);
		Program.Settle();
		Assert.False(MapTile.MasterLock);
		Assert.DoesNotContain(map.Entry.DirectNeighbors, Fading);
		Assert.All(map.Entry.DirectNeighbors, t => Assert.Equal(TileState.ACTIVE, t.State));

		// The exit blinks while it is in reach, then fades back.
		ExitMapTile exit = map.Exit;
		WalkableMapTile beside = exit.DirectNeighbors[0];
		// Revealing from a neighbour of the exit puts the exit in reach. Three seconds later it
		// blinks with a ping-pong alpha tween.
		beside.RevealNeighbors();
		Host.Run(3f);
		Assert.Equal(TileState.ACTIVE, exit.State);
		Assert.Contains(exit.GetComponents<TweenAlpha>(), t => t.enabled && t.style == UITweener.Style.PingPong);
		// Hiding again must stop the fade and leave alpha at 1, to three decimals.
		beside.HideNeighbors();
		Program.Settle();
		Assert.False(Fading(exit));
		Assert.Equal(1f, exit.GetComponent<UISprite>().alpha, 3);
	}

	[Fact]
	public void RebuildFollowsChangedCellsAndClearDestroysTiles()
	{
		HexMap map = (HexMap)Play.Start(avatar: false).Map;
		List<MapTile> tiles = map.Tiles.Cast<MapTile>().ToList();
		MapTile lined = tiles.OfType<ObstacleMapTile>().First(t => t.GroupLayout == ObstacleMapTile.GroupType.LINE);
		MapTile question = tiles.First(t => t.GetType() == typeof(QuestionMapTile));
		Index2D cell = question.Coords;

		// A question cell becomes an obstacle and a line obstacle's cell becomes empty. OnValidate
		// and one frame apply both changes.
		map.SetObstacle(cell);
		map.SetEmpty(lined.Coords);
		map.OnValidate();
		Host.Frame();
		// The question's GameObject is kept but now carries an ObstacleMapTile, and no walkable
		// tile links to that cell any more.
		Assert.Same(question.gameObject, map.Tiles[cell.x, cell.y].gameObject);
		Assert.IsType<ObstacleMapTile>(map.Tiles[cell.x, cell.y]);
		Assert.DoesNotContain(tiles.OfType<WalkableMapTile>(), t => t.DirectNeighbors.Any(n => n.Coords == cell));
		// Unity's overloaded == reports the destroyed tile of the emptied cell as null.
		Assert.True(lined == null);

		MapTile entry = map.Entry;
		// Clear destroys every tile, the entry included.
		map.Clear();
		Assert.True(entry == null);
		Assert.Empty(map.GetComponentsInChildren<MapTile>());
	}

	// A builder destroyed with its scene builds no more tiles when a map is generated again.
	[Fact]
	public void ADestroyedBuilderBuildsNoMore()
	{
		Map map = Play.Start().Map;
		// With the builder gone, a new generation leaves every Tiles entry null.
		Object.DestroyImmediate(map.GetComponent<HexMapBuilderNGUI>());
		MapGenerator.Instance.StartMapGeneration(map);
		Program.Settle();
		Assert.DoesNotContain(map.Tiles.Cast<MapTile>(), t => t != null);
	}

	// Job 4: the hex debug view: hexagon meshes over a background of the map's size, coloured by type.
	[Fact]
	public void HexDebugViewShowsColouredHexagons()
	{
		Map map = Play.Start(debug: "hex").Map;
		MapTile[,] tiles = map.Tiles;
		// The tile mesh's bounds are √3/2 wide and 1 high.
		Vector3 size = tiles[0, 0].GetComponent<MeshFilter>().mesh.bounds.size;

		CheckTiles(map);
		Near(new Vector3(Mathf.Sqrt(3f) / 2f, 1f, 0f), size);
		// The background, the map's first child, is scaled to the tile size times the relative
		// size.
		Near(Vector3.Scale(size, map.GetRelativeSize()), map.transform.GetChild(0).localScale);
		// Neighbours in a row sit one mesh width apart.
		Near(new Vector3(size.x, 0f, 0f), tiles[1, 0].transform.position - tiles[0, 0].transform.position);
		Assert.Equal(Color.cyan, Colour(map.Entry));
		Assert.Equal(Color.red, Colour(map.Exit));
		Assert.All(tiles.Cast<MapTile>().OfType<ObstacleMapTile>(), t => Assert.Equal(Color.black, Colour(t)));
		MeshMapRenderer.QuestionColors colours = map.GetComponent<MeshMapRenderer>().Questions;
		// Hidden questions are grey; the others take the colour in DefaultColors indexed by their
		// theme value.
		foreach (QuestionMapTile tile in tiles.Cast<MapTile>().Where(t => t.GetType() == typeof(QuestionMapTile)))
			Assert.Equal(tile.State == TileState.HIDDEN ? Color.grey : colours.DefaultColors[(int)tile.Theme].TileColor, Colour(tile));

		// Rebuilt from the inspector: the background takes flat-topped hexagons.
		((HexMap)map).FlatTopped = true;
		((HexMap)map).OnValidate();
		// For flat-topped hexagons, width 1 and height √3/2 swap places in the background's scale.
		Near(Vector3.Scale(new Vector3(1f, size.x, 0f), map.GetRelativeSize()), map.transform.GetChild(0).localScale);
	}

	[Fact]
	public void SquareDebugViewLaysOutAGridAndRebuildsIt()
	{
		Map map = Play.Start(debug: "square").Map;
		MapTile[,] tiles = map.Tiles;

		CheckTiles(map);
		// The background is 7 × 5. Tiles sit one unit apart around the map position: (0,0) at
		// (-3,2) and (6,4) at (3,-2).
		Near(new Vector3(7f, 5f, 0f), map.transform.GetChild(0).localScale);
		for (int x = 0; x < map.Width; ++x)
			for (int y = 0; y < map.Height; ++y)
				Near(map.transform.position + new Vector3(x - 3f, 2f - y, 0f), tiles[x, y].transform.position);

		// CleanAndRebuild destroys the old tiles, so the stored tiles[0,0] compares null after a
		// frame, and the new tiles must pass CheckTiles.
		map.GetComponent<SqrMapBuilderDebug>().CleanAndRebuild();
		Host.Frame();
		Assert.True(tiles[0, 0] == null);
		CheckTiles(map);
	}

	[Fact]
	public void SquareRebuildPassesOverAnEmptyCell()
	{
		Map map = Play.Start(debug: "square").Map;
		SqrMapBuilderDebug builder = map.GetComponent<SqrMapBuilderDebug>();
		// An emptied cell gets no tile, and two rebuilds in a row still leave Count - 1 tiles.
		map.SetEmpty(map.Tiles.Cast<MapTile>().First(t => t.GetType() == typeof(QuestionMapTile)).Coords);
		builder.CleanAndRebuild();
		builder.CleanAndRebuild();
		Host.Frame();
		Assert.Equal(map.Count - 1, map.GetComponentsInChildren<MapTile>().Length);
	}

	[Theory]
	[InlineData("hex")]
	[InlineData("square")]
	public void DebugViewsGiveTheExitAndSpecialsTheirQuestions(string debug)
	{
		Map map = Play.Start(debug: debug).Map;
		List<SpecialMapTile> specials = map.Tiles.Cast<MapTile>().OfType<SpecialMapTile>().ToList();
		// In both debug views neither the exit nor any special starts failed, and each special's
		// effect matches map.Specials.
		Assert.False(map.Exit.Failed);
		Assert.Empty(specials.Where(t => t.Failed).Select(t => t.Coords));
		Assert.Equal(specials.Select(t => map.Specials[t.Coords.x, t.Coords.y]), specials.Select(t => t.Effect));
	}
}

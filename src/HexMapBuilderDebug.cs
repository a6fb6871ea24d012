/*
 * Builds or updates the scene tiles of a HexMap. Each cell whose tile already has the right type
 * is left as is. Otherwise a GameObject is reused or instantiated, positioned from the grid
 * layout, given the component for the cell type, registered in the map and linked both ways to
 * walkable neighbors. Cells of type NONE lose their tile, and the first child is scaled as a
 * background to the map extent.
 */
using CasualUtilities;
using UnityEngine;

public class HexMapBuilderDebug : MapBuilder<HexMap>
{
	public GameObject TilePrefab;

	protected override void Start()
	{
		base.Start();

		SetupBackground();
	}

	protected override void BuildMap()
	{
		if (TilePrefab == null || SourceMap == null)
			return;

		for (int i = 0; i < SourceMap.Width; ++i)
		{
			for (int j = 0; j < SourceMap.Height; ++j)
			{
				Index2D coord = new Index2D(i, j);

				if (SourceMap.Types[i, j] != TileType.NONE)
				{
					MapTile tempTile = SourceMap.Tiles[i, j];
					GameObject tilesGameObject = null;

					if (tempTile != null)
					{
						// A tile of matching type keeps its position too; only changed or new
						// cells are laid out.
						if (tempTile.Type == SourceMap.Types[i, j])
							continue;

						// The GameObject is kept and only the old tile component is unregistered
						// and destroyed, so a fresh component can be added below.
						tilesGameObject = tempTile.gameObject;

						SourceMap.RemoveTile(coord);
						Destroy(tempTile);
						tempTile = null;
					}
					else
						tilesGameObject = Instantiate(TilePrefab);

					//setup position / size / rotation
					Hexagon hexComponent = tilesGameObject.GetComponent<Hexagon>();

					hexComponent.FlatTopped = SourceMap.FlatTopped;
					
					Vector3 tileSize = tilesGameObject.GetComponent<MeshFilter>().mesh.bounds.size;
					Vector3 relativeSize = Vector3.Scale(tileSize, SourceMap.GetRelativeSize());

					// Starting from the builder's position, this moves left by half the map width
					// and up by half its height, to the top-left corner of the map.
					Vector3 startPosition = transform.position - new Vector3(relativeSize.x * 0.5f, -relativeSize.y * 0.5f, 0f);
					Vector3 offset = Vector3.zero;

					if (SourceMap.FlatTopped)
					{
						if (SourceMap.EvenLayout)
						{
							// Example with flat-topped EvenLayout, i = 2 and j = 1: x = 2×0.75 +
							// 0.5 = 2.0 and y = −(1 + 0.5 + 0.5) = −2.0, so even columns sit half
							// a tile lower; the result is then scaled by the mesh size.
							offset.x = i * 0.75f + 0.5f;
							offset.y = (j + 0.5f + (i%2 != 0 ? 0f : 0.5f)) * -1f;
						}
						else
						{
							offset.x = i * 0.75f + 0.5f;
							offset.y = (j + 0.5f + (i%2 != 0 ? 0.5f : 0f)) * -1f;
						}
					}
					else
					{
						if(SourceMap.EvenLayout)
						{
							offset.x = i + 0.5f + (j%2 != 0 ? 0f : 0.5f);
							offset.y = -j * 0.75f - 0.5f;
						}
						else
						{
							offset.x = i + 0.5f + (j%2 != 0 ? 0.5f : 0f);
							offset.y = -j * 0.75f - 0.5f;
						}
					}

					offset = Vector3.Scale(tileSize, offset);

					tilesGameObject.transform.position = startPosition + offset;
					tilesGameObject.transform.parent = transform;


					//setup class association
					string tileName = string.Empty;

					// A type with no case here leaves tempTile null, so the object gets an empty
					// name and is not registered.
					switch (SourceMap.Types[i, j])
					{
						case TileType.ENTRY:
							tileName = "Entry";
							tempTile = tilesGameObject.AddComponent<EntryMapTile>();
							break;
						case TileType.EXIT:
							tileName = "Exit";
							ExitMapTile exitTile = tilesGameObject.AddComponent<ExitMapTile>();
							exitTile.SetQuestion(SourceMap.Questions[i, j]);
							tempTile = exitTile;
							break;
						case TileType.QUESTION:
							tileName = "Question";
							QuestionMapTile questionTile = tilesGameObject.AddComponent<QuestionMapTile>();
							questionTile.SetQuestion(SourceMap.Questions[i, j]);
							tempTile = questionTile;
							break;
						case TileType.OBSTACLE:
							tileName = "Obstacle";
							tempTile = tilesGameObject.AddComponent<ObstacleMapTile>();
							break;
						case TileType.SPECIAL:
							tileName = "Special";
							SpecialMapTile specialTile = tilesGameObject.AddComponent<SpecialMapTile>();
							specialTile.SetSpecialQuestion(SourceMap.Specials[i, j], SourceMap.Questions[i, j]);
							tempTile = specialTile;
							break;
					}
					tilesGameObject.name = tileName;

					if (tempTile != null)
					{
						//register tile and setup relationships
						SourceMap.AddTile(coord, tempTile);
						// Links are added in both directions, and only to neighbors already in
						// Tiles, so each pair ends up linked once both tiles exist, whichever is
						// built first.
						if (tempTile.Walkable)
						{
							WalkableMapTile walkableTile = tempTile as WalkableMapTile;

							foreach (Index2D index in SourceMap.GetNeighborsCoordinates(coord))
							{
								WalkableMapTile neighbor = SourceMap.Tiles[index.x, index.y] as WalkableMapTile;

								if (neighbor != null)
								{
									walkableTile.AddRelation(neighbor);
									neighbor.AddRelation(walkableTile);
								}
							}
						}
					}
				}
				else if (SourceMap.Tiles[i, j] != null)
					Destroy(SourceMap.RemoveTile(coord).gameObject);
			}
		}
	}

	/// <summary>
	/// Treats the builder's first child as the background, puts it at z = 1 under the map center,
	/// and scales it to tile size times the map's relative size.
	/// </summary>
	public void SetupBackground()
	{
		if (TilePrefab == null || SourceMap == null)
			return;

		if (transform.childCount > 0)
		{
			GameObject background = transform.GetChild(0).gameObject;
			
			if (background != null)
			{
				// A temporary tile is created only to measure the mesh size with the current
				// orientation, then destroyed at once, which the editor also allows.
				GameObject refGameObject = Instantiate(TilePrefab);
				
				Hexagon hexComponent = refGameObject.GetComponent<Hexagon>();
				hexComponent.FlatTopped = SourceMap.FlatTopped;

				Vector3 refTileSize = refGameObject.GetComponent<MeshFilter>().mesh.bounds.size;
				
				DestroyImmediate(refGameObject);
				
				Vector3 bgPosition = transform.position;
				bgPosition.z = 1f;
				
				background.transform.position = bgPosition;
				background.transform.localScale = Vector3.Scale(refTileSize, SourceMap.GetRelativeSize());
			}
		}
	}

	public override void CleanAndRebuild()
	{
		// The background is rescaled after each rebuild so it follows changes in map size or
		// orientation.
		base.CleanAndRebuild();
		
		SetupBackground();
	}
}

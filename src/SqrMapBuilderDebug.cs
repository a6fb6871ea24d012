/*
 * Builds a scene from a SqrMap grid. BuildMap walks every cell, reuses or instantiates a
 * TilePrefab object, places it on a grid centred on this object, and attaches the MapTile
 * component that matches the cell's type. It then registers that component with the map and links
 * it both ways to walkable neighbours. SetupBackground scales the first child to cover the whole
 * grid. CleanAndRebuild first strips every tile from the map, so the following BuildMap finds all
 * cells empty.
 */
using System;
using UnityEngine;

public class SqrMapBuilderDebug : MapBuilder<SqrMap> 
{
	public GameObject TilePrefab;
	public SqrMapBuilderDebug() : base()
	{
	}
	
	protected override void Start ()
	{
		base.Start ();

		SetupBackground ();
	}

	/// <summary>
	/// Cells that already hold a tile of the right type are skipped. A tile of the wrong type keeps
	/// its GameObject, but its component is swapped.
	/// </summary>
	protected override void BuildMap ()
	{
		if (TilePrefab == null || SourceMap == null) {
			return;
		}

		for (int i = 0; i < SourceMap.Width; ++i)
		{
			for(int j = 0; j < SourceMap.Height; ++j)
			{
				CasualUtilities.Index2D index = new CasualUtilities.Index2D(i,j);

				if( SourceMap.Types[i, j] != TileType.NONE )
				{
					MapTile tile = SourceMap.Tiles[i,j];
					GameObject go = null;

					if (tile != null)
					{
						if(tile.Type == SourceMap.Types[i,j] )
						{
							continue;
						}

						go = tile.gameObject;
						// The old component leaves the map and is destroyed, while its GameObject
						// is reused for the new component.
						SourceMap.RemoveTile(index, false);
						DestroyImmediate(tile);
						tile = null;
					}
					else
					{
						go = Instantiate(TilePrefab);
					}

					// Tile size is the scale times the mesh bounds. For example, localScale
					// (2,2,1) and bounds (1,1,0) give (2,2,0).
					Vector3 r3TileRelativeSize = Vector3.Scale(go.transform.localScale, go.GetComponent<MeshFilter>().sharedMesh.bounds.size);
					Vector3 r3TotalSize = Vector3.Scale(r3TileRelativeSize, SourceMap.GetRelativeSize());
					// The offset moves half the total size left and up, so the grid is centred on
					// transform.position and j grows downward. With a tile size of 2, cell (0,0)
					// gets a local position of (1,-1,0), the centre of the first cell.
					Vector3 r3Offset = transform.position - new Vector3(r3TotalSize.x * 0.5f, -r3TotalSize.y * 0.5f, 0.0f);
					Vector3 r3Local = Vector3.Scale(r3TileRelativeSize, new Vector3(i + 0.5f, -(j + 0.5f), 0.0f));
					
					go.transform.position = r3Offset + r3Local;
					go.transform.parent = this.transform;
					string strName = string.Empty;

					QuestionMapTile question = null;

					switch(SourceMap.Types[i, j])
					{
					case TileType.ENTRY: 
						strName = "Entry";
						tile = go.AddComponent<EntryMapTile>();
						break;
					case TileType.EXIT:
						strName = "Exit";
						ExitMapTile exit = go.AddComponent<ExitMapTile>();
						exit.SetQuestion(SourceMap.Questions[i, j]);
						tile = exit;
						break;
					case TileType.QUESTION:
						strName = "Question";
						question = go.AddComponent<QuestionMapTile>();
						question.SetQuestion(SourceMap.Questions[i, j]);
						tile = question;
						break;
					case TileType.OBSTACLE:
						strName = "Obstacle";
						tile = go.AddComponent<ObstacleMapTile>();
						break;
					case TileType.SPECIAL:
						strName = "Special";
						SpecialMapTile special = go.AddComponent<SpecialMapTile>();
						special.SetSpecialQuestion(SourceMap.Specials[i, j], SourceMap.Questions[i, j]);
						tile = special;
						break;
					}

					go.name = strName;

					// A type not handled in the switch leaves tile null, so the object keeps an
					// empty name and is not registered.
					if (tile != null)
					{
						SourceMap.AddTile(index, tile);

						// Each link is added in both directions, because a neighbour may have been
						// created earlier or later in the sweep.
						if(tile.Walkable)
						{
							WalkableMapTile walkableTile = tile as WalkableMapTile;

							WalkableMapTile left = i - 1 < 0 ? null : SourceMap.Tiles[i - 1, j] as WalkableMapTile;
							
							if(left != null)
							{
								walkableTile.AddRelation(left);
								left.AddRelation(walkableTile);
							}
							
							WalkableMapTile top = j + 1 >= SourceMap.Height ? null : SourceMap.Tiles[i,j+1] as WalkableMapTile;
							
							if(top!=null)
							{
								walkableTile.AddRelation(top);
								top.AddRelation(walkableTile);
							}
							
							WalkableMapTile right = i + 1 >= SourceMap.Width ? null : SourceMap.Tiles[i+1,j] as WalkableMapTile;
							
							if(right!=null)
							{
								walkableTile.AddRelation(right);
								right.AddRelation(walkableTile);
							}
							
							WalkableMapTile bottom = j - 1 < 0 ? null : SourceMap.Tiles[i,j-1] as WalkableMapTile;
							
							if(bottom!=null)
							{
								walkableTile.AddRelation(bottom);
								bottom.AddRelation(walkableTile);
							}
						}
					}
				}
				else
				{
					// A cell typed NONE loses any leftover tile together with its object.
					if(SourceMap.Tiles[i, j] != null)
					{
						DestroyImmediate(SourceMap.RemoveTile( index, false).gameObject);
					}
				}
			}
		}
	}

	public void SetupBackground()
	{
		if (TilePrefab == null || SourceMap == null) {
			return;
		}

		if (transform.childCount > 0)
		{
			GameObject backgroundGo = transform.GetChild(0).gameObject;

			if (backgroundGo != null)
			{
				// This temporary instance exists only to measure a tile and is destroyed straight
				// away.
				GameObject tile = Instantiate(TilePrefab);
				Vector3 r3TileRelativeSize = Vector3.Scale(tile.transform.localScale, tile.GetComponent<MeshFilter>().sharedMesh.bounds.size);
				Destroy(tile);

				Vector3 r3Pos = transform.position;
				// The z value is set to 1 instead of following this object's z.
				r3Pos.z = 1.0f;
				backgroundGo.transform.position = r3Pos;
				backgroundGo.transform.localScale = Vector3.Scale(r3TileRelativeSize, SourceMap.GetRelativeSize());
			}
		}
		
	}

	/******************************************************************************
	 * void CleanAndRebuild
	 * @brief - Destroys then rebuilds all the map tiles.
	 ******************************************************************************/
	public override void CleanAndRebuild()
	{
		if (SourceMap == null) {
			return;
		}

		for (int i = 0; i < SourceMap.Width ; ++i) 
		{
			for (int j = 0; j < SourceMap.Height; ++j) 
			{				
				// Tiles leave the map here, so BuildMap finds every cell empty and creates new
				// ones; an empty cell has none to destroy.
				MapTile tile = SourceMap.RemoveTile (new CasualUtilities.Index2D( i, j ), false);
				// Destroy is deferred, but each tile is already off the map, so BuildMap does not
				// see it.
				if (tile != null)
					Destroy (tile.gameObject);
			}
		}

		SetupBackground ();

		BuildMap();

	}
}

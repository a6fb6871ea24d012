/*
 * Recolors each tile's mesh every frame from the Map's state. The player's current tile gets
 * ActiveTileColor, and other tiles get a color by type through the GetTileColor overloads.
 * Question tiles depend on their state, result and theme.
 */
using UnityEngine;

public class MeshMapRenderer : MapRenderer
{
	#region INNER CLASSES

	[System.Serializable]
	public class QuestionColors
	{
		#region INNER CLASSES
		[System.Serializable]
		public struct ThemeColor
		{
			[HideInInspector]
			public string		Name;
			[HideInInspector]
			public QuestionTheme	Theme;

			public Color		TileColor;
		}
		#endregion


		#region FIELDS

		#region PROPERTIES
		
		public ThemeColor[]		DefaultColors;

		public Color			ScoredColor;
		public Color			FailedColor;
		public Color			OutOfReachColor;

		#endregion

		#endregion


		#region CLASS METHODS

		/// <summary>
		/// Builds one entry per QuestionTheme in Enum.GetValues order, with NONE white and the rest
		/// left at the default Color until set in the inspector. GetTileColor indexes this array by
		/// the theme's int value, so theme values must run 0, 1, 2 in that order.
		/// </summary>
		public QuestionColors()
		{
			QuestionTheme[] tmpCategories = System.Enum.GetValues(typeof(QuestionTheme)) as QuestionTheme[];
			DefaultColors = new ThemeColor[tmpCategories.Length];

			int itr = 0;
			foreach ( QuestionTheme category in tmpCategories )
			{
				ThemeColor tmpCol = new ThemeColor();
				tmpCol.Name = category.ToString();
				tmpCol.Theme = category;

				if (category == QuestionTheme.NONE)
				{
					tmpCol.TileColor = Color.white;
				}

				DefaultColors[itr] = tmpCol;

				itr++;
			}
		}

		#endregion
	}

	#endregion


	#region FIELDS

	#region PROPERTIES

	public Color				ActiveTileColor;
	public Color				EntryColor;
	public Color				ExitColor;

	public QuestionColors		Questions					= new QuestionColors();

	public Color				ObstacleColor;
	
	#endregion

	#endregion


	#region CLASS METHODS

	#region overrides

	protected override void Start()
	{
		base.Start();

		// Treats the first child as the background and tints it cyan.
		if (transform.childCount > 0)
		{
			GameObject background					= transform.GetChild(0).gameObject;

			if (background != null)
			{
				background.GetComponent<MeshRenderer>().material.color = Color.cyan;
			}
		}
	}

	protected override void UpdateMap()
	{
		for (int x = 0; x < SourceMap.Width; x++)
		{
			for (int y = 0; y < SourceMap.Height; y++)
			{
				MapTile tmpTile							= SourceMap.Tiles[x,y];

				// NONE tiles and slots with no tile object keep their current look.
				if (SourceMap.Types[x,y] != TileType.NONE && tmpTile != null)
				{
					// .material gives this renderer its own material copy, so recoloring one tile
					// leaves the others alone.
					Material tmpMaterial				= tmpTile.GetComponent<MeshRenderer>().material;

					Color tmpColor = Color.white;

					// set active color...
					if ( tmpTile == GameManager.Instance.Player.CurrentTile )
					{
						tmpColor = ActiveTileColor;
					}

					// ...else set tile type color
					else
					{
						switch (tmpTile.Type)
						{
							case TileType.ENTRY:
								tmpColor = GetTileColor(tmpTile as EntryMapTile);
								break;

							case TileType.EXIT:
								tmpColor = GetTileColor(tmpTile as ExitMapTile);
								break;

							case TileType.QUESTION:
								tmpColor = GetTileColor(tmpTile as QuestionMapTile);
								break;

							case TileType.SPECIAL:
								tmpColor = GetTileColor(tmpTile as SpecialMapTile);
								break;
							
							case TileType.OBSTACLE:
								tmpColor = GetTileColor(tmpTile as ObstacleMapTile);
								break;
						}
					}

					tmpMaterial.color						= tmpColor;

					// Drawn, so the tile takes its next state and can react to clicks.
					if (tmpTile.ShouldRender)
						tmpTile.OnRendered();
				}
			}
		}
	}

	#region tile color
	private Color GetTileColor(EntryMapTile entry)
	{
		return EntryColor;
	}

	private Color GetTileColor(ExitMapTile exit)
	{
		return ExitColor;
	}
	
	
	private Color GetTileColor(QuestionMapTile question)
	{
		Color returnVar = Color.white;

		switch (question.State)
		{
			// A HIDDEN question uses OutOfReachColor; other states show failed first, then scored,
			// then the theme color.
			case TileState.HIDDEN:
				returnVar = Questions.OutOfReachColor;
				break;

			case TileState.OUTOFREACH:
			case TileState.ACTIVE:
			default:
				if (question.Failed)
				{
					returnVar = Questions.FailedColor;
				}

				else if (question.Scored)
				{
					returnVar = Questions.ScoredColor;
				}

				else
				{
					returnVar = Questions.DefaultColors[(int)question.Theme].TileColor;

					// darken if out of reach
					if (question.State != TileState.ACTIVE)
					{
						// Subtracts 0.25 from each channel and keeps alpha: a theme color of (0.8,
						// 0.6, 0.4) shows as (0.55, 0.35, 0.15) while the tile is not ACTIVE.
						returnVar -= new Color(0.25f, 0.25f, 0.25f, 0);
					}					
				}
				break;
		}

		return returnVar;
	}

	private Color GetTileColor(SpecialMapTile special)
	{
		return Color.white;
	}

	private Color GetTileColor(ObstacleMapTile obstacle)
	{
		return ObstacleColor;
	}

	#endregion
	
	#endregion



	/// <summary>
	/// Unity carries out the destroy at the end of the frame.
	/// </summary>
	public override void RemoveChildObject(MapTile tile)
	{
		if (tile.ChildObject == null)
		{
			return;
		}
		
		Destroy(tile.ChildObject);
	}

	#endregion
}

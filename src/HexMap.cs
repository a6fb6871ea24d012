/*
 * Hexagonal grid in offset coordinates. Neighbor lookup picks one of two six-offset tables from
 * the parity of the column for flat-topped maps or of the row otherwise, with EvenLayout deciding
 * which parity gets which table. The map extent is reported in tile units so builders can scale it
 * by a tile's mesh size.
 */
using UnityEngine;
using CasualUtilities;
using System.Collections.Generic;

public class HexMap : Map
{
	[HideInInspector]
	public bool FlatTopped;
	public bool EvenLayout = true;

	public override List<Index2D> GetNeighborsCoordinates(Index2D coord)
	{
		//setup layout / offset links
		Index2D[][] offsetLayout = new Index2D[2][];
		int layoutIndex = 0;

		if (FlatTopped)
		{
			Index2D[] evenLayout = 
			{
				new Index2D(1, 1), new Index2D(1, 0), new Index2D(0, -1), new Index2D(-1, 0), new Index2D(-1, 1), new Index2D(0, 1)
			};
			Index2D[] oddLayout = 
			{
				new Index2D(1, 0), new Index2D(1, -1), new Index2D(0, -1), new Index2D(-1, -1), new Index2D(-1, 0), new Index2D(0, 1)
			};

			if (EvenLayout)
			{
				offsetLayout[0] = evenLayout;
				offsetLayout[1] = oddLayout;
			}
			else
			{
				offsetLayout[1] = evenLayout;
				offsetLayout[0] = oddLayout;
			}
			// Example: flat-topped with EvenLayout, coord (3,2) gives 3 % 2 = 1, so the odd table
			// yields (4,2), (4,1), (3,1), (2,1), (2,2) and (3,3).
			layoutIndex = coord.x % 2;
		}
		else
		{
			Index2D[] evenLayout = 
			{
				new Index2D(1, 0), new Index2D(1, -1), new Index2D(0, -1), new Index2D(-1, 0), new Index2D(0, 1), new Index2D(1, 1)
			};
			Index2D[] oddLayout = 
			{
				new Index2D(1, 0), new Index2D(0, -1), new Index2D(-1, -1), new Index2D(-1, 0), new Index2D(-1, 1), new Index2D(0, 1)
			};

			if (EvenLayout)
			{
				offsetLayout[0] = evenLayout;
				offsetLayout[1] = oddLayout;
			}
			else
			{
				offsetLayout[1] = evenLayout;
				offsetLayout[0] = oddLayout;
			}

			layoutIndex = coord.y % 2;
		}

		//build array
		List<Index2D> neighbors = new List<Index2D>(6);

		foreach (Index2D index in offsetLayout[layoutIndex])
		{
			Index2D neighborCoord = coord + index;

			// Coordinates that fail the IsIn check against Width and Height are dropped, so border
			// tiles return fewer than six neighbors.
			if (neighborCoord.IsIn(0, Width, 0, Height))
				neighbors.Add(neighborCoord);
		}

		return neighbors;
	}

	public override Vector3 GetRelativeSize()
	{
		Vector3 size = Vector3.zero;
		if (Count <= 0)
			return size;

		// Staggered rows or columns overlap by a quarter tile, plus half a tile for the offset. A
		// flat-topped 5×4 map measures (1 + 4×0.75, 4 + 0.5) = (4, 4.5); an empty map measures
		// zero.
		if (FlatTopped)
			size = new Vector3(1 + (Width - 1)*0.75f, Height + 0.5f, 0);
		else
			size = new Vector3(Width + 0.5f, 1 + (Height - 1)*0.75f, 0);

		return size;
	}

	//verify every change happening in inspector
	public void OnValidate()
	{
		// Any inspector edit rebuilds the tiles when a HexMap builder sits on the same object.
		MapBuilder<HexMap> builder = gameObject.GetComponent<MapBuilder<HexMap>>();
		if (builder != null)
			builder.CleanAndRebuild();
	}
}

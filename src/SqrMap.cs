/*
 * A square-grid map where each cell's neighbours are only the cells sharing an edge with it, and
 * the map's size is its cell counts.
 */
using UnityEngine;
using System.Collections.Generic;
using CasualUtilities;

public class SqrMap : Map 
{
    public override List<Index2D> GetNeighborsCoordinates(Index2D coord)
    {
        List<Index2D> neighbors = new List<Index2D>(4);

        for (int x = -1; x <= 1; ++x)
        {
            for (int y = -1; y <= 1; ++y)
            {
                // Skips the centre and the diagonals, leaving four offsets; cells off the grid are
                // dropped, so a corner has two neighbours.
                if (Mathf.Abs(x) == Mathf.Abs(y))
                    continue;
                Index2D newCoord = new Index2D(coord.x + x, coord.y + y);
                if (newCoord.IsIn(0, Width, 0, Height))
                    neighbors.Add(newCoord);
            }
        }

        return neighbors;
    }

    public override Vector3 GetRelativeSize()
    {
        return new Vector3(Width, Height, 0f);
    }
}

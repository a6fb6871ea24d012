/*
 * Turns a hex map's type, question and special matrices into NGUI sprite tiles under this object,
 * laid out on a flat-topped or pointy-topped hex grid, and then groups adjacent obstacles. Start
 * sizes the map's widget from one throwaway tile. BuildMap, subscribed through the base builder,
 * walks every cell: it keeps tiles whose type is unchanged, reuses or creates the GameObject of
 * the rest, and links walkable tiles to their walkable neighbours in both directions. Obstacles
 * are then grouped in two passes: random three-tile triangles first, then same-row segments of the
 * leftover obstacles, merged when they share a tile.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Random = UnityEngine.Random;

[AddComponentMenu("Scripts/Map/Hex Map Builder (NGUI)")]
public class HexMapBuilderNGUI : MapBuilder<HexMap>
{
    /// <summary>
    /// Prefab instantiated for each tile and for the measuring tile in Start; BuildMap reads a
    /// UISprite from it without a null check, and that sprite's size sets the grid spacing.
    /// </summary>
    public GameObject TilePrefab;
    /// <summary>
    /// Depth of the top row's tiles; each row further down adds DepthLayersPerLine, so with 10 and
    /// 3 the row y=2 draws at 16.
    /// </summary>
    public int StartingDepth = 10;
    /// <summary>
    /// Layers reserved per row; a tile's child sprite sits two layers above it (16 to 18), which
    /// stays below the next row's 19 only while this value is at least 3.
    /// </summary>
    public int DepthLayersPerLine = 3;

    /// <summary>
    /// Measures one throwaway tile, scales its size by GetRelativeSize so the map widget covers the
    /// whole grid, then discards it; maps without a UIWidget keep their current size.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        UIWidget mapUiWidget = SourceMap.GetComponent<UIWidget>();
        if (mapUiWidget == null)
        {
            return;
        }

        UISprite tempTile = NGUITools.AddChild(SourceMap.gameObject, TilePrefab).GetComponent<UISprite>();
        Vector2 mapSize = Vector2.Scale(tempTile.localSize, SourceMap.GetRelativeSize());
        // DestroyImmediate removes the measuring tile at once rather than at the end of the frame.
        DestroyImmediate(tempTile.gameObject);

        mapUiWidget.SetDimensions((int)mapSize.x, (int)mapSize.y);
    }

    /// <summary>
    /// Reconciles the scene with the current matrices, so it can run repeatedly during generation:
    /// unchanged tiles stay in place, changed ones are rebuilt on their existing GameObject, and
    /// cells set to NONE lose theirs. Nothing is built without both a prefab and a map.
    /// </summary>
    protected override void BuildMap()
    {
        if (TilePrefab == null || SourceMap == null)
        {
            return;
        }

        for (int x = 0; x < SourceMap.Width; x++)
        {
            for (int y = 0; y < SourceMap.Height; y++)
            {
                CasualUtilities.Index2D tileCoordinate = new CasualUtilities.Index2D(x, y);
                // Generate a tile
                if (SourceMap.Types[x, y] != TileType.NONE)
                {
                    // Types and Tiles return copies of the map's matrices, so every read here is a
                    // snapshot and each access allocates a new array.
                    MapTile tile = SourceMap.Tiles[x, y];
                    GameObject tileObj = null;
                    if (tile != null)
                    {
                        // The tile already exists, check if it requires replacing
                        if (tile.Type == SourceMap.Types[x, y])
                        {
                            // Same type as before: the tile keeps its object, component and
                            // neighbour links untouched.
                            continue;
                        }
                        tileObj = tile.gameObject;

                        // Tile needs changing, delete the current one
                        SourceMap.RemoveTile(tileCoordinate);
                        // Destroy here removes only the MapTile component; the GameObject is kept
                        // and receives a component of the new type further down.
                        Destroy(tile);
                        tile = null;
                    }
                    else
                    {
                        // Tile doesn't exist on the map, create it
                        tileObj = NGUITools.AddChild(SourceMap.gameObject, TilePrefab);
                    }

                    // Fetch the sprites
                    UISprite spriteRenderer = tileObj.GetComponent<UISprite>();

                    // Snap tile dimensions to pixel grid
                    // https://forum.unity.com/threads/pixel-perfect-ngui-texture-compression.227834/#post-1496754
                    int tileWidth = spriteRenderer.width;
                    // Pixel snapping keeps the designed width: the aspect lock is freed so
                    // MakePixelPerfect can apply the sprite's native size, then locking the aspect
                    // to width and restoring the width lets the height follow the sprite's
                    // proportions.
                    spriteRenderer.keepAspectRatio = UIWidget.AspectRatioSource.Free;
                    spriteRenderer.MakePixelPerfect();
                    spriteRenderer.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
                    spriteRenderer.width = tileWidth;
                    // The collider is resized to match the adjusted dimensions.
                    spriteRenderer.ResizeCollider();

                    // Determine sizing information
                    Vector3 tileSize = new Vector3(spriteRenderer.width, spriteRenderer.height, 0f);
                    // Full grid extent in pixels. The root position is then set to minus half this
                    // width and plus half this height, which is the top-left corner of a grid
                    // centred on this object, so rows grow downward with negative y.
                    Vector3 mapSize = Vector3.Scale(tileSize, SourceMap.GetRelativeSize());

                    // Calculate root position, around which everything will be positioned
                    Vector3 rootPosition = Vector3.zero - new Vector3(mapSize.x * 0.5f, -mapSize.y * 0.5f, 0f);

                    // Calculate additional offset
                    Vector3 relativeOffset = Vector3.zero;
                    // Offsets are in tile units until they are scaled by tileSize. Flat-topped:
                    // columns step 0.75 tile widths so the hexes interlock, and alternate columns
                    // drop half a tile height.
                    if (SourceMap.FlatTopped)
                    {
                        // EvenLayout drops the even columns and the other layout drops the odd
                        // ones; for x=2, y=1 the even layout gives (1.5, -1.5) and the odd layout
                        // gives (1.5, -1).
                        if (SourceMap.EvenLayout)
                        {
                            relativeOffset.x = x * 0.75f;
                            relativeOffset.y = (y + (((x % 2) != 0) ? 0f : 0.5f)) * -1f;
                        }
                        else
                        {
                            relativeOffset.x = x * 0.75f;
                            relativeOffset.y = (y + (((x % 2) != 0) ? 0.5f : 0f)) * -1f;
                        }
                    }
                    else
                    {
                        // Pointy-topped: rows step 0.75 tile heights and alternate rows shift half
                        // a tile width right; EvenLayout shifts even rows, so x=1, y=2 gives (1.5,
                        // -1.5) there and (1, -1.5) otherwise.
                        if (SourceMap.EvenLayout)
                        {
                            relativeOffset.x = x + (((y % 2) != 0) ? 0f : 0.5f);
                            relativeOffset.y = -y * 0.75f;
                        }
                        else
                        {
                            relativeOffset.x = x + (((y % 2) != 0) ? 0.5f : 0f);
                            relativeOffset.y = -y * 0.75f;
                        }
                    }

                    // Add pivot offset (assuming top and left-most pivot)
                    Vector2 pivotOffset = new Vector2(0f, -1f) + spriteRenderer.pivotOffset;
                    // For a sprite whose pivotOffset is (0, 1) the added term is zero, matching
                    // the top-left pivot the layout assumes; other pivots shift the tile by the
                    // pivot's position in tile units.
                    relativeOffset += new Vector3(pivotOffset.x, pivotOffset.y, 0f);

                    // Add changes of relative size to offset
                    relativeOffset = Vector3.Scale(tileSize, relativeOffset);

                    // Set transform
                    tileObj.transform.parent = transform;
                    // After scaling by tileSize the offsets are in pixels; parenting to this
                    // builder makes the position local to it, measured from the grid's top-left
                    // root.
                    tileObj.transform.localPosition = rootPosition + relativeOffset;

                    // Set depth
                    spriteRenderer.depth = StartingDepth + y * DepthLayersPerLine;

                    // Set component and sprite based on type
                    tileObj.name = tileCoordinate.ToString();
                    // Adds the component for the cell's type to the new or reused object and
                    // appends the type to its name; obstacles and specials also get an overlay
                    // child sprite. Types outside these cases leave tile null, so nothing is
                    // registered for them.
                    switch (SourceMap.Types[x, y])
                    {
                        case TileType.ENTRY:
                            tileObj.name += " Entry";
                            tile = tileObj.AddComponent<EntryMapTile>();
                            break;

                        case TileType.EXIT:
                            tileObj.name += " Exit";
                            ExitMapTile exitTile = tileObj.AddComponent<ExitMapTile>();
                            exitTile.SetQuestion(SourceMap.Questions[x, y]);
                            tile = exitTile;
                            break;

                        case TileType.QUESTION:
                            tileObj.name += " Question";
                            QuestionMapTile questionTile = tileObj.AddComponent<QuestionMapTile>();
                            questionTile.SetQuestion(SourceMap.Questions[x, y]);
                            tile = questionTile;
                            break;

                        case TileType.OBSTACLE:
                            tileObj.name += " Obstacle";
                            tile = tileObj.AddComponent<ObstacleMapTile>();
                            tile.SetChildObject(CreateChildObject(tileObj));
                            break;

                        case TileType.SPECIAL:
                            tileObj.name += " Special";
                            SpecialMapTile specialTile = tileObj.AddComponent<SpecialMapTile>();
                            specialTile.SetSpecialQuestion(SourceMap.Specials[x, y], SourceMap.Questions[x, y]);
                            tile = specialTile;
                            tile.SetChildObject(CreateChildObject(tileObj));
                            break;
                    }

                    // Set tile
                    if (tile != null)
                    {
                        // Registering cleans any tile still recorded at this cell and tells the
                        // new tile its map and coordinate.
                        SourceMap.AddTile(tileCoordinate, tile);

                        // Add neighbors connections
                        if (tile.Walkable)
                        {
                            // Links go both ways, so a tile built later links itself to neighbours
                            // built earlier, and kept tiles gain links from newly built
                            // neighbours.
                            WalkableMapTile walkableTile = tile as WalkableMapTile;
                            foreach (CasualUtilities.Index2D neighborCoord in SourceMap.GetNeighborsCoordinates(tileCoordinate))
                            {
                                WalkableMapTile walkableNeighbor = SourceMap.Tiles[neighborCoord.x, neighborCoord.y] as WalkableMapTile;
                                if (walkableNeighbor != null)
                                {
                                    walkableTile.AddRelation(walkableNeighbor);
                                    walkableNeighbor.AddRelation(walkableTile);
                                }
                            }
                        }
                    }
                }
                // Remove the tile if it exists
                else
                {
                    if (SourceMap.Tiles[x, y] != null)
                    {
                        // Cells whose type became NONE lose both the registration and the whole
                        // GameObject.
                        MapTile tile = SourceMap.RemoveTile(tileCoordinate);
                        if (tile != null)
                        {
                            Destroy(tile.gameObject);
                        }
                    }
                }
            }
        }

        // Obstacle grouping
        // 1st pass - Find proper groups
        ObstacleMapTile.ResetGroups();
        // First pass: each obstacle not yet grouped tries to form a triangle with two of its
        // ungrouped obstacle neighbours that also touch each other. Scan order, x outer and y
        // inner, decides which obstacle claims a triangle first.
        for (int x = 0; x < SourceMap.Width; x++)
        {
            for (int y = 0; y < SourceMap.Height; y++)
            {
                if (SourceMap.Types[x, y] != TileType.OBSTACLE)
                {
                    continue;
                }
                ObstacleMapTile currentTile = SourceMap.Tiles[x, y] as ObstacleMapTile;
                if (currentTile.IsInGroup)
                {
                    continue;
                }

                List<CasualUtilities.Index2D> freeNeighbors = new List<CasualUtilities.Index2D>();
                foreach (CasualUtilities.Index2D neighborCoord in SourceMap.GetNeighborsCoordinates(currentTile.Coords))
                {
                    if (SourceMap.Types[neighborCoord.x, neighborCoord.y] == TileType.OBSTACLE)
                    {
                        ObstacleMapTile neighborTile = SourceMap.Tiles[neighborCoord.x, neighborCoord.y] as ObstacleMapTile;
                        if (!neighborTile.IsInGroup)
                        {
                            freeNeighbors.Add(neighborCoord);
                        }
                    }
                }

                // Fewer than two free neighbours cannot form a triangle, so such an obstacle is
                // left for the second pass.
                if (freeNeighbors.Count >= 2)
                {
                    List<KeyValuePair<CasualUtilities.Index2D, CasualUtilities.Index2D>> possibilities = new List<KeyValuePair<CasualUtilities.Index2D, CasualUtilities.Index2D>>();

                    // toDrop shrinks as the loop advances, so each neighbour is paired only with
                    // those after it; with free neighbours A, B and C where A touches B and B
                    // touches C, the pairs are (A, B) and (B, C), each listed once.
                    List<CasualUtilities.Index2D> toDrop = new List<CasualUtilities.Index2D>(freeNeighbors);
                    foreach (CasualUtilities.Index2D freeCoord in freeNeighbors)
                    {
                        toDrop.Remove(freeCoord);
                        List<CasualUtilities.Index2D> singleNeighbor = SourceMap.GetNeighborsCoordinates(freeCoord).Intersect(toDrop).ToList();
                        foreach (CasualUtilities.Index2D neighborCoord in singleNeighbor)
                        {
                            possibilities.Add(new KeyValuePair<CasualUtilities.Index2D, CasualUtilities.Index2D>(freeCoord, neighborCoord));
                        }
                    }

                    if (possibilities.Count > 0)
                    {
                        // One touching pair is chosen at random, so the grouping can differ
                        // between builds of the same map.
                        KeyValuePair<CasualUtilities.Index2D, CasualUtilities.Index2D> selected = CasualUtilities.Randomizer.GetRandomElementFromCollection(possibilities);
                        List<ObstacleMapTile> newGroup = new List<ObstacleMapTile>(3);
                        newGroup.Add(currentTile);
                        newGroup.Add(SourceMap.Tiles[selected.Key.x, selected.Key.y] as ObstacleMapTile);
                        newGroup.Add(SourceMap.Tiles[selected.Value.x, selected.Value.y] as ObstacleMapTile);

                        // Determine which tile is the topmost in the group and put it at the end of the array
                        bool topLeft = selected.Key.y == currentTile.Coords.y && selected.Value.y < currentTile.Coords.y;
                        bool bottomLeft = selected.Value.y == currentTile.Coords.y && selected.Key.y < currentTile.Coords.y;
                        bool centerIn = selected.Value.y == selected.Key.y && ((currentTile.Coords.y < selected.Value.y));
                        // By y index, the triangle is TRIANGLE_TOP when a single tile lies in the
                        // upper row (smaller y) and two lie in the lower row, whichever of the
                        // three it is; two tiles above and one below gives TRIANGLE_DOWN.
                        bool mainAtTop = topLeft || bottomLeft || centerIn;

                        // Regroup tiles
                        ObstacleMapTile.Regroup(newGroup, mainAtTop ? ObstacleMapTile.GroupType.TRIANGLE_TOP : ObstacleMapTile.GroupType.TRIANGLE_DOWN);

                        // Sort group correctly
                        newGroup.Sort((ObstacleMapTile obs1, ObstacleMapTile obs2) =>
                        {
                            // Null entries, which the as-casts produce when a cell holds no
                            // ObstacleMapTile, sort first; the rest sort by ascending world y, so
                            // index 0 is the lowest tile on screen and the topmost comes last.
                            if (obs1 == null && obs2 == null)
                            {
                                return 0;
                            }
                            else if (obs1 == null)
                            {
                                return -1;
                            }
                            else if (obs2 == null)
                            {
                                return 1;
                            }

                            Vector3 obs1Pos = obs1.transform.position;
                            return obs1Pos.y.CompareTo(obs2.transform.position.y);
                        });

                        // Add a single child for the group
                        GameObject sharedChild = CreateChildObject(newGroup[0].gameObject);
                        foreach (ObstacleMapTile tile in newGroup)
                        {
                            tile.SetChildObject(sharedChild);
                        }
                    }
                }
            }
        }

        // 2nd pass - Fill remaining groups
        List<List<ObstacleMapTile>> allGroups = new List<List<ObstacleMapTile>>();
        // Second pass: each still-ungrouped obstacle collects its ungrouped obstacle neighbours in
        // the same row, plus itself. Nothing is marked as grouped here, so adjacent obstacles
        // produce overlapping candidate groups.
        for (int x = 0; x < SourceMap.Width; x++)
        {
            for (int y = 0; y < SourceMap.Height; y++)
            {
                if (SourceMap.Types[x, y] != TileType.OBSTACLE)
                {
                    continue;
                }
                ObstacleMapTile currentTile = SourceMap.Tiles[x, y] as ObstacleMapTile;
                if (currentTile.IsInGroup)
                {
                    continue;
                }

                List<ObstacleMapTile> currentGroup = new List<ObstacleMapTile>();
                foreach (CasualUtilities.Index2D neighborCoord in SourceMap.GetNeighborsCoordinates(currentTile.Coords))
                {
                    if (SourceMap.Types[neighborCoord.x, neighborCoord.y] == TileType.OBSTACLE)
                    {
                        ObstacleMapTile neighborTile = SourceMap.Tiles[neighborCoord.x, neighborCoord.y] as ObstacleMapTile;
                        if (!neighborTile.IsInGroup && neighborCoord.y == currentTile.Coords.y)
                        {
                            currentGroup.Add(neighborTile);
                        }
                    }
                }

                if (currentGroup.Count > 0)
                {
                    currentGroup.Add(currentTile);
                    allGroups.Add(currentGroup);
                }
            }
        }

        // Try to merge groups
        int baseIndex = 0;
        int seekerIndex = 1;
        // Whenever two groups share a tile, both are replaced by their union at the end of the
        // list, and the base is compared again starting from the next index. For a row A-B-C,
        // groups such as {B,A}, {A,C,B} and {B,C} first merge into {B,A,C} and then, with {B,C},
        // into one group.
        while (baseIndex < allGroups.Count - 1)
        {
            List<ObstacleMapTile> baseGroup = allGroups[baseIndex];
            List<ObstacleMapTile> seekerGroup = allGroups[seekerIndex];

            int intersectCount = baseGroup.Intersect(seekerGroup).Count();
            if (intersectCount > 0)
            {
                allGroups.RemoveAt(seekerIndex);
                allGroups.RemoveAt(baseIndex);
                allGroups.Add(baseGroup.Union(seekerGroup).ToList());
                seekerIndex = baseIndex + 1;
            }
            else
            {
                seekerIndex++;
                if (seekerIndex >= allGroups.Count)
                {
                    baseIndex++;
                    seekerIndex = baseIndex + 1;
                }
            }
        }

        // Regroup
        foreach (List<ObstacleMapTile> group in allGroups)
        {
            // Only groups of at least two tiles reach here, because a lone obstacle with no free
            // same-row neighbour was never added.
            ObstacleMapTile.Regroup(group, ObstacleMapTile.GroupType.LINE);
        }
    }

    /// <summary>
    /// Adds an empty UISprite child named after the tile, sharing its pivot and world position and
    /// drawing two depth layers above it; returns null when there is no tile or it has no UISprite.
    /// </summary>
    private GameObject CreateChildObject(GameObject tile)
    {
        if (tile == null)
        {
            return null;
        }

        UISprite tileUiWidget = tile.GetComponent<UISprite>();
        if (tileUiWidget == null)
        {
            return null;
        }

        UISprite childObject = NGUITools.AddChild<UISprite>(tile);
        if (childObject == null)
        {
            return null;
        }
        childObject.name = tile.name + "Child";
        childObject.pivot = tileUiWidget.pivot;
        childObject.depth = tileUiWidget.depth + 2;
        childObject.transform.position = tile.transform.position;
        return childObject.gameObject;
    }
}

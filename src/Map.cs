/*
 * Holds a grid's generated design as parallel matrices indexed [x, y]: tile types, question themes
 * and special effects, plus the MapTile objects built from them. Awake sizes the matrices from
 * Width and Height and tidies the par bounds. Generators fill cells through the Set methods,
 * builders register objects through AddTile and RemoveTile, and gameplay asks whether the exit is
 * reachable and for par, the step count from entry to exit. Subclasses supply the neighbourhood
 * and the relative size.
 */
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

public abstract class Map : MonoBehaviour
{
    /// <summary>
    /// All four matrices share the Width × Height taken when Awake ran.
    /// </summary>
    protected TileType[,] m_typesMatrix;
    protected QuestionTheme[,] m_questionsMatrix;
    protected SpecialEffect[,] m_specialsMatrix;
    protected MapTile[,] m_tilesMatrix;

    public int Width;
    public int Height;
    public int ObstaclesWanted;
    public bool ObstAsPercentage;
    public int SpecialsWanted;
    public bool SpecAsPercentage;
    public int minPar;
    public int maxPar;

    protected CasualUtilities.Index2D m_entryCoord;
    protected CasualUtilities.Index2D m_exitCoord;

    /// <summary>
    /// Each getter returns a shallow copy: writing into it leaves the map unchanged, while the
    /// MapTile objects in the Tiles copy are the map's own.
    /// </summary>
    public TileType[,] Types { get { return m_typesMatrix.Clone() as TileType[,]; } }
    public QuestionTheme[,] Questions { get { return m_questionsMatrix.Clone() as QuestionTheme[,]; } }
    public SpecialEffect[,] Specials { get { return m_specialsMatrix.Clone() as SpecialEffect[,]; } }
    public MapTile[,] Tiles { get { return m_tilesMatrix.Clone() as MapTile[,]; } }

    public int Count { get { return Width * Height; } }
    /// <summary>
    /// Obstacles are clamped so two cells remain for entry and exit; on a 5×4 map with 25 as a
    /// percentage, round(20 × 25 × 0.01) = 5, leaving 20 − 2 − 5 = 13 questions, and 10% specials
    /// then gives round(1.3) = 1.
    /// </summary>
    public int ObstacleCount { get { return Mathf.Clamp(ObstAsPercentage ? Mathf.RoundToInt(Count * ObstaclesWanted * 0.01f) : ObstaclesWanted, 0, Count - 2); } }
    public int QuestionCount { get { return Count - 2 - ObstacleCount; } }
    public int SpecialCount { get { return Mathf.Clamp(SpecAsPercentage ? Mathf.RoundToInt(QuestionCount * SpecialsWanted * 0.01f) : SpecialsWanted, 0, QuestionCount); } }
    public int Par { get; private set; }
    /// <summary>
    /// Par is -1 when the exit is unreachable, so such maps are invalid, like those whose par falls
    /// outside the bounds.
    /// </summary>
    public virtual bool Valid { get { return Par > 0 && Par >= minPar && Par <= maxPar; } }

    /// <summary>
    /// Entry and Exit are null when the recorded cell holds no tile of that type.
    /// </summary>
    public EntryMapTile Entry { get { return m_tilesMatrix[m_entryCoord.x, m_entryCoord.y] as EntryMapTile; } }
    public ExitMapTile Exit { get { return m_tilesMatrix[m_exitCoord.x, m_exitCoord.y] as ExitMapTile; } }
    public MapRenderer mapRenderer { get; protected set; }

    /// <summary>
    /// Orders the par bounds, keeps minPar below the cell count and raises maxPar to at least Width
    /// − 1; on a 6×4 map, bounds of 3 and 2 become 2 and 5.
    /// </summary>
    protected virtual void Awake()
    {
        if (minPar > maxPar)
        {
            int temp = minPar;
            minPar = maxPar;
            maxPar = temp;
        }

        if (minPar >= Count)
        {
            minPar = Count - 1;
        }
        if (maxPar < Width - 1)
        {
            maxPar = Width - 1;
        }

        m_typesMatrix = new TileType[Width, Height];
        m_questionsMatrix = new QuestionTheme[Width, Height];
        m_specialsMatrix = new SpecialEffect[Width, Height];
        m_tilesMatrix = new MapTile[Width, Height];
    }

    protected virtual void Start()
    {
        mapRenderer = GetComponent<MapRenderer>();
    }

    /// <summary>
    /// Resets every cell to NONE and destroys built tile objects immediately rather than at the end
    /// of the frame.
    /// </summary>
    public void Clear()
    {
        for (int x = 0; x < Width; x++)
        {
            for (int y = 0; y < Height; y++)
            {
                m_typesMatrix[x, y] = TileType.NONE;
                m_questionsMatrix[x, y] = QuestionTheme.NONE;
                m_specialsMatrix[x, y] = SpecialEffect.NONE;
                if (m_tilesMatrix[x, y] != null)
                {
                    DestroyImmediate(m_tilesMatrix[x, y].gameObject);
                    m_tilesMatrix[x, y] = null;
                }
            }
        }
    }

    /// <summary>
    /// Marks the entry and exit cells and remembers both coordinates; the exit also carries the
    /// given question theme.
    /// </summary>
    public void SetPath(CasualUtilities.Index2D entryCoord, CasualUtilities.Index2D exitCoord, QuestionTheme theme)
    {
        m_typesMatrix[entryCoord.x, entryCoord.y] = TileType.ENTRY;
        m_typesMatrix[exitCoord.x, exitCoord.y] = TileType.EXIT;
        m_questionsMatrix[exitCoord.x, exitCoord.y] = theme;

        m_entryCoord = entryCoord;
        m_exitCoord = exitCoord;
    }

    public void SetEmpty(CasualUtilities.Index2D coord)
    {
        m_typesMatrix[coord.x, coord.y] = TileType.NONE;
    }

    public void SetObstacle(CasualUtilities.Index2D coord)
    {
        m_typesMatrix[coord.x, coord.y] = TileType.OBSTACLE;
    }

    public void SetQuestion(CasualUtilities.Index2D coord, QuestionTheme theme)
    {
        m_typesMatrix[coord.x, coord.y] = TileType.QUESTION;
        m_questionsMatrix[coord.x, coord.y] = theme;
    }

    /// <summary>
    /// Only a cell currently holding a question can become special, and it keeps its theme; other
    /// cells are left untouched.
    /// </summary>
    public void SetSpecial(CasualUtilities.Index2D coord, SpecialEffect effect)
    {
        if (m_typesMatrix[coord.x, coord.y] == TileType.QUESTION)
        {
            m_typesMatrix[coord.x, coord.y] = TileType.SPECIAL;
            m_specialsMatrix[coord.x, coord.y] = effect;
        }
    }

    public void AddTile(CasualUtilities.Index2D coord, MapTile tile)
    {
        if (m_tilesMatrix[coord.x, coord.y] != null)
        {
            m_tilesMatrix[coord.x, coord.y].Clean();
        }
        m_tilesMatrix[coord.x, coord.y] = tile;
        tile.RegisterInMap(this, coord);
    }

    /// <summary>
    /// Returns the tile that was registered, after cleaning it, or null if the cell was empty; its
    /// GameObject is not destroyed here. includeType also wipes the cell's design data.
    /// </summary>
    public MapTile RemoveTile(CasualUtilities.Index2D coord, bool includeType = false)
    {
        if (m_tilesMatrix[coord.x, coord.y] != null)
        {
            m_tilesMatrix[coord.x, coord.y].Clean();
        }
        MapTile tile = m_tilesMatrix[coord.x, coord.y];
        m_tilesMatrix[coord.x, coord.y] = null;
        if (includeType)
        {
            m_typesMatrix[coord.x, coord.y] = TileType.NONE;
            m_questionsMatrix[coord.x, coord.y] = QuestionTheme.NONE;
            m_specialsMatrix[coord.x, coord.y] = SpecialEffect.NONE;
        }
        return tile;
    }

    /// <summary>
    /// Breadth-first search from startTile over DirectNeighbors that reports whether the exit is
    /// reached and has not failed. Only reachable question tiles are queued, and scored ones only
    /// when scoredAsWalkable is set; capping the processed tiles at the cell count bounds the loop.
    /// </summary>
    public bool PathToExitExists(WalkableMapTile startTile, bool scoredAsWalkable = false)
    {
        if (startTile == null)
        {
            return false;
        }

        List<WalkableMapTile> tilesToProcess = new List<WalkableMapTile>();
        List<WalkableMapTile> processedTiles = new List<WalkableMapTile>();

        tilesToProcess.Add(startTile);

        while (tilesToProcess.Count > 0 && processedTiles.Count < Count)
        {
            WalkableMapTile currentTile = tilesToProcess[0];
            if (currentTile == m_tilesMatrix[m_exitCoord.x, m_exitCoord.y])
            {
                ExitMapTile exitTile = m_tilesMatrix[m_exitCoord.x, m_exitCoord.y] as ExitMapTile;
                return !exitTile.Failed;
            }
            tilesToProcess.Remove(currentTile);

            processedTiles.Add(currentTile);
            foreach (WalkableMapTile tile in currentTile.DirectNeighbors)
            {
                if (!processedTiles.Contains(tile) && !tilesToProcess.Contains(tile))
                {
                    QuestionMapTile qTile = tile as QuestionMapTile;
                    bool validTile = qTile != null && (scoredAsWalkable || !qTile.Scored);
                    if (validTile && qTile.Reachable)
                    {
                        tilesToProcess.Add(tile);
                    }
                }
            }
        }

        return false;
    }

    public void RenewAllFailed()
    {
        for (int x = 0; x < Width; x++)
        {
            for (int y = 0; y < Height; y++)
            {
                QuestionMapTile qTile = m_tilesMatrix[x, y] as QuestionMapTile;
                if (qTile != null && qTile.Failed)
                {
                    qTile.RenewQuestion();
                }
            }
        }
    }

    /// <summary>
    /// Dijkstra with unit step costs over all non-obstacle cells, using GetNeighborsCoordinates.
    /// Returns the steps from entry to exit, or -1 when either lies outside the grid or the exit
    /// cannot be reached. Each round removes the unvisited cell with the smallest distance, and
    /// ties go to the last one scanned.
    /// </summary>
    public int CalculateShortestPathLength()
    {
        if (!m_entryCoord.IsIn(0, Width, 0, Height) || !m_exitCoord.IsIn(0, Width, 0, Height))
        {
            return -1;
        }

        int[,] distances = new int[Width, Height];
        List<CasualUtilities.Index2D> usableTiles = new List<CasualUtilities.Index2D>();

        for (int x = 0; x < Width; x++)
        {
            for (int y = 0; y < Height; y++)
            {
                if (m_typesMatrix[x, y] != TileType.OBSTACLE)
                {
                    usableTiles.Add(new CasualUtilities.Index2D(x, y));
                }
                distances[x, y] = int.MaxValue;
            }
        }

        distances[m_entryCoord.x, m_entryCoord.y] = 0;
        for (int i = 0; i < Count - 1; i++)
        {
            CasualUtilities.Index2D minDistCoord = m_entryCoord;
            int minDistance = int.MaxValue;
            foreach (CasualUtilities.Index2D coord in usableTiles)
            {
                if (distances[coord.x, coord.y] <= minDistance)
                {
                    minDistance = distances[coord.x, coord.y];
                    minDistCoord = coord;
                }
            }

            usableTiles.Remove(minDistCoord);
            if (minDistCoord == m_exitCoord)
            {
                break;
            }

            // Cells still at int.MaxValue are unreachable; skipping them also keeps minDistance +
            // 1 from overflowing.
            if (minDistance != int.MaxValue)
            {
                List<CasualUtilities.Index2D> neighbors = GetNeighborsCoordinates(minDistCoord);
                foreach (CasualUtilities.Index2D coord in neighbors)
                {
                    if (usableTiles.Contains(coord))
                    {
                        if (minDistance + 1 < distances[coord.x, coord.y])
                        {
                            distances[coord.x, coord.y] = minDistance + 1;
                        }
                    }
                }
            }
        }

        return distances[m_exitCoord.x, m_exitCoord.y] != int.MaxValue ? distances[m_exitCoord.x, m_exitCoord.y] : -1;
    }

    public void DeterminePar()
    {
        Par = CalculateShortestPathLength();
    }

    public abstract List<CasualUtilities.Index2D> GetNeighborsCoordinates(CasualUtilities.Index2D coord);

    public abstract Vector3 GetRelativeSize();
}

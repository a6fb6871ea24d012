/*
 * Moves the player's avatar between walkable tiles and keeps its render depth above the tile it is
 * on or heading to. MoveTo chooses either a single step or a two-stop path through a shared
 * neighbour. StartMovement and StartMovingAlongPath tween the position and chain to EndMovement or
 * ContinueMovement through one-shot tween callbacks; without a TweenPosition they call those
 * methods directly. m_destination and m_path together mean "a move is in progress". CurrentTile
 * changes only at the end of a move, when the tile callbacks and the static start and complete
 * events fire.
 */
using UnityEngine;
using System.Collections.Generic;
using TELVOVIO.Engine;
using CasualUtilities;

public class PlayerAvatar : MonoBehaviour
{
    /// <summary>
    /// For a path move, "to" is the final tile, not the stopover.
    /// </summary>
    public delegate void PlayerEventHandler(WalkableMapTile from, WalkableMapTile to);

    /// <summary>
    /// These events are static, so every avatar shares the same subscribers until ResetEvents
    /// clears them.
    /// </summary>
    public static event PlayerEventHandler OnPlayerMoveStart;
    public static event PlayerEventHandler OnPlayerMoveComplete;

    /// <summary>
    /// Set only by PlaceOnTile, so during a move it still points at the tile being left until
    /// EndMovement runs.
    /// </summary>
    public WalkableMapTile CurrentTile { get; private set; }

    private UITexture m_playerTexture;

    /// <summary>
    /// Non-null from the start of a move until EndMovement clears it.
    /// </summary>
    private WalkableMapTile m_destination;
    private List<WalkableMapTile> m_path = new List<WalkableMapTile>();
    private int m_movementRange = 1;

    public bool Stuck 
    { 
        // Asks the current map whether a path to the exit exists from the avatar's current tile.
        get { return !GameManager.Instance.CurrentMap.PathToExitExists(CurrentTile, false); }
    }

    public int MovementRange
    { 
        get { return m_movementRange; }
        set { 
            // Clamped to at least 1; for example, setting 0 or -2 stores 1.
            int newRange = Mathf.Max(1, value);
            // Example: going from 1 to 3 gives +2 and reveals neighbours up to range 3. Going from
            // 3 to 2 gives -1 and hides using the old range 3, which is why the field is assigned
            // only after this block.
            int deltaRange = newRange - m_movementRange;

            // Handle some reveal/hide exploration
            if(!Moving)
            {
                if(deltaRange > 0)
                    CurrentTile.RevealNeighbors(null, newRange);
                else if(deltaRange < 0)
                    CurrentTile.HideNeighbors(CurrentTile.DirectNeighbors, m_movementRange);
            }
            
            m_movementRange = newRange;
        }
    }

    #region Handling the events
    public static void RaisePlayerEvent(PlayerEventHandler p_handler, WalkableMapTile from, WalkableMapTile to)
    {
        // An event with no subscribers is null, so invoking it without this check would throw.
        if(p_handler != null)
            p_handler(from, to);
    }

    public static void ResetEvents()
    {
        OnPlayerMoveStart = null;
        OnPlayerMoveComplete = null;
    }
    #endregion

    /// <summary>
    /// A path move sets both fields; a single step sets only m_destination.
    /// </summary>
    private bool Moving { get { return m_destination != null || m_path.Count > 0; } }

    void Start()
    {
        // If there is no UITexture, PlaceOnTileLayer never changes depth.
        m_playerTexture = GetComponent<UITexture>();
        if (m_playerTexture == null)
        { }
    }

    void Update()
    {
        if (Moving && collider && m_destination.collider)
        {
        // Once the avatar's bounds touch the destination's bounds mid-tween, depth is raised again
        // in case the destination tile's sprite layer has changed since the move began; with
        // checkDepth it is never lowered.
        if (collider.bounds.Intersects(m_destination.collider.bounds))
            {
            PlaceOnTileLayer(m_destination, true);
            }
        }
    }

    public void EnterGame(EntryMapTile entry)
    {
        m_destination = null;
        PlaceOnTile(entry);
        // Assigned to the field rather than the property, so re-entering does not trigger the
        // setter's reveal or hide around the entry tile.
        m_movementRange = 1;
        // A null origin tells the entry tile the player arrived from nowhere.
        CurrentTile.OnPlayerMovedIn(this, null);
        CasualUtilities.NGUITweenerUtilities.RestartTween(GetComponent<TweenAlpha>());
    }

    public void LeaveGame()
    {
        TweenAlpha alphaTween = GetComponent<TweenAlpha>();
        if (alphaTween != null)
        {
            // Rewinds the alpha tween, then plays it backwards.
            alphaTween.ResetToBeginning();
            alphaTween.PlayReverse();
        }
    }

    /// <summary>
    /// A neighbour is one step. Otherwise the avatar goes through a random shared neighbour. With
    /// no shared neighbour, it moves straight there anyway.
    /// </summary>
    public void MoveTo(WalkableMapTile destination)
    {
        // No range check is made here; a tile farther than two steps with no shared neighbour is
        // still reached in one direct tween.
        List<WalkableMapTile> neighbors = CurrentTile.DirectNeighbors;
        if(neighbors.Contains(destination))
        {
            StartMovement(destination);
        }
        else
        {
            List<WalkableMapTile> commonNeighbors = CurrentTile.GetCommonNeighbors(destination);
            if(commonNeighbors.Count > 0)
            {
                // With two shared neighbours, either may be the stopover, so repeated identical
                // moves can take different routes.
                WalkableMapTile stopover = CasualUtilities.Randomizer.GetRandomElementFromCollection(commonNeighbors);
                List<WalkableMapTile> path = new List<WalkableMapTile>();
                path.Add(stopover);
                path.Add(destination);
                StartMovingAlongPath(path);
            }
            else
            {
                StartMovement(destination);
            }
        }      
    }

    /// <summary>
    /// The order matters. The old tile is told first, then m_destination is set so Moving becomes
    /// true. The start event fires while CurrentTile is still the origin.
    /// </summary>
    private void StartMovement(WalkableMapTile destination)
    {
        // Notify end of current tile
        CurrentTile.OnPlayerMovedOut(this, destination);
        m_destination = destination;

        PlaceOnTileLayer(destination, true);

        // Raise any pending events
        RaisePlayerEvent(OnPlayerMoveStart, CurrentTile, m_destination);

        TweenPosition posTween = GetComponent<TweenPosition>();
        if (posTween != null)
        {
            posTween.from = CurrentTile.transform.localPosition;
            posTween.to = destination.transform.localPosition;

            // Set up callback on tween finished
            var finishDelegate = new EventDelegate(this, "EndMovement");
            // Parameter slot 0 carries the destination into EndMovement's newTile argument.
            finishDelegate.parameters.SetValue( new EventDelegate.Parameter(destination, string.Empty), 0 );
            EventDelegate.Add(posTween.onFinished, finishDelegate, oneShot: true);

            CasualUtilities.NGUITweenerUtilities.RestartTween(posTween);
        }
        else
        {
            EndMovement(destination);
        }
    }

    private void EndMovement(WalkableMapTile newTile)
    {
        // Captured before PlaceOnTile overwrites CurrentTile, so the tile callback and the
        // complete event receive the real origin.
        WalkableMapTile oldTile = CurrentTile;

        PlaceOnTile(newTile);
        CurrentTile.OnPlayerMovedIn(this, oldTile);

        // Raise any pending events
        RaisePlayerEvent(OnPlayerMoveComplete, oldTile, CurrentTile);

        // Clearing both fields ends Moving, so later MovementRange changes reveal or hide again.
        m_destination = null;
        m_path.Clear();
    }

    // Use to handle cases where player is entering a tile with no direct connection to the source tile,
    // this will execute successive movements to the neighbors tiles of the current one until it reaches
    // the destination tile, but does not call any OnPlayer matching feedback methods until it reaches
    // the end of the path, at which point it will call all methods as if it had done one big movement in one step.
    private void StartMovingAlongPath(List<WalkableMapTile> path)
    {
        // The old list is cleared and then replaced by the caller's list, which ContinueMovement
        // shrinks in place.
        m_path.Clear();
        m_path = path;
        // The last path entry is the real destination. The moved-out notification and the start
        // event use it, not the stopover.
        m_destination = path[path.Count - 1];
        CurrentTile.OnPlayerMovedOut(this, m_destination);

        // Find first tile of the path, move the avatar to it and proceed from there
        WalkableMapTile first = path[0];

        PlaceOnTileLayer(first, true);

        // Raise any pending events
        RaisePlayerEvent(OnPlayerMoveStart, CurrentTile, m_destination);

        TweenPosition posTween = GetComponent<TweenPosition>();
        if (posTween != null)
        {
            // CurrentTile has not changed yet, so the tween starts at the origin tile.
            posTween.from = CurrentTile.transform.localPosition;
            posTween.to = first.transform.localPosition;

            // Set up callback on tween finished
            var continueDelegate = new EventDelegate(this, "ContinueMovement");
            continueDelegate.parameters.SetValue( new EventDelegate.Parameter(first, string.Empty), 0 );
            EventDelegate.Add(posTween.onFinished, continueDelegate, oneShot: true);

            CasualUtilities.NGUITweenerUtilities.RestartTween(posTween);
        }
        else
        {
            ContinueMovement(first);
        }
    }

    /// <summary>
    /// Example for the path [S, D]: reaching S removes it, leaving [D], and tweens to D. Reaching D
    /// empties the list, and EndMovement(D) fires the arrival callbacks once. Intermediate stops
    /// trigger no tile notifications.
    /// </summary>
    private void ContinueMovement(WalkableMapTile currentStop)
    {
        // List.Remove drops only the first matching entry.
        m_path.Remove(currentStop);

        if (m_path.Count <= 0)
        {
            // EndMovement also clears m_path and m_destination.
            EndMovement(currentStop);
            return;
        }

        WalkableMapTile nextTile = m_path[0];
        PlaceOnTileLayer(nextTile, true);
        TweenPosition posTween = GetComponent<TweenPosition>();
        if (posTween != null)
        {
            posTween.from = currentStop.transform.localPosition;
            posTween.to = nextTile.transform.localPosition;
            var continueDelegate = new EventDelegate(this, "ContinueMovement");

            continueDelegate.parameters.SetValue( new EventDelegate.Parameter(nextTile, string.Empty), 0 );
            EventDelegate.Add(posTween.onFinished, continueDelegate, oneShot: true);

            CasualUtilities.NGUITweenerUtilities.RestartTween(posTween);
        }
        else
        {
            // Without a tween, the stops are walked recursively within this same call.
            ContinueMovement(nextTile);
        }
    }

    public WalkableMapTile[] GetTilesInRange()
    {
        // Before EnterGame places the avatar, nothing is in range.
        if (CurrentTile == null)
        { return new WalkableMapTile[0]; }

        return CurrentTile.GetNeighborsInRange(m_movementRange).ToArray();
    }

    private void PlaceOnTile(WalkableMapTile tile)
    {
        // A null tile leaves the position, depth and CurrentTile unchanged.
        if (tile == null)
            return;

        transform.localPosition = tile.transform.localPosition;

        PlaceOnTileLayer(tile);
        CurrentTile = tile;
    }

    private void PlaceOnTileLayer(WalkableMapTile tile, bool checkDepth = false)
    {
        UISprite tileSprite = tile.GetComponent<UISprite>();

        if (m_playerTexture != null && tileSprite != null)
        {
            // Example: avatar depth 5. On a tile at depth 2, checkDepth gives Max(5, 3) = 5 and no
            // check gives 3. On a tile at depth 7, both give 8.
            m_playerTexture.depth = (checkDepth) ? Mathf.Max(m_playerTexture.depth, tileSprite.depth + 1) : tileSprite.depth + 1;
        }
    }
}

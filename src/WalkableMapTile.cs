/*
 * Base for tiles the player can walk on, with a two-phase state. Moves and reveals only write
 * NextState; OnRendered commits it to State and locks every tile that is not ACTIVE. Tiles link to
 * walkable neighbors through a relation list. Moving in reveals neighbors within the player's
 * movement range and moving out hides them, skipping tiles both positions share. Range queries
 * walk the links recursively, and InitFromCopy lets a replacement component take over state and
 * links.
 */
using UnityEngine;
using TELVOVIO.Engine;
using System.Linq;
using System.Collections.Generic;

public abstract class WalkableMapTile : MapTile
{
    protected TileState m_state;
    protected TileState m_nextState;

    protected List<WalkableMapTile> m_relations;

    public virtual TileState State
    {
        get { return m_state; }
        protected set
        {
            if (m_state == value)
                return;

            m_state = value;
        }
    }

    public virtual TileState NextState
    {
        get { return m_nextState; }
        protected set
        {
            // Once a change is pending, further writes are ignored until OnRendered commits it, so
            // the first NextState set before a render wins; InitFromCopy writes the fields
            // directly to bypass this.
            if (m_state != m_nextState)
                return;

            if (m_state == value)
                return;

            m_nextState = value;
        }
    }

    public virtual bool StateChanged
    {
        get { return (m_state != m_nextState); }
    }

    public bool StateChangingFromTo(TileState from, TileState to)
    {
        return (State == from && NextState == to);
    }

    public override bool Locked
    {
        get { return base.Locked; }
        protected set
        {
            Collider collider = GetComponent<Collider>();
            if (collider!=null)
                collider.enabled = (!value);
            base.Locked = value;
        }
    }

    public virtual bool Reachable
    {
        get { return (GameManager.Instance.Player.CurrentTile != this); }
    }

    public override bool Walkable { get { return true; } }

    // Flag to know which tiles to render and/or update
    public override bool ShouldRender { get { return (m_dirty || StateChanged); } }

    /// <summary>
    /// Getter for List<Tile> DirectNeighbors.
    /// </summary>
    public List<WalkableMapTile> DirectNeighbors
    {
        get { return (new List<WalkableMapTile>(m_relations)); }
    }


    protected override void Awake()
    {
        base.Awake();
        m_relations = new List<WalkableMapTile>();
    }


    public void AddRelation(WalkableMapTile neighbor)
    {
        if (neighbor == null)
            return;

        // Non-walkable tiles and duplicates are never linked, and a link goes one way only, so
        // each direction must be added separately.
        if (!neighbor.Walkable)
            return;

        if (m_relations.Contains(neighbor))
            return;

        m_relations.Add(neighbor);
    }

    public void RemoveRelation(WalkableMapTile neighbor)
    {
        if (neighbor == null)
            return;

        if (!m_relations.Contains(neighbor))
            return;

        m_relations.Remove(neighbor);
    }

    public override string ToString()
    {
        return string.Format("{0} Tile", Type);
    }

    public virtual void OnPlayerMovedIn(PlayerAvatar player, WalkableMapTile from)
    {
        Locked = false;
        NextState = TileState.CURRENT;
        // Tiles in range of both the previous tile and this one are excluded, so their state is
        // left alone; with no previous tile the list is empty and every neighbor in range is
        // revealed.
        RevealNeighbors(GetCommonNeighbors(from, player.MovementRange), player.MovementRange);
        SetDirty();
    }

    public virtual void OnPlayerMovedOut(PlayerAvatar player, WalkableMapTile to)
    {
        Locked = true;
        NextState = TileState.ACTIVE;
        // Tiles still in range of the destination are excluded so they stay ACTIVE.
        HideNeighbors(GetCommonNeighbors(to, player.MovementRange), player.MovementRange);
        SetDirty();
    }

    public void RevealNeighbors(List<WalkableMapTile> exclude = null, int range = 1)
    {
        int neighborCount = 0;
        foreach (WalkableMapTile neighbor in m_relations)
        {
            // Exclusion only skips the state change; the recursion below still runs through
            // excluded neighbors.
            bool isExcluded = (exclude != null && exclude.Count > 0 && exclude.Contains(neighbor));
            if (!isExcluded && neighbor.State != TileState.ACTIVE)
            {
                neighbor.NextState = TileState.ACTIVE;
                // OrderFlag numbers this call's revealed neighbors from 0 in relation order, and
                // each nested call starts again at 0.
                neighbor.OrderFlag = neighborCount;
                neighborCount++;
            }

            if(range > 1)
            {
                List<WalkableMapTile> newExclude = (exclude==null) ? new List<WalkableMapTile>() : new List<WalkableMapTile>(exclude);
                // Each level adds itself to a fresh copy of the list. Example with range 2: A
                // reveals B, then B.RevealNeighbors([A], 1) reveals B's other neighbors but skips
                // A.
                newExclude.Add(this);
                neighbor.RevealNeighbors(newExclude, range - 1);
            }
        }
    }

    public void HideNeighbors(List<WalkableMapTile> exclude = null, int range = 1)
    {
        foreach (WalkableMapTile neighbor in m_relations)
        {
            bool isExcluded = (exclude != null && exclude.Count > 0 && exclude.Contains(neighbor));
            if (!isExcluded && neighbor.State == TileState.ACTIVE)
            {
                neighbor.NextState = TileState.OUTOFREACH;
                neighbor.Locked = true;
            }

            if (range > 1)
            {
                List<WalkableMapTile> newExclude = (exclude == null) ? new List<WalkableMapTile>() : new List<WalkableMapTile>(exclude);
                newExclude.Add(this);
                neighbor.HideNeighbors(newExclude, range - 1);
            }
        }
    }

    public override void OnRendered()
    {
        base.OnRendered();
        State = NextState;
        // Only ACTIVE tiles end up unlocked, so a CURRENT tile unlocked in OnPlayerMovedIn is
        // locked again here.
        Locked = (State != TileState.ACTIVE);
    }

    public override void Clean()
    {
        foreach (WalkableMapTile neighbor in m_relations)
        {
            // Drops this tile from each neighbor's list before clearing its own, so links both
            // ways are gone for every tile this one lists.
            neighbor.RemoveRelation(this);
        }
        m_relations.Clear();
    }

    public void SetVisible()
    {
        // Only hidden tiles become visible; tiles already shown keep their state.
        if (State == TileState.HIDDEN)
        {
            NextState = TileState.OUTOFREACH;
            SetDirty();
        }
    }


    /// <summary>
    /// Gets all the Neighbors in range from this tile.
    /// </summary>
    /// <param name="range">Range of the neighbors</param>
    /// <returns>List of neighbor Tiles.</returns>
    public List<WalkableMapTile> GetNeighborsInRange(int range=1)
    {
        if (range <= 1)
            return m_relations.ToList();

        List<WalkableMapTile> inRange = new List<WalkableMapTile>();

        foreach (WalkableMapTile tile in DirectNeighbors)
        {
            inRange.AddRange(tile.GetNeighborsInRange(range - 1));
        }

        inRange.AddRange(DirectNeighbors);
        // The result can include this tile: with range 2, A's neighbor B lists A again, and
        // Distinct removes the repeats.
        return inRange.Distinct().ToList();
    }

    /// <summary>
    /// Gets all the intersections of the tile's neighborhoods.
    /// </summary>
    /// <param name="otherTile">The other Tile to evaluate the neighborhood.</param>
    /// <param name="firstRange">Range from this Tile.</param>
    /// <param name="secondRange">Range from the other Tile.</param>
    /// <returns>List of intersected neighbor Tiles.</returns>
    public List<WalkableMapTile> GetCommonNeighbors(WalkableMapTile otherTile, int firstRange = 1, int secondRange = -1)
    {
        if (otherTile == null || otherTile == this)
            return new List<WalkableMapTile>();

        firstRange = Mathf.Max(1, firstRange);
        // Example: a firstRange of 0 becomes 1, and a secondRange of -1 then takes that 1.
        secondRange = (secondRange > 0) ? secondRange : firstRange;

        List<WalkableMapTile> firstNeighbors = this.GetNeighborsInRange(firstRange);
        // Each tile counts as part of its own neighborhood, so either tile can appear in the
        // result.
        firstNeighbors.Add(this);

        List<WalkableMapTile> secondNeighbors = otherTile.GetNeighborsInRange(secondRange);
        secondNeighbors.Add(otherTile);

        return firstNeighbors.Intersect(secondNeighbors).ToList();
    }

    /// <summary>
    /// Init the properties of this walkable tile with another walkable tile.
    /// Used in inheritance.
    /// </summary>
    /// <param name="other">Other WalkableMapTile.</param>
    public new void InitFromCopy(WalkableMapTile other)
    {
        if (other == null) //nothing to do
            return;

        m_state = other.m_state;
        m_nextState = other.m_nextState;

        // Goes through the Locked setter so the Collider matches the copied flag.
        Locked = other.Locked;

        m_relations = new List<WalkableMapTile>(other.m_relations);
        foreach (WalkableMapTile relation in m_relations)
        {
            // The copy gets its own list and adds itself to each neighbor, so links to it run both
            // ways.
            relation.AddRelation(this);
        }

        base.InitFromCopy(other);
    }
}

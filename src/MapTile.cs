using CasualUtilities;
using UnityEngine;
using System;

/// <summary>
/// Base for every board tile. Tiles start locked and dirty, so each is drawn once before it can
/// react to clicks.
/// </summary>
public abstract class MapTile : MonoBehaviour
{
    /// <summary>
    /// Shared by all tiles; click handlers return early while it is set, so only one tile action
    /// runs at a time.
    /// </summary>
    public static Mutex MasterLock = new Mutex();

    public abstract TileType Type { get; }

    public abstract bool Walkable { get; }

    public virtual bool Locked { get; protected set; }

    /// <summary>
    /// Getter for GameObject child.
    /// </summary>
    public GameObject ChildObject { get; private set; }

    /// <summary>
    /// Getter for Index2D TileCoordinates.
    /// </summary>
    public Index2D Coords { get; protected set; }

    /// <summary>
    /// Getter for Map ParentMap.
    /// </summary>
    public Map ParentMap { get; protected set; }

    // Flag to know which tiles to render and/or update
    public virtual bool ShouldRender { get { return m_dirty; } }

    // Flag to know which tiles can play animations
    public bool Animating { get { return GetComponent<UITweener>() != null; } }

    // Order Flag to sort the rendering order of the tiles
    public int OrderFlag;

    protected bool m_dirty;


    protected virtual void Awake()
    {
        Locked = true;
        SetDirty();
    }

    public abstract void OnClick();

    public override string ToString()
    {
        return string.Format("{0} {1}", Coords, Type.ToString().CapitalizeFirstLetter());
    }

    public virtual void Clean()
    {
        return;
    }

    /// <summary>
    /// Setter for GameObject child.
    /// </summary>
    /// <param name="child">GameObject child.</param>
    public virtual void SetChildObject(GameObject child)
    {
        // Passing null also clears the current child, so SetChildObject(null) works as a removal.
        if (ChildObject != null || child == null)
        {
            RemoveChildObject(true);
        }
        ChildObject = child;
    }

    public virtual void RemoveChildObject(bool immediate = false)
    {
        if (ChildObject == null)
            return;

        // Without a renderer the child is destroyed at once; otherwise the renderer removes it.
        if (!immediate && ParentMap != null && ParentMap.mapRenderer != null)
            ParentMap.mapRenderer.RemoveChildObject(this);
        else
            Destroy(ChildObject);

        ChildObject = null;
    }


    public void SetDirty()
    {
        m_dirty = true;
    }

    public virtual void OnRendered()
    {
        m_dirty = false;
    }

    public void RegisterInMap(Map map, Index2D coordinates)
    {
        ParentMap = map;
        Coords = coordinates;
    }


    /// <summary>
    /// Init the properties of this tile with another tile.
    /// Used in inheritance.
    /// </summary>
    /// <param name="other">Other MapTile.</param>
    public void InitFromCopy(MapTile other)
    {
        if (other == null) //nothing to do
            return;

        // Registers this tile at the other tile's coordinates, which replaces the other tile in
        // the map. Needs other.ParentMap to be set.
        other.ParentMap.AddTile(other.Coords, this);

        // Takes over the child object instead of creating a new one.
        ChildObject = other.ChildObject;
        Locked = other.Locked;
        m_dirty = other.m_dirty;
    }
}

/*
 * Entry tile the player cannot walk back onto: it always reports itself unreachable and unchanged,
 * and ignores clicks.
 */
using UnityEngine;

public class EntryMapTile : WalkableMapTile 
{
    public override TileType Type { get { return TileType.ENTRY; } }

    // Can never again access entry tile
    public override bool Reachable { get { return false; } }
    public override bool StateChanged { get { return false; } }

    protected override void Awake() 
    {
        base.Awake();
    }

    public override void OnClick()
    {
        // Don't
    }
}

/*
 * Makes every walkable map tile of type QUESTION or SPECIAL visible as soon as the booster is
 * activated. It never calls End, so the booster stays activated afterwards, and its initialize,
 * update and dispose hooks do nothing.
 */
using TELVOVIO.Engine;
using CasualUtilities;

/// <summary>
/// Reveals the Question and Special spaces of the current map.
/// </summary>
public class CampusMapBooster : ContextualBooster
{
    protected override void ActivateBooster()
    {
        MapTile[,] mapTiles = GameManager.Instance.CurrentMap.Tiles;
        foreach (MapTile mapTile in mapTiles)
        {
            if (mapTile.Walkable)
            {
                if (mapTile.Type == TileType.QUESTION || mapTile.Type == TileType.SPECIAL)
                {
                    WalkableMapTile walkableMapTile = mapTile as WalkableMapTile;

                    walkableMapTile.SetVisible();
                }
            }
        }
    }

    protected override void InitializeBooster() { }
    protected override void UpdateBooster() { }
    protected override void DisposeBooster() { }
}

/*
 * Maps the level floor to a 32 by 32 grid of tiles keyed by rounded x and z, and tracks which
 * objects stand on which tile. FloorSlot components attach themselves to the tile under them, and
 * only tiles that have a slot accept objects. Grid.Register and Deregister add or remove an
 * object, fire the slot's OnOccupied or OnFreed, and ask the level's RayManager to refresh rays at
 * that tile. OnGridChanged fires whenever a slot appears or disappears.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.Events;


public class FloorSlot : GridElement
{
    public Tile Tile;
    public UnityEvent OnOccupied = new UnityEvent();
    public UnityEvent OnFreed = new UnityEvent();

    public void ClearEvents()
    {
        OnOccupied.RemoveAllListeners();
        OnFreed.RemoveAllListeners();
    }

    /// <summary>
    /// Overrides without calling base, so a slot never registers itself as an occupant; it only
    /// claims the tile.
    /// </summary>
    protected override void OnEnable()
    {
        var pos = transform.position;
        var grid = Level.Instance.Grid;
        // The dictionary indexer throws for positions outside the grid.
        Tile = grid.Tiles[pos];
        Tile.FloorSlot = this;
        // Snaps x and z to the tile while keeping the slot's own height.
        transform.position = Tile.Pos.OverrideAtIndex(1, pos[1]);
        grid.OnGridChanged.Invoke();
    }

    public override void OutAnimation()
    {
        base.OutAnimation();
        
        var tile = Level.Instance.Grid.Tiles[transform.position];
        // Also plays the out animation of every grid element standing on this tile.
        foreach (var el in tile.Values.SelectMany(g => g.GetComponents<GridElement>()))
        {
            el.OutAnimation();
        }
    }

    protected override void OnDisable()
    {
        var grid = Level.Instance.Grid;
        var tile = grid.Tiles[transform.position];
        tile.FloorSlot = null;
        grid.OnGridChanged.Invoke();
    }
}

public class Grid
{
    public const int TileSize = 1;
    public const int Width = 32;

    public readonly Dictionary<Vector3, Tile> Tiles = new Dictionary<Vector3, Tile>(new Vector3Comparer());

    /// <summary>
    /// Ends up as the last generated position, (15, 0, 15).
    /// </summary>
    public static Vector3 DefaultPos;

    public UnityEvent OnGridChanged = new UnityEvent();

    public Grid()
    {
        foreach (var vector3 in GenerateTilePositionsAtHeight(0))
        {
            DefaultPos = vector3;
            Tiles.Add(vector3, new Tile(vector3));
        }
    }

    public void Deregister(GameObject g)
    {
        var deintersected = g.GetComponentsInChildren<Deintersector>().Any(d => d._placedByUser);
        // Only occupied tiles can hold g; OnFreed and the ray refresh fire only when removing g
        // leaves a tile empty.
        foreach (var tile in Tiles.Values.Where(t => t.State == Tile.StateEnum.Occupied))
        {
            bool wasOccupied = tile.Values.Any();
            tile.Values.RemoveAll(gg => gg == g);
            if (wasOccupied != tile.Values.Any())
            {
                tile.FloorSlot.OnFreed.Invoke();
                Level.Instance.RayManager.Refresh(tile.Pos, deintersected);
            }
        }
    }

    public void Register(GameObject g)
    {
        var tile = Tiles[g.transform.position];

        // Objects that are not over a floor slot are not recorded anywhere.
        if (!tile.FloorSlot)
            return;
        

        g.transform.position = tile.Pos.OverrideAtIndex(1, g.transform.position[1]);

        tile.Values.Add(g);
        tile.FloorSlot.OnOccupied.Invoke();

        var deintersected = g.GetComponentsInChildren<Deintersector>().Any(d => d._placedByUser);
        Level.Instance.RayManager.Refresh(tile.Pos, deintersected);
    }

    private static IEnumerable<Vector3> GenerateTilePositionsAtHeight(int height)
    {
        // x and z each run from -16 to 15, giving 1024 tiles at height 0.
        for (float x = -16; x < 16; x++)
        {
            for (float z = -16; z < 16; z++)
            {
                yield return new Vector3(x, height, z);
            }
        }
    }
    internal class Vector3Comparer : IEqualityComparer<Vector3>
    {
        public bool Equals(Vector3 x, Vector3 y)
        {
            return GetHashCode(x) == GetHashCode(y);
        }
        public int GetHashCode(Vector3 v)
        {
            // E.g. (2.4, 7, -3.6) and (1.6, 0, -4.2) both round to tile (2, -4) and compare equal.
            return new[]{Mathf.RoundToInt(v[0]).GetHashCode(),  0 , Mathf.RoundToInt(v[2]).GetHashCode()}.GenerateHashCode(); // без учета высоты
        }
    }
}

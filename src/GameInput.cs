using System.Linq;
using Raytrace.GameInput;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Takes the player's taps and drags on the level: a tap rotates the mirror on a tile or places the
/// selected element on a free one; a drag moves a placed element to a free tile, or takes it back
/// when it ends off the floor.
/// </summary>
public class GameInput : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public CameraStuff CameraStuff { get; private set; }

    GridElement _dragged;

    public GameInput Init()
    {
        CameraStuff = FindObjectOfType<CameraStuff>();
        return this;
    }

    /// <summary>
    /// The tile under the pointer; none when the pointer hit nothing or lies outside the grid.
    /// </summary>
    static Tile TileAt(PointerEventData eventData)
    {
        var pos = eventData.pointerCurrentRaycast.worldPosition;
        Tile tile = null;
        if (pos != default(Vector3))
        {
            Level.Instance.Grid.Tiles.TryGetValue(pos, out tile);
        }
        return tile;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        var tile = TileAt(eventData);
        if (tile == null)
        {
            return;
        }

        var mirror = tile.Values.Select(g => g.GetComponent<Mirror>()).FirstOrDefault(m => m);
        if (mirror)
        {
            mirror.OnClick(eventData);
            return;
        }
        Level.Instance.PlaceMirror(tile.Pos);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        var tile = TileAt(eventData);
        _dragged = tile?.Values.Select(g => g.GetComponent<GridElement>()).FirstOrDefault(e => e is IUserPoolable);
    }

    public void OnDrag(PointerEventData eventData)
    {
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!_dragged)
        {
            return;
        }

        var tile = TileAt(eventData);
        if (tile == null || tile.State == Tile.StateEnum.None)
        {
            ((IUserPoolable) _dragged).ReturnToPool();
        }
        else if (tile.State == Tile.StateEnum.Free)
        {
            _dragged.SetPosition(tile.Pos);
        }
        _dragged = null;
    }
}

using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The element shown under the pointer while it is dragged from the inventory.
/// </summary>
public class DraggingView : MonoBehaviour
{
    /// <summary>
    /// Snaps to the tile under the pointer, or follows the pointer off the grid.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        var pos = eventData.pointerCurrentRaycast.worldPosition;
        transform.position = Level.Instance.Grid.Tiles.TryGetValue(pos, out var tile) ? tile.Pos : pos;
    }
}

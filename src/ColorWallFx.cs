/*
 * Keeps one spawned effect per ray segment that crosses this obstacle, choosing the prefab by
 * whether the segment's color matches the obstacle's IgnoreColor. TryAdd hooks the segment's
 * refresh and destroy events. On refresh the effect is dropped once the segment no longer crosses
 * this object, and on destroy the effect is dropped outright.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ColorWallFx : MonoBehaviour
{
    public GameObject PrefabFxTrue;
    public GameObject PrefabFxFalse;

    public Obstacle Obstacle;

    /// <summary>
    /// Keyed by segment, so a second TryAdd for the same segment returns early and spawns nothing.
    /// </summary>
    public Dictionary<RaySegment, GameObject> Dict = new Dictionary<RaySegment, GameObject>();

    public void TryRemove(RaySegment rs)
    {
        if (!Dict.TryGetValue(rs, out var fx))
        {
            return;
        }
        Dict.Remove(rs);
        Destroy(fx);
    }

    public void TryAdd(RaySegment rs)
    {
        if (Dict.TryGetValue(rs, out _))
        {
            return;
        }

        var res = rs.Color == Obstacle.IgnoreColor ? PrefabFxTrue : PrefabFxFalse;
        var nfx = transform.InstantiateAsChild(res);
        // Turns the effect to face back along the incoming ray.
        nfx.transform.forward = -rs.transform.forward;

        // Each listener removes itself once its effect is gone, so handlers never pile up across
        // refreshes.
        UnityAction onRefreshOnce = null;
        onRefreshOnce = () => 
        {
            OnRefresh(rs);
            if (!Dict.ContainsKey(rs))
            {
                rs.OnRefresh.RemoveListener(onRefreshOnce);
            }
        };
        rs.OnRefresh.AddListener(onRefreshOnce);
        
        
        UnityAction onDestroyOnce = null;
        onDestroyOnce = () => 
        {
            TryRemove(rs);
            rs.OnDestroy.RemoveListener(onDestroyOnce);
        };
        rs.OnDestroy.AddListener(onDestroyOnce);

        Dict.Add(rs, nfx);
    }

    private void OnRefresh(RaySegment rs)
    {
        // Tests the segment against a short crossbar through this object's position, reaching half
        // a Perp2D of the ray direction to either side; any intersection keeps the effect.
        if (VectorExtensions.LineLineIntersection(out var res, 
            rs.Start, rs.End, 
                transform.position - rs.transform.forward.Perp2D() * 0.5f,
                transform.position + rs.transform.forward.Perp2D() * 0.5f))
        {
            return;
        }
        
        TryRemove(rs);
    }
}

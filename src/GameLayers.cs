using UnityEngine;

/// <summary>
/// Layer masks: every laser's collider lies on Rays, effectors' colliders on RayEffectors.
/// </summary>
public static class GameLayers
{
    public static readonly int Rays = LayerMask.GetMask("Rays");
}

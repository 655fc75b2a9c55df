/*
 * Serves as the base for objects rays can hit. Process reports whether the ray stops there, and
 * Clear is called when a held ray leaves.
 */
using UnityEngine;

public abstract class RayEffector : GridElement
{
    public abstract bool Process(EndPoint rs);

    public virtual void Clear(RaySegment rs)
    {
    }
}

/*
 * Represents the tip of a ray segment and records which effector stopped it and which child ray
 * continues from it. EndAt fixes the tip at a point and marks it active, and Dispose releases the
 * effector and child and deactivates it.
 */
using System;
using UnityEngine;

[Serializable]
public class EndPoint
{
    public RaySegment Segment;
    public RayEffector Effector;
    public RaySegment ChildRay;
    bool _disposing;
    [SerializeField] bool _active;

    public EndPoint(RaySegment s)
    {
        Segment = s;
        Active = false;
    }

    public bool Active
    {
        get { return _active; }
        set { _active = value; }
    }

    public void EndAt(Vector3 pos)
    {
        // Disposing first clears any previous effector and child, so the tip can be moved without
        // leaving stale links.
        Dispose();
        var oldEnd = Segment.End;
        Segment.End = pos;
        Active = true;
        Level.Instance.RayManager.ScheduleFx(Segment.End, oldEnd, Segment.Ray.direction, Segment);
    }

    public void Dispose()
    {
        if (_disposing)
        {
            return;
        }

        // This flag stops re-entry, because an effector's Clear can call Dispose on this same end
        // point, as Painter.Clear does.
        _disposing = true;
        if (Effector)
        {
            Effector.Clear(Segment);
        }

        Effector = null;
        if (ChildRay)
        {
            UnityEngine.Object.Destroy(ChildRay.gameObject);
        }

        ChildRay = null;
        _disposing = false;
        _active = false;
        Segment.OnRefresh.Invoke();
    }
}

/*
 * Stops every ray that reaches it except rays of IgnoreColor, which pass through. It tracks the
 * distinct incoming segments and raises events on each hit, on each new segment and when the last
 * one leaves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Collider))]
public class Obstacle : RayEffector
{
    public RayColor IgnoreColor = RayColor.None;
    public UnityEvent OnRayReceived = new UnityEvent();
    public UnityEvent OnLastRayOut = new UnityEvent();
    public RaySegmentEvent OnRayIn = new RaySegmentEvent();
    public List<RaySegment> Rays = new List<RaySegment>();

    public override bool Process(EndPoint rs)
    {
        OnRayIn.Invoke(rs.Segment);
        // A segment already recorded is not added twice, so OnRayReceived fires once per segment.
        if (Rays.Contains(rs.Segment))
        {
            return MatchColor(rs);
        }

        Rays.Add(rs.Segment);
        OnRayReceived.Invoke();
        return MatchColor(rs);
    }

    bool MatchColor(EndPoint rs)
    {
        return rs.Segment.Color != IgnoreColor;
    }

    public override void Clear(RaySegment rs)
    {
        if (!Rays.Contains(rs))
        {
            return;
        }

        // Destroyed segments, which compare as null, are dropped together with the cleared one.
        Rays.RemoveAll(r => r == rs || !r);
        if (!Rays.Any())
        {
            OnLastRayOut.Invoke();
        }
    }
}

/*
 * Holds a level's ray segments, receivers and deintersectors and advances them each Tick. Tick
 * first plays queued destroy effects, then ticks every reachable segment, then joins crossing
 * segments, and ends the level once every receiver holds a ray. Segments near a position are found
 * by upward sphere casts on the ray layer. Init must run before use, since it clears all lists and
 * gathers the scene's receivers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using RayTrace.GUI;
using UnityEngine;
using static GameCore;
using Random = UnityEngine.Random;

public class RayManager : IDisposable
{
    public List<Receiver> Receivers = new List<Receiver>();
    public List<Deintersector> Deintersectors = new List<Deintersector>();
    public List<RaySegment> StartSegments = new List<RaySegment>();
    /// <summary>
    /// Every sphere cast writes into this one buffer and its results are read lazily from it, so a
    /// later cast changes what an earlier result enumerates.
    /// </summary>
    private readonly RaycastHit[] _hits = new RaycastHit[ResourceManager.Toolbox.LevelSettings.RaycastNonAllocCount];
    public const float SpherecastRadius = 0.6f;

    public static RaySettings Recipes => ResourceManager.RayRecipes;

    public bool LevelEnded { get; private set; }

    public void Init()
    {
        Dispose();
        Receivers = UnityEngine.Object.FindObjectsOfType<Receiver>().ToList();
        LevelEnded = false;
    }

    public IEnumerable<RaySegment> SphereCast(Vector3 center, float radius)
    {
        // The origin is the centre passed through OverrideAtIndex(1, -2), and the cast sweeps 4
        // units upward. Take(rayCount) keeps only this call's hits, and hits without a RaySegment
        // are dropped.
        int rayCount = Physics.SphereCastNonAlloc(center.OverrideAtIndex(1, -2), radius, Vector3.up, _hits, 4f, GameLayers.Rays);//ray to char distance
        return _hits.Take(rayCount).Select(r => r.transform.GetComponent<RaySegment>()).Where(s => s);
    }

    public void Refresh(Vector3 pos, bool deintersector)
    {
        int rayCount = Physics.SphereCastNonAlloc(pos.OverrideAtIndex(1, -2), SpherecastRadius, Vector3.up, _hits, 4f, GameLayers.Rays);//ray to char distance
        IEnumerable<RaySegment> firstRaycast = _hits.Take(rayCount).Select(r => r.transform.GetComponent<RaySegment>()).Where(s => s);

        // When only one hit is found and the caller is a deintersector, the segments are left
        // unchanged.
        if (rayCount == 1)
        {
            if (deintersector)
            {
                return;
            }
        }
        
        // Each segment is cut to stop short of pos and loses any end hit it had. A destroy effect
        // is then queued from the new end back to the old one. Ordering by Id gives a fixed update
        // order.
        foreach (var seg in firstRaycast.OrderBy(s=> s.Id))
        {
            Vector3 from = seg.End;
            
            if (seg.EndHit.Active)
            {
                seg.EndHit.Dispose();
            }

            // Example: with pos (5,0,0) and direction (1,0,0), the end becomes (4.4,0,0), which is
            // 0.6 short of pos.
            seg.End = pos - seg.Ray.direction * SpherecastRadius;
            seg.OnRefresh.Invoke();
            Level.Instance.RayManager.ScheduleFx(seg.End, from, seg.Ray.direction, seg);
        }
    }

    public void RedoIntersections(Vector3 pos)
    {
        // Each ordered pair of distinct segments near pos goes through CheckIntersections. When it
        // reports a join, both end hits are released.
        foreach (var s0 in SphereCast(pos, SpherecastRadius))
        {
            var otherSegments = SphereCast(pos, SpherecastRadius).Where(s => s != s0);
            foreach (var s1 in otherSegments)
            {
                if (!CheckIntersections(s0, s1, false))
                {
                    continue;
                }

                s0.EndHit.Dispose();
                s1.EndHit.Dispose();
            }
        }
    }

    public IEnumerable<EndPoint> IntersectionChilds(Vector3 pos)
    {
        // Returns end hits whose child ray starts within 0.6 units of pos on the XZ plane; 0.36 is
        // 0.6 squared.
        return AllSegments
            .Where(s => s.EndHit.Active && s.EndHit.ChildRay)
            .Where(segment => (segment.EndHit.ChildRay.transform.position - pos).ForcePlaneXZ().sqrMagnitude < 0.36f)
            .Select(segment => segment.EndHit);
    }

    private readonly Queue<RayDestroyFx.Data> _bangFx = new Queue<RayDestroyFx.Data>();

    public void ScheduleFx(Vector3 start, Vector3 end, Vector3 dir, RaySegment rs)
    {
        // Only one pending effect is kept per segment Id. Further requests before the next PlayFx
        // are ignored.
        long id = rs.Id;
        if (_bangFx.Any(b=>b.Id == id))
        {
            return;
        }
        _bangFx.Enqueue(new RayDestroyFx.Data
        {
            DebugDir = dir,
            Start = start,
            End = end,
            Id = id,
            RayColor = rs.Color
        });
    }

    /// <summary>
    /// Walks each start segment down through the child ray of every active end hit. A child shared
    /// by two parents (see MoreThan2Intersection) is reached once from each parent, hence the
    /// Distinct in Tick.
    /// </summary>
    public IEnumerable<RaySegment> AllSegments => StartSegments.SelectMany(s => s.Traverse(ss => ss.EndHit.Active ? ss.EndHit.ChildRay : null)).Where(s => s);

    public void Tick()
    {
        // Effects still play after the level has ended, so those queued on the final frame are
        // shown.
        PlayFx();

        if (LevelEnded)
        {
            return;
        }
        
        foreach (RaySegment s in AllSegments.Distinct())
        {
            s.Tick();
        }

        Intersect();

        // Any() is needed because All() is true on an empty list, which would end a level that has
        // no receivers.
        if (Receivers.Any() && Receivers.All(r=> r.Rays.Any()))
        {
            Level.Instance.EndLevel();
            LevelEnded = true;
        }
    }

    private void PlayFx()
    {
        while (_bangFx.Any())
        {
            RayDestroyFx.Play(_bangFx.Dequeue());
        }
    }

    private void Intersect()
    {
        foreach (var s0 in AllSegments)
        {
            // Both orders of every pair are tried. Segments of length 0.1 or less are never used
            // as the second segment.
            foreach (var s1 in AllSegments.Where(s => s != s0 && s.Length > 0.1f))
            {
                CheckIntersections(s0, s1, true);
            }
        }
    }

    private bool CheckIntersections(RaySegment s0, RaySegment s1, bool modify)
    {
        // Crossings inside a deintersector are rejected, and so are already joined pairs and
        // crossings with one's own ancestor. A crossing near an existing junction joins that
        // junction; any other crossing makes a new bisector. A front hit is tried only when the
        // lines do not cross.
        if (VectorExtensions.LineLineIntersection(out var intersection, s0.transform.position, s0.End, s1.transform.position, s1.End))
        {
            if (Deintersectors.Any(d => d.Contains(intersection)))
            {
                return false;
            }
            
            if (AlreadyIntersected(s1, s0))
            {
                return false;
            }
            
            // If s1 is an ancestor of s0, s0 is just ended at the crossing, and false is returned.
            if (FinalizeParentCollision(s0, s1, intersection))
            {
                return false;
            }

            if (FinalizeParentCollision(s1, s0, intersection))
            {
                return false;
            }
            
            if (MoreThan2Intersection(s1, s0, intersection))
            {
                return true;
            }
            
            if (MoreThan2Intersection(s0, s1, intersection))
            {
                return true;
            }

            s1.IntersectBisector(s0, intersection);
            
            return true;
        }

        if (VectorExtensions.FrontHit(out intersection, s0.transform.position, s0.End, s1.transform.position, s1.End))
        {
            if (Deintersectors.Any(d => d.Contains(intersection)))
            {
                return false;
            }
            
            s0.FrontHit(s1, intersection);
            return true;
        }

        return false;
    }

    private static bool MoreThan2Intersection(RaySegment s0, RaySegment s1, Vector3 intersection)
    {
        if (!s0.EndHit.Active)
        {
            return false;
        }

        if (!s0.EndHit.ChildRay)
        {
            return false;
        }
            
        // Joins only when s0 ends within about 0.32 units (the square root of 0.1) of the
        // crossing. s1 then ends there as a second parent of s0's existing child instead of making
        // a new one.
        if (((s0.End - intersection).ForcePlaneXZ().sqrMagnitude > 0.1f))
        {
            return false;
        }
            
        s1.EndHit.EndAt(intersection);
        s1.EndHit.ChildRay = s0.EndHit.ChildRay;
        s0.EndHit.ChildRay.Parents.Add(s1.EndHit);

        return true;
    }

    private static bool AlreadyIntersected(RaySegment s1, RaySegment s0)
    {
        if (!s0.EndHit.Active
            || !s1.EndHit.Active
            || !s0.EndHit.ChildRay
            || !s1.EndHit.ChildRay)
        {
            return false;
        }

        // Two segments count as already joined when either child lists the other's end hit among
        // its parents.
        return s1.EndHit.ChildRay.Parents.Contains(s0.EndHit) || s0.EndHit.ChildRay.Parents.Contains(s1.EndHit);
    }

    private static bool FinalizeParentCollision(RaySegment maybeChild, [NotNull] RaySegment maybeParent, Vector3 intersection)
    {
        // Walks up from maybeChild through parent segments. If maybeParent is found, maybeChild
        // stops where it meets its ancestor.
        bool parentHasChild = maybeChild.Traverse(ss => ss.Parents.Select(p => p.Segment)).Contains(maybeParent);
        if (!parentHasChild)
        {
            return false;
        }

        maybeChild.EndHit.EndAt(intersection);

        return true;
    }

    public void Dispose()
    {
        // Only empties the lists; the objects themselves are not destroyed.
        Receivers.Clear();
        Deintersectors.Clear();
        StartSegments.Clear();
    }
}

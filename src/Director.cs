/*
 * Merges every ray that reaches this element into one output ray, sent along the director's
 * forward and colored by the recipe result of all incoming colors. Incoming segments are kept in
 * Rays, and each arrival or departure rebuilds the output through Solve. Rotating the director
 * re-aims the existing output.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Collider))]
public class Director : RayEffector
{
    public UnityEvent OnRayReceived = new UnityEvent();
    public UnityEvent OnLastRayOut = new UnityEvent();
    public List<RaySegment> Rays = new List<RaySegment>();
    public RaySegment ChildRay;

    /// <summary>
    /// Returning true marks the end point active, so the incoming ray stops growing here.
    /// </summary>
    public override bool Process(EndPoint rs)
    {
        rs.Effector = this;
        Rays.Add(rs.Segment);
        OnRayReceived.Invoke();
        Solve();
        return true;
    }

    void Solve()
    {
        if (ChildRay)
        {
            Destroy(ChildRay.gameObject);
        }

        var settings = ResourceManager.RayRecipes;
        var output = settings.ResultColor(Rays.Select(r => r.Color));
        // The first ray's end point owns the new output, and the others are only linked as extra
        // parents. With three inputs, the child has that owner plus two added parents.
        for (var i = 0; i < Rays.Count; i++)
        {
            var r = Rays[i];
            if (i == 0)
            {
                ChildRay = RaySegment.Create(output, transform.position, transform.forward, r.EndHit);
            }
            else
            {
                r.EndHit.ChildRay = ChildRay;
                ChildRay.Parents.Add(r.EndHit);
            }
        }
    }

    public float Rotation
    {
        set
        {
            transform.eulerAngles = transform.eulerAngles.OverrideAtIndex(1, value);
            if (!ChildRay)
            {
                return;
            }

            // Disposing the end point frees whatever the output had hit. The ray is then turned
            // and its march ray rebuilt from its start along the new forward.
            ChildRay.EndHit.Dispose();
            ChildRay.End = ChildRay.transform.position;
            ChildRay.transform.forward = transform.forward;
            ChildRay.Ray = new Ray(ChildRay.transform.position, ChildRay.transform.forward);
        }
    }

    public override void Clear(RaySegment rs)
    {
        if (!Rays.Contains(rs))
        {
            return;
        }

        rs.EndHit.Effector = null;
        Rays.Remove(rs);
        // Once the last ray leaves, no output is rebuilt; the child goes with the end point that
        // held it.
        if (!Rays.Any())
        {
            OnLastRayOut.Invoke();
            return;
        }

        Solve();
    }
}

/*
 * Recolors rays by stopping each incoming ray and starting a new ray of OutColor from the
 * painter's center in the same direction. The matching color effect stays shown while any ray is
 * held.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Collider))]
public class Painter : RayEffector
{
    public RayColor OutColor = RayColor.None;

    [SerializeField] ColorTag[] _fx;
    public UnityEvent OnRayReceived = new UnityEvent();
    public List<RaySegment> Rays = new List<RaySegment>();
    GameObject curFx;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Picks the effect whose tag matches OutColor, and this lookup runs on each enable.
        curFx = _fx.FirstOrDefault(f => f.Color == OutColor).gameObject;
    }

    public override bool Process(EndPoint rs)
    {
        rs.Effector = this;
        Rays.Add(rs.Segment);

        RaySegment.Create(OutColor, transform.position, rs.Segment.Ray.direction, rs);

        OnRayReceived.Invoke();
        curFx.SetActive(Rays.Any());
        return true;
    }

    public override void Clear(RaySegment rs)
    {
        if (!Rays.Contains(rs))
        {
            return;
        }

        // The effector link is cleared before disposing, so Dispose does not call back into this
        // Clear. Disposal also destroys the repainted child.
        rs.EndHit.Effector = null;
        rs.EndHit.Dispose();
        Rays.Remove(rs);
        curFx.SetActive(Rays.Any());
    }
}

/*
 * Reflects an incoming ray about a surface normal turned 45 degrees from the mirror's forward. It
 * cuts the incoming segment at that surface and spawns a same-colored child along the reflection.
 * While enabled, it holds one effector from the mirrors manager. Clicking with the rotate modifier
 * turns it 90 degrees and refreshes the rays around it.
 */
using Raytrace.GameInput;
using UnityEngine;
using UnityEngine.EventSystems;

public class Mirror : RayEffector, IInputSlot, IUserPoolable
{
    static int _counter;

    public Vector3 InNormal
    {
        // With forward along +Z, rotating by -45 degrees around up gives a normal halfway between
        // +Z and -X.
        get { return Quaternion.AngleAxis(-45, Vector3.up) * transform.forward; }
    }

    Vector3 ReflectDirection(RaySegment seg, out Vector3 hit)
    {
        var plane = new Plane(InNormal, transform.position);
        float t;
        var ray = seg.Ray;
        plane.Raycast(ray, out t);
        hit = ray.GetPoint(t);
        return Vector3.Reflect(ray.direction, InNormal);
    }

    static Level Level
    {
        get { return Level.Instance; }
    }

    protected override void OnDisable()
    {
        Level.MirrorsManager.RetreiveEffector(this);
        base.OnDisable();
        Level.RayManager.Refresh(transform.position, false);
    }

    public override bool Process(EndPoint rs)
    {
        var inNormal = InNormal;
        var direction = rs.Segment.Ray.direction;
        var dot = Vector3.Dot(inNormal, direction.normalized);
        // Rays nearly parallel to the normal (dot squared close to 1) or nearly along the surface
        // (dot squared close to 0) get no reflection. Returning true still ends them here.
        if (dot * dot > 1 - Level.Settings.DirectionDotTolerance ||
            dot * dot < Level.Settings.DirectionDotTolerance)
        {
            return true;
        }

        Vector3 hit;
        var reflectDirection = ReflectDirection(rs.Segment, out hit);
        // The cut point uses the mirror position flattened to the XZ plane.
        var plane = new Plane(InNormal, transform.position.ForcePlaneXZ());
        float t;
        plane.Raycast(rs.Segment.Ray, out t);

        rs.Segment.End = rs.Segment.Ray.GetPoint(t);
        rs.ChildRay = RaySegment.Create(rs.Segment.Color, rs.Segment.End, reflectDirection, rs);
        // The child ignores this mirror's effectors, so its first step does not re-hit the same
        // collider.
        rs.ChildRay.IgnoreEffectors = GetComponents<RayEffector>();
        return true;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        Level.MirrorsManager.SpendEffector(this);
    }

    protected void Start()
    {
        // A shared static counter gives each mirror a distinct name in creation order.
        name = string.Format("Mirror #{0}", _counter++);
    }

    public void OnClick(PointerEventData eventData)
    {
        if (!GameInputModifier.Rotate)
        {
            return;
        }

        transform.Rotate(Vector3.up, -90);
        Level.RayManager.Refresh(transform.position, false);
    }

    public EffectorTypeEnum EffectorType()
    {
        return EffectorTypeEnum.Mirror;
    }

    public void ReturnToPool()
    {
        Destroy(gameObject);
    }
}

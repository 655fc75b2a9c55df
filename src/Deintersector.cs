/*
 * Spawns a visual effect on each ray segment near this element when it is placed, and re-runs the
 * ray intersections at its position. Deintersector joins the ray manager's Deintersectors set
 * while enabled. When placed by the user, it also spends or returns an effector through the
 * mirrors manager. DeintersectorFx is created by Fx and tints its particles and material from the
 * segment color's recipe. It checks every physics step that its deintersector, segment and grid
 * tile are unchanged.
 */
using System.Linq;
using Raytrace.GameInput;
using UnityEngine;

public class Deintersector : GridElement, IInputSlot, IUserPoolable
{
    [SerializeField] public bool _placedByUser;
    [SerializeField] float _radius = .4f;

    public bool Contains(Vector3 point)
    {
        // Distance is measured in the XZ plane, because the Y part of the offset is zeroed before
        // the squared lengths are compared. With radius 0.4, a point 0.3 across and 5 above still
        // counts as inside (0.09 < 0.16).
        return (transform.position - point).OverrideAtIndex(1, 0).sqrMagnitude < _radius * _radius;
    }

    public override void SetPosition(Vector3 pos)
    {
        base.SetPosition(pos);
        // Intersections at the new position are recomputed for every deintersector, but only
        // user-placed ones go on to clear and re-spawn effects.
        Level.RayManager.RedoIntersections(transform.position);
        if (!_placedByUser)
        {
            return;
        }

        // End points branching from intersections here are disposed first, which removes their
        // child rays. Then each segment found by the sphere cast gets its own effect.
        foreach (var endPoint in Level.RayManager.IntersectionChilds(transform.position))
        {
            endPoint.Dispose();
        }

        foreach (var rs in Level.Instance.RayManager.SphereCast(transform.position, _radius))
        {
            Fx(rs);
        }
    }

    static Level Level
    {
        get { return Level.Instance; }
    }

    protected override void OnEnable()
    {
        Level.RayManager.Deintersectors.Add(this);
        if (_placedByUser)
        {
            Level.MirrorsManager.SpendEffector(this);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Level.RayManager.Deintersectors.Remove(this);
        // After leaving the registry, intersections here are redone so rays no longer treat this
        // spot as deintersected.
        Level.RayManager.RedoIntersections(transform.position);
        if (_placedByUser)
        {
            Level.MirrorsManager.RetreiveEffector(this);
        }
    }

    public EffectorTypeEnum EffectorType()
    {
        return EffectorTypeEnum.Deintersector;
    }

    public void ReturnToPool()
    {
        if (_placedByUser)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// RaySegment.Tick calls this for a ray whose step hits this collider, before it checks for
    /// effectors. Only user-placed deintersectors show an effect.
    /// </summary>
    public void Process(EndPoint e)
    {
        if (!_placedByUser)
        {
            return;
        }

        Fx(e.Segment);
    }

    void Fx(RaySegment rs)
    {
        Instantiate(ResourceManager.Objects.DeintersectorFx).Init(rs, this);
    }
}

public class DeintersectorFx : MonoBehaviour
{
    public RaySegment Seg;
    public Deintersector D;
    Tile _tile;
    [SerializeField] ParticleSystem[] _startParticle1;
    [SerializeField] ParticleSystem _startParticle2;
    [SerializeField] Renderer _renderer;

    public void Init(RaySegment rs, Deintersector d)
    {
        Seg = rs;
        D = d;
        transform.position = d.transform.position;
        // The effect sits at the deintersector, not on the ray, and faces along the segment's
        // forward.
        transform.rotation = Quaternion.LookRotation(rs.transform.forward);
        // The tile recorded here is compared each step in Check, so moving the deintersector to
        // another tile ends the effect.
        _tile = Level.Instance.Grid.Tiles[transform.position];
        var settings = ResourceManager.RayRecipes.Settings(rs.Color);
        foreach (var ps in _startParticle1)
        {
            var m = ps.main;
            m.startColor = new ParticleSystem.MinMaxGradient(settings.ParticleColor);
        }

        var m1 = _startParticle2.main;
        m1.startColor = new ParticleSystem.MinMaxGradient(settings.DeintersectorParticleColor);
        _renderer.sharedMaterial = settings.DeintersectorMaterial;
    }

    void FixedUpdate()
    {
        if (!Check())
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// All four conditions must hold: both references still alive, the deintersector on the same
    /// tile, and the original segment still within 0.5 of the effect. Any failure destroys the
    /// effect in FixedUpdate.
    /// </summary>
    public bool Check()
    {
        return D &&
               Seg &&
               Level.Instance.Grid.Tiles[D.transform.position] == _tile &&
               Level.Instance.RayManager.SphereCast(transform.position, .5f).Any(IsOwnSegment);
    }

    bool Intersects(RaySegment rs)
    {
        var dStart = (rs.Start - transform.position).ForcePlaneXZ();
        var dEnd = (rs.End - transform.position).ForcePlaneXZ();
        var dot = Vector3.Dot(dStart.normalized, dEnd.normalized);
        return dot < -.7f;
    }

    bool IsOwnSegment(RaySegment s)
    {
        return s == Seg;
    }
}

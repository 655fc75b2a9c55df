/*
 * Acts as a goal element that accepts rays of one color. Matching rays are recorded, snap their
 * end to the receiver center and raise On, and the last one leaving raises Off. Rays of other
 * colors are kept apart and drive the Wrong event. Wrong toggles a wrong-color effect whenever
 * only wrong rays are present.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Collider))]
public class Receiver : RayEffector
{
    public RayColor RayColor;
    [SerializeField] Renderer _renderer;
    public UnityEvent On = new UnityEvent();
    public UnityEvent Off = new UnityEvent();
    public BoolEvent Wrong = new BoolEvent();
    public List<RaySegment> Rays = new List<RaySegment>();
    List<RaySegment> _wrongRays = new List<RaySegment>();
    GameObject _wrongRoot;

    static Level Level
    {
        get { return Level.Instance; }
    }

    void Awake()
    {
        base.Awake();
        // Particle colors under the receive effect are tinted once from this receiver's color
        // recipe, and inactive children are included.
        var settings = ResourceManager.RayRecipes.Settings(RayColor);
        var fxRoot = transform.FindChild("View/ReceiveFXWhite");
        var particles = fxRoot.GetComponentsInChildren<ParticleSystem>(true);
        foreach (var ps in particles)
        {
            var m = ps.main;
            m.startColor = new ParticleSystem.MinMaxGradient(settings.ParticleColor);
        }

        _wrongRoot = transform.FindChild("View/WrongColorFX").gameObject;
        Wrong.AddListener(b => _wrongRoot.SetActive(b));
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        var settings = RayManager.Recipes.Settings(RayColor);
        _renderer.sharedMaterial = settings.ReceiverMaterial;
        Level.RayManager.Receivers.Add(this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Level.RayManager.Receivers.Remove(this);
    }

    public override bool Process(EndPoint rs)
    {
        // A wrong-color ray is still stopped here, so it does not pass through.
        if (rs.Segment.Color != RayColor)
        {
            _wrongRays.Add(rs.Segment);
            Check();
            return true;
        }

        Rays.Add(rs.Segment);
        On.Invoke();
        rs.Segment.End = transform.position;
        Check();
        return true;
    }

    void Check()
    {
        // One matching ray and one wrong ray give false, while zero matching rays and one wrong
        // ray give true.
        Wrong.Invoke(!Rays.Any() && _wrongRays.Any());
    }

    public override void Clear(RaySegment rs)
    {
        // Wrong rays are removed first, since a cleared segment may be in either list. Destroyed
        // segments skip straight to the recheck.
        _wrongRays.Remove(rs);
        if (!rs || !Rays.Contains(rs))
        {
            Check();
            return;
        }

        Rays.Remove(rs);
        if (!Rays.Any())
        {
            Off.Invoke();
        }

        Check();
    }
}

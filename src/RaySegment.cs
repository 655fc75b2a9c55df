/*
 * Represents one straight piece of a ray, drawn as a Laser object under a shared Rays root. It
 * grows a fixed step each tick until an effector stops it or it passes the maximum length. Its
 * length lives in the transform's Z scale, so End is one unit forward in local space. Each segment
 * owns an EndPoint tip and keeps Parents, the end points it continues from. An intersection ends
 * two segments at one point and starts a bisecting child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class RaySegment : MonoBehaviour
{
    /// <summary>
    /// Raycasts consider only colliders on the RayEffectors layer.
    /// </summary>
    static readonly int LayerMask = UnityEngine.LayerMask.GetMask("RayEffectors");

    static Level Level
    {
        get { return Level.Instance; }
    }

    public static float Speed
    {
        get { return Level.Settings.Speed; }
    }

    public SourceTypeEnum SourceType;
    public UnityEvent OnRefresh = new UnityEvent();
    public List<EndPoint> Parents = new List<EndPoint>();
    public RayEffector[] IgnoreEffectors = new RayEffector[0];
    public EndPoint EndHit;
    public RayColor Color;
    public RayView View;
    public Ray Ray;
    /// <summary>
    /// This buffer is reused for hit results, and hits beyond its size in one step are not
    /// reported.
    /// </summary>
    RaycastHit[] _raycastResults = new RaycastHit[ResourceManager.Toolbox.LevelSettings.RaycastNonAllocCount];
    public long Id;
    static Transform _root;
    static int _counter;

    protected void OnDisable()
    {
        Level.RayManager.ScheduleFx(transform.position, End, Ray.direction, this);
        // The tip is disposed so its effector and child go with this segment. Parents held by an
        // effector are left to that effector.
        EndHit.Dispose();
        foreach (var p in Parents.Where(p => !p.Effector))
        {
            p.Dispose();
        }

        OnDestroy.Invoke();
    }

    public UnityEvent OnDestroy = new UnityEvent();

    public void FrontHit(RaySegment s1, Vector3 pos)
    {
        var next = IntersectBisector(s1, pos);
        next.EndHit.EndAt(pos);
        // The bisector's tip is fixed at the meeting point and marked active, so it never grows.
        // Its length is set to the smallest positive float.
        next.Length = float.Epsilon;
        next.SourceType = SourceTypeEnum.FrontHit;
    }

    public RaySegment IntersectBisector(RaySegment s1, Vector3 pos)
    {
        IntersectWith(s1, pos);
        // The direction is the bisector at pos between the two segment starts. The new color is
        // the recipe result of both colors, and both tips point to the same child.
        var dir = VectorExtensions.BisectorDir(transform.position, pos, s1.transform.position);
        var next = Create(RayManager.Recipes.ResultColor(new[] { Color, s1.Color }), pos, dir, EndHit);
        next.Parents.Add(s1.EndHit);
        s1.EndHit.ChildRay = next;
        EndHit.ChildRay = next;
        next.SourceType = SourceTypeEnum.Intersection;
        return next;
    }

    void IntersectWith(RaySegment s1, Vector3 pos)
    {
        s1.EndHit.EndAt(pos);
        EndHit.EndAt(pos);
    }

    public Vector3 Start
    {
        get { return transform.position; }
    }

    public Vector3 RayMarchStart
    {
        get { return Ray.origin; }
        set { Ray.origin = value; }
    }

    public Vector3 End
    {
        get
        {
            return transform.TransformPoint(Vector3.forward);
        }
        set
        {
            // The target is moved into local space and only its forward distance counts. A point
            // at or behind the start is ignored, leaving the length unchanged.
            var p = Quaternion.Inverse(transform.rotation) * (value - transform.position);
            var length = p.z;
            if (length <= 0)
            {
                return;
            }

            Length = length;
        }
    }

    public float Length
    {
        get { return transform.localScale.z; }
        set
        {
            transform.localScale = transform.localScale.OverrideAtIndex(2, value);
            UpdateRayMarchStart();
        }
    }

    void UpdateRayMarchStart()
    {
        var step = Speed * Time.fixedDeltaTime;
        // The march start sits one tick's step back from the end. With length 2 and step 0.5, p is
        // 0.75, so the origin is three quarters along. When the step exceeds the length, p clamps
        // to 0 and the origin is the start.
        var p = Mathf.Clamp01(Mathf.InverseLerp(0, Length, Length - step));
        RayMarchStart = Vector3.Lerp(Start, End, p);
    }

    public static Transform Root
    {
        get
        {
            if (_root)
            {
                return _root;
            }

            _root = new GameObject("Rays").transform;
            return _root;
        }
    }

    public static RaySegment Create(RayColor color, Vector3 pos, Vector3 globalDir, EndPoint parent)
    {
        var laserGo = Root.InstantiateAsChild(ResourceManager.Objects.Laser).gameObject;
        var laserTr = laserGo.transform;
        // A child is placed at its parent segment's height, so rays stay level.
        if (parent != null && parent.Segment)
        {
            pos = pos.OverrideAtIndex(1, parent.Segment.transform.position.y);
        }

        laserTr.position = pos;
        // A zero direction leaves the prefab's rotation unchanged.
        if (globalDir != Vector3.zero)
        {
            laserTr.forward = globalDir;
        }

        var ray = laserGo.AddComponent<RaySegment>();
        ray.Color = color;
        ray.Ray = new Ray(pos, globalDir);
        ray.Id = _counter++;
        ray.name = ray.Id.ToString();
        ray.View = laserGo.AddComponent<RayView>().Init(ray);
        if (parent != null && parent.Segment)
        {
            ray.Parents.Add(parent);
            parent.ChildRay = ray;
        }

        // Setting Length also places the march origin, so this must come before the first Tick.
        ray.Length = .01f;

        ray.EndHit = new EndPoint(ray);
        return ray;
    }

    public void Tick()
    {
        if (EndHit.Active)
        {
            return;
        }

        // Past the maximum length the tip is marked active, which freezes the segment without an
        // effector.
        if (Length > Level.Settings.MaxSegmentLength)
        {
            EndHit.Active = true;
            return;
        }

        var step = Speed * Time.fixedDeltaTime;
        // The segment grows first, which moves the march origin one step behind the new end. The
        // cast of length step then covers exactly the newly added piece.
        Length += step;

        var hits = Physics.RaycastNonAlloc(Ray, _raycastResults, step, LayerMask);
        for (var i = 0; i < hits; i++)
        {
            var hit = _raycastResults[i];
            var effector = hit.transform.GetComponent<RayEffector>();
            var d = hit.transform.GetComponent<Deintersector>();
            // Deintersectors see the hit before the effector checks, even when they would be
            // skipped as effectors.
            if (d)
            {
                d.Process(EndHit);
            }

            if (!effector || effector == this || IgnoreEffectors.Contains(effector))
            {
                continue;
            }

            EndHit.Effector = effector;
            EndHit.Active = effector.Process(EndHit);
            // An effector that stops the ray keeps it; hits behind it are not reached.
            if (EndHit.Active)
            {
                break;
            }
        }
    }
}

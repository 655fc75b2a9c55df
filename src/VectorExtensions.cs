using UnityEngine;

/// <summary>
/// Vector helpers; the 2D ones work in the XZ plane and ignore height.
/// </summary>
public static class VectorExtensions
{
    /// <summary>
    /// Distance allowed for float error when deciding whether points meet.
    /// </summary>
    private const float Tolerance = 0.01f;

    public static Vector3 OverrideAtIndex(this Vector3 v, int index, float value)
    {
        v[index] = value;
        return v;
    }

    public static Vector3 ForcePlaneXZ(this Vector3 v)
    {
        return v.OverrideAtIndex(1, 0);
    }

    public static Vector3 Perp2D(this Vector3 v)
    {
        return new Vector3(v.z, 0, -v.x);
    }

    /// <summary>
    /// Normalized sum of the two incoming directions; zero when they meet head-on.
    /// </summary>
    public static Vector3 BisectorDir(Vector3 start0, Vector3 at, Vector3 start1)
    {
        return ((at - start0).ForcePlaneXZ().normalized + (at - start1).ForcePlaneXZ().normalized).normalized;
    }

    static float Cross2D(Vector3 a, Vector3 b)
    {
        return a.x * b.z - a.z * b.x;
    }

    /// <summary>
    /// True only when the segments cross strictly inside both; a shared end point is no crossing.
    /// </summary>
    public static bool LineLineIntersection(out Vector3 intersection, Vector3 a0, Vector3 a1, Vector3 b0, Vector3 b1)
    {
        intersection = Vector3.zero;
        var da = (a1 - a0).ForcePlaneXZ();
        var db = (b1 - b0).ForcePlaneXZ();
        var cross = Cross2D(da, db);
        if (Mathf.Abs(cross) < 1e-6f * da.magnitude * db.magnitude || Mathf.Abs(cross) < 1e-12f)
        {
            return false;
        }

        var d = (b0 - a0).ForcePlaneXZ();
        var t = Cross2D(d, db) / cross;
        var u = Cross2D(d, da) / cross;
        if (!Inside(t, da.magnitude) || !Inside(u, db.magnitude))
        {
            return false;
        }

        intersection = a0 + (a1 - a0) * t;
        return true;
    }

    static bool Inside(float t, float length)
    {
        return t * length > Tolerance && (1 - t) * length > Tolerance;
    }

    /// <summary>
    /// True when the segments point opposite ways along one line and each one's end lies on the
    /// other; the meeting point is halfway between the two ends.
    /// </summary>
    public static bool FrontHit(out Vector3 intersection, Vector3 a0, Vector3 a1, Vector3 b0, Vector3 b1)
    {
        intersection = Vector3.zero;
        var da = (a1 - a0).ForcePlaneXZ();
        var db = (b1 - b0).ForcePlaneXZ();
        if (da.magnitude < Tolerance || db.magnitude < Tolerance)
        {
            return false;
        }

        if (Vector3.Dot(da.normalized, db.normalized) > Tolerance - 1 ||
            Mathf.Abs(Cross2D(da.normalized, (b0 - a0).ForcePlaneXZ())) > Tolerance)
        {
            return false;
        }

        if (!OnSegment(a1, b0, db) || !OnSegment(b1, a0, da))
        {
            return false;
        }

        intersection = (a1 + b1) / 2;
        return true;
    }

    static bool OnSegment(Vector3 p, Vector3 start, Vector3 dir)
    {
        var t = Vector3.Dot((p - start).ForcePlaneXZ(), dir) / dir.sqrMagnitude;
        return t >= 0 && t <= 1;
    }
}

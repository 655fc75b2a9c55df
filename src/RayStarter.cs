/*
 * Emits a ray from this object's position and forward while On is true. Turning on creates the
 * first segment and registers it with the ray manager. Turning off unregisters it, disposes its
 * tip and destroys it. It turns on at Start and off when disabled.
 */
using System.Linq;
using UnityEngine;

public class RayStarter : MonoBehaviour
{
    public RayColor Color;
    public RaySegment Ray;
    bool _on;

    protected void Start()
    {
        On = true;
    }

    protected void OnDisable()
    {
        On = false;
    }

    public bool On
    {
        get { return _on; }
        set
        {
            // Setting the same value again does nothing, so a segment is never created twice.
            if (_on == value)
            {
                return;
            }

            _on = value;
            if (value)
            {
                // The placeholder parent has no segment, so Create adds no parent link.
                Ray = RaySegment.Create(Color, transform.position, transform.forward, new EndPoint(null));
                // Obstacles on this object or its parents are ignored, so the ray does not stop on
                // its own housing.
                Ray.IgnoreEffectors = Ray.IgnoreEffectors.Union(GetComponentsInParent<Obstacle>()).ToArray();
                Level.Instance.RayManager.StartSegments.Add(Ray);
            }
            else
            {
                if (!Ray)
                {
                    return;
                }

                Level.Instance.RayManager.StartSegments.Remove(Ray);
                Ray.EndHit.Dispose();
                Destroy(Ray.gameObject);
            }
        }
    }
}

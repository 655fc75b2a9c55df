using UnityEngine;

/// <summary>
/// The look of one laser segment: its renderer takes the material of the segment's colour.
/// </summary>
public class RayView : MonoBehaviour
{
    public RaySegment Segment;

    public RayView Init(RaySegment segment)
    {
        Segment = segment;
        GetComponentInChildren<Renderer>().sharedMaterial = RayManager.Recipes.Settings(segment.Color).Material;
        return this;
    }
}

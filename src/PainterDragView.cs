/*
 * Acts as a drag handle that turns toward the pointer in steps of StepEuler degrees and stretches
 * along Z to the pointer's distance. It reports the final yaw when it is disabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PainterDragView : MonoBehaviour
{
    public FloatEvent OnEnd;
    public float StepEuler = 45f;

    protected void OnEnable()
    {
        transform.eulerAngles = Vector3.zero;
    }

    public void UpdatePos(PointerEventData p)
    {
        var current = p.pointerCurrentRaycast.worldPosition;
        var diff = current - transform.position;
        var r = Quaternion.LookRotation(diff);
        var e = r.eulerAngles;
        // With the default step of 45, a pointer yaw of 100 rounds to 2 steps, giving 90.
        var ey = Mathf.RoundToInt(e.y / StepEuler) * StepEuler;
        transform.eulerAngles = transform.localEulerAngles.OverrideAtIndex(1, ey);
        var dot = Vector3.Dot(transform.forward, diff);
        // The Z scale is the pointer offset projected onto the snapped forward.
        transform.localScale = transform.localScale.OverrideAtIndex(2, Mathf.Abs(dot));
    }

    protected void OnDisable()
    {
        var deltaAngle = Mathf.DeltaAngle(0, transform.eulerAngles.y);
        // Nothing is reported when the drag ends at zero yaw.
        if (Mathf.Abs(deltaAngle) > 0)
        {
            OnEnd.Invoke(transform.eulerAngles.y);
        }
    }
}

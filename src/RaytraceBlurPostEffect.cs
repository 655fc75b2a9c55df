using UnityEngine;

/// <summary>
/// The blur drawn over the level while paused. Drawing it is the renderer's work, which does not
/// run here: this component only carries the switch, its enabled flag.
/// </summary>
public class RaytraceBlurPostEffect : MonoBehaviour
{
}

using UnityEngine;

public class TimerInvoker : MonoBehaviour
{
    /// <summary>
    /// Stops the timers running on this object.
    /// </summary>
    public void PlayStopAll()
    {
        StopAllCoroutines();
    }
}

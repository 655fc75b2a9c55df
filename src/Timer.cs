/*
 * Holds one ray of the required color, or any color when set to Any, and no countdown runs while a
 * ray is held. When that ray leaves, a countdown of DelaySeconds starts and updates the text each
 * frame. It raises OnTimeRanOut when time reaches zero, unless another ray arrives first.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Collider))]
public class Timer : RayEffector
{
    public RayColor RayColor;
    public UnityEvent OnHit = new UnityEvent();
    public UnityEvent OnTimerStart = new UnityEvent();
    public UnityEvent OnTimeRanOut = new UnityEvent();
    public int DelaySeconds = 60;
    public string TimerTextMask = "F1";
    public TimerEvent SetTimerText = new TimerEvent();
    float _startTime;
    public RaySegment Ray;

    [Serializable]
    public class TimerEvent : UnityEvent<string>
    {
    }

    IEnumerator Countdown(float delay)
    {
        _startTime = Time.realtimeSinceStartup;
        OnTimerStart.Invoke();
        while (Check)
        {
            yield return new WaitForEndOfFrame();
        }

        OnTimeRanOut.Invoke();
    }

    bool Check
    {
        get
        {
            // Remaining time is the delay minus the real time since the start. With 60 seconds and
            // 12.5 elapsed, the text shows 47.5 under the F1 mask.
            var time = TimeSpan.FromSeconds(DelaySeconds - Time.realtimeSinceStartup + _startTime);
            SetTimerText.Invoke(time.TotalSeconds.ToString(TimerTextMask));
            return time.TotalSeconds > 0;
        }
    }

    public override bool Process(EndPoint rs)
    {
        if (RayColor != RayColor.Any && rs.Segment.Color != RayColor)
        {
            return true;
        }

        // Only the first matching ray is held, and others are stopped without changing state.
        if (Ray)
        {
            return true;
        }

        // A countdown still running stops once a ray is held again.
        StopAllCoroutines();
        OnHit.Invoke();
        Ray = rs.Segment;
        rs.Segment.End = transform.position;
        return true;
    }

    public override void Clear(RaySegment rs)
    {
        if (Ray != rs)
        {
            return;
        }

        Ray = null;
        // A running countdown restarts from full instead of running twice.
        StopAllCoroutines();
        StartCoroutine(Countdown(DelaySeconds));
    }
}

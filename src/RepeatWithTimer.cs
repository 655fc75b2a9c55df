/*
 * Counts levels and minutes since the last reset and fires OnCountReached when enough of both have
 * passed, also logging them to Unity Analytics.
 */
using System;
using System.Collections.Generic;
using static GameCore;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Events;
using RayTrace;

[Serializable]
public class RepeatWithTimer
{
    public int MinLevels = 2;
    public int MaxLevels = 4;
    public int MinMinutes = 2;
    public int MaxMinutes = 20;
    public int StartFromLevel = 7;
    public UnityEvent OnCountReached = new UnityEvent();
    
    private double PassedMins => (DateTime.UtcNow - _time).TotalMinutes;

    private int _levelsWithoutAd;
    private DateTime _time;
    
    public void Inc()
    {
        _levelsWithoutAd++;
        // Levels are counted from the start, but no ad fires until more than StartFromLevel levels
        // are done.
        if (Instance.PlayerState.Get(s=>s.LevelsDone.Count) <= StartFromLevel)
        {
            return;
        }
        
        // Either more than MaxLevels levels in over MinMinutes, or more than MinLevels levels in
        // over MaxMinutes. With the defaults: 5 levels after 2.5 minutes, or 3 levels after 21
        // minutes.
        if ( ((_levelsWithoutAd > MaxLevels && PassedMins > MinMinutes) 
              ||(PassedMins> MaxMinutes && _levelsWithoutAd > MinLevels )))
        {
            OnCountReached.Invoke();
            
            Analytics.CustomEvent(AnalyticsHelper.PerLevelAd, new Dictionary<string, object>
            {
                {"levels", _levelsWithoutAd},
                {"minutes", PassedMins}
            });
            
            Reset();
            return;
        }
    }

    public void Reset()
    {
        _time = DateTime.UtcNow;
        // Restarts at 1, so after a reset one fewer passed level is needed.
        _levelsWithoutAd = 1;
    }
}

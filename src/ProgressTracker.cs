/*
 * A component that counts passed levels in two counters and, after enough play, shows a rate
 * popup. When enabled it subscribes LevelsPassed and AdsTimer to GameCore's OnLevelPassed event
 * and restarts the ad timer. CheckConditions only goes on to TryRate when PassedTotal levels are
 * done and the LevelsPassed count is on a multiple of its RepeatEvery.
 */
using System;
using static GameCore;
using UnityEngine;
using UnityEngine.Events;
using RayTrace.GUI;

public class ProgressTracker : MonoBehaviour
{
    public RepeatedEvent LevelsPassed = new RepeatedEvent();
    public RepeatWithTimer AdsTimer = new RepeatWithTimer();
    public int PassedTotal = 26;
    
    [ContextMenu("TryRate")]
    public void TryRate()
    {
        Debug.Log("ProgressTracker_TryRate========");
        if (PlayerPrefsHelper.DontAskToRate)
        {
            return;
        }
        
        // The listener is set to null first so the delegate can capture its own variable. It then
        // removes itself after its first run, so RateUs is spawned only once, on the next level
        // passed.
        UnityAction unityAction = null;

        unityAction = delegate
            {
                Instantiate(ResourceManager.UI.RateUs);
                Instance.OnLevelPassed.RemoveListener(unityAction);
            };
        Instance.OnLevelPassed.AddListener(unityAction);
    }


    public void CheckConditions()
    {
        Debug.Log("ProgressTracker_CheckConditions========");
        if (Instance.PlayerState.Get(p=>p.LevelsDone.Count) < PassedTotal)
        {
            return;
        }
        
        if (LevelsPassed.IsTrigger)
        {
            TryRate();
        }
    }

    void OnEnable()
    {
        Debug.Log("ProgressTracker_OnEnable========");
        "Enabled".Log();
        Instance.OnLevelPassed.AddListener(LevelsPassed.Inc);
        Instance.OnLevelPassed.AddListener(AdsTimer.Inc);
        AdsTimer.Reset();
    }
}

/*
 * Drives the hint buttons for a level that has a LevelHint. Init shows the panel only when a hint
 * exists and rebinds the buttons. The Hint button reveals the first step, and HintNext advances
 * through the steps. The bool each step returns picks which button is visible and turns the
 * animated overlay on or off. A passed level calls Close, which resets everything to the start.
 */
using System.Collections;
using System.Collections.Generic;
using RayTrace;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using UnityEngine.Events;

public class HintPanel : MonoBehaviour
{
    public Button Hint;
    public Button HintNext;
    private IEnumerator _enumerator;

    private LevelHint _levelHint;
    private bool _last;
    private Animator _animator;

    private void Awake()
    {
        GameCore.Instance.OnLevelPassed.AddListener(Close);
    }

    /// <summary>
    /// Exactly one of the two buttons is visible at a time.
    /// </summary>
    private bool Next
    {
        set
        {
            HintNext.gameObject.SetActive(value);
            Hint.gameObject.SetActive(!value);
        }
    }

    private bool OverlayEnabled
    {
        set
        {
            if (!_levelHint)
                return;
            _levelHint.EnableAnimated = value;
        }
    }

    public void OnUsed()
    {
        // Counts a hint only once per level: repeat uses on the same level skip the event and the
        // analytics call.
        if (GameCore.PlayerPrefsHelper.LastLevelId != GameCore.PlayerPrefsHelper.LastHintLevel)
        {
            GameCore.PlayerPrefsHelper.LastHintLevel = GameCore.PlayerPrefsHelper.LastLevelId;
            GameCore.Instance.OnNewHintUsed.Invoke();
            Analytics.CustomEvent(AnalyticsHelper.HintUsed, new Dictionary<string, object>
            {
                {"Level", GameCore.Instance.LevelLoader.CurrentLevel.SerializedName}
            });
        }
    }

    public void Close()
    {
        ResetButtons();
    }

    public void Init(LevelHint levelHint)
    {
        _levelHint = levelHint;
        gameObject.SetActive(levelHint);
        if (!levelHint)
            return;
        levelHint.Init();
        ResetButtons();
    }

    /// <summary>
    /// Tutorial levels keep their current buttons untouched.
    /// </summary>
    public void ResetButtons()
    {
        if (GameCore.Instance.CurrentLevel.IsTutorial)
            return;
        if (!_levelHint)
            return;
        Next = false;
        OverlayEnabled = false;
        // Clearing first keeps repeated resets from stacking duplicate click handlers.
        Hint.onClick.RemoveAllListeners();
        HintNext.onClick.RemoveAllListeners();
        _levelHint._enumerator.Reset();
        Hint.onClick.AddListener(() =>
        {
            _levelHint.gameObject.SetActive(true);
            bool t = _levelHint.ResetState();
            Next = t;
            OverlayEnabled = t;
        });

        HintNext.onClick.AddListener(() =>
        {
            bool t = _levelHint.EnableNext();
            Next = t;
            OverlayEnabled = t;
        });
    }
}

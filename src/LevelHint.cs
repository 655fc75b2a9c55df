/*
 * Shows a panel's hint children one at a time, stepping through them with a stored enumerator.
 * Init must run first, since it caches the Animator and TimerInvoker and builds the hint list.
 * ResetState then shows the first hint and EnableNext advances through the rest, while
 * EnableAnimated and CloseAnimated drive the IN and OUT animations.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LevelHint : MonoBehaviour
{
    public GameObject[] Hints;

    public IEnumerator<GameObject> _enumerator;
    
    private Animator   _animator;
    private TimerInvoker _timer;

    public bool EnableAnimated
    {
        set
        {
            // Skips when the requested state is already the active one, so the animation does not
            // replay.
            if (value == gameObject.activeInHierarchy)
            {
                return;
            }

            // The object is activated before IN plays so its animator can run; for OUT this setter
            // does not deactivate it.
            if (value)
            {
                gameObject.SetActive(true);
            }
            _animator.Play(value ? "IN" : "OUT");
            if (!value)
            {
                _timer.PlayStopAll();
            }
        }
    }

    private void Awake()
    {
        gameObject.SetActive(false);
    }

    public void Init()
    {
        _animator = GetComponent<Animator>();
        _timer = GetComponent<TimerInvoker>();
        
        // Skip(1) drops this object's own Transform, which GetComponentsInChildren returns first;
        // inactive children whose names start with "Hint" are included.
        Hints = GetComponentsInChildren<Transform>(true).Skip(1).Where(t => t.name.StartsWith("Hint")).Select(t => t.gameObject).ToArray();

        _enumerator = Hints.ToList().GetEnumerator();
    }

    public void CloseAnimated()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        _animator.Play("OUT");
        
        _timer.PlayStopAll();
    }

    public bool ResetState()
    {
        foreach (var hint in Hints)
        {
            hint.SetActive(false);
        }

        // Relies on the list enumerator supporting Reset. With no hints, MoveNext is false and
        // Current is null, so SetActive throws.
        _enumerator.Reset();
        var res = _enumerator.MoveNext();

        _enumerator.Current.SetActive(true);

        return res;
    }
    
    public bool EnableNext()
    {
        // Before the first MoveNext and past the last hint, Current is null, so nothing is hidden.
        if (_enumerator.Current)
        {
            _enumerator.Current.SetActive(false);
        }
        
        var res = _enumerator.MoveNext();

        if (!res)
        {
            return false;
        }

        _enumerator.Current.SetActive(true);
        // Plays the Switch state on layer 0, starting halfway through.
        _animator.Play("Switch", 0, 0.5f);

        return res;
    }
}

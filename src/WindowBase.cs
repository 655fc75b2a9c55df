/*
 * Tracks overlay windows through a static list of opened windows and a static Current pointer.
 * Show activates a window and makes it Current. Depending on the option, it ties the window to the
 * previous one so it closes with it, closes one other window, or hides all opened ones until it
 * closes. Close removes the window from the list, hands Current to the last one still listed,
 * detaches it from its parent, raises OnClose and deactivates it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Контроллер различных окон, что появляются поверх другого контента, например - надписи после уровней в тексте.
/// </summary>
public class WindowBase : MonoBehaviour
{
    public static WindowBase Current;
    private WindowBase _parent;
    private List<WindowBase> _hiddenByMe;
    public UnityEvent OnClose = new UnityEvent();

    public bool Active { get { return gameObject.activeInHierarchy; } }

    public enum ShowOptions
    {
        Stacked,
        CloseOthers,
        HideOthers,
    }


    public void ShowHideOthers()
    {
        Show(ShowOptions.HideOthers);
    }

    public void Show(ShowOptions showOpts = ShowOptions.Stacked, Action onShow = null)
    {
        gameObject.SetActive(true);
        var previous = Current;
        Current = this;
        switch (showOpts)
        {
            case ShowOptions.Stacked:
                _parent = previous;
                if (_parent && _parent != this)
                {
                    // A stacked child listens to its parent's OnClose, so closing the parent
                    // closes the child too, cascading down the stack.
                    _parent.OnClose.AddListener(Close);
                }
                break;
            case ShowOptions.CloseOthers:
                // Closes only the first other opened window, not all of them.
                var any = _allOpened.FirstOrDefault(w => w != this);
                if (any)
                {
                    any.Close();
                }
                break;
            case ShowOptions.HideOthers:
                _hiddenByMe = new List<WindowBase>();
                // Hidden windows stay in _allOpened, so Current and later CloseOthers calls still
                // count them.
                foreach (var item in _allOpened)
                {
                    item.gameObject.SetActive(false);
                    _hiddenByMe.Add(item);
                }
                // Added once however often the window is shown this way.
                OnClose.RemoveListener(ShowHidden);
                OnClose.AddListener(ShowHidden);
                break;
            default:
                throw new ArgumentOutOfRangeException("showOpts", showOpts, null);
        }

        if (!_allOpened.Contains(this))
            _allOpened.Add(this);

        if (onShow != null)
            onShow();
    }

    private void ShowHidden()
    {
        foreach (var item in _hiddenByMe)
        {
            item.gameObject.SetActive(true);
        }
    }

    public void Close()
    {
        _allOpened.Remove(this);
        if (Current == this)
        {
            Current = _allOpened.LastOrDefault();
        }
        if (_parent)
        {
            _parent.OnClose.RemoveListener(Close);
        }
        OnClose.Invoke();
        gameObject.SetActive(false);
    }

    private static List<WindowBase> _allOpened = new List<WindowBase>(); 

}

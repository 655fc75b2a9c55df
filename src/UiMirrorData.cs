/*
 * Holds the count of one effector type and keeps its spawned UI counter in step. InitView must run
 * before Count is set. Without a view, setting Count does nothing and the stored value keeps its
 * serialized number.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

/// <summary>
/// Данные о количестве отражателей определенного типа, и сопутствующих элементов UI.
/// </summary>
[Serializable]
public class UiMirrorData
{
    /// <summary>
    /// Тип отражателя
    /// </summary>
    public EffectorTypeEnum Type;

    private EffectorCountView _view;

    [SerializeField]
    [FormerlySerializedAs("Count")]
    private int _count;

    public void InitView(ToggleGroup root, bool glow)
    {

        Transform transform = root.InstantiateAsChild(ResourceManager.UI.UiMirror);
        _view = transform.GetComponentInChildren<EffectorCountView>().Init(this, root, glow);
        _view.InitDrag();
    }

    public int Count
    {
        get { return _count; }
        set
        {
            if (!_view)
                return;
            _view.CountText = value.ToString();
            _count = value;
            if (value == 0)
            {
                // When a count reaches zero, the first other counter two levels above this toggle
                // with some left gets its toggle switched on; if none has any left, nothing
                // changes.
                var enabled = _view.Toggle.transform.parent.parent.GetComponentsInChildren<EffectorCountView>().FirstOrDefault(t => t != _view && t.Data.Count > 0);
                if (enabled)
                    enabled.Toggle.isOn = true;
            }
        }
    }
}

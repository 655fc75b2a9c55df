using System.Linq;
using RayTrace.GUI;
using UnityEngine;

/// <summary>
/// The level chooser: its slots show every level of every box, in order.
/// </summary>
public class BoxesGrid : MonoBehaviour
{
    void OnEnable()
    {
        var searchData = StaticLevelData.LevelData();
        var levels = StaticLevelData.Instance.LevelGroups.SelectMany(g => g.Levels).ToArray();
        var slots = GetComponentsInChildren<LevelSlotView>(true);
        for (var i = 0; i < slots.Length && i < levels.Length; i++)
        {
            slots[i].Init(levels[i], searchData);
        }
    }
}

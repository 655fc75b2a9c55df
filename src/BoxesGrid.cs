using System.Linq;
using RayTrace.GUI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level chooser: its slots show every level of every box, in order; only the levels of open
/// boxes can be chosen.
/// </summary>
public class BoxesGrid : MonoBehaviour
{
    void OnEnable()
    {
        var searchData = StaticLevelData.LevelData();
        var levels = StaticLevelData.Instance.LevelGroups.SelectMany(g => g.Levels.Select(l => new { Box = g, Level = l })).ToArray();
        var slots = GetComponentsInChildren<LevelSlotView>(true);
        for (var i = 0; i < slots.Length && i < levels.Length; i++)
        {
            slots[i].Init(levels[i].Level, searchData);
            slots[i].GetComponent<Button>().interactable = !searchData.Locked(levels[i].Box);
        }
    }
}

/*
 * Activates this panel and shows only the box at index boxNumber, hiding every other box.
 */
using UnityEngine;

public class BoxUnlocked : MonoBehaviour
{
    public GameObject[] Boxes;

    public void Show(RayTrace.GUI.StaticLevelData.SearchData data, int boxNumber)
    {
        gameObject.SetActive(true);
        for (var i = 0; i < Boxes.Length; i++)
        {
            Boxes[i].SetActive(i==boxNumber);
        }
    }
}

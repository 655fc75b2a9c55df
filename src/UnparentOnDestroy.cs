/*
 * When destroyed, detaches the Unparent transform to the scene root so it survives, and activates
 * it if Enable is set.
 */
using UnityEngine;

public class UnparentOnDestroy : MonoBehaviour
{
    public Transform Unparent;
    public bool Enable = true;

    void OnDestroy()
    {
        Unparent.SetParent(null);
        if (Enable)
        {
            Unparent.gameObject.SetActive(true);
        }
    }
}

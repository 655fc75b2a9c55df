/*
 * Makes the assigned CanvasGroup fully transparent when the component starts.
 */
using UnityEngine;

public class CanvasGroupAlphaAtStart : MonoBehaviour 
{
    [SerializeField]
    private CanvasGroup _Group;

    private void Start()
    {
        _Group.alpha = 0f;
    }
}

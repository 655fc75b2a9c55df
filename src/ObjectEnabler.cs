using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Plays the in or out animation of the grid elements under it; the out transition reports its
/// end after a set time.
/// </summary>
public class ObjectEnabler : MonoBehaviour
{
    [SerializeField] float _outSeconds = 0.5f;
    public UnityEvent OnOutCompleted = new UnityEvent();

    public bool InOut
    {
        set
        {
            foreach (var element in GetComponentsInChildren<GridElement>())
            {
                if (value)
                {
                    element.InAnimation();
                }
                else
                {
                    element.OutAnimation();
                }
            }

            if (!value)
            {
                StartCoroutine(Extensions.DelayedAction(_outSeconds, OnOutCompleted.Invoke));
            }
        }
    }
}

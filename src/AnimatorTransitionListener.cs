/*
 * Raises OnEnd during transitions on layer 0 of the attached Animator when the source state
 * matches StateA and the target state matches StateB. The names are hashed once in Awake. Each
 * Update compares them with the short name hashes, so OnEnd fires on every frame of a matching
 * transition.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Вызывает каллбэк по окнончанию анимации.
/// </summary>
[RequireComponent(typeof(Animator))]
public class AnimatorTransitionListener : MonoBehaviour
{
    public string StateA;
    public string StateB;

    private int _hashA;
    private int _hashB;

    private bool useA;
    private bool useB;

    public UnityEvent OnEnd = new UnityEvent();
    private Animator _animatorController;

    private void Awake()
    {
        useA = !string.IsNullOrEmpty(StateA);
        useB = !string.IsNullOrEmpty(StateB);
        _hashA = Animator.StringToHash(StateA);
        _hashB = Animator.StringToHash(StateB);
        _animatorController = GetComponent<Animator>();
    }

    public void Update()
    {
        if (_animatorController.IsInTransition(0))
        {
            // An empty StateA or StateB acts as a wildcard; with both empty, any transition
            // matches.
            var isA = !useA || useA && _animatorController.GetCurrentAnimatorStateInfo(0).shortNameHash == _hashA;
            var isB = !useB || useB && _animatorController.GetNextAnimatorStateInfo(0).shortNameHash == _hashB;

            if (isA && isB)
            {
                OnEnd.Invoke();
            }
        }
    }
}

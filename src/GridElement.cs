/*
 * Base class for objects that live on the grid: enabling registers the GameObject in
 * Level.Instance.Grid, and disabling deregisters it. SetPosition moves an object by going through
 * both steps, and the class can also play IN or OUT states on child animators that have both
 * states.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.Serialization;


public abstract class GridElement : MonoBehaviour
{
    private Animator[] _animators;
    private static int _outStateHash = Animator.StringToHash("OUT");
    private static int _inStateHash = Animator.StringToHash("IN");



    protected void Awake()
    {
        Init();
    }

    private void Init()
    {
        if (_animators == null)
        {
            // Cached once; only animators whose layer 0 has both OUT and IN states are kept.
            _animators = gameObject.GetComponentsInChildren<Animator>().Where(a => a.HasState(0, _outStateHash) && a.HasState(0, _inStateHash)).ToArray();
        }
    }

    protected virtual void OnEnable()
    {
        Level.Instance.Grid.Register(gameObject);
    }

    public virtual void SetPosition(Vector3 pos)
    {
        // Deregistering first frees the old tile before the object registers at the new position.
        Level.Instance.Grid.Deregister(gameObject);
        transform.position = pos;
        Level.Instance.Grid.Register(gameObject);
    }

    protected virtual void OnDisable()
    {
        Level.Instance.Grid.Deregister(gameObject);
    }

    public virtual void OutAnimation()
    {
        // Repeated here because Awake may not have run yet, e.g. on an inactive object.
        Init();
        foreach (var a in _animators)
        {
            a.Play(_outStateHash);
        }
    }

    public virtual void InAnimation()
    {
        Init();
        foreach (var a in _animators)
        {
            a.Play(_inStateHash);
        }
    }

    protected void Reset()
    {
        var pos = transform.position;
        // Called by the Unity editor on Reset, it snaps x and z to whole tiles.
        pos[0] = Mathf.RoundToInt(pos[0]);
        pos[2] = Mathf.RoundToInt(pos[2]);
        transform.position = pos;
    }
}

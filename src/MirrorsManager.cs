/*
 * Tracks how many of each placeable effector remain and spawns the type chosen in the GUI toggle
 * group. Start rebuilds the mirror buttons under the GUI root from Effectors, and Awake caches
 * that root's ToggleGroup. The Place methods read the first active toggle to pick a type and
 * return null when its count is below one. Counts change only through SpendEffector and
 * RetreiveEffector, so placing an element does not spend one by itself.
 */
using System.Linq;
using RayTrace.GUI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;

public class MirrorsManager : MonoBehaviour
{
    public int SelectedMirror;

    [FormerlySerializedAs("Mirrors")]
    public UiMirrorData[] Effectors;

    private ToggleGroup _layoutRoot;
    
    public void Start()
    {
        var root = GameCore.Instance.GuiManager.Mirrors;

        foreach (Transform child in root.transform)
        {
            Object.Destroy(child.gameObject);
        }

        var toggleGroup = root.GetComponent<ToggleGroup>();
        // Multiple is true only when Effectors has more than one entry; each view receives it
        // along with the toggle group.
        var multiple = Effectors.Length > 1;
        foreach (var e in Effectors)
        {
            e.InitView(toggleGroup, multiple);
        }
    }

    protected void Awake()
    {
        var root = GameCore.Instance.GuiManager.Mirrors;
        if (!root)
        {
            return;
        }
        _layoutRoot = root.GetComponent<ToggleGroup>();
    }

    public void SpendEffector(Raytrace.GameInput.IInputSlot effector)
    {
        // Every entry whose Type matches is decremented, not only the first.
        foreach (var effectorData in Effectors.Where(m => m.Type == effector.EffectorType()))
        {
            --effectorData.Count;
        }
    }
    public void RetreiveEffector(Raytrace.GameInput.IInputSlot effector)
    {
        foreach (var effectorData in Effectors.Where(m => m.Type == effector.EffectorType()))
        {
            ++effectorData.Count;
        }
    }

    public GridElement PlaceUserElementDrag(Vector3 pos)
    {
        var firstEnabled = _layoutRoot.ActiveToggles().FirstOrDefault();
        
        // Uses the first active toggle; that view's Data decides both the count check and which
        // prefab is spawned.
        var view = firstEnabled.GetComponent<EffectorCountView>();
        if (view.Data.Count < 1)
        {
            return null;
        }
        
        return Instantiate(ResourceManager.Objects.UserElement(view.Data.Type), pos, Quaternion.identity);
    }

    public GridElement PlaceUserElement(Vector3 pos)
    {
        var firstEnabled = _layoutRoot.ActiveToggles().FirstOrDefault();
        
        var view = firstEnabled.GetComponent<EffectorCountView>();
        if (view.Data.Count < 1)
        {
            return null;
        }
        
        var mirror = Instantiate(ResourceManager.Objects.UserElement(view.Data.Type), pos, Quaternion.identity);
        // Unlike PlaceUserElementDrag, this method also passes the new element through
        // SetPosition.
        mirror.SetPosition(pos);
        return mirror;
    }
}

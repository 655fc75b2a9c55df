/*
 * Loads assets from Resources by path and caches them per path, so reading a property again
 * returns the same object without reloading. ScriptableObjects and prefabs use separate caches.
 * ObjectsRoot and UiRoot group the fixed paths of effect, object and UI prefabs.
 */
using RayTrace.GUI;
using UnityEngine;
using System.Collections.Generic;

public static class ResourceManager
{
    public static ObjectsRoot Objects = new ObjectsRoot();
    public static UiRoot UI = new UiRoot();

    public static Toolbox Toolbox => Scriptable<Toolbox>("Toolbox");
    
    public static StaticLevelData StaticLevelData => Scriptable<StaticLevelData>("StaticLevelData");

    public static RaySettings RayRecipes => Scriptable<RaySettings>("RayRecipes");
    
    /// <summary>
    /// Hide flags are set only on first load; later calls with other flags get the cached object
    /// unchanged.
    /// </summary>
    public static T Scriptable<T>(string path, HideFlags h = HideFlags.None) where T : ScriptableObject
    {
        if (Scriptables.TryGetValue(path, out var o))
        {
            return (T) o;
        }

        var obj = Resources.Load<T>(path);
        Scriptables[path] = obj;
        obj.hideFlags = h;
        return obj;
    }

    public static T Prefab<T>(string path) where T : Object
    {
        if (Prefabs.TryGetValue(path, out var o))
        {
            return (T) o;
        }

        var obj = Resources.Load<T>(path);
        // A failed load stores null, so later calls return null from the cache without retrying.
        Prefabs[path] = obj;
        return obj;
    }

    /// <summary>
    /// Paths compare by exact characters, so differently cased spellings are separate cache
    /// entries.
    /// </summary>
    private static readonly Dictionary<string, Object> Prefabs = new Dictionary<string, Object>(System.StringComparer.Ordinal);
    private static readonly Dictionary<string, ScriptableObject> Scriptables = new Dictionary<string, ScriptableObject>(System.StringComparer.Ordinal);

    public class ObjectsRoot
    {
        public RayDestroyFx LaserDestroy => Prefab<RayDestroyFx>("Fx/LaserDestroy");
        public DeintersectorFx DeintersectorFx => Prefab<DeintersectorFx>("Fx/LaserDeintersect");
        public Transform Laser => Prefab<Transform>("Objects/LaserNew");

        private readonly string[] _paths = new string[]
        {
            "Objects/Mirror",
            "Objects/Deintersector"
        };

        public GridElement UserElement(EffectorTypeEnum e)
        {
            // The enum's integer value indexes _paths; only 0 and 1 are valid, and other values
            // throw IndexOutOfRangeException.
            var typeIdx = (int)e;
            return Prefab<GridElement>(_paths[typeIdx]);
        }
    }


    public class UiRoot
    {
        public GameObject RateUs => Prefab<GameObject>("UI/Popups/RateUs");
        public Transform UiMirror => Prefab<Transform>("UI/UiMirror");
        public DraggingView DragView => Prefab<DraggingView>("UI/DragView");
        public QuitWindow QuitWindow => Prefab<QuitWindow>("UI/Popups/QuitWindow");
    }
}

// Part of the plain stand-in for the Unity engine (see Engine.cs): scenes, events, the event system
// and the UI components that the game's scripts use.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Imitates Unity's scene loading, its events and the few UI controls that the game uses.
    /// SceneManager only queues loads and unloads. ProcessPending then destroys the root objects of
    /// each scene being unloaded, builds each queued scene through its registered builder, and
    /// wakes the objects that the build created. UnityEvent runs the listeners wired in a scene
    /// before those added in code. Toggle and ToggleGroup keep at least one toggle of a group on
    /// unless the group allows switching off.
    /// </summary>
    public enum LoadSceneMode { Single, Additive }

    /// <summary>
    /// Scene is a class here and is compared by reference, whereas in Unity it is a struct compared
    /// by its handle.
    /// </summary>
    public class Scene
    {
        internal Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; }
        public int buildIndex { get; }

        public GameObject[] GetRootGameObjects() =>
            Engine.Objects.Where(g => g.transform.parent == null && g._scene == this).ToArray();
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<int, (string name, Action build)> Builders = new Dictionary<int, (string, Action)>();
        private static readonly List<Scene> Loaded = new List<Scene>();
        private static readonly List<(int index, AsyncOperation op)> PendingLoads = new List<(int, AsyncOperation)>();
        private static readonly List<(Scene scene, AsyncOperation op)> PendingUnloads = new List<(Scene, AsyncOperation)>();
        internal static Scene Active;

        /// <summary>The scene is built at the next frame.</summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            // The mode is ignored, so every load adds its scene beside the others, unlike Unity,
            // where Single first unloads the scenes already loaded.
            var op = new AsyncOperation();
            PendingLoads.Add((sceneBuildIndex, op));
            return op;
        }

        /// <summary>The scene's objects are destroyed at the next frame.</summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            PendingUnloads.Add((scene, op));
            return op;
        }

        /// <summary>New objects made outside a scene build go to the active scene.</summary>
        public static void SetActiveScene(Scene scene)
        {
            Active = scene;
        }

        internal static void ProcessPending()
        {
            var unloads = PendingUnloads.ToArray();
            PendingUnloads.Clear();
            foreach (var (scene, op) in unloads)
            {
                foreach (var root in scene.GetRootGameObjects()) Engine.DestroyNow(root);
                Loaded.Remove(scene);
                if (Active == scene) Active = Loaded.FirstOrDefault();
                op.progress = 1;
                op.isDone = true;
            }
            var loads = PendingLoads.ToArray();
            PendingLoads.Clear();
            foreach (var (index, op) in loads)
            {
                Load(index);
                op.progress = 1;
                op.isDone = true;
            }
        }

        /// <summary>Builds the scene, then wakes its objects in creation order.</summary>
        internal static void Load(int index)
        {
            var (name, build) = Builders[index];
            var scene = new Scene(name, index);
            Loaded.Add(scene);
            if (Active == null) Active = scene;
            var first = Engine.Objects.Count;
            Engine.Building = scene;
            try
            {
                build();
            }
            finally
            {
                Engine.Building = null;
            }
            foreach (var g in Engine.Objects.Skip(first).ToArray())
            {
                if (g.activeInHierarchy) Engine.WakeObject(g);
            }
        }

        internal static void Reset()
        {
            Loaded.Clear();
            PendingLoads.Clear();
            PendingUnloads.Clear();
            Active = null;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
    }

    /// <summary>
    /// Listeners wired in a scene (stand-in only: AddPersistentListener) run first and are not
    /// removed by RemoveAllListeners, as with Unity's persistent calls.
    /// </summary>
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> _persistent = new List<UnityAction>();
        private readonly List<UnityAction> _calls = new List<UnityAction>();

        public void AddPersistentListener(UnityAction call) => _persistent.Add(call);

        /// <summary>Instantiate copies the wired listeners, pointed at the copies of their targets.</summary>
        internal void CopyPersistentTo(UnityEvent copy, Func<Object, Object> target)
        {
            foreach (var call in _persistent)
            {
                copy._persistent.Add(call.Target is Object o ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target(o), call.Method) : call);
            }
        }

        public void AddListener(UnityAction call) => _calls.Add(call);
        public void RemoveListener(UnityAction call) => _calls.Remove(call);
        public void RemoveAllListeners() => _calls.Clear();

        public void Invoke()
        {
            foreach (var call in _persistent.Concat(_calls).ToArray()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> _calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => _calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _calls.Remove(call);
        public void RemoveAllListeners() => _calls.Clear();

        public void Invoke(T0 arg0)
        {
            foreach (var call in _calls.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }
        public int pixelDragThreshold { get; set; } = 10;

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

        private void OnEnable()
        {
            current = this;
        }
    }

    public struct RaycastResult
    {
        public Vector3 worldPosition;
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }

        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Text : MonoBehaviour
    {
        [SerializeField] private string m_Text = "";
        [SerializeField] private Font m_Font;
        [SerializeField] private FontStyle m_FontStyle;

        public string text { get { return m_Text; } set { m_Text = value; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; } }
    }

    public class Image : MonoBehaviour
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Sprite overrideSprite { get; set; }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick => m_OnClick;
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;

        public ToggleEvent onValueChanged { get; } = new ToggleEvent();

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group) m_Group.UnregisterToggle(this);
                m_Group = value;
                if (value && gameObject.activeInHierarchy) value.RegisterToggle(this);
            }
        }

        /// <summary>In a group, switching one on switches the others off, and the last one on stays on unless the group allows switching off.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                if (!value && m_Group && !m_Group.allowSwitchOff && !m_Group.ActiveToggles().Any(t => t != this)) return;
                m_IsOn = value;
                if (value && m_Group) m_Group.NotifyToggleOn(this);
                onValueChanged.Invoke(value);
            }
        }

        private void OnEnable()
        {
            if (m_Group) m_Group.RegisterToggle(this);
        }

        private void OnDisable()
        {
            if (m_Group) m_Group.UnregisterToggle(this);
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        private readonly List<Toggle> _toggles = new List<Toggle>();

        public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

        public void RegisterToggle(Toggle toggle)
        {
            if (!_toggles.Contains(toggle)) _toggles.Add(toggle);
            EnsureValidState();
        }

        internal void UnregisterToggle(Toggle toggle)
        {
            _toggles.Remove(toggle);
            EnsureValidState();
        }

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (var other in _toggles.Where(t => t != toggle).ToArray()) other.isOn = false;
        }

        private void EnsureValidState()
        {
            if (!allowSwitchOff && !AnyTogglesOn() && _toggles.Count > 0) _toggles[0].isOn = true;
        }

        public IEnumerable<Toggle> ActiveToggles() => _toggles.Where(t => t.isOn);
        public bool AnyTogglesOn() => _toggles.Any(t => t.isOn);
    }
}

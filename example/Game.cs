using System;
using System.Globalization;
using System.IO;
using System.Linq;
using RayTrace.GUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RayTrace.Example
{
    /// <summary>
    /// Starts the game as the player would and runs the typed commands: frames, the player's
    /// pointer on the level and on the UI, and the messages the Android activity sends.
    /// </summary>
    public static class Game
    {
        static bool _registered;

        /// <summary>Loads the main scene and runs two frames, so that the intro is up.</summary>
        public static void Start(string dataPath = null)
        {
            StandIn.Reset();
            if (dataPath != null) Application.persistentDataPath = dataPath;
            if (!_registered) Scenes.Register();
            _registered = true;
            StandIn.LoadFirstScene();
            Frames(2);
        }

        public static void Frames(int count)
        {
            for (var i = 0; i < count; i++) StandIn.Frame();
        }

        /// <summary>Runs one command and returns what it prints.</summary>
        public static string Run(string line)
        {
            var w = new StringWriter();
            var a = line.Split((char[]) null, StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0) return "";
            try
            {
                switch (a[0])
                {
                    case "frames": Frames(int.Parse(a[1])); break;
                    case "tap": Input.OnPointerClick(Pointer(F(a[1]), F(a[2]))); break;
                    case "drag":
                        Input.OnBeginDrag(Pointer(F(a[1]), F(a[2])));
                        Input.OnDrag(Pointer(F(a[3]), F(a[4])));
                        Input.OnEndDrag(Pointer(F(a[3]), F(a[4])));
                        break;
                    case "place":
                        var p = Pointer(F(a[2]), F(a[3]));
                        var drag = Inventory(int.Parse(a[1])).GetComponent<GestureDrag>();
                        drag.OnBeginDrag(p);
                        drag.OnDrag(p);
                        drag.OnEndDrag(p);
                        break;
                    case "select": Inventory(int.Parse(a[1])).Toggle.isOn = true; break;
                    case "click": Click(string.Join(" ", a.Skip(1))); break;
                    case "toggle": Find<Toggle>(a[1]).isOn = a[2] == "on"; break;
                    case "send": GameObject.Find(a[1]).SendMessage(a[2], a.Length > 3 ? a[3] : null); break;
                    case "show": Show(w); break;
                    default: w.WriteLine("unknown command: " + a[0]); break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is InvalidOperationException || e is NullReferenceException)
            {
                w.WriteLine("cannot do that: " + e.Message);
            }
            return w.ToString();
        }

        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        static Level CurrentLevel => Level.Instance ? Level.Instance : throw new InvalidOperationException("no level is loaded");

        static GameInput Input => CurrentLevel.GameInput;

        /// <summary>
        /// What the camera's raycast gives: the top of the floor cube under the pointer, or nothing
        /// (the zero vector) off the floor.
        /// </summary>
        static PointerEventData Pointer(float x, float z)
        {
            var onFloor = CurrentLevel.Grid.Tiles.TryGetValue(new Vector3(x, 0, z), out var tile) && tile.FloorSlot;
            var hit = onFloor ? new Vector3(x, 0.5f, z) : Vector3.zero;
            return new PointerEventData(EventSystem.current) { pointerCurrentRaycast = new RaycastResult { worldPosition = hit } };
        }

        static EffectorCountView[] InventoryViews => GameCore.Instance.GuiManager.Mirrors.GetComponentsInChildren<EffectorCountView>();

        static EffectorCountView Inventory(int number) => InventoryViews[number - 1];

        static T Find<T>(string name) where T : Component =>
            UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name) ??
            throw new InvalidOperationException("no " + name + " on screen");

        static void Click(string name)
        {
            var button = Find<Button>(name);
            if (!button.interactable) throw new InvalidOperationException(name + " is not interactable");
            EventSystem.current.SetSelectedGameObject(button.gameObject);
            button.onClick.Invoke();
        }

        static string P(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##})", Math.Round(v.x, 2) + 0.0, Math.Round(v.z, 2) + 0.0);

        static void Show(TextWriter w)
        {
            var core = GameCore.Instance;
            var scenes = UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null)
                .Select(g => g.scene.name).Distinct();
            w.WriteLine("scenes: " + string.Join(", ", scenes));
            var title = GameObject.Find("Title");
            if (title && title.scene.name == "Intro") w.WriteLine("title: " + title.GetComponent<Text>().text);
            var level = core.CurrentLevel;
            if (level)
            {
                var id = level.IsTutorial ? "tutorial" : core.LevelLoader.CurrentLevel?.PathId;
                w.WriteLine("level: " + id + (level.RayManager.LevelEnded ? ", ended" : "") + (Time.timeScale < 1 ? ", paused" : ""));
                foreach (var ray in level.RayManager.AllSegments.Distinct())
                {
                    w.WriteLine($"  ray {ray.Id} {ray.Color} {P(ray.Start)} -> {P(ray.End)}");
                }
                foreach (var r in UnityEngine.Object.FindObjectsOfType<Receiver>())
                {
                    var wrong = r.transform.FindChild("View/WrongColorFX").gameObject.activeSelf;
                    w.WriteLine($"  receiver {r.RayColor} at {P(r.transform.position)}: " + (r.Rays.Any() ? "lit" : wrong ? "wrong colour" : "dark"));
                }
                foreach (var t in UnityEngine.Object.FindObjectsOfType<Timer>())
                {
                    w.WriteLine($"  timer {t.RayColor} at {P(t.transform.position)}: " + (t.Ray ? "holding its ray" : t.GetComponentInChildren<Text>().text + " s"));
                }
                foreach (var m in UnityEngine.Object.FindObjectsOfType<Mirror>())
                {
                    w.WriteLine($"  {m.name} at {P(m.transform.position)}, facing {P(m.transform.forward)}");
                }
                var inventory = InventoryViews.Select((v, i) => $"{i + 1}. {v.Data.Type} x{v.Data.Count}" + (v.Toggle.isOn ? " (selected)" : ""));
                w.WriteLine("inventory: " + string.Join(", ", inventory));
            }
            var gui = core.GuiManager;
            var menus = new[] { gui.LevelsMenu.gameObject, gui.LevelEndMenu, gui.GameMenu, gui.HintPanel.gameObject, gui.BoxUnlocked.gameObject, core.LevelLoader.NextBoxLockedPopup.gameObject }
                .Concat(new[] { "LevelHint", "Watch video", "Skip", "RateUs(Clone)" }.Select(GameObject.Find))
                .Where(g => g && g.activeInHierarchy).Select(g => g.name);
            w.WriteLine("on screen: " + string.Join(", ", menus));
            var hint = GameObject.Find("LevelHint");
            if (hint) w.WriteLine("hint: " + string.Join(", ", hint.GetComponentsInChildren<Text>().Select(t => t.text)));
            var state = core.PlayerState;
            w.WriteLine("tutorial passed: " + state.Get(s => s.TutorialPassed) + "; levels done: " + string.Join(", ", state.Get(s => s.LevelsDone)) +
                        "; boxes unlocked: " + string.Join(", ", state.Get(s => s.BoxesUnlocked)) + "; sound: " + (GameCore.PlayerPrefsHelper.SoundOff ? "off" : "on"));
        }
    }
}

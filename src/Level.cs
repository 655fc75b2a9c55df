using System.Linq;
using RayTrace.GUI;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;
public class Level : MonoBehaviour
{
    public Grid        Grid;

    [HideInInspector] 
    public GameInput GameInput;
    
    [HideInInspector]
    public MirrorsManager MirrorsManager;
    
    public RayManager     RayManager;

    [System.NonSerialized]
    public LevelSettings Settings;

    private bool       _paused;

    public GuiManager RootGui => GameCore.Instance.GuiManager;

    [FormerlySerializedAs("IsTutor")] 
    public bool IsTutorial = false;

    public bool PerLevelMode => GameCore.PerLevelMode;

    public bool PauseAndBlur
    {
        set
        {
            _paused = value;
            
            // A tiny scale instead of zero keeps time-driven UI and coroutines creeping forward
            // while the level looks frozen; setting false restores normal speed.
            Time.timeScale = value ? 0.001f : 1f;
            GameInput.CameraStuff.Blur = value;
        }
    }
    
    /// <summary>
    /// Runs from Awake only when GameCore exists, so a level scene opened on its own skips all
    /// setup. Resets time scale in case the previous level was left paused.
    /// </summary>
    public void Init()
    {
        Time.timeScale = 1f;
        
        RootGui.GameMenu.SetActive(true);
        
        Settings = Toolbox.Instance.LevelSettings;
        
        // Applied per level from shared settings, so each loaded level re-applies it.
        Screen.sleepTimeout = Settings.ScreenSleepsAfterSeconds;

        GameCore.Instance.GuiManager.Init();
        // Must be set before anything reads Level.Instance, which only forwards to this field.
        GameCore.Instance.CurrentLevel = this;
        
        Grid = new Grid();

        RayManager = new RayManager();
        RayManager.Init();
        
        // Takes the first MirrorsManager in the loaded scenes; with several present the choice is
        // not defined.
        MirrorsManager = FindObjectOfType<MirrorsManager>();

        InOut = true;
        
        // Tutorial levels hide the game menu even though it was just activated above.
        GameCore.Instance.GuiManager.GameMenu.SetActive(!IsTutorial);
    }

    private void OnDrawGizmos()
    {
        if (Grid == null)
        {
            return;
        }
        
        foreach (var kvp in Grid.Tiles)
        {
            kvp.Value.Draw();
        }
    }

    /// <summary>
    /// Write-only; plays the scene's in or out transition. Without an ObjectEnabler it only logs
    /// and does nothing.
    /// </summary>
    public bool InOut
    {
        set
        {
            var enabler = FindObjectOfType<ObjectEnabler>();
            if (!enabler)
            {
                Debug.Log("No enabler found");
                return;
            }
            enabler.InOut = value;
        }
    }

    public static Level Instance => GameCore.Instance.CurrentLevel;

    /// <summary>
    /// Expects worldPos to be an existing grid key; the dictionary indexer throws for any other
    /// position.
    /// </summary>
    public void PlaceMirror(Vector3 worldPos)
    {
        var tile = Grid.Tiles[worldPos];
        if (tile.State != Tile.StateEnum.Free)
        {
            return;
        }
        var mirror = MirrorsManager.PlaceUserElement(tile.Pos);
        // Null when no mirrors of the selected type remain.
        if (!mirror)
        {
            return;
        }
        tile.Values.Add(mirror.gameObject);
    }

    private void Awake()
    {
        // Scans every root object, including inactive children, and replaces known English labels
        // by exact text match before Init runs.
        var gos = FindObjectsOfType<GameObject>();
        foreach (var go in gos)
        {
            if (go.transform.parent == null)
            {
                Debug.Log(go.name + "=========");
                Text[] Texts = go.GetComponentsInChildren<Text>(true);
                for (int i = 0; i < Texts.Length; i++)
                {
                    Debug.Log(Texts[i].text + "=======******(1)(1)(1)********=========" + Texts[i].name);
                    if (Texts[i].text == "Tap on cube to place a mirror")
                    {
                        Texts[i].text = "点击反射";
                    }
                    if (Texts[i].text == "Tap on mirror to rotate it")
                    {
                        Texts[i].text = "点击镜子旋转它";
                    }
                    if (Texts[i].text == "drag a mirror on free cube")
                    {
                        Texts[i].text = "在自由立方体上拖动镜像";
                    }
                    if (Texts[i].text == "Move mirror away from cubes to remove it.")
                    {
                        Texts[i].text = "将镜子移离立方体以移除它";
                    }
                    if (Texts[i].text == "Skip tutorial")
                    {
                        Texts[i].text = "跳过教程";
                    }
                    if (Texts[i].text == "Complete more levels to unlock")
                    {
                        Texts[i].text = "完成更关卡以解锁";
                    }
                    if (Texts[i].text == "Level completed")
                    {
                        Texts[i].text = "通关";
                    }
                    // Substring match: any label containing "next" is replaced wholesale, not just
                    // the word.
                    if (Texts[i].text.Contains("next"))
                    {
                        Texts[i].text = "下一关";
                    }
                    if (Texts[i].text == "Direct laser at target")
                    {
                        Texts[i].text = "激光瞄准目标";
                    }
                    if (Texts[i].text.Contains("Available mirrors"))
                    {
                        Texts[i].text = "可用的镜像";
                    }
                    if (Texts[i].text == "Watch video")
                    {
                        Texts[i].text = "观看视频";
                    }
                    if (Texts[i].text == "Hints")
                    {
                        Texts[i].text = "提示";
                    }
                    // Only this rule keeps the rest of the label and swaps the word in place.
                    if (Texts[i].text.Contains("box"))
                    {
                        Texts[i].text = Texts[i].text.Replace("box", "箱子");
                    }
                    if (Texts[i].text == "Coming soon!")
                    {
                        Texts[i].text = "即将推出！";
                    }
                    if (Texts[i].text.Contains("you can move and zoom"))
                    {
                        Texts[i].text = "你可以移动并放大视野！";
                    }
                }
            }
        }
        Debug.Log("Level_Awake=============");
        // Without GameCore the level is left uninitialised, so Update-time calls on its managers
        // would fail.
        if (!GameCore.Instance)
        {
            return;
        }
        Init();
    }

    private void Start()
    {
        Debug.Log("Level_Start=============");
        // Calls methods on the current Android activity; these exist only in the Android build.
#if UNITY_ANDROID
        var androidObject = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activityObject = androidObject.GetStatic<AndroidJavaObject>("currentActivity");
        activityObject.Call("ShowBanner");
        
        var androidObject_Game = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activityObject_Game = androidObject_Game.GetStatic<AndroidJavaObject>("currentActivity");
        // Requests an interstitial ad to be preloaded so EndLevel can show it.
        activityObject_Game.Call("GameADprestrain",1);
#endif
        
        GameInput = gameObject.GetOrAddComponent<GameInput>().Init();

        // Passes the first root object that carries a LevelHint, or null when the scene has none.
        GameCore.Instance.GuiManager.HintPanel.Init(
            gameObject.scene.GetRootGameObjects()
                .Select(g => g.GetComponent<LevelHint>())
                .FirstOrDefault(h => h)
        );
    }
    
    private void FixedUpdate()
    {
        // Ray updates stop entirely while paused, not merely slowed by the time scale.
        if (_paused)
        {
            return;
        }
        RayManager.Tick();
    }

    public void LoadNext(float delay)
    {
        Debug.Log("Level_LoadNext=============");
        StartCoroutine(Extensions.DelayedAction(delay, () => GameCore.Instance.LevelLoader.LoadNext()));
    }

    public void EndLevel()
    {
        Debug.Log("Level_EndLevel=============");
        
        // The interstitial is shown and the banner hidden before progress is saved and the end
        // menu opens.
#if UNITY_ANDROID
        var androidObject = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activityObject = androidObject.GetStatic<AndroidJavaObject>("currentActivity");
        activityObject.Call("showInters");
        activityObject.Call("HideBanner");
#endif
        
        // In per-level mode finishing a level does not advance saved progress.
        if (!GameCore.PerLevelMode)
        {
            GameCore.Instance.PlayerState.PassCurrentLevel();
        }
        
        GameCore.Instance.OnLevelPassed.Invoke();
        GameCore.Instance.GuiManager.SetMenuState(GuiManager.StateEnum.LevelEnd);
    }
}

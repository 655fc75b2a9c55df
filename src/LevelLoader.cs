/*
 * Loads level scenes additively and decides which one comes next. Load and the build-index entry
 * points all run the LoadAsync coroutine, which unloads any assigned CurrentScene, reports
 * progress every frame and raises the loaded events. The _loading flag set there makes Load drop
 * requests while a load is running. LoadCurrent resumes from the saved level id, LoadNext walks
 * the static level data, and Next waits for the ending transition before moving on. A title label
 * is also rewritten to a fixed translation on start and in LoadCurrent.
 */
using System.Collections;
using System.Linq;
using RayTrace.GUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Button = UnityEngine.UI.Button;

[DisallowMultipleComponent]
public class LevelLoader : MonoBehaviour
{
    public CheatNextBoxPopup NextBoxLockedPopup;

    public SceneCallback CurrentScene;

    /// <summary>
    /// Set inside LoadAsync; a coroutine runs synchronously up to its first yield, so the flag is
    /// already true when Load returns.
    /// </summary>
    private bool _loading;
    
    public BoolEvent OnSceneLoadingProgress = new BoolEvent();

    public FloatEvent OnProgressChanged = new FloatEvent();
    
    public UnityEvent OnLevelLoaded = new UnityEvent();
    public UnityEvent OnLevelLoadStarted = new UnityEvent();

    private static bool PerLevelMode => GameCore.PerLevelMode;
    
    public void Load(LevelScene scene)
    {   
        var selected = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        Debug.Log((selected ? selected.name : "") +"---------------");
        // A call made while a load is running is dropped entirely, leaving CurrentLevel and the
        // saved id unchanged.
        if (_loading)
        {
            return;
        }
        CurrentLevel = scene;
        // Saved before loading starts, so LoadCurrent later resumes from this level.
        GameCore.PlayerPrefsHelper.LastLevelId = scene.PathId;
        OnSceneLoadingProgress.Invoke(true);
        StartCoroutine(LoadAsync(scene.BuildIndex));
    }

    public LevelScene CurrentLevel { get; set; }

    private IEnumerator LoadAsync(int buildIndex)
    {
        Debug.Log("LevelLoader_LoadAsync=========");
        OnLevelLoadStarted.Invoke();
        if (CurrentScene)
        {
            CurrentScene.Unload();
        }

        OnSceneLoadingProgress.Invoke(true);
        
        _loading = true;
        // Additive mode keeps the scene holding this loader loaded while levels are swapped beside
        // it.
        var asyncOp = SceneManager.LoadSceneAsync(buildIndex, LoadSceneMode.Additive);
        while (!asyncOp.isDone)
        {
            OnProgressChanged.Invoke(asyncOp.progress);
            
            yield return new WaitForEndOfFrame();
        }
        OnSceneLoadingProgress.Invoke(false);
        OnLevelLoaded.Invoke();
        _loading = false;
    }

    public void LoadCurrent()
    {
        Debug.Log("LevelLoader_LoadCurrent=========");
        getObject();
        var selected = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        Debug.Log((selected ? selected.name : "") +"---------------");
        if (!GameCore.Instance.PlayerState.Get(s => s.TutorialPassed))
        {
            // Goes straight to LoadAsync with build index 2, bypassing Load, so the _loading
            // check, CurrentLevel and the saved id are all left untouched.
            StartCoroutine(LoadAsync(2));
            return;
        }
        var id = GameCore.PlayerPrefsHelper.LastLevelId;
        if (!string.IsNullOrEmpty(id))
        {
            Load(StaticLevelData.SceneById(id));
            return;
        }
        // With no saved id, LevelData(null).NextLevel supplies the starting level.
        Load(StaticLevelData.LevelData(null).NextLevel);
    }

    public void LoadNext()
    {
        Debug.Log("LevelLoader_LoadNext=========");
        if (GameCore.Instance.CurrentLevel.IsTutorial)
        {
            // From a tutorial, LoadNext goes to the first level of the first group.
            Load(StaticLevelData.Instance.LevelGroups.First().Levels.First());
            return;
        }

        var staticLevelData = StaticLevelData.LevelData(CurrentLevel.PathId);
        if (staticLevelData.NextLevelIsFromBoxThatIsLocked)
        {
            // A locked next box opens the popup for the current box instead of loading anything.
            NextBoxLockedPopup.Init(staticLevelData.CurrentBox);
            return;
        }

        var next = staticLevelData.NextLevel;
        // After the very last level there is none, and the player stays on the current one.
        if (next == null)
        {
            return;
        }
        Load(next);
    }

    public void LoadLevel(bool restart)
    {
        Debug.Log("LevelLoader_LoadLevel=========");
        var current = CurrentScene;
        var level = CurrentLevel;
        LoadNext();
        // The current scene goes only once LoadNext has started another level; a locked box, the
        // last level or a load already running keep it.
        if (current && CurrentLevel != level)
        {
            current.Unload();
        }
    }

    public void Next()
    {
        Debug.Log("LevelLoader_Next=========");
        if (!GameCore.Instance.CurrentLevel.RayManager.LevelEnded)
        {
            return;
        }
        // Stops every coroutine on this loader, including any LoadAsync in progress, before the
        // transition starts.
        StopAllCoroutines();
        
        var enabler = FindObjectOfType<ObjectEnabler>();
        if (enabler)
        {
            enabler.InOut = false;
            // The load waits for the out transition to finish.
            enabler.OnOutCompleted.AddListener(() => LoadLevel(false));
        }
        else
        {
            LoadLevel(false);
        }
    }

    public void Restart()
    {
        // Reuses Load with the same scene, so a restart also stores its id again.
        Load(CurrentLevel);
    }

    public void LoadIntro()
    {
        StartCoroutine(LoadAsync(1));
    }
    
    public void getObject()
    {
        Debug.Log("LevelLoader_getObject=============");
        var gos = FindObjectsOfType<GameObject>();
        foreach (var go in gos)
        {
            if (go.transform.parent == null)
            {
                // Without the includeInactive flag, only active labels are rewritten.
                UnityEngine.UI.Text[] Texts = go.GetComponentsInChildren<UnityEngine.UI.Text>();

                foreach (var text in Texts)
                {
                    Debug.Log(text.gameObject.name + "++++====" + text.text + "********");
                    if (text.text == "R A Y T R A C E")
                    {
                        text.text = "开始";
                    }
                   
                }

            }

        }
    }
    public void Start()
    {
        getObject();
    }
}

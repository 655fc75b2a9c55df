/*
 * Holds the scene-wide GameCore singleton, which wires the game's managers together at startup.
 * Awake claims the static Instance and hooks level completion to a cloud-save counter and an
 * analytics event. It then loads the intro unless PerLevelMode is set, creates player and social
 * state, validates the last saved level, initialises purchases and ads, and scales the drag
 * threshold to screen density. Update runs postponed social actions every frame, and other code
 * can start coroutines through Schedule. PlayerPrefsHelper wraps persisted flags and level ids,
 * storing booleans as 1 or 0, and DisableAfter deactivates an animated object when it leaves a
 * state.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using RayTrace;
using RayTrace.GUI;
 


[DisallowMultipleComponent]
public class GameCore : MonoBehaviour
{
    [SerializeField, FormerlySerializedAs("eventSystem")]
    private EventSystem _eventSystem;
 
    public GuiManager GuiManager;
    public SocialManager SocialManager;
    public SocialCallback SocialCallback;
    public RayTrace.GUI.HintTimer HintTimer;


    [NonSerialized]
    public LevelLoader LevelLoader;

    
    [NonSerialized] public Level CurrentLevel;
    [NonSerialized] public PlayerState PlayerState;
    public static GameCore Instance { get; private set; }

    [SerializeField] public AdManager AdManager;
    [SerializeField] private PurchaseManager _purchaseManager;

    public UnityEvent OnLevelPassed = new UnityEvent();
    [SerializeField]
    private RepeatedEvent _saveToCloud = new RepeatedEvent();
    public static bool PerLevelMode;

    public UnityEvent OnNewHintUsed = new UnityEvent();

    public bool Authenticated
    {
        // Reads through the static Instance rather than this object, so it always answers for the
        // active singleton.
        get { return Instance.SocialManager.Authenticated; }
    }

    void Awake()
    {
        InitSingleton();
        // A second GameCore is destroyed by InitSingleton and starts nothing.
        if (Instance != this)
        {
            return;
        }
        // LevelLoader must sit on the same GameObject; it is fetched here, before LoadIntro and
        // TrackLevelPassed use it.
        LevelLoader = GetComponent<LevelLoader>();

        // Each passed level bumps the repeated cloud-save event and also records an analytics
        // event.
        OnLevelPassed.AddListener(_saveToCloud.Inc);
        OnLevelPassed.AddListener(TrackLevelPassed);
        if (!PerLevelMode)
        {
            LevelLoader.LoadIntro();
        }

        PlayerState = new PlayerState();
        // Replaces any SocialManager assigned in the inspector with a fresh instance.
        SocialManager = new SocialManager();

        StaticLevelData.Instance.ValidateLastLevel(); 

        _purchaseManager.Init();
        AdManager.Init();

        AdjustDpi();
    }

    void Update()
    {
        SocialManager.ExecutePostponedActions();
    }

    public void Schedule(System.Collections.IEnumerator coroutine)
    {
        StartCoroutine(coroutine);
    }

   

    private void TrackLevelPassed()
    {
        // When LevelLoader has no CurrentLevel, the level is reported under the current scene's
        // name instead.
        var levelName = LevelLoader.CurrentLevel == null ? LevelLoader.CurrentScene.gameObject.scene.name :LevelLoader.CurrentLevel.SerializedName;
        UnityEngine.Analytics.Analytics.CustomEvent(RayTrace.AnalyticsHelper.LevelPassed, new Dictionary<string, object>(){{"Level", levelName}});
    }

    public static class PlayerPrefsHelper
    {
        public static bool DontAskToRate
        {
            // A missing key reads as 0, so each boolean flag here defaults to false until it is
            // set.
            get{ return PlayerPrefs.GetInt("AlreadyRated") == 1;}
            set{ PlayerPrefs.SetInt("AlreadyRated", value ?1 :0);}
        }

        public static string LastHintLevel
        {
            get{ return PlayerPrefs.GetString("LastHintLevel");}
            set{ PlayerPrefs.SetString("LastHintLevel", value);}
        }

        public static string LastLevelId
        {
            get{ return PlayerPrefs.GetString("LastLevelId");}
            set{ PlayerPrefs.SetString("LastLevelId", value);}
        }

        public static bool LoginDisabled
        {
            get { return PlayerPrefs.GetInt("LoginDisabled")==1; }
            set{ PlayerPrefs.SetInt("LoginDisabled", value ?1 :0);}
        }

        public static bool SoundOff
        {
            get { return PlayerPrefs.GetInt("SoundOff")==1; }
            set{ PlayerPrefs.SetInt("SoundOff", value ?1 :0);}
        }

        public static bool HintUsed
        {
            get { return PlayerPrefs.GetInt("HintUsed")==1; }
            set{ PlayerPrefs.SetInt("HintUsed", value ?1: 0);}
        }
    }

    private void AdjustDpi()
    {
        var tb = Toolbox.Instance;
        // Unity reports a dpi of 0 when it is unknown, so the editor threshold is then used
        // unchanged; otherwise the threshold scales with density, e.g. an editor dpi of 100 and a
        // threshold of 5 give ceil(3.2 × 5) = 16 pixels on a 320-dpi screen.
        _eventSystem.pixelDragThreshold = Screen.dpi < 1
            ? tb.EditorWindowPixelDragThreshold
            : Mathf.CeilToInt(Screen.dpi/tb.EditorWindowDpi*tb.EditorWindowPixelDragThreshold);
    }

    /// <summary>
    /// The first GameCore to wake becomes Instance; any later one destroys its whole GameObject,
    /// not just the component.
    /// </summary>
    private void InitSingleton()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }
}

public class DisableAfter : StateMachineBehaviour
{
    /// <summary>
    /// Hides the animated object as soon as the state this behaviour sits on is exited.
    /// </summary>
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.gameObject.SetActive(false);
    }
}

using UnityEngine;
using UnityEngine.UI;

public class GuiManager : MonoBehaviour
{
    public BoxesGrid LevelsMenu;
    public GameObject LevelEndMenu;
    public GameObject GameMenu;
    public GameObject Mirrors;
    public HintPanel HintPanel;
    public RaytraceBlurPostEffect BlurEffect;
    public BoxUnlocked BoxUnlocked;
    public static bool IsTutorial;
    public StateEnum State
    {
        set
        {
            if (value == StateEnum.GameActive && _stateCache == StateEnum.CheatDetected)
                return;
            bool levelsMenuRoot = (value == StateEnum.ChooseLevels || value == StateEnum.CheatDetected);
            ShowBoxes(levelsMenuRoot);
            LevelEndMenu.SetActive(value == StateEnum.LevelEnd);
            Mirrors.gameObject.SetActive(value != StateEnum.LevelEnd && value != StateEnum.ChooseLevels && value != StateEnum.CheatDetected);
            GameMenu.SetActive(value == StateEnum.GameActive);
            _stateCache = value;
        }
    }
    private StateEnum _stateCache;
    public enum StateEnum
    {
        GameActive,
        ChooseLevels,
        LevelEnd,
        Tutor,
        Intro,
        CheatDetected
    }
    // Use this for initialization
    public void Awake()
    {
        Debug.Log("GuiManager_Awake=============");
#if UNITY_ANDROID
        //调用调启动页面
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("GameADprestrain",1);
#endif
        State = StateEnum.Intro;
    }
	/// <summary>
	/// For scripting purposes. Does not coerce incorrect state values to include those not defined in StateEnum
	/// </summary>
	/// <param name="state"></param>
	public void SetMenuState(int state)
	{
		Debug.Log("GuiManager_SetMenuState=============");
		SetMenuState((StateEnum)state);
	}

    public void SetMenuState(StateEnum state)
    {
        Debug.Log("GuiManager_SetMenuState=============");
        StopAllCoroutines();
        State = state;
    }
    /// <summary>
    /// 弹出选关
    /// </summary>
    /// <param name="flag"></param>
    public void ShowBoxes(bool flag)
    {
        Debug.Log("GuiManager_ShowBoxes=============");
        LevelsMenu.gameObject.SetActive(flag);
        Button[] buts = LevelsMenu.gameObject.GetComponentsInChildren<Button>();
        for (int i = 0; i < buts.Length; i++)
        {
            Debug.Log(buts[i].name + "================-------=");
            if ("Button - Controller" == buts[i].name)
            {
                buts[i].gameObject.SetActive(false);
            }
            if ("NOADSButton" == buts[i].name)
            {
                buts[i].gameObject.SetActive(false);
            }
            if ("Button - Achievements" == buts[i].name)
            {
                buts[i].gameObject.SetActive(false);
            }
        }

    }
    public void Init()
    {
        State = StateEnum.GameActive;
    }
}

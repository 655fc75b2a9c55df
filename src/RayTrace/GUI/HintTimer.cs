using System;
using System.Collections;
using RayTrace;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

namespace RayTrace.GUI
{
    public class HintTimer : MonoBehaviour
    {
        public Button ShowAdBtn;
        public Button HintBtn0;
        public Button HintBtn1;
        public Image CountdownTimer;
        public GameObject Root;
        public GameObject TimerRoot;

        public Text _timerText;
        private DateTime _endTime;

        private bool BoughtNoAds { get { return GameCore.Instance.PlayerState.Get(s => s.BoughtNoAds); } }

        public void Ad()
        {
            var hintUsed = GameCore.PlayerPrefsHelper.HintUsed;
            ShowAdBtn.gameObject.SetActive(hintUsed);
            TimerRoot.SetActive(!hintUsed);

            if (!hintUsed)
            {
                VisualsEnabled = true;
            }
        }

        void OnEnable()
        {
            Init();
        }

        public void Init()
        {
            Debug.Log("HintTimer_Init==========");
            StopAllCoroutines();

            if (!BoughtNoAds)
            {
                Ad();
                return;
            }
            
            CacheEndTime();
            VisualsEnabled = true;
            if(HintEnabled())
                return;

            StartCoroutine(Countdown());
            StartCoroutine(SmoothRadialCoundown());
        }

        public void WatchAd()
        {
            Debug.Log("HintTimer_WatchAd==========" + gameObject.name);
#if UNITY_ANDROID
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call("showVideo", "1");
#endif
        }

        public void OnRewardVideoFinished()
        {
            Debug.Log("HintTimer_OnRewardVideoFinished==========");
            GameCore.PlayerPrefsHelper.HintUsed = false;
                
            Ad();
        }

        IEnumerator SmoothRadialCoundown()
        {
            Debug.Log("HintTimer_SmoothRadialCoundown==========");
            var timeout = ResourceManager.Toolbox.HintTimeoutSeconds;
            while (TimerActive)
            {
                CountdownTimer.fillAmount = (float)(Subtracted.TotalSeconds / timeout);
                yield return new WaitForEndOfFrame();
            }
        }

        IEnumerator Countdown()
        {
            Debug.Log("HintTimer_Countdown==========");
            VisualsEnabled = false;
            while (TimerActive)
            {
                var time = Subtracted;

                _timerText.text = string.Format("{0}:{1}", time.Minutes.ToString("D2"), time.Seconds.ToString("D2"));
                yield return new WaitForSeconds(1f);
            }

            VisualsEnabled = true;
        }

        
        public bool VisualsEnabled
        {
            set
            {
                //0 root's component need to be disabled for Visibility
                //0 root.activeInHierarchy==false for events interruption
                Root.SetActive(!value);
                //1
                HintBtn0.interactable = value;
                //2
                HintBtn1.interactable = value;
            }
        }

        public bool HintEnabled()
        {
            Debug.Log("HintTimer_HintEnabled==========");
            if (string.IsNullOrEmpty(CurrentLevelPathId))
                return false;

            var hintLevelPathId = GameCore.Instance.PlayerState.Get(d => d.HintLevelId);
            return (StringComparer.InvariantCultureIgnoreCase.Compare(hintLevelPathId, CurrentLevelPathId) == 0) ||
                   !TimerActive;
        }

        private static string CurrentLevelPathId
        {
            get
            {
                if (GameCore.Instance.LevelLoader.CurrentLevel == null)
                    return null;
                return GameCore.Instance.LevelLoader.CurrentLevel.PathId;
            }
        }

        public void UseHint()
        {
            Debug.Log("HintTimer_UseHint==========");

            var prevHintLevelId = GameCore.Instance.PlayerState.Get(d => d.HintLevelId);
            var currentLevelId = GameCore.Instance.LevelLoader.CurrentLevel.PathId;
            if (StringComparer.InvariantCultureIgnoreCase.Equals(currentLevelId, prevHintLevelId))
                return;

            GameCore.PlayerPrefsHelper.HintUsed = true;

            GameCore.Instance.PlayerState.Set(d =>
            {
                d.HintLevelId = CurrentLevelPathId;
                d.HintTimeStamp = DateTime.UtcNow;
            });

            if (BoughtNoAds)
            {
                GameCore.Instance.LevelLoader.OnLevelLoadStarted.AddListener(UpdateTimeAndUnsubscribe);
            }
        }

        private void UpdateTimeAndUnsubscribe()
        {
            Debug.Log("HintTimer_UpdateTimeAndUnsubscribe==========");
            GameCore.Instance.PlayerState.Set(d => d.HintTimeStamp = DateTime.UtcNow);
            GameCore.Instance.LevelLoader.OnLevelLoadStarted.RemoveListener(UpdateTimeAndUnsubscribe);
            CacheEndTime();
        }

        private bool TimerActive { get { return Subtracted.TotalSeconds > 0; } }
        private TimeSpan Subtracted { get { return _endTime.Subtract(DateTime.UtcNow); } }

        public void ResetEndTime()
        {
            Debug.Log("HintTimer_ResetEndTime==========");
            _endTime = DateTime.MinValue; 
            GameCore.Instance.PlayerState.Set(d => d.HintTimeStamp = _endTime);
        }

        private void CacheEndTime()
        {
            Debug.Log("HintTimer_CacheEndTime==========");
            _endTime = GameCore.Instance.PlayerState.Get(d => d.HintTimeStamp)
            .AddSeconds(ResourceManager.Toolbox.HintTimeoutSeconds);
        }
    }
}

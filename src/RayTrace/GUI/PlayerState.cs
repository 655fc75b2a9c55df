/*
 * Keeps the player's progress in a JSON file in the persistent data folder and caches it in
 * memory. Load fills the cache once; when no file exists, it first creates and saves a fresh state
 * with the first pack unlocked. Get reads through the cache, while Set applies a change and saves
 * it at once. PassCurrentLevel records a finished level, may unlock the next pack and moves the
 * remembered level forward. The byte conversions and MergeWith let another copy of the state be
 * combined with the local one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static GameCore;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;

namespace RayTrace.GUI
{
    public class PlayerState
    {
        /// <summary>
        /// Сериализуем данные в playerState.dat
        /// </summary>
        public const string LocalPath = "playerState.dat";

        /// <summary>
        /// SaveToDisk adds the result of its Flush to the stored play time, while ClearCache calls
        /// Flush and discards the result.
        /// </summary>
        public TotalPlayedTimeTracker TotalTimeTracker = new TotalPlayedTimeTracker();

        /// <summary>
        /// The in-memory copy of the saved state; null means Load must read it from disk again.
        /// </summary>
        private Data _playerData;

        /// <summary>
        /// Loads the state, then makes sure a remembered level exists, defaulting to the first
        /// level across all packs; First throws if no pack has any levels.
        /// </summary>
        public PlayerState()
        {
            Load();
            if (string.IsNullOrEmpty(PlayerPrefsHelper.LastLevelId))
            {
                PlayerPrefsHelper.LastLevelId = StaticLevelData.LevelGroups.SelectMany(g=>g.Levels).First().PathId;
            }
        }

        public StaticLevelData StaticLevelData { get { return ResourceManager.StaticLevelData; } }

        public void PassCurrentLevel()
        {
            // Finishing the tutorial only sets its flag: no level is marked done and no pack is
            // checked.
            if (Level.Instance.IsTutorial)
            {
                GameCore.Instance.PlayerState.Set(s =>
                {
                    s.TutorialPassed = true;
                });
                return;
            }
            var curLevelId = GameCore.Instance.LevelLoader.CurrentLevel.PathId;
            var data = StaticLevelData.LevelData(curLevelId);

            // Evaluated on data read before this level is recorded, so a counter of 1 means this
            // completion is the last one required. For example, a pack needing 5 with 4 already
            // done gives 1.
            var newBox = CheckNewBox(data);

            Set(d =>
            {
                if (!d.LevelsDone.Contains(curLevelId))
                {
                    d.LevelsDone.Add(curLevelId);
                    // Sorted so that the LevelsDone.LastOrDefault call in LevelData, used when no
                    // id is given, picks the last id in sort order.
                    d.LevelsDone.Sort();
                }
                if (newBox)
                {
                    d.BoxesUnlocked.Add(data.NextBox.FolderNameId);
                }
            });

            // When the next level sits in a locked pack, or there is none, the player stays on the
            // current level instead.
            PlayerPrefsHelper.LastLevelId = data.NextLevel != null && !data.NextLevelIsFromBoxThatIsLocked ? data.NextLevel.PathId : data.Cur.PathId;

            // BoxNumber is the pack's index, so the first pack (0) never triggers OnOpen, the
            // unlock popup or the analytics event.
            var boxNumber = data.BoxNumber(data.NextBox);
            if (newBox && boxNumber > 0)
            {
                data.NextBox.OnOpen.Invoke();
                GameCore.Instance.GuiManager.BoxUnlocked.Show(data, boxNumber);
                Analytics.CustomEvent(AnalyticsHelper.BoxUnlocked, new Dictionary<string, System.Object>{{"number", boxNumber }});
            }
        }

        /// <summary>
        /// new box only when the level is first after box number NN, so cur level will be the last in opened box
        /// </summary>
        public bool CheckNewBox(StaticLevelData.SearchData data)
        {
            // A new pack opens only when zero or one more finished level is needed and the next
            // pack is not already unlocked.
            return data.NextBoxCounter <= 1 && !Get(d => 
                d.BoxesUnlocked.Contains(data.NextBox.FolderNameId));
        }

        /// <summary>
        /// Load does nothing while the cache is filled, so the delegate gets the cached object
        /// itself, and changes made through it reach disk only on a later save.
        /// </summary>
        public T Get<T>(Func<Data, T> getFunc)
        {
            Load();
            return getFunc(_playerData);
        }

        /// <summary>
        /// Every call rewrites the whole state file.
        /// </summary>
        public void Set(Action<Data> setAction)
        {
            if (_playerData == null)
            {
                Load();
            }

            setAction(_playerData);
            SaveToDisk();
        }

        public void SaveToDisk()
        {
            // Adds the flushed tracker time before writing, so each save accumulates play time
            // into the stored total.
            _playerData.TotalTimePlayed += TotalTimeTracker.Flush();

            // CreateText overwrites any existing file.
            using (var outputFile = File.CreateText(Path))
            {
                var json = JsonUtility.ToJson(_playerData);
                outputFile.Write(json);
            }
        }

        public static string Path
        {
            get { return string.Format("{0}/{1}", Application.persistentDataPath, LocalPath); }
        }

        /// <summary>
        /// Returns early when there is no file, leaving PlayerPrefs and the cache untouched.
        /// Otherwise it deletes the file and all PlayerPrefs, clears the cache and reloads, which
        /// builds a fresh state because the file is gone.
        /// </summary>
        public static void ClearState()
        {
            if (!File.Exists(Path))
                return;

            File.Delete(Path);
            Debug.Log("Deleted " + Path);

            PlayerPrefs.DeleteAll();

            GameCore.Instance.PlayerState.ClearCache();
            GameCore.Instance.PlayerState.Load();
        }

        public void ClearCache()
        {
            _playerData = null;
            TotalTimeTracker.Flush();
        }

        public void Load()
        {
            if (_playerData != null)
                return;

            // With no file, a fresh state with only the first pack unlocked is built and saved,
            // then read back below.
            if (!File.Exists(Path))
            {
                var firstLevel = StaticLevelData.LevelGroups.SelectMany(g=>g.Levels).First();

                _playerData = new Data();
                _playerData.BoxesUnlocked.Add(StaticLevelData.LevelGroups.First().FolderNameId);
                PlayerPrefsHelper.LastLevelId = firstLevel.PathId;

                SaveToDisk();
            }

            // Runs in both cases, so the cache always ends up holding what was read from disk.
            _playerData = Deserialize(Path);
        }

        /// <summary>
        /// A missing file is first created with an empty state. Unreadable JSON is reported to
        /// Analytics and replaced by a new empty state, which is also written to disk.
        /// </summary>
        public static Data Deserialize(string path)
        {
            if (!File.Exists(path))
            {
                CreateNewFile();
            }

            try
            {
                using (var inputFile = File.OpenText(path))
                {
                    var json = inputFile.ReadToEnd();
                    return JsonUtility.FromJson<Data>(json);
                }
            }
            catch (Exception e)
            {
                Analytics.CustomEvent(AnalyticsHelper.Exception, new Dictionary<string, System.Object>
                    {{"Deserialize PlayerState", e.Message}});
                return CreateNewFile();
            }
        }

        public byte[] ToBytes()
        {
            return _playerData.ToBytes();
        }

        /// <summary>
        /// Replaces the cache without saving; a later Set or SaveToDisk persists it.
        /// </summary>
        public void FromBytes(byte[] bytes)
        {
            _playerData = Data.FromBytes(bytes);
        }

        /// <summary>
        /// Expects the cache to be loaded, merges the incoming state into it and saves the result.
        /// </summary>
        public void MergeWith(byte[] bytes)
        {
            var state1 = Data.FromBytes(bytes);
            _playerData = Merge(_playerData, state1);
            SaveToDisk();
        }

        /// <summary>
        /// Both inputs are combined as a union: done levels, packs and pending achievements are
        /// joined, flags are ORed, the later hint and the longer play time win. For example, 300 s
        /// against 120 s keeps 300 s.
        /// </summary>
        private static Data Merge(Data state0, Data state1)
        {
            var state = new Data();
            state.LevelsDone = state0.LevelsDone.Union(state1.LevelsDone).Distinct().ToList();
            state.LevelsDone.Sort();
            state.BoxesUnlocked = state0.BoxesUnlocked.Union(state1.BoxesUnlocked).Distinct().ToList();
            state.BoxesUnlocked.Sort();
            state.TutorialPassed = state0.TutorialPassed || state1.TutorialPassed;
            // The larger total is kept rather than the sum, so time counted on both sides is not
            // added twice.
            state.TotalTimePlayed = state0.TotalTimePlayed.TotalSeconds > state1.TotalTimePlayed.TotalSeconds ? state0.TotalTimePlayed : state1.TotalTimePlayed;
            state.BoughtNoAds = state0.BoughtNoAds || state1.BoughtNoAds;
            state.PendingAchievements = state0.PendingAchievements.Union(state1.PendingAchievements).ToList();
            // On equal timestamps the hint from state0 wins.
            var hint = state0.HintTimeStamp >= state1.HintTimeStamp ? state0 : state1;
            state.HintLevelId = hint.HintLevelId;
            state.HintTimeStamp = hint.HintTimeStamp;
            return state;
        }

        /// <summary>
        /// Writes an empty state to Path and returns it; unlike the state built in Load, no pack is
        /// unlocked.
        /// </summary>
        private static Data CreateNewFile()
        {
            Data data;
            using (var outputFile = File.CreateText(Path))
            {
                data = new Data();
                outputFile.Write(JsonUtility.ToJson(data));
            }
            return data;
        }

        /// <summary>
        /// JsonUtility stores only public and [SerializeField] fields and does not handle DateTime
        /// or TimeSpan, so those two values are kept as a long and a double behind properties.
        /// </summary>
        [Serializable]
        public class Data
        {
            [SerializeField]
            private double _totalTimePlayedSeconds;

            public bool TutorialPassed;
            public string HintLevelId;

            [SerializeField]
            private long _hintTimeStamp;

            public bool BoughtNoAds;


            public List<string> LevelsDone = new List<string>();
            public List<string> BoxesUnlocked = new List<string>();
            public List<string> PendingAchievements = new List<string>();

            public DateTime HintTimeStamp
            {
                get
                {
                    // Zero, the default for a new state, reads as DateTime.MinValue, which loses
                    // to any real timestamp in Merge.
                    if (_hintTimeStamp == 0)
                    {
                        return DateTime.MinValue;
                    }

                    return DateTime.FromBinary(_hintTimeStamp);
                }
                set
                {
                    // ToBinary keeps the DateTime Kind, so FromBinary restores it.
                    _hintTimeStamp = value.ToBinary();
                }
            }

            public TimeSpan TotalTimePlayed
            {
                get { return TimeSpan.FromSeconds(_totalTimePlayedSeconds); }
                set { _totalTimePlayedSeconds = value.TotalSeconds; }
            }

            public byte[] ToBytes()
            {
                string json = JsonUtility.ToJson(this);
                // ToBytes and FromBytes both use Encoding.Default, so bytes round-trip only
                // between sides that share that encoding.
                return System.Text.Encoding.Default.GetBytes(json);
            }

            public static Data FromBytes(byte[] bytes)
            {
                string json = System.Text.Encoding.Default.GetString(bytes);
                return JsonUtility.FromJson<Data>(json);
            }
        }
    }
}

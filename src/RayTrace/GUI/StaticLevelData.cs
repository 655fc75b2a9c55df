/*
 * Stores the ordered list of level packs as an asset and answers progress questions about it.
 * LevelData combines that list with the saved player state to describe one level. It finds the
 * level's pack and the level after it, plus the first pack not yet unlocked and how many more
 * finished levels that pack needs. SearchData then answers per-level and per-pack questions by
 * comparing ids as ordinal strings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using static GameCore;
using UnityEngine;

namespace RayTrace.GUI
{
    [CreateAssetMenu]
    public class StaticLevelData : ScriptableObject
    {
        [SerializeField]
        public List<LevelGroup> LevelGroups = new List<LevelGroup>();

        private const string ScenesRoot = "Assets/Scenes/";

        public static StaticLevelData Instance
        {
            get { return ResourceManager.StaticLevelData; }
        }

        /// <summary>
        /// Null if no level has this id.
        /// </summary>
        public static LevelScene SceneById(string id)
        {
            // Uses an ordinal, case-sensitive match on PathId across all packs in list order.
            return Instance.LevelGroups.SelectMany(g=>g.Levels).FirstOrDefault(l=>string.CompareOrdinal(l.PathId, id) == 0);
        }
        
        /// <summary>
        /// Resets the remembered level to the first level of the first pack when it is empty or
        /// belongs to no pack.
        /// </summary>
        public void ValidateLastLevel()
        {
            var last = PlayerPrefsHelper.LastLevelId;
            if (string.IsNullOrEmpty(last) || !LevelData(last).Exists)
            {
                PlayerPrefsHelper.LastLevelId = Instance.LevelGroups.First().Levels.First().PathId;
            } 
        }

        public static SearchData LevelData(string curLevelId = null)
        {
            // Both lists are the cached player state itself, wrapped read-only, so they reflect
            // any later changes to it.
            var completed = GameCore.Instance.PlayerState.Get(s => s).LevelsDone;

            var result = new SearchData();
            result.BoxesUnlocked = GameCore.Instance.PlayerState.Get(s => s).BoxesUnlocked.AsReadOnly();

            // Without an id, the last done level in sort order is used, falling back to the
            // remembered level.
            if (string.IsNullOrEmpty(curLevelId))
            {
                curLevelId = completed.LastOrDefault();
                if (string.IsNullOrEmpty(curLevelId))
                {
                    curLevelId = PlayerPrefsHelper.LastLevelId;
                }
            }

            result.Cur = SceneById(curLevelId);
            result.Completed =  completed.AsReadOnly();
            
            // Walks all levels in pack order, and the level after the current one becomes
            // NextLevel. Because prev carries across packs, the next level can be the first of the
            // following pack. When Cur is null, prev starts equal to it, so NextLevel becomes the
            // very first level.
            LevelScene prev = null;
            foreach (var box in Instance.LevelGroups)
            {
                if (result.NextLevel != null)
                {
                    break;
                }
                foreach (var level in box.Levels)
                {
                    if (prev == result.Cur)
                    {
                        result.NextLevel = level;
                        break;
                    }
                    prev = level;

                    if (string.CompareOrdinal(level.PathId, curLevelId) != 0)
                    {
                        continue;
                    }
                    // CurrentBox is the pack that holds the current level, and stays null when no
                    // level has its id.
                    result.CurrentBox = box;
                }
            }
            
            // Finds the first pack not yet unlocked and computes NextBoxCounter from the previous
            // pack. For example, a requirement of 5 with 3 done ids containing its folder name
            // gives 2. If every pack is unlocked, NextBox ends as the last pack and the counter
            // stays 0.
            LevelGroup prevBox = Instance.LevelGroups.First();
            foreach (var box in Instance.LevelGroups)
            {
                result.NextBox = box;
                if (!GameCore.Instance.PlayerState.Get(s => s).BoxesUnlocked.Contains(box.FolderNameId))
                {
                    result.NextBoxCounter = prevBox.CountToUnlockNextBox - completed.Count(l => l.Contains(prevBox.FolderNameId));
                    break;
                }

                prevBox = box;
            }
            return result;
        }
        
        public class SearchData
        {
            public ReadOnlyCollection<string> Completed;
            public ReadOnlyCollection<string> BoxesUnlocked;
            public LevelGroup CurrentBox;
            public LevelGroup NextBox;
            public LevelScene Cur;
            public LevelScene NextLevel;

            public int NextBoxCounter;

            public bool Locked(LevelScene lvl)
            {
                // Any level whose id sorts after the current one counts as locked, so this relies
                // on ids sorting in play order.
                return string.CompareOrdinal(lvl.PathId, Cur.PathId) > 0;
            }

            public bool Current(LevelScene lvl)
            {
                return lvl == GameCore.Instance.LevelLoader.CurrentLevel;
            }

            public bool Locked(LevelGroup box)
            {
                // The first pack (index 0) and the current pack are never locked.
                return box != CurrentBox && !BoxesUnlocked.Contains(box.FolderNameId) && BoxNumber(box) != 0;
            }

            public bool Current(LevelGroup box)
            {
                // A pack is current when the loaded level's id contains its folder name.
                return GameCore.Instance.LevelLoader.CurrentLevel.PathId.Contains(box.FolderNameId);
            }

            public bool Complete(LevelScene level)
            {
                return Completed.Contains(level.PathId);
            }

            public bool Opened(LevelScene level)
            {
                return string.CompareOrdinal(level.PathId, Cur.PathId) <= 0;
            }

            /// <summary>
            /// Returns the pack's index in LevelGroups, or -1 when it isn't listed.
            /// </summary>
            public int BoxNumber(LevelGroup box)
            {
                return Instance.LevelGroups.IndexOf(box);
            }

            /// <summary>
            /// True only when Cur is the last level of its pack, the following level lies in
            /// NextBox, and that pack isn't unlocked yet.
            /// </summary>
            public bool NextLevelIsFromBoxThatIsLocked
            {
                get
                {
                    if (CurrentBox == null)
                        return false;

                    var lastInCurBox = CurrentBox.Levels.Last();
                    if (lastInCurBox != Cur)
                        return false;

                    // Cur is the last level of all when NextLevel is null.
                    if (NextLevel == null || !NextLevel.PathId.Contains(NextBox.FolderNameId))
                        return false;

                    var nextIsLocked = !BoxesUnlocked.Contains(NextBox.FolderNameId);
                    return nextIsLocked;
                }
            }

            /// <summary>
            /// False when the current id matched no level.
            /// </summary>
            public bool Exists { get { return CurrentBox != null; } }
        }
    }
}

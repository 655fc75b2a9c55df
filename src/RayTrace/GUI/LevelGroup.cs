/*
 * Serializable records for a group of levels and for each level's scene name, path id, build index
 * and menu number.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace RayTrace.GUI
{
    [Serializable]
    public class LevelGroup
    {
        [HideInInspector]
        public string FolderNameId;
        public List<LevelScene> Levels;
        /// <summary>
        /// New groups start at 20, and a value set in the Inspector overrides it.
        /// </summary>
        public int CountToUnlockNextBox = 20;
        public UnityEvent OnOpen = new UnityEvent();
    }

    [Serializable]
    public class LevelScene
    {
        [HideInInspector]
        public string SerializedName;
        [HideInInspector]
        public string PathId;
        [HideInInspector]
        public int BuildIndex;
        public int MenuIndex;
    }
}

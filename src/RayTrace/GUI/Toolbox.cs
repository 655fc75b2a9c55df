/*
 * A ScriptableObject asset holding shared tuning values: level settings, timings, zoom limits and
 * editor window options. Instance loads it through ResourceManager on first use and keeps the
 * reference, reloading only when it is missing or destroyed.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace RayTrace.GUI
{
    [CreateAssetMenu]
    public class Toolbox : ScriptableObject
    {
        public SystemLanguage DebugLanguage;
        private static Toolbox _instance;
        public bool DebugEndPoints;
        public static Toolbox Instance => _instance ? _instance : _instance = ResourceManager.Toolbox;
        
        public LevelSettings LevelSettings;
        public int HintTimeoutSeconds;
        public float DelayToNext= 0.03f;
        public float StrictBoundsDelta = 2f;
        public Vector2 ZoomMinMax= new Vector2(5, 20);
        public Vector2 ZoomElasticDelta = new Vector2(5, 5);
        public int EditorWindowDpi = 120;
        public int EditorWindowPixelDragThreshold = 15;
        public float MainMenuInactiveTime = 5;
    }  
}

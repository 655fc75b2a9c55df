/*
 * Button handlers: ForceNext ends the current level at once, and SkipTutorial marks the tutorial
 * passed so that LoadCurrent takes the saved-level path.
 */
using RayTrace.GUI;
using UnityEngine;
using UnityEngine.UI;

public class LevelEndCallback : MonoBehaviour
{
    public void ForceNext()
    {
        Level.Instance.EndLevel();
    }
    
    public void SkipTutorial()
    {
        GameCore.Instance.PlayerState.Set(s => s.TutorialPassed = true);
        GameCore.Instance.LevelLoader.LoadCurrent();
    }
}

using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Sits in the root of every scene loaded after the main one and lets the loader unload it.
/// </summary>
public class SceneCallback : MonoBehaviour
{
    bool _unloaded;

    void Awake()
    {
        GameCore.Instance.LevelLoader.CurrentScene = this;
        // Elements and rays made during play then belong to this scene and go with it.
        SceneManager.SetActiveScene(gameObject.scene);
    }

    public void Unload()
    {
        if (_unloaded)
        {
            return;
        }
        _unloaded = true;
        SceneManager.UnloadSceneAsync(gameObject.scene);
    }
}

using static GameCore;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Включает/выключает звук.
/// </summary>
public class SoundCallback : MonoBehaviour
{
    public Toggle Toggle;
    public AudioListener AudioListener;	

	// Use this for initialization
	void OnEnable () 
	{
	    // Setting the property to its own stored value applies the saved mute state to the
	    // AudioListener when the object is enabled.
	    SoundOff = SoundOff;
	    Toggle.isOn = !SoundOff;
        // A listener is added on every OnEnable and never removed, so it is attached again each
        // time the object is enabled.
        Toggle.onValueChanged.AddListener(b => SoundOff = !b);
	}

    /// <summary>
    /// <value>Выключен ли звук.</value>
    /// </summary>
    public bool SoundOff
    {
        get { return PlayerPrefsHelper.SoundOff; }
        set
        {
            PlayerPrefsHelper.SoundOff = value;
            AudioListener.volume = (value) ? 0f : 1f;
        }
    }
}

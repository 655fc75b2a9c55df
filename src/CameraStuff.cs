using UnityEngine;

public class CameraStuff : MonoBehaviour
{
    public bool Blur
    {
        set { GameCore.Instance.GuiManager.BlurEffect.enabled = value; }
    }
}

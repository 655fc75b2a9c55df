// A plain stand-in for the ad service, which is not rebuilt here: it shows no ads.
using UnityEngine;

public class AdManager : MonoBehaviour
{
    public void Init()
    {
        Debug.Log("AdManager stand-in: no ad service");
    }
}

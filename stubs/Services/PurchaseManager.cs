// A plain stand-in for the billing service, which is not rebuilt here: nothing can be bought, so
// every purchase stays unpaid and nothing here sets BoughtNoAds.
using UnityEngine;

public class PurchaseManager : MonoBehaviour
{
    public void Init()
    {
        Debug.Log("PurchaseManager stand-in: no billing service, nothing is bought");
    }
}

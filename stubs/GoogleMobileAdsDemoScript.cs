// Stand-in for the Google Mobile Ads script on the "Admob" object: no ads, each interstitial is logged and counted.
using UnityEngine;

public class GoogleMobileAdsDemoScript : MonoBehaviour
{
    public static int interstitialsShown;

    public void ShowInterstitial()
    {
        interstitialsShown++;
        Debug.Log("Ad: interstitial shown");
    }
}

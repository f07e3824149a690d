/*
 * Gives game code one component to call for ads; ShowInterstitial forwards to the static
 * AdmobVNTIS_Interstitial._showInterstitial method.
 */
using UnityEngine;

public class AdMobAdapter : MonoBehaviour {
    [SerializeField] AdmobVNTIS_Interstitial _admobInterstitial;

	// Use this for initialization
	void Start () {
	
	}
	
    public void ShowInterstitial()
    { 
        AdmobVNTIS_Interstitial._showInterstitial();
    }

    public void ShowBanner()
    {

    }

    public void HideBanner()
    {

    }
}

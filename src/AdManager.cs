// No ad network is here: AdManager keeps whether the banner shows and logs what it would show.
using UnityEngine;

public class AdManager
{
    public static bool AdsRemoved = false;
    public static bool bannerShown = false;

    public static void hideAdmob()
    {
        bannerShown = false;
        Debug.Log("Ad banner hidden");
    }

    public static void showAdmob()
    {
        if (!AdsRemoved)
        {
            bannerShown = true;
            Debug.Log("Ad banner shown");
        }
    }

    public static void ShowPHContent(string placement)
    {
        if (!AdsRemoved)
        {
            Debug.Log("Ad content shown: " + placement);
        }
    }
}

/*
 * Handles the exit window's buttons. Each logs an analytics click, then either quits the app,
 * showing exit interstitials first if the offer is on, or waits one second and hands control back
 * to NMenu.
 */
using UnityEngine;

using System.Collections;

public class FakeExitLogics : MonoBehaviour
{

    public bool DebugMode;
    // Use this for initialization
    void Start()
    {

    }

    public void CloseApp()
    {
        SafeAnalytics.ButtonClick("ExitWindow_Exit");
        if (showOffer)
            AMEvents.AMEvents.ShowExitInterstitials(true);
        Application.Quit();
    }

    public void Return()
    {
        SafeAnalytics.ButtonClick("ExitWindow_Return");
        StartCoroutine(BackToMenu());
    }

    IEnumerator BackToMenu()
    {
        if (DebugMode)
            Debug.Log("FakeExit: Back To Menu");
        yield return new WaitForSeconds(1f);
        NMenu.Instance.EndFakeExit();
    }

    /// <summary>
    /// Starts true and flips on each OfferValueChanged call, so an odd number of toggles skips the
    /// interstitial.
    /// </summary>
    bool showOffer = true;
    public void OfferValueChanged()
    {
        if (DebugMode)
            Debug.Log("FakeExit: Change offer value to " + (!showOffer).ToString());
        showOffer = !showOffer;
    }
}

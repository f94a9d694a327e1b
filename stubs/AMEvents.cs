// Stand-in for the ad SDK (AMEvents): the start popup setting, the status events and the exit
// interstitial. It shows no ads.
using System;
using UnityEngine;

namespace AMEvents
{
    public static class AMEvents
    {
        /// <summary>
        /// What isShowStartPopup answers; true unless a test sets it.
        /// </summary>
        public static bool showStartPopup = true;

        public static event Action<string, float> ChangeStatus;
        public static event Action EndShowStatus;

        public static bool isShowStartPopup()
        {
            return showStartPopup;
        }

        public static void SetStatus(string[] statuses, bool show)
        {
            foreach (string status in statuses)
                ChangeStatus?.Invoke(status, 1f);
            EndShowStatus?.Invoke();
        }

        public static void ShowExitInterstitials(bool show)
        {
            Debug.Log("Ad SDK: exit interstitial shown");
        }
    }
}

/*
 * Shows an interstitial once every few non-menu level loads and spaces interstitials further apart
 * after many impressions. The impression count is kept in PlayerPrefs and is saved when the app
 * pauses. A SavedDate with a 12-hour period resets the count when the period runs out. The
 * interval is 6 loads, or 7 once 10 or more impressions are counted. Requesting a rewarded video
 * suppresses that load's interstitial and restarts the count.
 */
using UnityEngine;

using Velralix.Common;
using Velralix.AdMediation;

public class AdShowController : MonoBehaviour {
    // Fields --------------------------------------------------------------------------------------
    private int m_loadCount;
    private int m_showNumber;
    private int m_adImpressionCount;
    private const string _IMPRESSIONS_COUNT_KEY = "impressions_count";
    private const string _SAVETIME_KEY = "save_date_impressions";
    private SavedDate m_savedDate;

    // Unity MonoBehaviour -------------------------------------------------------------------------
    void Awake() {
        m_loadCount = 0;
        m_showNumber = 6;
        m_adImpressionCount = PlayerPrefs.GetInt(_IMPRESSIONS_COUNT_KEY, 0);
        m_savedDate = new SavedDate(_SAVETIME_KEY, 12.0f, SavedDate.PeriodType.Hours);
        // On the first run the period starts now; on later runs an expired period clears the
        // stored impression count and starts a new one.
        if (m_savedDate.WasSaved) {
            if (m_savedDate.IsPeriodOver) {
                m_adImpressionCount = 0;
                m_savedDate.Save(true);
            }
        } else {
            m_savedDate.Save(true);
        }
        UpdateInterstitialFreq();
        LevelSystem.OnLoadedLevel += OnLoadedLevel;
    }

    void Start() {
        AdMediationSystem.OnAdNetworkEvent += OnAdNetworkEvent;
    }

    // Update is called once per frame
    void Update() {
    }

    void OnApplicationPause(bool pause) {
        if(pause){
            PlayerPrefs.SetInt(_IMPRESSIONS_COUNT_KEY, m_adImpressionCount);
        }
    }

    // Private methods -----------------------------------------------------------------------------
    private void OnLoadedLevel(string nameLevel) {
        if (nameLevel == "main_menu") {
            return;
        }
        m_loadCount++;
        // With m_showNumber 6, loads 6, 12, 18 and so on show an interstitial. After a rewarded
        // video, m_loadCount becomes 1, so the next interstitial comes 5 loads later.
        if (m_loadCount % m_showNumber == 0 && (!AdController.Instance.IsPlayedReward)) {
            AdController.Instance.ShowAdFullscreen();
        }
        if (AdController.Instance.IsPlayedReward) {
            m_loadCount = 1;
        }
        AdController.Instance.ResetRevardState();
    }

    private void OnAdNetworkEvent(AdNetworkAdapter network, AdType type, AdNetworkAdapter.AdEvent adEvent) {

        if (type == AdType.Interstitial && adEvent == AdNetworkAdapter.AdEvent.Show) {
            m_adImpressionCount++;
            // If the period has run out, the count is reset to zero after the increment, so this
            // impression is not counted in the new period.
            if (m_savedDate.IsPeriodOver) {
                m_adImpressionCount = 0;
                m_savedDate.Save(true);
            }
            UpdateInterstitialFreq();
        }
    }

    /// <summary>
    /// Every call also resets m_loadCount, so the interval restarts from zero after each
    /// interstitial that is shown.
    /// </summary>
    private void UpdateInterstitialFreq() {

        if (m_adImpressionCount >= 10) {
            m_showNumber = 7;
            m_loadCount = 0;
        } else {
            m_showNumber = 6;
            m_loadCount = 0;
        }
    }
}

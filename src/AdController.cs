/*
 * Connects the game to the ad mediation system and handles banner, interstitial and rewarded ads.
 * Awake subscribes to mediation initialization and to per-network ad events. When initialization
 * completes, interstitial and banner ads are fetched only in the free version, rewarded ads are
 * always fetched, and the banner is hidden. Public methods request ads on demand. A rewarded view
 * that reports completion and then closes resumes the game and, after a short real-time delay,
 * skips the current level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Velralix.AdMediation;
using Velralix.Common;

public class AdController : MonoBehaviour {
    // Instance ------------------------------------------------------------------------------------
    private bool _isVisible;
    private bool _isCreatedBanner;
    private static BlockManager m_Instance;
    private static AdController _instance = null;
    private string m_InterstisialsUnitID;

    // Fields --------------------------------------------------------------------------------------
    private int m_revardCount = 0;
    /// <summary>
    /// Set as soon as a rewarded video is requested, whether or not it plays; AdShowController
    /// reads it through IsPlayedReward and clears it through ResetRevardState after each level
    /// load.
    /// </summary>
    private bool m_playedReward;
    private int m_showAdFullscreenCount;
    private int m_showAdBannerCount;
    /// <summary>
    /// Records whether the rewarded view in progress has reported completion; it is read only when
    /// that view's Hide event arrives.
    /// </summary>
    private bool m_isIncentivizedCompleted;

    // Event ----------------------------------------------------------------------------------
    public event Action OnRewardedVideoLoaded = delegate { };
    public event Action OnRewardedVideoFailedToLoad = delegate { };

    public event Action OnRewardedVideoShown = delegate { };
    public event Action<bool> OnRewardedVideoClosed = delegate { };
    public event Action<int, string> OnRewardedVideoFinished = delegate { };

    // Event static -------------------------------------------------------------------------------
    static Action s_onRewardedVideoLoaded;
    static Action s_onRewardedVideoFailedToLoad;
    static Action s_onRewardedVideoShown;

    static Action<bool> s_onRewardedVideoClosed;

    static Action<int, string> s_onRewardedVideoFinished;

    // Properties ----------------------------------------------------------------------------------
    public static AdController Instance {
        get {
            // Unity's equality counts a destroyed controller as null, which triggers a fresh scene
            // lookup; that returns null if none exists.
            if (_instance == null) {
                _instance = (AdController)FindObjectOfType(typeof(AdController));
            }
            return _instance;
        }
    }

    public bool IsPlayedReward {
        get { return m_playedReward; }
    }

    // Unity Monobehaviour -------------------------------------------------------------------------
    void Awake() {
        AdMediationSystem.OnInitializeComplete += OnInitializeComplete;
        AdMediationSystem.OnAdNetworkEvent += OnAdNetworkEvent;
    }

    void Start() {
        string revLaunch = string.Empty;
        if (LevelSystem.getInstance().m_isFreeVersion) {
            revLaunch = "YOUR_APP_KEY";
        } else {
            revLaunch = string.Empty;
        }
    }

    void OnApplicationFocus(bool hasFocus) {
        if (hasFocus) {
        }
    }

    /// <summary>
    /// Hiding the banner right after fetching keeps it off screen until SetShowAd(true) is called.
    /// </summary>
    private void OnInitializeComplete() {
        if (LevelSystem.getInstance().m_isFreeVersion) {
            AdMediationSystem.Fetch(AdType.Interstitial);
            AdMediationSystem.Fetch(AdType.Banner);
        }
        AdMediationSystem.Fetch(AdType.Incentivized);
        AdMediationSystem.Hide(AdType.Banner);
    }

    void Update() {
    }

    void OnApplicationPause(bool pauseStatus) {
    }

    // Public Methods ------------------------------------------------------------------------------
    public void PlayRewardVideo() {
        AdMediationSystem.Show(AdType.Incentivized);
        // The flag is set when the video is requested, not when it finishes.
        m_playedReward = true;
    }

    public void ResetRevardState() {
        m_playedReward = false;
    }

    /// <summary>
    /// Shows or hides the banner when the wanted visibility changes.
    /// </summary>
    public void SetShowAd(bool isVisible) {
        // _isVisible starts as false, so a first call of SetShowAd(false) does nothing; the banner
        // is already hidden by OnInitializeComplete.
        if (_isVisible != isVisible) {
            _isVisible = isVisible;
            if (isVisible) {
                AdMediationSystem.Show(AdType.Banner);
            } else {
                AdMediationSystem.Hide(AdType.Banner);
            }
        }
    }

    public void SetShowAd_old(bool isVisible) {
    }

    public void ShowAdFullscreen() {
        AdMediationSystem.Show(AdType.Interstitial);
    }

    public void ShowAdFullscreen_old() {
    }

    public void Hide() {
        if (LevelSystem.getInstance().m_isFreeVersion) {
            SetShowAd(false);
        }
    }

    public void Hide(float time) {
        if (LevelSystem.getInstance().m_isFreeVersion) {
            // Unity calls the method named "Hide" after time seconds, and that method checks the
            // free-version flag again when it runs.
            Invoke("Hide", time);
        }
    }

    private void OnAdNetworkEvent(AdNetworkAdapter network, AdType adType, AdNetworkAdapter.AdEvent adEvent) {
        if (adType == AdType.Incentivized) {
            switch (adEvent) {
                case AdNetworkAdapter.AdEvent.Show:
                // Showing a new rewarded view clears any earlier completion, so only a completion
                // reported during the current view counts.
                case AdNetworkAdapter.AdEvent.IncentivizedIncomplete:
                    m_isIncentivizedCompleted = false;
                    break;

                case AdNetworkAdapter.AdEvent.IncentivizedComplete:
                    m_isIncentivizedCompleted = true;
                    break;

                // The skip happens only when completion came before the close. The flag is then
                // cleared so that a later Hide without a new completion does not skip again.
                case AdNetworkAdapter.AdEvent.Hide:
                    if (m_isIncentivizedCompleted) {
                        StateListener.getInstance().resume(true, true);
                        StartCoroutine(DeferredSkipLevel(0.125f));
                    }
                    m_isIncentivizedCompleted = false;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// The wait uses unscaledDeltaTime, so it still advances when the game is paused with a time
    /// scale of zero. With delay 0.125 at 60 fps (about 0.0167 s per frame), it waits about 8
    /// frames before SkipLevel runs.
    /// </summary>
    private IEnumerator DeferredSkipLevel(float delay) {
        float passedTime = 0.0f;
        while (passedTime < delay) {
            yield return new WaitForEndOfFrame();
            passedTime += Time.unscaledDeltaTime;
        }
        InputListener.getInstance().SkipLevel();
        yield return null;
    }

    /// <summary>
    /// Pause and Resume only write a log line.
    /// </summary>
    void Pause() {
        Debug.Log("AdController.Pause");
    }

    void Resume() {
        Debug.Log("AdController.Resume");
    }
}

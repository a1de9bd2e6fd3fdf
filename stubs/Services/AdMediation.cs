// Stand-in for the ad mediation service, not the real one: a plain ad network that prints each call,
// is ready to show an ad once it is fetched, plays full-screen ads through at once and keeps a
// banner up until it is hidden.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Velralix.AdMediation
{
    public enum AdType { Interstitial, Banner, Incentivized }

    public class AdNetworkAdapter
    {
        public enum AdEvent { Show, Hide, IncentivizedComplete, IncentivizedIncomplete, Selected }
    }

    public class AdMediator
    {
        public bool IsReadyToShow { get; set; }
        internal bool m_isShowing;
    }

    public class AdMediationSystem : MonoBehaviour
    {
        public static event Action OnInitializeComplete;
        public static event Action<AdNetworkAdapter, AdType, AdNetworkAdapter.AdEvent> OnAdNetworkEvent;

        // Whether a rewarded video is watched to its end; a test sets it to false.
        public static bool s_isIncentivizedWatched = true;

        static AdMediationSystem s_instance;
        readonly AdNetworkAdapter m_network = new AdNetworkAdapter();
        readonly Dictionary<AdType, AdMediator> m_mediators = new Dictionary<AdType, AdMediator>();

        void Awake()
        {
            s_instance = this;
            DontDestroyOnLoad(gameObject);
        }

        void Start()
        {
            Console.WriteLine("ads: initialized");
            OnInitializeComplete?.Invoke();
        }

        // The listeners go with the system, as a new start would begin without them.
        void OnDestroy()
        {
            OnInitializeComplete = null;
            OnAdNetworkEvent = null;
            s_isIncentivizedWatched = true;
        }

        public AdMediator GetMediator(AdType adType)
        {
            if (!m_mediators.TryGetValue(adType, out AdMediator mediator))
            {
                m_mediators[adType] = mediator = new AdMediator();
            }
            return mediator;
        }

        public static void Fetch(AdType adType)
        {
            Console.WriteLine("ads: fetch " + adType);
            s_instance.GetMediator(adType).IsReadyToShow = true;
        }

        public static void Show(AdType adType)
        {
            AdMediator mediator = s_instance.GetMediator(adType);
            if (!mediator.IsReadyToShow || mediator.m_isShowing)
            {
                Console.WriteLine("ads: show " + adType + ": none ready");
                return;
            }
            Console.WriteLine("ads: show " + adType);
            mediator.m_isShowing = true;
            Raise(adType, AdNetworkAdapter.AdEvent.Show);
            if (adType == AdType.Banner) return;

            mediator.IsReadyToShow = false;
            if (adType == AdType.Incentivized)
            {
                Raise(adType, s_isIncentivizedWatched ? AdNetworkAdapter.AdEvent.IncentivizedComplete : AdNetworkAdapter.AdEvent.IncentivizedIncomplete);
            }
            Hide(adType);
            // The next ad of this type is loaded once this one has closed.
            mediator.IsReadyToShow = true;
        }

        public static void Hide(AdType adType)
        {
            AdMediator mediator = s_instance.GetMediator(adType);
            Console.WriteLine("ads: hide " + adType);
            if (!mediator.m_isShowing) return;
            mediator.m_isShowing = false;
            Raise(adType, AdNetworkAdapter.AdEvent.Hide);
        }

        static void Raise(AdType adType, AdNetworkAdapter.AdEvent adEvent)
        {
            OnAdNetworkEvent?.Invoke(s_instance.m_network, adType, adEvent);
        }
    }
}

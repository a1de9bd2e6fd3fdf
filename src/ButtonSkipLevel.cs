/*
 * Keeps a button usable only while the incentivized ad mediator reports an ad ready to show. The
 * EnabledButton setter applies the look and the layer, and the CheckAvaliablityIncentivized
 * coroutine polls the mediator until an ad is ready, with m_isCheking keeping a second poll from
 * starting. Closing an ad, or an incentivized network event that hides, completes or selects an
 * ad, disables the button; closing and hiding also restart polling.
 */
using System.Collections;
using Velralix.AdMediation;
using UnityEngine;

public class ButtonSkipLevel : MonoBehaviour
{
	public BL_Button m_button;
	public TextArea m_textArea;
	public Color m_textNormalColor;
	public Color m_textDisableColor;
	public Color m_backgroundDisableColor;

	private AdMediator m_adMediator;
	private float m_checkPeriodTime = 1.0f;
	private bool m_enabledButton;
	private bool m_isCheking = false;
	private float m_waitCheckTime = 0.0f;

	/// <summary>
	/// Fetched on first use and then cached.
	/// </summary>
	AdMediator Mediator
	{
		get
		{
			if (m_adMediator == null)
			{
				m_adMediator = Velralix.Common.Singleton<AdMediationSystem>.Instance.GetMediator(AdType.Incentivized);
			}

			return m_adMediator;
		}
	}

	public bool EnabledButton
	{
		get { return m_enabledButton; }
		set
		{
			m_enabledButton = value;
			// Enabled means a white background and layer 8; disabled means a tinted background,
			// layer 0 and the button's state reset. Exceptions from setting the text colour are
			// swallowed in both cases.
			if (m_enabledButton)
			{
				m_button.GetComponent<Renderer>().material.color = Color.white;
				m_button.gameObject.layer = 8;
				try 
				{
					if (m_textArea != null)
					{
						m_textArea.setColor(m_textNormalColor);
					}
				}
				catch 
				{
				}
			}
			else
			{
				m_button.GetComponent<Renderer>().material.color = m_backgroundDisableColor;
				m_button.gameObject.layer = 0;
				m_button.ResetState();
				try 
				{
					if (m_textArea != null)
					{
						m_textArea.setColor(m_textDisableColor);
					}
				}
				catch 
				{
				}
			}
		}
	}

	void Awake ()
	{
		// Subscribed in Awake and removed in OnDestroy, so these handlers stay attached while the
		// object is disabled.
		AdController.Instance.OnRewardedVideoLoaded += OnRewardedVideoLoaded;
		AdController.Instance.OnRewardedVideoFailedToLoad += OnRewardedVideoFailedToLoad;
		AdController.Instance.OnRewardedVideoShown += OnRewardedVideoShown;
		AdController.Instance.OnRewardedVideoClosed += OnRewardedVideoClosed;
		AdController.Instance.OnRewardedVideoFinished += OnRewardedVideoFinished;
	}

	void Start ()
	{
		EnabledButton = Mediator.IsReadyToShow;

		m_checkPeriodTime = 1.0f;
	}

	void Update ()
	{

	}

	void OnDestroy()
	{
		if (AdController.Instance != null)
		{
			AdController.Instance.OnRewardedVideoLoaded -= OnRewardedVideoLoaded;
			AdController.Instance.OnRewardedVideoFailedToLoad -= OnRewardedVideoFailedToLoad;
			AdController.Instance.OnRewardedVideoShown -= OnRewardedVideoShown;
			AdController.Instance.OnRewardedVideoClosed -= OnRewardedVideoClosed;
			AdController.Instance.OnRewardedVideoFinished -= OnRewardedVideoFinished;

		}
	}

	void OnEnable()
	{
		// Starting with the full period makes the first poll check the mediator after a single
		// frame.
		m_waitCheckTime = m_checkPeriodTime;
		StartCoroutine("CheckAvaliablityIncentivized");

		AdMediationSystem.OnAdNetworkEvent += OnAdNetworkEvent;
	}

	void OnDisable()
	{
		AdMediationSystem.OnAdNetworkEvent -= OnAdNetworkEvent;

		// A stopped coroutine never reaches the line that clears m_isCheking, so the flag is
		// cleared here.
		StopCoroutine("CheckAvaliablityIncentivized");
		m_isCheking = false;
	}

	public void StartCheck()
	{
		EnabledButton = false;
		if (!m_isCheking)
		{
			StartCoroutine("CheckAvaliablityIncentivized");
		}
	}

	public void OnRewardedVideoLoaded() 
	{
	}
	
	public void OnRewardedVideoFailedToLoad()
	{
	}
	
	public void OnRewardedVideoShown()
	{
	}
	
	public void OnRewardedVideoClosed(bool finished) 
	{
		EnabledButton = false;
		if (!m_isCheking)
		{
			StartCoroutine("CheckAvaliablityIncentivized");
		}
	}
	
	public void OnRewardedVideoFinished(int amount, string name) 
	{
	}

	private void OnAdNetworkEvent(AdNetworkAdapter network, AdType adType, AdNetworkAdapter.AdEvent adEvent)
	{
		if (adType == AdType.Incentivized)
		{
			if (adEvent == AdNetworkAdapter.AdEvent.Hide ||
			    adEvent == AdNetworkAdapter.AdEvent.IncentivizedComplete || 
			    adEvent == AdNetworkAdapter.AdEvent.IncentivizedIncomplete || 
			    adEvent == AdNetworkAdapter.AdEvent.Selected)
			{
				if (EnabledButton)
				{
					EnabledButton = false;
				}
			}
			
			if (adEvent == AdNetworkAdapter.AdEvent.Hide)
			{
				if (!m_isCheking)
				{
					StartCoroutine("CheckAvaliablityIncentivized");
				}
			}
		}
	}

	private IEnumerator CheckAvaliablityIncentivized()
	{
		m_isCheking = true;
		// && binds before ||: an already enabled button or a ready mediator finishes at once
		// without waiting.
		if (EnabledButton || Mediator != null && Mediator.IsReadyToShow)
		{
			EnabledButton = true;
		}
		else
		{
			while (true)
			{
				yield return new WaitForEndOfFrame();
				// Uses unscaled time, so polling continues while time is paused, with one check
				// every m_checkPeriodTime seconds.
				m_waitCheckTime += Time.unscaledDeltaTime;
				if (m_waitCheckTime > m_checkPeriodTime)
				{
					m_waitCheckTime = 0.0f;
					if (Mediator.IsReadyToShow)
					{
						EnabledButton = true;
						break;
					}
				}
			}
		}
		m_isCheking = false;
		yield return null;
	}
}

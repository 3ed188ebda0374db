using System;
using UnityEngine;

public class ApplovinAdsImp : IAdsDataBase
{
	/// <summary>
	/// Pair A retries interstitial caching and pair B rewarded caching after load failures.
	/// </summary>
	private Action actionA;
	private float actionAtime;
	private float actionAforceDelayTime;
	private Action actionB;
	private float actionBtime;
	private float actionBforceDelayTime;

	private void Start()
	{
		if (ProjectSelector.instance.ForceDisableApplovin)
		{
			return;
		}
		// AppLovin reports events by sending messages to the object of this name, which reach
		// onAppLovinEventReceived.
		AppLovin.SetUnityAdListener(this.name);
		CacheInter();
		CacheReward();
	}

	private void CacheInter()
	{
		bool preloaded = AppLovin.HasPreloadedInterstitial();
		if (preloaded) return;
		AppLovin.PreloadInterstitial();
	}

	private void CacheReward()
	{
		bool preloaded = AppLovin.IsIncentInterstitialReady();
		if (preloaded) return;
		AppLovin.LoadRewardedInterstitial();
	}

	private void ShowInterstitial()
	{
		bool preloaded = AppLovin.HasPreloadedInterstitial();
		if (preloaded)
			AppLovin.ShowInterstitial();
	}

	private void ShowRewardVideo()
	{
		bool preloaded = AppLovin.IsIncentInterstitialReady();
		if (preloaded)
			AppLovin.ShowRewardedInterstitial();
	}

	private void Update()
	{
		if (ProjectSelector.instance.ForceDisableApplovin)
		{
			return;
		}
		// A retry runs 120 seconds after the failure and at least 5 seconds after the previous
		// retry.
		if (actionA != null && Time.time - actionAtime > 120 && Time.time - actionAforceDelayTime>5)
		{
			actionA();
			actionA = null;
			actionAforceDelayTime = Time.time;
		}
		if (actionB != null && Time.time - actionBtime > 120 && Time.time - actionBforceDelayTime > 5)
		{
			actionB();
			actionB = null;
			actionBforceDelayTime = Time.time;
		}
	}

	/// <summary>
	/// Events are matched by substring, so one message can trigger several branches.
	/// </summary>
	void onAppLovinEventReceived(string ev)
	{
		if (ev.Contains("REWARDAPPROVEDINFO"))
		{
			AdsManager.OnRewardVideoFinish();
		}
		if (ev.Contains("LOADINTERFAILED"))
		{
			// Only the latest failure time is kept; a new failure pushes the retry back.
			actionA = CacheInter;
			actionAtime = Time.time;
		}
		if (ev.Contains("HIDDENINTER"))
		{
			CacheInter();
		}
		if (ev.Contains("LOADREWARDEDFAILED"))
		{
			actionB = CacheReward;
			actionBtime = Time.time;
		}
		if (ev.Contains("HIDDENREWARDED"))
		{
			CacheReward();
		}
	}

	public override AdsData GetVideoData(int priority)
	{
		// The lambda rechecks the disable flag and readiness each time it is evaluated.
		return new AdsData(priority, ShowRewardVideo, () => priority > 0 && !ProjectSelector.instance.ForceDisableApplovin && AppLovin.IsIncentInterstitialReady());
	}

	public override AdsData GetInterstitalData(int priority)
	{
		return new AdsData(priority, ShowInterstitial, () => priority > 0 && !ProjectSelector.instance.ForceDisableApplovin && AppLovin.HasPreloadedInterstitial());
	}
}

/*
 * Drives AppLovin interstitial and rewarded ads through static AppLovin calls and keeps one of
 * each cached. Start registers this object's name with the SDK, whose events arrive as strings in
 * onAppLovinEventReceived. A hidden ad triggers a re-cache, while a load failure schedules a retry
 * that Update runs later. ForceDisableApplovin turns off setup, retries and readiness.
 */
using System;
using UnityEngine;

public class ApplovinAdsImp : IAdsDataBase
{
	/// <summary>
	/// The inter fields retry interstitial caching and the reward fields rewarded caching after load
	/// failures.
	/// </summary>
	private Action interRetry;
	private float interFailTime;
	private float interRetryTime;
	private Action rewardRetry;
	private float rewardFailTime;
	private float rewardRetryTime;

	private void Start()
	{
		if (ProjectSelector.instance.ForceDisableApplovin)
		{
			return;
		}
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
		// A retry runs once at least 120 s have passed since the failure and 5 s since the last
		// retry, then clears itself. Example: a failure at t=10 retries on the first frame after
		// t=130; a new failure schedules the next retry.
		if (interRetry != null && Time.time - interFailTime > 120 && Time.time - interRetryTime>5)
		{
			interRetry();
			interRetry = null;
			interRetryTime = Time.time;
		}
		if (rewardRetry != null && Time.time - rewardFailTime > 120 && Time.time - rewardRetryTime > 5)
		{
			rewardRetry();
			rewardRetry = null;
			rewardRetryTime = Time.time;
		}
	}

	/// <summary>
	/// Markers are matched by substring and each is checked on its own, so one event string
	/// containing several markers triggers every matching branch.
	/// </summary>
	void onAppLovinEventReceived(string ev)
	{
		if (ev.Contains("REWARDAPPROVEDINFO"))
		{
			AdsManager.OnRewardVideoFinish();
		}
		if (ev.Contains("LOADINTERFAILED"))
		{
			interRetry = CacheInter;
			interFailTime = Time.time;
		}
		if (ev.Contains("HIDDENINTER"))
		{
			CacheInter();
		}
		if (ev.Contains("LOADREWARDEDFAILED"))
		{
			rewardRetry = CacheReward;
			rewardFailTime = Time.time;
		}
		if (ev.Contains("HIDDENREWARDED"))
		{
			CacheReward();
		}
	}

	/// <summary>
	/// The lambda re-reads the disable flag and the SDK readiness each time it is invoked.
	/// </summary>
	public override AdsData GetVideoData(int priority)
	{
		return new AdsData(priority, ShowRewardVideo, () => priority > 0 && !ProjectSelector.instance.ForceDisableApplovin && AppLovin.IsIncentInterstitialReady());
	}

	public override AdsData GetInterstitalData(int priority)
	{
		return new AdsData(priority, ShowInterstitial, () => priority > 0 && !ProjectSelector.instance.ForceDisableApplovin && AppLovin.HasPreloadedInterstitial());
	}
}

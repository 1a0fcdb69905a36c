// Stand-in for the Applifier Impact video-ad plugin. A video is always ready. Showing it calls the
// delegates the game set, in the order a watched video does: open, video started, video completed
// (skipped = skipVideo), close.
using UnityEngine;

public static class ApplifierImpactMobile
{
	public delegate void ApplifierImpactCampaignsAvailable();
	public delegate void ApplifierImpactCampaignsFetchFailed();
	public delegate void ApplifierImpactOpen();
	public delegate void ApplifierImpactClose();
	public delegate void ApplifierImpactVideoStarted();
	public delegate void ApplifierImpactVideoCompleted(string rewardItemKey, bool skipped);

	// Set by a caller to have the viewer skip the video (reported as skipped=true).
	public static bool skipVideo = false;

	static ApplifierImpactOpen open;
	static ApplifierImpactClose close;
	static ApplifierImpactVideoStarted videoStarted;
	static ApplifierImpactVideoCompleted videoCompleted;

	// The stand-in has no campaign fetch: these delegates are never called.
	public static void setCampaignsAvailableDelegate(ApplifierImpactCampaignsAvailable d) { }
	public static void setCampaignsFetchFailedDelegate(ApplifierImpactCampaignsFetchFailed d) { }
	public static void setOpenDelegate(ApplifierImpactOpen d) { open = d; }
	public static void setCloseDelegate(ApplifierImpactClose d) { close = d; }
	public static void setVideoStartedDelegate(ApplifierImpactVideoStarted d) { videoStarted = d; }
	public static void setVideoCompletedDelegate(ApplifierImpactVideoCompleted d) { videoCompleted = d; }

	public static bool canShowCampaigns()
	{
		return true;
	}

	public static bool canShowImpact()
	{
		return true;
	}

	public static bool showImpact()
	{
		Debug.Log("ApplifierImpactMobile: showing video");
		if (open != null) open();
		if (videoStarted != null) videoStarted();
		if (videoCompleted != null) videoCompleted("default", skipVideo);
		if (close != null) close();
		return true;
	}
}

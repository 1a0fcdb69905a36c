// Stand-in for the Applifier Impact video-ad plugin. A video is ready unless a caller sets
// campaignsReady to false (setting it calls the campaigns-available or fetch-failed delegate, as a
// finished or failed campaign fetch does). Showing it calls the delegates the game set, in the order a
// watched video does: open, video started, video completed (reward key, skipped = skipVideo), close.
using UnityEngine;

public static class ApplifierImpactMobile
{
	public delegate void ApplifierImpactCampaignsAvailable();
	public delegate void ApplifierImpactCampaignsFetchFailed();
	public delegate void ApplifierImpactOpen();
	public delegate void ApplifierImpactClose();
	public delegate void ApplifierImpactVideoStarted();
	public delegate void ApplifierImpactVideoCompleted(string rewardItemKey, bool skipped);

	static bool ready = true;

	public static bool campaignsReady
	{
		get { return ready; }
		set
		{
			ready = value;
			if (ready && campaignsAvailable != null) campaignsAvailable();
			if (!ready && campaignsFetchFailed != null) campaignsFetchFailed();
		}
	}

	public static string rewardItemKey = "default";
	// Set by a caller to have the viewer skip the video (reported as skipped=true).
	public static bool skipVideo = false;

	static ApplifierImpactCampaignsAvailable campaignsAvailable;
	static ApplifierImpactCampaignsFetchFailed campaignsFetchFailed;
	static ApplifierImpactOpen open;
	static ApplifierImpactClose close;
	static ApplifierImpactVideoStarted videoStarted;
	static ApplifierImpactVideoCompleted videoCompleted;

	public static void setCampaignsAvailableDelegate(ApplifierImpactCampaignsAvailable d) { campaignsAvailable = d; }
	public static void setCampaignsFetchFailedDelegate(ApplifierImpactCampaignsFetchFailed d) { campaignsFetchFailed = d; }
	public static void setOpenDelegate(ApplifierImpactOpen d) { open = d; }
	public static void setCloseDelegate(ApplifierImpactClose d) { close = d; }
	public static void setVideoStartedDelegate(ApplifierImpactVideoStarted d) { videoStarted = d; }
	public static void setVideoCompletedDelegate(ApplifierImpactVideoCompleted d) { videoCompleted = d; }

	public static bool canShowCampaigns()
	{
		return ready;
	}

	public static bool canShowImpact()
	{
		return ready;
	}

	public static bool showImpact()
	{
		if (!canShowImpact()) return false;
		Debug.Log("ApplifierImpactMobile: showing video " + rewardItemKey);
		if (open != null) open();
		if (videoStarted != null) videoStarted();
		if (videoCompleted != null) videoCompleted(rewardItemKey, skipVideo);
		if (close != null) close();
		return true;
	}
}

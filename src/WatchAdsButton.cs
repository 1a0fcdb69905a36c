/*
 * Drives a watch-ad button. Each OnEnable registers this instance's methods as
 * ApplifierImpactMobile callbacks. Update polls availability every three seconds and, when no ad
 * can be shown, dims and disables the button. A finished, unskipped video adds 50 to Game.evilness
 * and saves. Availability lives in the static _campaignsAvailable, which the polls, the callbacks
 * and OnClick all read or write.
 */
using UnityEngine;
using UpsightSDK;

/**
 * 
 * WatchAdsButton
 * 
 * Note that multiple instances with the same component will share the same state. 
 * This is because the canShowadvertisement function depends on which rewards are 
 * queued in the mediation layer, not which button the player has pushed last.
 * 
 */  
public class WatchAdsButton : MonoBehaviour
{
    public UILabel textLabel = null;
    public bool trapWatchAdsButton = false;
    public UILabel[] labels;
    public UISprite[] sprites;
    /// <summary>
    /// Time of the last availability poll. Starting at 0 means the first poll runs once Time.time
    /// passes 3 seconds.
    /// </summary>
    private float lastCanShowTime = 0;

	/// <summary>
	/// Copied from _campaignsAvailable in every Update and checked by OnClick.
	/// </summary>
	private bool activeAds = true;

    private static bool _campaignsAvailable = false;


    void Awake()
    {
		
    }
	
	void OnEnable() {
		Debug.Log("On enable " + gameObject.name);
		RefreshApplifierImpactDelegate();
	}
	
	/// <summary>
	/// Runs on every enable, so after the object is reactivated this instance's methods are
	/// registered as the ad callbacks again.
	/// </summary>
	public void RefreshApplifierImpactDelegate() {
		Debug.Log("RefreshApplifierImpactDelegate " + gameObject.name);
		
		//Setup custom callbacks when things start and finish
			ApplifierImpactMobile.setCampaignsAvailableDelegate (ApplifierImpactCampaignsAvailable);
			ApplifierImpactMobile.setCloseDelegate (ApplifierImpactClose);
			ApplifierImpactMobile.setOpenDelegate (ApplifierImpactOpen);
			ApplifierImpactMobile.setCampaignsFetchFailedDelegate (ApplifierImpactCampaignsFetchFailed);
			ApplifierImpactMobile.setVideoCompletedDelegate (ApplifierImpactVideoCompleted);
			ApplifierImpactMobile.setVideoStartedDelegate (ApplifierImpactVideoStarted);
	}
	
    public void ApplifierImpactCampaignsAvailable()
    {
        Debug.Log("Watch ads Button, IMPACT: CAMPAIGNS READY!");
        _campaignsAvailable = true;
    }

    public void ApplifierImpactCampaignsFetchFailed()
    {
        Debug.Log("Watch ads Button, IMPACT: CAMPAIGNS FETCH FAILED!");
        _campaignsAvailable = false;
    }

    public void ApplifierImpactOpen()
    {
        Debug.Log("Watch ads Button, IMPACT: OPEN!");
    }

    public void ApplifierImpactClose()
    {
        Debug.Log("Watch ads Button, IMPACT: CLOSE!");
    }

    public void ApplifierImpactVideoCompleted(string rewardItemKey, bool skipped)
    {
        Debug.Log("Watch ads Button, IMPACT: VIDEO COMPLETE : " + rewardItemKey + " - " + skipped);
        
        if (!skipped)
        {
			// Only an unskipped video pays out: the stored value is decoded, 50 is added, and the
			// result is encoded again and saved with Persistent.Save. The shared flag is cleared
			// either way until the next poll or availability callback.
			Game.evilness = globalData.Encryptnum(globalData.Decryptionnum(Game.evilness)+50);
			Audio.Play (Audio.audioIns.doomShekel);
            Persistent.Save();
        }

        _campaignsAvailable = false;
    }

    public void ApplifierImpactVideoStarted()
    {
        Debug.Log("Watch ads Button, IMPACT: VIDEO STARTED!");
    }

    private void OnClick()
    {
        // Showing needs three checks to pass: the button state from the last Update, the shared
        // flag, and a fresh canShowImpact call.
        if (activeAds && _campaignsAvailable && ApplifierImpactMobile.canShowImpact())
        {
            ApplifierImpactMobileExternal.Log("Open Impact -button clicked");
            ApplifierImpactMobile.showImpact();
        }
    }
	
	private void Update() {
		//Refresh can show every 3 seconds
		if (Time.time - lastCanShowTime > 3.0f) {
            lastCanShowTime = Time.time;
	         // The poll overwrites the shared flag, so a campaigns-available or fetch-failed
	         // callback only holds until the next poll.
	         _campaignsAvailable = ApplifierImpactMobile.canShowCampaigns() && ApplifierImpactMobile.canShowImpact();				
		}
		
		activeAds = _campaignsAvailable;

        // Alpha and the ButtonDown state follow availability every frame; GetComponent needs a
        // ButtonDown on the same object or this line throws.
        Jive.Alpha(transform, activeAds ? 1f : 0.5f);

        GetComponent<ButtonDown>().SetActive(activeAds);
		
		if (!activeAds) {
            // The unavailable state shows "wait" and tints labels and sprites to 0.4 alpha; the
            // else branch restores "watch" and full white.
            if (textLabel != null) textLabel.text = "wait";
			if (labels.Length > 0) {
				foreach(UILabel lbl in labels) {
					lbl.color = new Color(1f, 1f, 1f, 0.4f);
				}
			}
			
			if (sprites.Length > 0) {
				foreach (UISprite sprite in sprites) {
					sprite.color = new Color(1f, 1f, 1f, 0.4f);
				}
			}
		}
		else {
            if (textLabel != null) textLabel.text = "watch";
			if (labels.Length > 0) {
				foreach(UILabel lbl in labels) {
					lbl.color = new Color(1f, 1f, 1f, 1f);
				}
			}
			
			if (sprites.Length > 0) {
				foreach (UISprite sprite in sprites) {
					sprite.color = new Color(1f, 1f, 1f, 1f);
				}
			}			
		}
	}
}

/*
 * Opens the SDK's account manager when clicked.
 */
using UnityEngine;

public class UniSDKManager : MonoBehaviour {
	public PopupExtras popup;
	private void OnClick()
	{
		BrivoRix.Unity3d.SdkU3d.ntOpenManager();

	}
}

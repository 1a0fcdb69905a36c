using UnityEngine;

public class PopupExit : MonoBehaviour {
	public PopupExtras popup;
	void OnClick() {
#if !UNITY_EDITOR
		if(BrivoRix.Unity3d.SdkU3d.hasFeature("FEATURE_EXIT_VIEW"))
		{	
			BrivoRix.Unity3d.SdkU3d.ntOpenExitView();
		}
		else
		{
			popup.ShowOn(PopupExtras.Show.exitGame, "", "");
		}
#endif
	}
}

/*
 * Shared dialog configured per case by ShowOn. ShowOn switches on exactly one button group, sets
 * header and description text, and decides whether the to-shop button appears. It then plays the
 * enable animation and activates the popup held by the tagged PopupReferrer, and hides the IAP
 * panel.
 */
using UnityEngine;

public class Popup : MonoBehaviour {
	private const string upgradeTrapShelfHeader = "升级陷阱架";
	private const string upgradeTrapShelfDescr = "永久性给你的陷阱架增加一个卡槽";
	public UILabel header;
	public UILabel description;
	public GameObject[] buttonGroups;
	public GameObject toShopButton;
	
	public GameObject iap;
	
	public GameObject needGroup;
	
	public enum Show {
		evilness,
		shekels,
		okay,
		unlockInShop,
		upgradeTrapShelf,
		upgradeTrapShelfShekels
	}
	
	// 弹出框
	public void ShowOn(Show show, bool instant = false)
	{
		needGroup.SetActive(false);
		
		foreach (GameObject go in buttonGroups) {
			go.SetActive(false);
		}
		// buttonGroups must be ordered like the Show enum with one entry per value, since the enum
		// value is used as the index.
		buttonGroups[(int)show].SetActive(true);
		
		switch (show) {
		case Show.evilness:
			header.text = "邪恶造化不够深厚";
			description.text = "从商店获取更多的邪恶力量";
			break;
		case Show.shekels:
			header.text = "金币不足";
			description.text = "从商店获取更多的金币";
			break;
		case Show.okay:
			header.text = "网络异常";
			description.text = "请稍后再试";
			break;
		case Show.unlockInShop:
			header.text = "解锁所有陷阱";
			description.text = "自动解锁游戏中的所有陷阱";
			break;
		case Show.upgradeTrapShelf:
			header.text = upgradeTrapShelfHeader;
			description.text = upgradeTrapShelfDescr;
			break;
		case Show.upgradeTrapShelfShekels:
			header.text = upgradeTrapShelfHeader;
			description.text = upgradeTrapShelfDescr;
			needGroup.SetActive(true);
			break;
		}
		// 无论邪恶份量够不够，是否需要显示 商店按钮
		if(show==Show.upgradeTrapShelf || show ==Show.okay){
			// Only the upgradeTrapShelf and okay cases hide the shop button; every other case
			// shows it.
			toShopButton.SetActive(false);
		}else{
			toShopButton.SetActive(true);
		}
		
		if (instant) {
			// With instant set, the enable animation is jumped to its end instead of played.
			Jive.PlayAnimationEnd(animation, "Popup_Enable");
		}
		else {			
			animation.Play("Popup_Enable");
		}
		
		// Activates whichever popup the PopupReferrer-tagged object points to, found by tag on
		// every call.
		GameObject.FindGameObjectWithTag("PopupReferrer").GetComponent<PopupReferrer>().popup.gameObject.SetActive(true);
		
		iap.SetActive(false);
	}
}

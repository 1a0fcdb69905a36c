/*
 * A shared popup that turns on one button group and sets a header and description for the chosen
 * Show case, then activates itself. buttonGroups is indexed by the enum value, so it needs one
 * entry per case, in enum order. Most cases use fixed text; serverData and showMessage use the
 * caller's strings.
 */
using UnityEngine;

public class PopupExtras : MonoBehaviour {
	
	public enum Show {resetData, unlockAllStages, storeActionFailed, exitGame, restore, serverData, showMessage}
	
	public UILabel header, description;
	public GameObject[] buttonGroups;
	
	public void ShowOn (Show show, string head = "", string desc = "") {
		foreach (GameObject go in buttonGroups) {
			go.SetActive(false);
		}
		// Every group is turned off first, so only the chosen case's group stays visible.
		buttonGroups[(int)show].SetActive(true);
		
		switch (show) {
			case Show.resetData :
				header.text = "重置数据";
				description.text = "这样会清除所有游戏进程";
				break;
			case Show.unlockAllStages:
				header.text = "解锁所有关卡";
				description.text = "自动解锁所有章节和关卡";
				break;
			case Show.storeActionFailed :
				header.text = "连接失败";
				description.text = "请再一次吧";
				break;
			case Show.exitGame:
				header.text = "退出游戏";
				description.text = "真的要抛弃你的师傅吗！";
				break;
			case Show.restore :
				header.text = "内购复原完成";
				description.text = "内购金额已返还";
				break;
			case Show.serverData:
				header.text = head;
				description.text = desc;
				break;
			case Show.showMessage:
				header.text = head;
				description.text = desc;
				break;
		}
        gameObject.SetActive(true);
    }
	
	void OnClick() {
		// A click on the popup object itself opens the exit-game case.
		ShowOn(Show.exitGame,string.Empty,string.Empty);
	}
}

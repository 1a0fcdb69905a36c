/*
 * Page button for the UserProto viewer: it sends pageScroll with -14 or 14 to the parent text list
 * and moves UserProto's page number by one. roll then clamps the number and updates the buttons.
 */
using UnityEngine;

public class ProtoSelect : MonoBehaviour {
	public enum Style {Left,Right};
	public Style style;
	public UserProto userProto;
	UITextList textList;
	int current;
	int max;
	public bool shouldShow = true;

	void Start () {
		textList = GetComponentInParent<UITextList>();
	}

	void OnDestroy() { userProto = null; }

	void OnClick() {
		float scroll = style == Style.Left ? -14 : 14;
		textList.SendMessage("pageScroll", scroll);
		if (userProto != null ) {
			if (style == Style.Left ) {
				userProto.current -= 1;
			}
			else {
				userProto.current += 1;
			}
			userProto.roll();
		}
	}

	public void noUse() { gameObject.SetActive(shouldShow); }
}

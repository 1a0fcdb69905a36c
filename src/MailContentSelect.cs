/*
 * Page arrow for the mail body. A click sends a scroll of -12 or +12 to the parent UITextList,
 * then moves the MailContent page counter by one and lets roll clamp it and refresh the arrows.
 */
using UnityEngine;

public class MailContentSelect : MonoBehaviour {
    public MailContentSelect.Style style;
    UITextList textList;
    public MailContent mailContent;
    int current;
    int max;
    public bool shouldShow = true;

	void Start(){
        textList = GetComponentInParent<UITextList>();

	}
	void OnDestroy(){
        mailContent = null;
	}
    void OnClick() {
        float scroll = style == Style.Left ? -12 : 12;
        textList.SendMessage("pageScroll", scroll);
		if(mailContent != null){
			if(style == Style.Left){
                mailContent.current -= 1;
			}else{
                mailContent.current += 1;
			}
            mailContent.roll();
		}
    }
    public void noUse() {
        gameObject.SetActive(shouldShow);
    }

    public enum Style {
        Left, Right
    }
}

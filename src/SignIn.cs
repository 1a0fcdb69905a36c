/*
 * Builds the sign-in popup from globalData.signList, which SignInIcon fills with decoded server
 * text, with "err" after a network error, or with an empty string when there is no event. In the
 * error and empty cases only a message is shown. Otherwise it shows the event description and date
 * range, sets up five reward slots each with icon, count, tick, highlight and a SignInApply
 * button, and writes a status line. isShow is cleared when the popup closes.
 */
using UnityEngine;
using System;
using System.Collections;
 
public class SignIn : MonoBehaviour {
    public GameObject[] buttonGroups;
    public UILabel theme;
    public UILabel time;
    public UILabel desc;
    public bool isShow;
    void OnDisable() {
        isShow = false;
    }

    void OnEnable() {
        // Both failure cases hide the title, the time and the slots, and move and enlarge the
        // description, which then holds the only message: one text for an empty list and another
        // for "err".
        if (globalData.signList == string.Empty || globalData.signList == "err") {
            theme.gameObject.SetActive(false);
            time.gameObject.SetActive(false);
            foreach (GameObject buttongroup in buttonGroups) {
                buttongroup.SetActive(false);
            }
            desc.transform.localPosition = new Vector3(0,-25,0);
            desc.transform.localScale = new Vector3(75,75,1);
            if (globalData.signList == string.Empty) {
                desc.text = "本次活动已经结束, 敬请期待下次活动";
            }
            else {
                desc.text = "网络异常, 请稍后再试";
            }
            return;
        }

        Hashtable signTable = globalData.strToTable(globalData.signList);
        string inDes = globalData.unicodeToChinese(Convert.ToString(signTable["des"]));
		
        string inStime = Convert.ToString(signTable["startTime"]);
        string inEtime = Convert.ToString(signTable["endTime"]);
        // Each timestamp keeps only the text before its first space.
        inStime = inStime.Substring(0, inStime.IndexOf(" "));
        inEtime = inEtime.Substring(0, inEtime.IndexOf(" "));

        string inSn = Convert.ToString(signTable["sn"]);
        int inCansign = Convert.ToInt32(signTable["canSign"]);
        int inCombo = Convert.ToInt32(signTable["combo"]);

        string[] inPriStrArray = new string[5];
        inPriStrArray[0] = Convert.ToString(signTable["firstPri"]);
        inPriStrArray[1] = Convert.ToString(signTable["secPri"]);
        inPriStrArray[2] = Convert.ToString(signTable["thirdPri"]);
        inPriStrArray[3] = Convert.ToString(signTable["fourthPri"]);
        inPriStrArray[4] = Convert.ToString(signTable["fifthPri"]);

        int[] inNumIntArray = new int[5];
        // Counts pass through float first, so a value such as '5.0' still parses. The int
        // conversion then rounds half to even, e.g. 2.5 gives 2 and 3.5 gives 4.
        inNumIntArray[0] = Convert.ToInt32(Convert.ToSingle(signTable["firstNum"]));
        inNumIntArray[1] = Convert.ToInt32(Convert.ToSingle(signTable["secNum"]));
        inNumIntArray[2] = Convert.ToInt32(Convert.ToSingle(signTable["thirdNum"]));
        inNumIntArray[3] = Convert.ToInt32(Convert.ToSingle(signTable["fourthNum"]));
        inNumIntArray[4] = Convert.ToInt32(Convert.ToSingle(signTable["fifthNum"]));

        theme.gameObject.SetActive(true);
        theme.text = inDes;

        time.gameObject.SetActive(true);
        time.text = "活动时间: " + inStime + "至" + inEtime;


        // buttonGroups needs at least five entries, each with icon, tick, flash, Button and num
        // children.
        for (int i = 0; i < 5; i++) {
            Transform icon = buttonGroups[i].transform.FindChild("icon");
            Transform tick = buttonGroups[i].transform.FindChild("tick");
            Transform flash = buttonGroups[i].transform.FindChild("flash");
            SignInApply apply = buttonGroups[i].transform.FindChild("Button").GetComponent<SignInApply>();
            UILabel num = buttonGroups[i].transform.FindChild("num").GetComponent<UILabel>();
            buttonGroups[i].SetActive(true);
            tick.gameObject.SetActive(false);
            flash.gameObject.SetActive(false);
            icon.GetComponent<UISprite>().spriteName = toSpriteName(inPriStrArray[i]);

            // Gold uses a 160 by 130 icon; every other type uses 160 by 160.
            if(inPriStrArray[i] == "gold"){
                icon.localScale = new Vector3(160, 130, 1);
            }else{
                icon.localScale = new Vector3(160, 160, 1);
            }

            if (inPriStrArray[i] == "gold" || inPriStrArray[i] == "soul") {
                num.text = Convert.ToString(inNumIntArray[i]);
            }
            else {
                num.text = "x"+inNumIntArray[i];
            }

            // combo counts the rewards already claimed. Slots below it get a tick, and when
            // canSign is 1 the slot at index combo flashes and is the only one with canTry set,
            // e.g. combo 2 ticks slots 0 and 1 and enables slot 2.
            if (i < inCombo) {
                tick.gameObject.SetActive(true);
            }

            if (inCansign == 1 && i == inCombo) {
                flash.gameObject.SetActive(true);
            }

            apply.gift = inPriStrArray[i];
            apply.num = inNumIntArray[i];
            apply.sn = inSn;
            if (inCansign == 1 && i == inCombo) {
                apply.canTry = true;
            }
            else {
                apply.canTry = false;
            }
        }

        desc.transform.localPosition = new Vector3(0, -375, 0);
        desc.transform.localScale = new Vector3(60, 60, 1);
        // The status line is empty while a claim is possible. Otherwise one message shows when
        // combo is 4 or less and another once all five rewards are claimed.
        if (inCansign == 1) {
            desc.text = string.Empty;
        }
        else if (inCombo <= 4) {
            desc.text = "今天已领取奖励, 请明天再来";
        }
        else {
            desc.text = "已领取全部奖励, 敬请期待下次活动";
        }

    }

	/// <summary>
	/// Maps a reward type to its icon sprite; any other type gets an empty name.
	/// </summary>
	string toSpriteName(string s){
		string spriteName = string.Empty;
        if (s == "gold")
            spriteName = "menus_iap_coindoubler_icon1";
        else if (s == "soul")
            spriteName = "menus_iap_evilnessconvertor_icon1";
        else if (s == "missile")
            spriteName = "gui_button_powerup_missile";
        else if (s == "resource")
            spriteName = "gui_button_powerup_megascream";
        else if (s == "shield") {
            spriteName = "gui_button_powerup_pshield";
        }
        return spriteName;
	}
}

/*
 * Shows one mail, whose raw text must be placed in the mail field before the object is enabled.
 * OnEnable parses that text into key/value pairs and fills the sender, time and subject. It then
 * loads the body into a UITextList, sets up paging and lays out an icon for each nonzero reward.
 * roll clamps current into 1..max and updates the page label and arrows; MailContentSelect changes
 * current and calls it.
 */
using UnityEngine;
using System;
using System.Collections;

public class MailContent : MonoBehaviour {
	public UILabel sender;
    public UILabel time;
	public UILabel theme;
	public UILabel content;
	public GameObject gold;
	public GameObject soul;
	public GameObject missile;
	public GameObject megascream;
	public GameObject pshield;
	public GameObject doublebuff;
	
	/// <summary>
	/// One-based page number, kept in range only by roll.
	/// </summary>
	public int current;
	public int max;
	public UILabel page;
	public MailContentSelect btn_left;
	public MailContentSelect btn_right;

    public string mail;
	void OnEnable(){
		Hashtable tb = new Hashtable();
        string msg = mail;
        // Tabs and double quotes are removed first, so quoted keys and values come out bare.
        msg = msg.Replace("\t", string.Empty);
        msg = msg.Replace("\"", string.Empty);
        string[] strs = msg.Split(',');

        foreach (string str in strs) {
            string s = str;
            // Braces are trimmed piece by piece: text up to the last '{' and from the first '}' is
            // dropped, e.g. '{sender:abc' becomes 'sender:abc' and 'gold:5}' becomes 'gold:5'.
            int start = s.LastIndexOf("{");
            int end = s.IndexOf("}");
            if (start >= 0) {
                s = s.Remove(0, start + 1);
            }
            if (end >= 0) {
                s = s.Remove(end);
            }
            // Only the first ':' splits, so a value keeps its ':'. A value containing ',' is still
            // cut short there (a piece without ':' is skipped); a repeated key keeps the last.
            string[] kv = s.Split(new char[] { ':' }, 2);
            if (kv.Length < 2) {
                continue;
            }
            tb[kv[0].Trim()] = kv[1].Trim();
        }

		sender.text = globalData.unicodeToChinese(Convert.ToString(tb["sender"]));
		time.text = globalData.timestampToStr(Convert.ToString(tb["time"]));
		theme.text = globalData.unicodeToChinese(Convert.ToString(tb["head"]));
        UITextList ut = GetComponent<UITextList>();
        ut.Clear();
        int contentLength = ut.textLabel.text.Length;
        string tmpStr = globalData.unicodeToChinese(Convert.ToString(tb["msg"]));
        // The body splits on the two-character sequence backslash and n, not on a real newline,
        // and each part is added as its own line.
        string[] splitStr = tmpStr.Split(new string[] { "\\n" },StringSplitOptions.None);

        for (int i = 0; i < splitStr.Length; i++) {
            ut.Add(splitStr[i]);
        }

        int splitPage = ut.TotalPage;
        Debug.Log("splitPage     " + splitPage);

        int lineHeight = ut.textLabel.lineHeight;

        int viewLength = 1530;
        int viewHeight = 50;
        int lineLength = 50;
        int lineNums = viewLength / lineLength;
        int splitLines = contentLength / lineNums;
		Debug.Log("splitPage" + lineHeight + "." + viewLength);
        // max is the text list's page count after all lines have been added.
        max = splitPage;
        page.text = "1" + "/" + max;
        current = 1;
        // roll clamps current and sets the arrows, e.g. with max 1 both arrows are hidden.
        roll();
		
		// A missing key yields null, which Convert.ToInt32 turns into 0, so an absent reward
		// counts as none.
		int inGoldNum = Convert.ToInt32(tb["gold"]);
		int inSoulNum = Convert.ToInt32(tb["soul"]);
		int inMissileNum = Convert.ToInt32(tb["missile"]);
		int inResourceNum = Convert.ToInt32(tb["resource"]);
		int inShieldNum = Convert.ToInt32(tb["shield"]);
		int inBuffNum = Convert.ToInt32(tb["buff"]);
		int inUnbuffNum = Convert.ToInt32(tb["unbuff"]);
		
		// Each shown reward is placed 200 units to the right of the gold icon's position for every
		// reward shown before it, e.g. soul and shield alone sit at offsets 0 and 200.
		Vector3 judgePosition = gold.transform.localPosition;
		
		int order = 0;
		
		// All icons are hidden first, so rewards from a previously shown mail do not linger.
		gold.SetActive(false);
		soul.SetActive(false);
		missile.SetActive(false);
		megascream.SetActive(false);
		pshield.SetActive(false);
		doublebuff.SetActive(false);
		
		if(inGoldNum != 0){
			gold.transform.localPosition = (judgePosition + new Vector3(200f * order, 0f, 0f));
			gold.SetActive(true);
			gold.transform.FindChild("num").GetComponent<UILabel>().text = Convert.ToString(inGoldNum);	
			order++;
		}
		if(inSoulNum != 0){
			soul.transform.localPosition = (judgePosition + new Vector3(200f * order, 0f, 0f));
			soul.SetActive(true);
			soul.transform.FindChild("num").GetComponent<UILabel>().text = Convert.ToString(inSoulNum);
			order++;
		}
		if(inMissileNum != 0){
			missile.transform.localPosition = (judgePosition + new Vector3(200f * order, 0f, 0f));
			missile.SetActive(true);
			// Gold and soul show a bare number; the other rewards show 'x' followed by the count.
			missile.transform.FindChild("num").GetComponent<UILabel>().text = "x"+inMissileNum;
			order++;
		}
		if(inResourceNum != 0){
			megascream.transform.localPosition = (judgePosition + new Vector3(200f * order, 0f, 0f));
			megascream.SetActive(true);
			megascream.transform.FindChild("num").GetComponent<UILabel>().text = "x"+inResourceNum;
			order++;
		}
		if(inShieldNum != 0){
			pshield.transform.localPosition = (judgePosition + new Vector3(200f * order, 0f, 0f));
			pshield.SetActive(true);
			pshield.transform.FindChild("num").GetComponent<UILabel>().text = "x"+inShieldNum;
			order++;
		}
		// The buff icon gets no count. unbuff has no icon at all and only affects the button
		// choice below.
		if(inBuffNum != 0){
			doublebuff.transform.localPosition = (judgePosition + new Vector3(200f * order, 0f, 0f));
			doublebuff.SetActive(true);
		}
		
		UISprite btn = transform.FindChild("ReceiveButton").GetComponent<UISprite>();
		// With no reward at all the button uses the confirm sprite; any nonzero reward, unbuff
		// included, switches it to the receive sprite.
		if(inGoldNum == 0 && inSoulNum == 0 && inMissileNum == 0 && inResourceNum == 0 && inShieldNum == 0 && inBuffNum == 0 && inUnbuffNum == 0){
			btn.spriteName = "menu_iap_confirm";
			btn.MakePixelPerfect();
		}else{
			btn.spriteName = "gui_mail_receive";
			btn.MakePixelPerfect();
		}		
	}
	/// <summary>
	/// Clamps current to 1..max, e.g. 0 with max 3 becomes 1. It then shows 'current/max' and hides
	/// the left arrow on the first page and the right arrow on the last.
	/// </summary>
	public void roll(){
		current = Mathf.Max(1, current);
		current = Mathf.Min(max, current);
		page.text = current + "/" + max;
		btn_left.gameObject.SetActive(current > 1);
        btn_right.gameObject.SetActive(current < max);
	}
}

/*
 * Daily sign-in reward button. While canTry is set, a click asks the server to record sign-in sn
 * for this account, fetching the server URL first if it is still "0". When the reply's s field is
 * 0, it adds num to the balance or stock named by gift, saves, and marks the day as claimed.
 */
using UnityEngine;
using System.Collections;
using System;

public class SignInApply : MonoBehaviour {

	public string gift;
 	public int num;
	public string sn;
	public bool canTry;
	public bool finalDay;
	public GameObject tick;
	public GameObject flash;
	public UILabel desc;
	public GameObject signInIcon;

	void OnClick() {
		if (canTry) {
			StartCoroutine(signConfirm());
		}
	}
	
	
	IEnumerator signConfirm () {
		
		if (globalData.serverurl == "0")
		{
			GameObject.Find("globalData").SendMessage("getServerUrl");	
			yield return new WaitForSeconds(0.5f);			
		}
		
        string url = string.Format("{0}/UsrSign?u={1}&s={2}&d={3}",globalData.serverurl,globalData.aid,sn,"ANDROID");
        Debug.Log("UsrSign url=" + url);
			
		WWW www = new WWW(url);
		yield return www;

		if (String.IsNullOrEmpty(www.error)) {
			string returnText = www.text;
			
            Debug.Log("UsrSign?return=" + returnText);
			
			Hashtable jsondata = globalData.strToTable(returnText);
			
			// A nonzero s or a network error leaves everything unchanged and shows no message;
			// amounts here are added without clamping at 0.
			if (Convert.ToInt32(jsondata["s"]) == 0) {
           		if (gift == "gold")
					Game.shekels   = globalData.Encryptnum(globalData.Decryptionnum(Game.shekels) + num); 
		   		else if (gift == "soul") 
					Game.evilness = globalData.Encryptnum(globalData.Decryptionnum(Game.evilness) + num);
		   		else if (gift == "missile")
					PowerupStocks.stocks[0] = PowerupStocks.stocks[0] + num;
				else if (gift == "resource") 
					PowerupStocks.stocks[2] = PowerupStocks.stocks[2] + num;
				else if (gift == "shield") 
					PowerupStocks.stocks[1] = PowerupStocks.stocks[1] + num;
				
				Persistent.Save();
				
				// Clearing canTry blocks further requests from this button, and the tick replaces
				// the flash highlight.
				canTry = false; 
				tick.SetActive(true);
				flash.SetActive(false);
							
				// The final day gets a message that all rewards are claimed; other days get a
				// come-back-tomorrow message.
				if (finalDay) {
					desc.text = "已领取全部奖励, 敬请期待下次活动";
				} else {
			   		desc.text = "今天已领取奖励, 请明天再来";
				}
			
				// Turning the icon off and on makes its OnDisable and OnEnable handlers run again.
				signInIcon.SetActive(false);
				signInIcon.SetActive(true);
		    }
		}
	}
}

/*
 * Claims the mail set by ToMailContentButton by sending the mail's "sn" to the server. On success
 * it adds the listed rewards to the player's stores, saves, and shows a confirmation. Failures
 * show a failure title instead, and every outcome either toggles the mail icon off and on or sends
 * it a click.
 */
using UnityEngine;
using System;
using System.Collections;

public class ToMailConfirmButton : MonoBehaviour {

	public GameObject mailConfirm;
	public GameObject mailContent;
	public UILabel confirmTitle;
	public UILabel confirmContent;
	public MailConfirmButton confirmButton;
	public GameObject mailIcon;
	/// <summary>
	/// Key-value text parsed by globalData.strToTable, holding "sn" and the reward amounts.
	/// </summary>
	public string mail;

	private void OnClick()
	{
		StartCoroutine (serverConfirm ());
	}

	IEnumerator serverConfirm()
	{
		if (globalData.serverurl == "0") {
			GameObject.Find ("globalData").SendMessage ("getServerUrl");
			yield return new WaitForSeconds (0.5f);
		}
		Hashtable table = globalData.strToTable(mail);
		string sn = Convert.ToString (table["sn"]);
		string url = string.Format("{0}/MsgReadStatus?u={1}&s={2}&t={3}", globalData.serverurl, globalData.numid, sn, "0"); 
		Debug.Log ("MsgReadStatus url=" + url);
		WWW www = new WWW(url);
		
		yield return www;
		if (string.IsNullOrEmpty(www.error)) 
		{
			string returnString = www.text;
			Debug.Log ("MsgReadStatus?return=" + returnString);
			
			Hashtable t = globalData.strToTable(returnString);
			// A status "s" of 0 means the server accepted the claim.
			if (Convert.ToInt32(t["s"]) == 0)
			{
				string time = Convert.ToString (t["d"]);

				int gold = Convert.ToInt32 (table["gold"]);
				int soul = Convert.ToInt32 (table["soul"]);
				int missile = Convert.ToInt32 (table["missile"]);
				int resource = Convert.ToInt32 (table["resource"]);
				int shield = Convert.ToInt32 (table["shield"]);
				int buff = Convert.ToInt32 (table["buff"]);
				int unbuff = Convert.ToInt32 (table["unbuff"]);

				string content = string.Empty;
				if (gold != 0)
					content += "\r\n" + "金币" + " " + gold + "\r\n";
				if (soul != 0)
					content += "\r\n" + "魂币" + " " +  soul + "\r\n";
				if (missile != 0)
					content += "\r\n"  + "邪恶导弹" + " " + "x" +  missile + "\r\n";
				if (resource != 0)
					content += "\r\n"  + "超级资源" + " " + "x" + resource + "\r\n";
				if (shield != 0)
					content += "\r\n"  + "公主护盾" + " " + "x" + shield + "\r\n";
				if (buff != 0)
					content += "\r\n"  + "加倍器"  + " " + "x1" + "\r\n";
				if (unbuff != 0)
					content += "\r\n"  + "取消加倍器" + " " + "x1" + "\r\n";



				if (gold != 0)
					Game.shekels = globalData.Encryptnum(Mathf.Max(globalData.Decryptionnum(Game.shekels) + gold, 0));
				if (soul != 0)
					Game.evilness = globalData.Encryptnum(Mathf.Max(globalData.Decryptionnum(Game.evilness) + soul, 0));
				// Stock slots are 0 for missiles, 1 for shields and 2 for resources, which differs
				// from the order of the text lines.
				if (missile != 0)
					PowerupStocks.stocks[0] = Mathf.Max(PowerupStocks.stocks[0] + missile, 0);
				if (resource != 0)
					PowerupStocks.stocks[2] = Mathf.Max(PowerupStocks.stocks[2] + resource, 0);
				if (shield != 0)
					PowerupStocks.stocks[1] = Mathf.Max(PowerupStocks.stocks[1] + shield, 0);
				if (buff != 0)
					Game.shekelPickupDoubler = true;
				// Runs after the buff line, so a mail with both switches the doubler off.
				if (unbuff != 0)
					Game.shekelPickupDoubler = false;

				// Saves only when at least one nonzero reward was applied.
				if (content != string.Empty)
					Persistent.Save();
					
				confirmTitle.text = "已成功领取";
				confirmContent.text = content;
				mailContent.SetActive(false);
				if (content != string.Empty)
				{
					confirmButton.isMail = true;
					mailConfirm.SetActive(true);
					// Deactivating and then reactivating runs the icon's OnDisable and OnEnable
					// handlers.
					mailIcon.SetActive(false);
					mailIcon.SetActive(true);
				}
				else
				{
					mailContent.SetActive(false);
					// With no rewards, no confirmation panel is shown and the icon receives a
					// click instead.
					mailIcon.SendMessage("OnClick");
				}
			}
			else
			{
				confirmTitle.text = "领取失败";
				confirmContent.text = string.Empty;
				mailContent.SetActive(false);
				confirmButton.isMail = true;
				mailConfirm.SetActive(true);
				mailIcon.SetActive(false);
				mailIcon.SetActive(true);
			}
		}
		else
		{
			confirmTitle.text = "领取失败";
			confirmContent.text = "网络异常";
			mailContent.SetActive(false);
			confirmButton.isMail = true;
			mailConfirm.SetActive(true);
			mailIcon.SetActive(false);
			mailIcon.SetActive(true);
		}

	}
}

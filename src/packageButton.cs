/*
 * Handles the sales package button. The package state in globalData.packageList decides whether
 * the first pack is claimed through the server or a paid pack is bought, with an optional
 * confirmation step. The paid path shows a loading overlay, and a 30 second timer hides it with an
 * error if it is still up. The server coroutines grant or list the rewards and show the shared
 * confirm panel.
 */
using UnityEngine;
using System;
using System.Collections;

public class packageButton : MonoBehaviour {

	public SecondConfirm secondConfirm;
	public GameObject mailConfirm;
	public GameObject salesPackage;
	public UILabel confirmTitle;
	public UILabel confirmContent;
	public MailConfirmButton confirmButton;
	public string purchaseID = string.Empty;
	public GameObject iapLoading;
	public PopupExtras popup;

	private void OnClick()
	{
		Hashtable table = globalData.strToTable (globalData.packageList);
		// "p" equal to 1 makes a pack available. "f" then picks it: 0 means the first pack, while
		// 1, 2, and 3 or more select the three product ids.
		int show = Convert.ToInt32 (table ["p"]);
		int firstBuy = Convert.ToInt32 (table ["f"]);

		if (show == 1 && firstBuy == 0) {
			StartCoroutine (firstPackage());
			return;
		} else if (show == 1 && firstBuy == 1) {
			purchaseID = "iappack10";
		} else if (show == 1 && firstBuy == 2) {
			purchaseID = "iappack11";
		}else if (show == 1 && firstBuy >=3 ) {
			// When "p" is not 1, purchaseID keeps its current value, which starts empty.
			purchaseID = "iappack12";
		}

		// Only the exact string "false" skips the second confirmation; any other value shows it.
		if (globalData.secondConfirm == "false")
		{
			Debug.Log ("IAP Button On click apply purchase" + purchaseID);
			iapLoading.SetActive(true);
			IAP.PurchaseProduct(purchaseID);
			StartCoroutine (disableIapLoading());
			Audio.Play(Audio.audioIns.category);
		}
		else
		{
			secondConfirm.ShowOn(purchaseID);
			Audio.Play(Audio.audioIns.category);
		}
	
	}

	IEnumerator disableIapLoading()
	{
		yield return new WaitForSeconds (30);
		// An overlay still active after 30 seconds is treated as a failed purchase.
		if (iapLoading.activeInHierarchy) 
		{
			iapLoading.SetActive (false);
			salesPackage.SetActive (false);
			string desc = "网络异常";
			string header = "请稍后再试";
			popup.ShowOn(PopupExtras.Show.showMessage, header, desc);
		}

	}

	IEnumerator firstPackage()
	{

		if (globalData.serverurl == "0") {
			GameObject.Find ("globalData").SendMessage ("getServerUrl");
			yield return new WaitForSeconds (0.5f);
		}

		string url = string.Format("{0}/PayFirstPack?u={1}",  globalData.serverurl, globalData.aid); 
		Debug.Log ("PayFirstPack url=" + url);
		WWW www = new WWW(url);
		
		yield return www;
		if (string.IsNullOrEmpty(www.error)) 
		{
			string returnString = www.text;
			Debug.Log ("PayFirstPack?return=" + returnString);
			
			Hashtable t = globalData.strToTable(returnString);
			// A status "s" of 0 grants 1000 gold and 5 soul through the encoded values, plus one
			// of each stock. Any other status, or a network error, leaves the screen unchanged.
			if (Convert.ToInt32(t["s"]) == 0)
			{
				Game.shekels = globalData.Encryptnum(globalData.Decryptionnum(Game.shekels) + 1000);
				Game.evilness = globalData.Encryptnum(globalData.Decryptionnum(Game.evilness) + 5);
				PowerupStocks.stocks[0]++;
				PowerupStocks.stocks[2]++;
				PowerupStocks.stocks[1]++;
				
				Persistent.Save();
				string content = string.Empty;
				content += "\r\n" + "金币" + " " + 1000 + "\r\n";
				content += "\r\n" + "魂币" + " " + 5 + "\r\n";
				content += "\r\n"  + "邪恶导弹" + " " + "x" + 1 + "\r\n";
				content += "\r\n"  + "超级资源" + " " + "x" + 1 + "\r\n";
				content += "\r\n"  + "公主护盾" + " " + "x" + 1 + "\r\n";
				confirmTitle.text = "已成功领取";
				confirmContent.text = content;
				salesPackage.SetActive(false);
				confirmButton.isMail = false;
				mailConfirm.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Shows the reward list for a bought pack after the server reports success. It only lists
	/// items and changes no stocks, and an unknown itemID shows an empty list.
	/// </summary>
	IEnumerator packageCount(string itemID)
	{
		
		if (globalData.serverurl == "0") {
			GameObject.Find ("globalData").SendMessage ("getServerUrl");
			yield return new WaitForSeconds (0.5f);
		}
		
		string url = string.Format("{0}/PayFirstPack?u={1}", globalData.serverurl, globalData.aid); 
		Debug.Log ("PayFirstPack url=" + url);
		WWW www = new WWW(url);
		
		yield return www;
		if (string.IsNullOrEmpty(www.error)) 
		{
			string returnString = www.text;
			Debug.Log ("PayFirstPack?return=" + returnString);
			
			Hashtable t = globalData.strToTable(returnString);
			if (Convert.ToInt32(t["s"]) == 0)
			{
				string content= string.Empty;
				if (itemID == "iappack10")
				{
					content += "\r\n" + "金币" + " " + 1000 + "\r\n";
					content += "\r\n" + "魂币" + " " + 10 + "\r\n";
					content += "\r\n"  + "邪恶导弹" + " " + "x" + 1 + "\r\n";
					content += "\r\n"  + "超级资源" + " " + "x" + 1 + "\r\n";
					content += "\r\n"  + "公主护盾" + " " + "x" + 1 + "\r\n";
				}
				else if (itemID == "iappack11")
				{
					content += "\r\n" + "金币" + " " + 3000 + "\r\n";
					content += "\r\n" + "魂币" + " " + 20 + "\r\n";
					content += "\r\n"  + "邪恶导弹" + " " + "x" + 2 + "\r\n";
					content += "\r\n"  + "超级资源" + " " + "x" + 2 + "\r\n";
					content += "\r\n"  + "公主护盾" + " " + "x" + 2 + "\r\n";

				}
				else if (itemID == "iappack12")
				{
					content += "\r\n" + "金币" + " " + 1000 + "\r\n";
					content += "\r\n" + "魂币" + " " + 60+ "\r\n";
					content += "\r\n"  + "邪恶导弹" + " " + "x" + 3 + "\r\n";
					content += "\r\n"  + "超级资源" + " " + "x" + 3 + "\r\n";
					content += "\r\n"  + "公主护盾" + " " + "x" + 3 + "\r\n";
				}
				iapLoading.SetActive(false);
				confirmTitle.text = "已成功购买";
				confirmContent.text = content;
				salesPackage.SetActive(false);
				confirmButton.isMail = false;
				mailConfirm.SetActive(true);
			}
		}
		
	}
	IEnumerator disableLoading()
	{
		// Hides the loading overlay after one second.
		yield return new WaitForSeconds (1);
		iapLoading.SetActive(false);
	}
}

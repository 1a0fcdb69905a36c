/*
 * Opens customer support on click. For one login channel it fetches a support token from the game
 * server, picks the value of key d out of the reply by plain string splitting, and opens the
 * support site with that token. Every other channel gets a message popup with a contact address.
 * The category sound plays after either branch.
 */
using UnityEngine;
using System.Collections;

public class LinkButton : MonoBehaviour {

	public string url;
	public string urlFree;
	public string urlAndroid;
	public string urlAndroidFree;
	public string urlAmazon;							
	public bool rateOurGame;
	public PopupExtras popup;
	
	IEnumerator OnClick() {
		
		if (globalData.login_channel == "zenvalor") {//go to zenvalor
			url = string.Format("{0}/GetSupToken?u={1}",globalData.serverurl,globalData.aid);
			WWW www = new WWW(url);
			yield return www;
			
			string returnText = www.text;
			string text = "";
			
			// Strips newlines, tabs and quotes, then splits on commas and trims braces, so each
			// piece should read key:value.
			returnText = returnText.Replace("\n","");
			returnText = returnText.Replace("\t","");
			returnText = returnText.Replace("\"","");
			
			string[] getList = returnText.Split(',');
			foreach (string str in getList) {
				string tempStr = str;
				int findBegin = tempStr.LastIndexOf("{");
				int findEnd = tempStr.IndexOf("}");
				if (findBegin >= 0) {
					tempStr = tempStr.Remove(0,findBegin+1);
				}
				if (findEnd >= 0) {
					tempStr = tempStr.Remove(findEnd);
				}
				string[] kv = tempStr.Split(':');
				// Only the first piece whose key is d is used; if none matches, the token stays
				// empty.
				if (kv[0].Trim() == "d") {
					text = kv[1].Trim();
					break;
				}
			}
			string fUrl = string.Format("https://support.example/cgi-bin/csa/guide_csa.py?act=do_login_with_token&token={0}&refer=/submit_question.html",System.Uri.EscapeDataString(text));
			Application.OpenURL(fUrl);
		}
		else {//go qa
			string text = "客服邮箱: support@mail.example";
			string header = "联系客服";
			popup.ShowOn(PopupExtras.Show.showMessage,header,text);
		}
		Audio.Play(Audio.audioIns.category);
	}
}

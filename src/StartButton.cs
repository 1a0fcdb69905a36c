/*
 * On start, matches the stored account id against the saved profile, then asks the server for a
 * remote save record. It either offers a one-time sync or goes straight to chapter select. With no
 * stored id, it triggers the SDK login instead.
 */
using UnityEngine;
using System;
using System.Collections;

public class StartButton : MonoBehaviour {
	public TitleScreen titleScreen;
	public PopupExtras popup;

	public void OnClick() {
		string id = PlayerPrefs.GetString("aid");
		if (id != string.Empty)
		{
			if (Persistent.aid == "none")
			{
				Persistent.aid = id;
				Persistent.Save();
			}
			else
			{
				// A different account id wipes local progress before saving, so one account's data
				// is not kept under another.
				if (Persistent.aid != id)
				{
					Persistent.aid = id;
					Persistent.ResetData();
					Persistent.Save ();
				}
			}

			StartCoroutine (getServerRecord ());
		}
		else BrivoRix.Unity3d.SdkU3d.ntLogin();



	}

	IEnumerator getServerRecord()
	{
		// A server url of "0" means none is known yet, so the coroutine asks the globalData object
		// for it and waits half a second without checking the result.
		if (globalData.serverurl == "0") {
			GameObject.Find ("globalData").SendMessage ("getServerUrl");
			yield return new WaitForSeconds (0.5f);
		}
		string url;
		url = string.Format("{0}/GetRecord?u={1}&d={2}",  globalData.serverurl, globalData.aid, globalData.platform);
		Debug.Log (url);
		WWW www = new WWW(url);
		
		yield return www;
		if (string.IsNullOrEmpty(www.error)) 
		{
			string returnString = www.text;
			Debug.Log("GetRecord?return=" + returnString);
			
			int haveSelected = PlayerPrefs.GetInt("serverData");
			Hashtable record = globalData.strToTable(returnString);
			// The sync offer appears only if it has never been shown and the server's completed
			// count "c" is higher than the local one. The flag is saved first so the offer never
			// repeats; any other case, or a network error, goes to chapter select.
			if (haveSelected == 0 && Convert.ToInt64(record["c"]) > SceneMeta.countCompleted)
			{
				PlayerPrefs.SetInt("serverData",1);
				PlayerPrefs.Save();
				
				globalData.serverRecord = Convert.ToString(record["d"]);
				string desc =  "存档进度: 关卡完成数" + Convert.ToInt64(record["c"]) + ", 金币" + Convert.ToInt64(record["g"]) + ", 魂币" + Convert.ToInt64(record["s"]);
				string header = "同步存档";
				popup.ShowOn(PopupExtras.Show.serverData, header, desc);
			}
			else//直接跳过
			{

				titleScreen.ToChapterSelect();
				Audio.Play(Audio.audioIns.toChapterSelect);
				GameObject.Find ("globalData").SendMessage ("startSendRecord");
			}
		}
		else
		{ 
			titleScreen.ToChapterSelect();
			Audio.Play(Audio.audioIns.toChapterSelect);
			GameObject.Find ("globalData").SendMessage ("startSendRecord");
		}
	}
}

using UnityEngine;
using System;
using System.Collections;
using System.Text;

/// <summary>
/// Lives on the GameObject named "globalData", which other scripts find by name to send it
/// messages. The session, device and server values are static so that any script can read them.
/// </summary>
public class globalData : MonoBehaviour {

	// Game server; "0" until it is known.
	public static string serverurl = "0";

	// Account and session, filled at login.
	public static string aid = "0";
	public static string uid = "0";
	public static string session = "0";
	public static string numid = "0";

	// Device and channels.
	public static string deviceid = "0";
	public static string udid = "0";
	public static string mac = "0";
	public static string os = "0";
	public static string os_ver = "0";
	public static string app_ver = "0";
	public static string md5code = string.Empty;
	public static string platform = "0";
	public static string login_channel = "0";
	public static string pay_channel = "0";
	public static string app_channel = "0";
	public static string derive_channel = "0";

	// "false" buys without the confirm dialog.
	public static string secondConfirm = "true";

	// Server replies kept for the panels: sign-in event ("" = none, "err" = network error), mails
	// (comma-separated base64), sales package, and the cloud save (base64).
	public static string signList = string.Empty;
	public static string mailList = string.Empty;
	public static string packageList = string.Empty;
	public static string serverRecord = string.Empty;

	/// <summary>
	/// Currency is kept in memory and in the save file in this form. The key is fixed, because
	/// saved values are read back without decoding.
	/// </summary>
	const int numKey = 0x2C5A93E7;

	public static int Encryptnum(int num) {
		return num ^ numKey;
	}

	public static int Decryptionnum(int num) {
		return num ^ numKey;
	}

	/// <summary>
	/// Reads a flat JSON object into key to string value. Quotes, tabs and line breaks are dropped,
	/// and the text is cut at commas and then at the first ':', so nested values are not supported.
	/// </summary>
	public static Hashtable strToTable(string str) {
		Hashtable table = new Hashtable();
		str = str.Replace("\n", string.Empty);
		str = str.Replace("\t", string.Empty);
		str = str.Replace("\"", string.Empty);
		foreach (string part in str.Split(',')) {
			string s = part;
			int start = s.LastIndexOf("{");
			if (start >= 0) {
				s = s.Remove(0, start + 1);
			}
			int end = s.IndexOf("}");
			if (end >= 0) {
				s = s.Remove(end);
			}
			string[] kv = s.Split(':');
			if (kv.Length < 2) {
				continue;
			}
			table[kv[0].Trim()] = kv[1].Trim();
		}
		return table;
	}

	/// <summary>
	/// Turns every \uXXXX escape back into its character; other text is kept.
	/// </summary>
	public static string unicodeToChinese(string str) {
		StringBuilder sb = new StringBuilder();
		int i = 0;
		while (i < str.Length) {
			int code;
			if (str[i] == '\\' && i + 6 <= str.Length && str[i + 1] == 'u'
			    && int.TryParse(str.Substring(i + 2, 4), System.Globalization.NumberStyles.HexNumber, null, out code)) {
				sb.Append((char)code);
				i += 6;
			}
			else {
				sb.Append(str[i]);
				i++;
			}
		}
		return sb.ToString();
	}

	/// <summary>
	/// Writes every character as a \uXXXX escape, so the text fits in a URL or an ASCII reply.
	/// </summary>
	public static string chineseToUnicode(string str) {
		StringBuilder sb = new StringBuilder();
		foreach (char c in str) {
			sb.Append("\\u");
			sb.Append(((int)c).ToString("x4"));
		}
		return sb.ToString();
	}

	/// <summary>
	/// Unix seconds to local date and time, as "yyyy-MM-dd HH:mm:ss".
	/// </summary>
	public static string timestampToStr(string timestamp) {
		DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		return start.AddSeconds(Convert.ToInt64(timestamp)).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
	}

	// Messages sent to the "globalData" object (getServerUrl, sendRecord, startSendRecord) follow.

	/// <summary>
	/// The game server's address comes from the GAME_SERVER_URL setting, which points at this
	/// machine; callers add "/Name?..." to it.
	/// </summary>
	void getServerUrl() {
		string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		if (string.IsNullOrEmpty(url)) {
			url = "http://127.0.0.1:8765";
		}
		serverurl = url.TrimEnd('/');
	}

	/// <summary>
	/// Uploads the save file with the figures GetRecord answers with (completed stages, gold,
	/// soul), so that another install of the same account can restore it.
	/// </summary>
	IEnumerator sendRecord() {
		if (serverurl == "0") {
			getServerUrl();
		}
		string savePath = Persistent.path;
		if (aid == "0" || !System.IO.File.Exists(savePath)) {
			yield break;
		}
		WWWForm form = new WWWForm();
		form.AddField("u", aid);
		form.AddField("p", platform);
		form.AddField("d", Convert.ToBase64String(System.IO.File.ReadAllBytes(savePath)));
		form.AddField("c", SceneMeta.countCompleted);
		form.AddField("g", Decryptionnum(Game.shekels));
		form.AddField("s", Decryptionnum(Game.evilness));
		WWW www = new WWW(serverurl + "/SaveRecord", form);
		yield return www;
		Debug.Log("SaveRecord?return=" + (string.IsNullOrEmpty(www.error) ? www.text : www.error));
	}

	bool sendingRecord;

	/// <summary>
	/// From chapter select on, the record is uploaded now and then every five minutes.
	/// </summary>
	IEnumerator startSendRecord() {
		if (sendingRecord) {
			yield break;
		}
		sendingRecord = true;
		while (true) {
			yield return StartCoroutine(sendRecord());
			yield return new WaitForSeconds(300f);
		}
	}
}

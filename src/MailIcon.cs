/*
 * Fetches the player's mail list from the server each time the icon is enabled and again on every
 * click. The cleaned result goes into globalData.mailList, where MailBox reads it. A click is
 * ignored while the sign-in or sales-package popup is showing. Otherwise it marks the mail box as
 * showing, waits for the fetch, and then opens it.
 */
using UnityEngine;
using System;
using System.Collections;

public class MailIcon : MonoBehaviour {
    public GameObject mailBox;
    public GameObject exclamation;
    public GameObject signIn;
    public GameObject salesPackage;

    void OnEnable() {
        StartCoroutine(getMail());
    }
	void OnClick(){
        if (signIn.GetComponent<SignIn>().isShow || salesPackage.GetComponent<salesPackage>().isShow) {
            return;
        }
		
        mailBox.GetComponent<MailBox>().isShow = true;
        StartCoroutine(toMailBox());
	}
    /// <summary>
    /// The popup opens 0.2 s after the fresh fetch has finished, so it shows the new list.
    /// </summary>
    IEnumerator toMailBox() {
        yield return StartCoroutine(getMail());
        yield return new WaitForSeconds(0.2f);
        mailBox.SetActive(true);
    }
	IEnumerator getMail(){
        // A server URL of "0" triggers a lookup followed by a fixed 0.5 s wait, after which the
        // request uses whatever URL is then set.
        if (globalData.serverurl == "0") {
            GameObject.Find("globalData").SendMessage("getServerUrl");
            yield return new WaitForSeconds(0.5f);
        }
        string url = string.Format("{0}/GameMessage?u={1}&a={2}&d={3}", globalData.serverurl, globalData.numid, globalData.derive_channel, "ANDROID");
        Debug.Log("GameMessage url=" + url);
        WWW www = new WWW(url);
        yield return www;
        // On a network error, or a status other than 0, both mailList and the exclamation mark
        // keep their previous state.
        if (string.IsNullOrEmpty(www.error)) {
            string text = www.text;
            
            Debug.Log("GameMessage?return="+text);
            Hashtable hb = globalData.strToTable(text);
            if (Convert.ToInt32(hb["s"]) == 0) {
                string str = Convert.ToString(hb["d"]);
                byte[] bytes = Convert.FromBase64String(str);
                string mailList = System.Text.Encoding.UTF8.GetString(bytes);
                // The decoded list is stripped of newlines, literal backslash-n pairs, tabs,
                // quotes and square brackets, leaving comma-separated entries for MailBox to
                // split.
                mailList = mailList.Replace("\n", string.Empty);
                mailList = mailList.Replace("\\n", string.Empty);
                mailList = mailList.Replace("\t", string.Empty);
                mailList = mailList.Replace("\"", string.Empty);
                mailList = mailList.Replace("[", string.Empty);
                mailList = mailList.Replace("]", string.Empty);
                // The exclamation mark shows only when some text remains after cleaning.
                if (mailList != string.Empty) {
                    exclamation.SetActive(true);
                }
                else {
                    exclamation.SetActive(false);
                }
                globalData.mailList = mailList;
            }
            
            
        }
	}
}

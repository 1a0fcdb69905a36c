/*
 * Fetches the sign-in event from the server when enabled and before each opening. The decoded text
 * is stored in globalData.signList for SignIn, set empty when the reply's data is "null", or set
 * to "err" after a network error. A click is ignored while the sales-package or mail popup is
 * showing. Otherwise sign-in is marked as showing and opened 0.2 s after the fetch.
 */
using UnityEngine;
using System;
using System.Collections;

public class SignInIcon : MonoBehaviour {
    public GameObject signIn;
    public GameObject exclamation;
    public GameObject salesPackage;
    public GameObject mailBox;
	void OnEnable(){
		StartCoroutine(getSignIn());
	}
	void OnClick(){
        if (salesPackage.GetComponent<salesPackage>().isShow || mailBox.GetComponent<MailBox>().isShow) {
            return;
        }

        signIn.GetComponent<SignIn>().isShow = true;
        StartCoroutine(toSignIn());
	}
    IEnumerator toSignIn() {
        yield return StartCoroutine(getSignIn());
        yield return new WaitForSeconds(0.2f);
        signIn.SetActive(true);
    }
	IEnumerator getSignIn(){
        if (globalData.serverurl == "0") {
            GameObject.Find("globalData").SendMessage("getServerUrl");
            yield return new WaitForSeconds(0.5f);
        }
        string url = string.Format("{0}/ContiSign?u={1}&d={2}", globalData.serverurl, globalData.aid, "ANDROID");
        Debug.Log("ContiSign url=" + url);
        WWW www = new WWW(url);
        yield return www;
        if (string.IsNullOrEmpty(www.error)) {
            string text = www.text;
            Debug.Log("ContiSign?return=" + text);
            Hashtable hb = globalData.strToTable(text);
            
            // A status other than 0 leaves signList and the exclamation mark unchanged.
            if (Convert.ToInt32(hb["s"]) == 0) {
                string str = Convert.ToString(hb["d"]);
                // The data field is the literal text "null" when there is no event, which clears
                // signList and hides the exclamation mark.
                if (str != "null") {
                    byte[] bytes = Convert.FromBase64String(str);
					string signList = System.Text.Encoding.UTF8.GetString(bytes);
					
					Hashtable t = globalData.strToTable(signList);
					
					int canSign = Convert.ToInt32(t["canSign"]);
					// The exclamation mark shows only when the decoded event has canSign equal to
					// 1.
					if(canSign == 1){
						exclamation.SetActive(true);
					}else{
						exclamation.SetActive(false);
					}
					globalData.signList = signList;
                }else {
                    exclamation.SetActive(false);
                    globalData.signList = string.Empty;
                }
                
                
            }
        }
        else {
            globalData.signList = "err";
        }
	}
}

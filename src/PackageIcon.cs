/*
 * Checks the sales-package state on the server when enabled and before each opening. The raw reply
 * is stored in globalData.packageList, or "err" after a network error. A click is ignored while
 * the mail box or sign-in popup is showing. Otherwise the package popup is marked as showing and
 * opened 0.2 s after the check finishes.
 */
using UnityEngine;
using System;
using System.Collections;

public class PackageIcon : MonoBehaviour {
	public GameObject salesPackage;

	public GameObject exclamation;

    public GameObject mailBox;

    public GameObject signIn;

	void OnEnable(){
		StartCoroutine(getSalesPackage());
	}
	void OnClick () {
        if (mailBox.GetComponent<MailBox>().isShow || signIn.GetComponent<SignIn>().isShow) {
            return;
        }

        salesPackage.GetComponent<salesPackage>().isShow = true;
        StartCoroutine(toSalesPackage());

        
	}
    IEnumerator toSalesPackage() {
        yield return StartCoroutine(getSalesPackage());
        yield return new WaitForSeconds(0.2f);
        salesPackage.SetActive(true);
    }
    IEnumerator getSalesPackage() {
        if (globalData.serverurl == "0") {
            GameObject.Find("globalData").SendMessage("getServerUrl");
            yield return new WaitForSeconds(0.5f);
        }
        string url = string.Format("{0}/IfPaid?u={1}", globalData.serverurl, globalData.aid);
        Debug.Log("IfPaid url=" + url);
        WWW www = new WWW(url);
        yield return www;
        if (string.IsNullOrEmpty(www.error)) {
            string text = www.text;
           
            Debug.Log("IfPaid?return="+text);
            Hashtable hb = globalData.strToTable(text);
            if (Convert.ToInt32(hb["s"]) == 0) {
                int isPkey = Convert.ToInt32(hb["p"]);
                int isFree = Convert.ToInt32(hb["f"]);
                // The exclamation mark shows only when p is 1 and f is 0; a status other than 0
                // leaves it unchanged.
                if (isPkey == 1 && isFree == 0) {
                    exclamation.SetActive(true);
                }
                else {
                    exclamation.SetActive(false);
                }
            }
            
            
            // The whole reply is stored, whatever its status field says.
            globalData.packageList = text;
        }
        else {
            globalData.packageList = "err";
        }
    }
}

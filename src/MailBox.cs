/*
 * Fills the first page of the mail popup from globalData.mailList, a comma-separated list of
 * Base64 entries. Each entry decodes to UTF-8 text that strToTable parses. Up to five button
 * groups get a title, a time and the decoded text for ToMailContentButton. Paging controls appear
 * only when there are more than five mails, and MailPage handles later pages.
 */
using UnityEngine;
using System;
using System.Collections;
 
public class MailBox : MonoBehaviour {
    public GameObject[] buttonGroups;
	public UILabel header;
    public UILabel desc;
    public UILabel page;
    public GameObject leftButton;
    public GameObject rightButton;
    /// <summary>
    /// Set by MailIcon before opening and checked by the other icons to block overlapping popups;
    /// cleared when the popup closes.
    /// </summary>
    public bool isShow;

    void OnDisable() {
        isShow = false;
    }
	void OnEnable(){
		foreach(GameObject buttonGroup in buttonGroups){
			buttonGroup.SetActive(false);
		}
		header.gameObject.SetActive(true);
        desc.gameObject.SetActive(false);
		
		// An empty list still splits into one empty entry, so it is tested for directly below
		// rather than by length.
		string[] mailArray = globalData.mailList.Split(',');

        if (globalData.mailList == string.Empty) {
            header.gameObject.SetActive(false);
            page.gameObject.SetActive(false);
            leftButton.gameObject.SetActive(false);
            rightButton.gameObject.SetActive(false);
            
            desc.gameObject.SetActive(true);
            return;
        }

		for(int i=0;i<Mathf.Min(mailArray.Length,5);i++){
			buttonGroups[i].SetActive(true);
		}

        if (mailArray.Length <= 5) {
            page.gameObject.SetActive(false);
            leftButton.gameObject.SetActive(false);
            rightButton.gameObject.SetActive(false);
        }
        else {
            page.gameObject.SetActive(true);
            leftButton.gameObject.SetActive(true);
            rightButton.gameObject.SetActive(true);
            // The page count rounds up, e.g. 12 mails give 2.4, so 3 pages.
            int maxPage = Mathf.CeilToInt(Convert.ToSingle(mailArray.Length / 5d));
            page.text = "1" + "/" + maxPage;
        }
		
		for(int n=0;n<Mathf.Min(mailArray.Length,5);n++){
			byte[] bytes = System.Convert.FromBase64String(mailArray[n]);
			string content = System.Text.Encoding.UTF8.GetString(bytes);

			Hashtable mailTable = globalData.strToTable(content);
			buttonGroups[n].transform.FindChild("title").GetComponent<UILabel>().text = globalData.unicodeToChinese(Convert.ToString(mailTable["head"]));
			buttonGroups[n].transform.FindChild("time").GetComponent<UILabel>().text = globalData.timestampToStr(Convert.ToString(mailTable["time"]));
			buttonGroups[n].transform.FindChild("Button").GetComponent<ToMailContentButton>().mail = content;
		}
	}
}

/*
 * Arrow for the mail list pages. It reads the current and last page numbers back from the page
 * label text and steps one page left or right, clamped to 1..max. It then refills up to five
 * button groups from globalData.mailList in the same way MailBox fills page one.
 */
using UnityEngine;
using System;
using System.Collections;

public class MailPage : MonoBehaviour {
    public MailPage.Style style;
    public UILabel page;
    public GameObject[] buttonGroups;

    void OnClick() {
        string[] labels = page.text.Split('/');
        int cur = Convert.ToInt32(labels[0]);
        int max = Convert.ToInt32(labels[1]);
        if (style == Style.Left)
            cur -= 1;
        else
            cur += 1;
        cur = Mathf.Max(1, cur);
        cur = Mathf.Min(max, cur);
        page.text = cur + "/" + max;

        foreach (GameObject buttonGroup in buttonGroups) {
            buttonGroup.SetActive(false);
        }

        string[] mailArray = globalData.mailList.Split(',');

        // Entries for page cur start at index 5*(cur-1), e.g. 12 mails on page 3 give indices 10
        // and 11, so only two groups are shown.
        for (int i = 0; i < Mathf.Min(mailArray.Length-5*(cur-1), 5); i++) {
            byte[] bytes = System.Convert.FromBase64String(mailArray[i + 5 * (cur - 1)]);
            string content = System.Text.Encoding.UTF8.GetString(bytes);

            Hashtable mailTable = globalData.strToTable(content);
            buttonGroups[i].SetActive(true);
            buttonGroups[i].transform.FindChild("title").GetComponent<UILabel>().text = globalData.unicodeToChinese(Convert.ToString(mailTable["head"]));
            buttonGroups[i].transform.FindChild("time").GetComponent<UILabel>().text = globalData.timestampToStr(Convert.ToString(mailTable["time"]));
            buttonGroups[i].transform.FindChild("Button").GetComponent<ToMailContentButton>().mail = content;
        }
    }

    public enum Style {
        Left, Right
    }
}

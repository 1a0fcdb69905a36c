/*
 * Paged text viewer. On Start it reads userproto.txt from the Android package assets, adds each
 * CRLF-separated line to the UITextList and takes the list's total page count as max. roll clamps
 * current into 1..max, writes the current/max label, and hides the left or right ProtoSelect
 * button at either end.
 */
using UnityEngine;

public class UserProto : MonoBehaviour {
	UITextList textList;
	public ProtoSelect btn_left;
	public ProtoSelect btn_right;
	public int current;
	public int max;
	public UILabel page;

	void Start () {
		string fC = "splitPage" + current + "." + max;
		print(fC);
		textList = GetComponent<UITextList>();

		// The jar:file path ending in !/assets/ points inside the Android package file.
		string fileName = "jar:file://" + Application.dataPath + "!/assets/";
		string fFile = fileName + "userproto.txt";
		WWW www = new WWW(fFile);
		// Spins until the load finishes, holding the frame, because the text is needed before
		// paging.
		while(!www.isDone) {}

		string txt = www.text;
		int txtLength = textList.textLabel.text.Length;

		textList.Clear();
		textList.maxEntries = 500;
		string[] alls = txt.Split(new string[]{"\r\n"}, System.StringSplitOptions.None);
		for (int i = 0 ; i < alls.Length; i ++ ) {
			textList.Add( alls[i]);
		}
		int tP = textList.TotalPage;

		print("splitPage     " + tP);

		int lineHeight = textList.textLabel.lineHeight;
		int uiHeight = 1200;

		int totalValueLength = 50;
		int tRow = 50;

		int pageLength = uiHeight/tRow;

		int tLines = txtLength/pageLength;

		print("splitPage" + lineHeight + "." + uiHeight);

		max = tP;

		page.text = "1/" + max;
		roll();
	}

	public void ShowOn() {
       gameObject.SetActive(true);
	}

	public void roll() {
		current = Mathf.Max(1,current);
		// Raising to 1 comes before lowering to max, so with max 0, current 5 becomes 1 and then
		// 0.
		current = Mathf.Min(max,current);

		page.text = current + "/" + max;

		btn_left.gameObject.SetActive(current > 1);
		btn_right.gameObject.SetActive(current < max);
	}
};

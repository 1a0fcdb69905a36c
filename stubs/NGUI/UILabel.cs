// Stand-in for NGUI 2.x's UILabel: keeps its text and line width. As in NGUI 2.x, the text size is the
// label's scale, so one line is localScale.y high.
using UnityEngine;

public class UILabel : UIWidget
{
	string mText = "";
	int mLineWidth = 0;

	public string text
	{
		get { return mText; }
		set { mText = (value != null) ? value : ""; }
	}

	public int lineWidth { get { return mLineWidth; } set { mLineWidth = value; } }

	public int lineHeight { get { return Mathf.RoundToInt(transform.localScale.y); } }
}

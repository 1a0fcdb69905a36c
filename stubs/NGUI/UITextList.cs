// Stand-in for NGUI 2.x's UITextList (with this game's paging additions): keeps its lines and shows in
// textLabel the page of lines that fits maxHeight, a line being textLabel.lineHeight high.
using System.Collections.Generic;
using UnityEngine;

public class UITextList : MonoBehaviour
{
	public UILabel textLabel;
	public float maxHeight = 0f;
	public int maxEntries = 50;

	List<string> mParagraphs = new List<string>();
	float mScroll = 0f;

	public void Clear()
	{
		mParagraphs.Clear();
		mScroll = 0f;
		UpdateVisibleText();
	}

	public void Add(string text)
	{
		if (mParagraphs.Count >= maxEntries && mParagraphs.Count > 0) mParagraphs.RemoveAt(0);
		mParagraphs.Add(text);
		UpdateVisibleText();
	}

	/// <summary>
	/// Number of pages of maxHeight that the lines fill (at least one).
	/// </summary>
	public int TotalPage
	{
		get
		{
			int perPage = MaxLines();
			int lines = Lines().Count;
			return Mathf.Max(1, (lines + perPage - 1) / perPage);
		}
	}

	/// <summary>
	/// Message receiver: scrolls by that many lines (negative goes back).
	/// </summary>
	void pageScroll(float val)
	{
		mScroll = Mathf.Max(0f, mScroll + val);
		UpdateVisibleText();
	}

	int MaxLines()
	{
		if (maxHeight > 0f && textLabel != null && textLabel.lineHeight > 0)
			return Mathf.Max(1, Mathf.FloorToInt(maxHeight / textLabel.lineHeight));
		return 100000;
	}

	List<string> Lines()
	{
		List<string> lines = new List<string>();
		foreach (string p in mParagraphs)
		{
			lines.AddRange((p != null ? p : "").Split('\n'));
		}
		return lines;
	}

	void UpdateVisibleText()
	{
		if (textLabel == null) return;
		List<string> lines = Lines();
		int maxLines = MaxLines();
		// Scrolling stops at the start of the last page, so pages keep their boundaries.
		int lastPageStart = (TotalPage - 1) * maxLines;
		int offset = Mathf.RoundToInt(mScroll);
		if (offset > lastPageStart)
		{
			offset = lastPageStart;
			mScroll = offset;
		}
		int count = Mathf.Min(maxLines, lines.Count - offset);
		textLabel.text = string.Join("\n", lines.GetRange(offset, count).ToArray());
	}
}

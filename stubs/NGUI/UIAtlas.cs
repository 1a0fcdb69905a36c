// Stand-in for NGUI 2.x's UIAtlas: a named list of sprites; an atlas given a replacement answers from it.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[System.Serializable]
	public class Sprite
	{
		public string name;
	}

	public List<Sprite> spriteList = new List<Sprite>();

	UIAtlas mReplacement;

	public UIAtlas replacement
	{
		get { return mReplacement; }
		set { mReplacement = (value == this) ? null : value; }
	}

	/// <summary>
	/// The sprite with that name, or null.
	/// </summary>
	public Sprite GetSprite(string name)
	{
		if (mReplacement != null) return mReplacement.GetSprite(name);
		if (string.IsNullOrEmpty(name)) return null;
		foreach (Sprite s in spriteList)
		{
			if (s.name == name) return s;
		}
		return null;
	}
}

// Stand-in for NGUI 2.x's UISprite: keeps its atlas and sprite name (and, through UIWidget, its colour).
using UnityEngine;

public class UISprite : UIWidget
{
	public enum Type
	{
		Simple,
		Tiled,
	}

	UIAtlas mAtlas;
	string mSpriteName = "";

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }

	public virtual Type type { get { return Type.Simple; } }
}

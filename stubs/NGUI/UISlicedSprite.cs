// Stand-in for NGUI 2.x's UISlicedSprite: a sprite drawn nine-sliced (src/UITiledSprite derives from it).
using UnityEngine;

public class UISlicedSprite : UISprite
{
	public override Type type { get { return Type.Sliced; } }
}

// Stand-in for NGUI 2.x's UISlicedSprite: a sprite drawn nine-sliced (src/UITiledSprite derives from it).

public class UISlicedSprite : UISprite
{
}

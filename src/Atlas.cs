/*
 * Packs source textures into one atlas of at most 2048 pixels. It records each source's name and
 * UV rect, so rects can later be looked up by index or by name.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Atlas : MonoBehaviour
{
	public string[] textureNames;
	public bool isDuplicate;
	[SerializeField] Rect[] rects;

	public void Pack(Texture2D[] textures, Texture2D texture)
	{
		textureNames = new string[textures.Length];
	  for (int i = 0; i < textures.Length; i++)
    {
    	textureNames[i] = textures[i].name;
    }
	  int padding = 2;
	  bool makeNoLongerReadable = false;
	  rects = texture.PackTextures(textures, padding, 2048, makeNoLongerReadable);
	  // One texel in UV units; a 1024-wide atlas gives about 0.000977. The width-based value is
	  // also used for y.
	  float shrink = 1f/(float)texture.width;
	  for (int i = 0; i < textures.Length; i++)
	  {
	  	Rect r = rects[i];
	  	//scale them in a bit to avoid texture edge bleedthrough
	  	r.x += shrink*0.5f;
	  	r.width -= shrink*1f;
	  	r.y += shrink*0.5f;
	  	r.height -= shrink*1f;
	  	rects[i] = r;
	  }
	}
	
	public Rect GetRect(int textureIndex)
	{
		return rects[textureIndex];
	}
	
	public Rect GetRect(string textureName)
	{
		for (int i = 0; i < textureNames.Length; i++)
		{
			if (textureNames[i] == textureName) return rects[i];
		}
		// An unknown name yields a zero rect, so any UVs built from it collapse to the origin.
		return new Rect(0f, 0f, 0f ,0f);
	}
}

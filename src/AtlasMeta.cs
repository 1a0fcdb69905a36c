/*
 * Data holder linking source textures, atlas texture, Atlas, prototype and suffix.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AtlasMeta : MonoBehaviour
{
	public Texture2D atlasTexture;
	public Texture2D[] textures;
	public Atlas atlas;
	public AtlasMeta proto;
	public string suffix;
}

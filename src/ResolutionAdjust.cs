/*
 * Swaps this object's texture for a higher-resolution variant that suits the screen size, then
 * removes the component.
 */
using UnityEngine;

public class ResolutionAdjust : MonoBehaviour
{
	public const float pad2pod = 1.125f;

	void OnEnable()
	{
		Renderer r = GetComponent<Renderer>();
		if (!r)
			Debug.Log("RESADJUST: no renderer in " + gameObject.name);
		if (!r.sharedMaterial)
			Debug.Log("RESADJUST: no shared material in " + gameObject.name);
		Texture t = r.sharedMaterial.mainTexture;
		if (!t)
			Debug.Log("RESADJUST: no texture in " + gameObject.name);
		// Strips any -2x or -4x suffix to get the base name, then appends the suffix chosen by
		// GetScale; scale 0 keeps the current texture.
		string s = t.name.Replace("-2x", string.Empty);
		s = s.Replace("-4x", string.Empty);
		int scale = GetScale();
		try
		{
			if (scale == 1)
			{
				r.sharedMaterial.mainTexture = (Texture)Resources.Load("Textures/" + s + "-2x");
				r.material.mainTexture = r.sharedMaterial.mainTexture;
			}
			if (scale == 2)
			{
				r.sharedMaterial.mainTexture = (Texture)Resources.Load("Textures/" + s + "-4x");
				r.material.mainTexture = r.sharedMaterial.mainTexture;
			}
			// The old texture is unloaded only when a different one was loaded. A missing resource
			// leaves mainTexture null, so this comparison throws and the catch logs it.
			if (t.name != r.sharedMaterial.mainTexture.name)
				Resources.UnloadAsset(t);
		}
		catch (System.Exception)
		{
			Debug.Log("Could not replace texture: " + s);
		}
		Destroy(this);
	} // OnEnable()

	/// <summary>
	/// Buckets screens by pixel count: below 614400 gives 0, below 2304000 gives 1, and anything
	/// larger gives 2. For example, 1136 x 640 = 727040 gives 1.
	/// </summary>
	public static int GetScale()
	{
		const int smallestResolution = 960 * 640;
		const int largestResolution = 1920 * 1200;
		int resolution = Screen.width * Screen.height;
		if (resolution < smallestResolution)
			return (0);
		if (resolution < largestResolution)
			return (1);
		return (2);
	} // GetScale()
  /// <summary>
  /// An aspect ratio of at most 1.334 counts as a pad, so 1024 x 768 (1.333) qualifies; isWide
  /// needs at least 1.775.
  /// </summary>
  public static bool isPad
  { get { return (float)Screen.width / (float)Screen.height <= 1.334f; } }
  public static bool isWide
  { get { return (float)Screen.width / (float)Screen.height >= 1.775f; } }
} // ResolutionAdjust

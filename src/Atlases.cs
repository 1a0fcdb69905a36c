/*
 * Keeps a static handle to the current instance and picks the atlas for the current resolution
 * scale. This lets the static InjectUVs remap quad UVs without being passed a reference.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Atlases : MonoBehaviour
{
	public Atlas[] atlasesByRes;
	public Atlas atlas;
	
	static Atlases atlases;
	
	void Awake()
	{
		RefreshReference();
	}

  void OnEnable()
  {
  	RefreshReference();
  }
	
	void Start()
	{
		RefreshReference();
	}
	
	public void RefreshReference()
	{
		atlases = this;
		// GetScale's result is used as an index, so atlasesByRes needs an entry for every scale it
		// can return.
		atlas = atlasesByRes[ResolutionAdjust.GetScale()];
	}

	public static void Refresh()
	{
		atlases = FindObjectsOfTypeAll(typeof(Atlases))[0] as Atlases;
	}
	
	// converts the quad's uvs from 0-1 space to this atlases' texture extent space
	public static void InjectUVs(ref Quad quad, string textureName)
	{
		Rect rect = atlases.atlas.GetRect(textureName);
		quad.uvll = new Vector2(rect.x, rect.y);
		quad.uvul = new Vector2(0f, rect.height) + quad.uvll;
		quad.uvur = new Vector2(rect.width, rect.height) + quad.uvll;
		quad.uvlr = new Vector2(rect.width, 0) + quad.uvll;
	}
}

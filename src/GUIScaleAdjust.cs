/*
 * Picks the 1x, 2x or 4x atlas and font prefabs for the resolution scale and sets them as
 * replacements for the dummy atlas and fonts. On non-pad screens it also enlarges the listed
 * transforms by 12.5% in x and y. Run executes once per instance and runs deferTo first, so the
 * other adjuster's work happens before this one's.
 */
using UnityEngine;

public class GUIScaleAdjust : MonoBehaviour {
	
	public Transform[] itemsToAdjust;
	public string atlasName;
	public UIAtlas atlasDummy;
	public UIFont[] fonts;
	public string[] fontNames;
	public GUIScaleAdjust deferTo;
	
	bool run;
	
	void Awake() {
		Run();
	}
	
	void Run() {
		// The flag also stops endless recursion if two adjusters defer to each other.
		if (run) return;
		run = true;
		if (deferTo) deferTo.Run();
		if (!ResolutionAdjust.isPad) {
			foreach (Transform t in itemsToAdjust) {
				if (t) {
					float factor = 1.125f;
					Vector3 v = t.localScale;
					t.localScale = new Vector3(v.x * factor, v.y * factor, v.z);
				}
			}
		}
		SetScale(ResolutionAdjust.GetScale());
	}
	
	public void SetScale(int scale) {
		string baseName = atlasName;
	
		UIAtlas atlas = null;
		print("GUIPrefabs/" + baseName + "1x");
		// Scales 0, 1 and 2 map to the 1x, 2x and 4x prefab suffixes; any other value leaves atlas
		// null, and null is then set as the replacement.
		if (scale == 0) atlas = ((GameObject)Resources.Load("GUIPrefabs/" + baseName + "1x")).GetComponent<UIAtlas>();
		if (scale == 1) atlas = ((GameObject)Resources.Load("GUIPrefabs/" + baseName + "2x")).GetComponent<UIAtlas>();
		if (scale == 2) atlas = ((GameObject)Resources.Load("GUIPrefabs/" + baseName + "4x")).GetComponent<UIAtlas>();
		Debug.Log("GUI atlas replacement " + atlas, atlas);
		atlasDummy.replacement = atlas;
		
		for (int i = 0; i < fonts.Length; i++) SetScaleFont(scale, i);
	}
	
	void SetScaleFont(int scale, int fontIndex) {
		// fontNames is indexed by the same position as fonts, so it needs at least as many
		// entries.
		string baseName = fontNames[fontIndex];
		
		UIFont font = null;
		if (scale == 0) font = ((GameObject)Resources.Load("GUIFontPrefabs/" + baseName + "1x")).GetComponent<UIFont>();
		if (scale == 1) font = ((GameObject)Resources.Load("GUIFontPrefabs/" + baseName + "2x")).GetComponent<UIFont>();
		if (scale == 2) font = ((GameObject)Resources.Load("GUIFontPrefabs/" + baseName + "4x")).GetComponent<UIFont>();
		Debug.Log("GUI font replacement: " + font, font);
		fonts[fontIndex].replacement = font;
	}
}

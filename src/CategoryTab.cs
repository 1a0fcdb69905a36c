/*
 * Highlights the tab whose category matches the scroller's and dims the others. Clicking a tab
 * that is not selected switches the scroller to its category, highlights that tab and dims every
 * other tab in the scene.
 */
using UnityEngine;

public class CategoryTab : MonoBehaviour 
{
	const float dim = .7f;
	const float scaleBig = 1.08f;
	const int nearestDepth = -4;
	public Category category;
	
	Vector3 scaleNatural;
	static Color dimColor = new Color(dim, dim, dim, 1);
	
	void Start()
	{
		// Captured once so that Maximize and Minimize both scale from the same base instead of
		// compounding.
		scaleNatural = transform.localScale;
		if (Scroller.scroller.category == category)
		Maximize();
		else
		Minimize();
	}

	public void OnClick()
	{
		if (Scroller.scroller.category != category)
		{
			Scroller.scroller.SetCategory(category);
			Maximize();
			foreach (CategoryTab ct in FindObjectsOfType(typeof(CategoryTab)) as CategoryTab[])
			{
				if (ct != this) ct.Minimize();
			}
			Audio.Play(Audio.audioIns.category);
		}
	}
	
	public void Maximize(int nearestDepthOverride = -1)
	{
		UISprite ms = GetComponent<UISprite>();
		ms.color = Color.white;
		ms.depth = (nearestDepthOverride == -1)? nearestDepth : nearestDepthOverride;
		transform.localScale = scaleNatural * scaleBig;
	}
	
	public void Minimize()
	{
		UISprite ms = GetComponent<UISprite>();
		ms.color = dimColor;
		// Each minimized tab sits below the selected depth of -4, and later categories sit lower:
		// category 0 gets -5 and category 2 gets -7.
		ms.depth = - ((int)category+1) + nearestDepth;
		transform.localScale = scaleNatural;
	}
}

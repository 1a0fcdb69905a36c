/*
 * Replaces this placeholder banner with a sharper prefab from Resources: scale 1 loads the -2x
 * banner and scale 2 the -4x one. The new banner takes the placeholder's position, parent, local
 * scale and local rotation, and then the placeholder is destroyed. At any other scale the
 * placeholder stays.
 */
using UnityEngine;

public class BannerResolution : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		if (ResolutionAdjust.GetScale() == 1)
		{
			GameObject prefab = Resources.Load("Prefabs/menus_titlescreen_freetoslaybanner-2x") as GameObject;
			GameObject banner = Instantiate(prefab,gameObject.transform.position,Quaternion.identity) as GameObject;
			banner.transform.parent = gameObject.transform.parent;
			banner.transform.localScale = gameObject.transform.localScale;
			banner.transform.localRotation = gameObject.transform.localRotation;
			Destroy(gameObject);
		}
		if (ResolutionAdjust.GetScale() == 2)
		{
			GameObject prefab = Resources.Load("Prefabs/menus_titlescreen_freetoslaybanner-4x") as GameObject;
			GameObject banner = Instantiate(prefab,gameObject.transform.position,Quaternion.identity) as GameObject;
			banner.transform.parent = gameObject.transform.parent;
			banner.transform.localScale = gameObject.transform.localScale;
			banner.transform.localRotation = gameObject.transform.localRotation;
			Destroy(gameObject);
		}
	}
}

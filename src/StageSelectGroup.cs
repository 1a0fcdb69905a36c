/*
 * Each time the group is enabled, it builds a 5 by 3 grid of stage icons numbered from the
 * top-left. Update then reveals them one by one, starting each icon's enable animation offset by
 * its delay. Dismiss hides the group and destroys the icons, so OnEnable always builds fresh ones.
 */
using UnityEngine;

public class StageSelectGroup : MonoBehaviour {
	const int columns = 5;
	const int rows = 3;
	
	public GameObject stageIconProto;
	
	StageIcon[] icons = new StageIcon[15];
	
	const float yGap = 300;
	const float xGap = 360;
	/// <summary>
	/// Seconds since the reveal started, or -1 once every icon is shown.
	/// </summary>
	float timeSinceEnable;
	const float timePerIcon = 0.06f;
	
	public PopupExtras popup;
	private void OnEnable() {
		timeSinceEnable = 0;
		int index = 0;
		// Rows run top to bottom, so index 0 lands at (-720, 300) and index 14 at (720, -300).
		for (int row = rows - 1; row >= 0; row--) {
			for (int column = 0; column < columns; column++) {
				
				GameObject icon = Instantiate(stageIconProto) as GameObject;
				Transform iconTransform = icon.transform;
				iconTransform.parent = transform;
				iconTransform.localScale = stageIconProto.transform.localScale;
				icon.transform.localPosition = new Vector3((column - 2) * xGap, (row - 1) * yGap, 0);
				icons[index] = icon.GetComponent<StageIcon>();
				index++;
			}
		}
		index = 0;
		foreach (StageIcon icon in icons) {
			icon.SetStage(index);
			index++;
		}
	}
	void Update() {
		if (timeSinceEnable != -1) {
			
			// After 0.13 seconds, newMinEnabled is 2, so icons 0 and 1 are active and icon 1's
			// animation is advanced to 0.07 seconds.
			int oldMinEnabled = (int)(timeSinceEnable / timePerIcon);
			timeSinceEnable += Time.deltaTime;
			int newMinEnabled = (int)(timeSinceEnable / timePerIcon);
			
			if (newMinEnabled > icons.Length)
				newMinEnabled = icons.Length;
			
			for (int i = oldMinEnabled; i < newMinEnabled; i++) {
				GameObject child = icons[i].gameObject;
				child.SetActive(true);
				child.transform.GetChild(0).animation["StageIcon_enable"].time = timeSinceEnable - i * timePerIcon;
			}
			
			if (newMinEnabled == icons.Length)
				timeSinceEnable = -1;
		}
	}
	
	public void Dismiss() {
	 	gameObject.SetActive(false);
		foreach (StageIcon icon in icons)
			Destroy(icon.gameObject);
	}
}

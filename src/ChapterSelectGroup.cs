/*
 * Refreshes the chapter-select header and info panel for the chapter in ChapterSelect.chapter.
 * OnSettle picks the header sprite and shows one of three panels: locked, endless or unlocked.
 * OnShift hides the chapter panel once per change of focus, and OnSelect replays the header's
 * enable animation while hiding that panel. lastFocus is the only state kept between calls.
 */
using UnityEngine;

public class ChapterSelectGroup : MonoBehaviour {
    public Animation header;
    public GameObject chapterOnlyGroup;
    public GameObject unlockedGroup;
    public GameObject lockedGroup;
    public UILabel crownsNeeded;
	public GameObject endlessGroup;
	public UILabel nightReached;
    public Animation ocean;
    /// <summary>
    /// Starts at -2, so the first OnShift call runs unless it is also passed -2.
    /// </summary>
    int lastFocus = -2;
    public void OnSettle() {
        int chapterIndex = ChapterSelect.chapter;
        // The header sprite suffix is the one-based chapter number, e.g. index 0 gives
        // 'chapterselect_header_chapter1'. Indices 3 and 4 use named suffixes instead.
        string headerName = "" + (chapterIndex + 1);
        if (chapterIndex == 4)
            headerName = "endless";
        if (chapterIndex == 3)
            headerName = "beach";
        header.GetComponent<UISprite>().spriteName = "chapterselect_header_chapter" + headerName;
        header.GetComponent<UISprite>().MakePixelPerfect();

        // The lock check comes first, so a locked chapter at index 4 shows the crowns-needed panel
        // rather than the endless one.
        if (SceneMeta.ChapterLocked(chapterIndex)) {
            unlockedGroup.SetActive(false);
            lockedGroup.SetActive(true);
			endlessGroup.SetActive(false);
            crownsNeeded.text = "" + SceneMeta.crownsNeededPerChapter[chapterIndex];
        }
		else if(chapterIndex == 4)
		{
			unlockedGroup.SetActive(false);
			lockedGroup.SetActive(false);
			endlessGroup.SetActive(true);
			nightReached.text = "坚守夜晚数：" + Score.all.nights;

		}else {
            unlockedGroup.SetActive(true);
            lockedGroup.SetActive(false);
			endlessGroup.SetActive(false);
			if(chapterIndex != 4) {
                UILabel crownsEarnedLabel = (unlockedGroup.transform.Find("CrownsEarnedLabel").GetComponent<UILabel>());
                int countCrowns = SceneMeta.CrownsInChapter(chapterIndex);
                // The earned count is shown out of a fixed 15, e.g. 7 crowns gives '7/15'.
                crownsEarnedLabel.text = countCrowns + "/15";
            }
        }

        // Stopping first makes the enable animation play again from its beginning.
        header.Stop();
        header.Play("chapterSelectHeader_enable");

        chapterOnlyGroup.SetActive(true);
        // The ocean object is switched on only for chapter index 3; this class never switches it
        // off.
        if (chapterIndex == 3) {
            ocean.gameObject.SetActive(true);
            ocean.Play("enable");
        }
    }
    public void OnShift(int focus) {
        if (lastFocus != focus) {
            header.Play("chapterSelectHeader_disable");
            chapterOnlyGroup.SetActive(false);
            lastFocus = focus;
        }
    }
    public void OnSelect() {
        header.Play("chapterSelectHeader_enable");
        chapterOnlyGroup.SetActive(false);
    }
}

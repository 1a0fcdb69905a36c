/*
 * Steps the title menu back one level. From chapter select it returns to the main screen; from
 * stage select it cancels pending touches and returns to chapter select. Either way the unequip
 * sound plays.
 */
using UnityEngine;

public class BackButton : MonoBehaviour {
    public TitleScreen titleScreen;
    public ChapterSelect chapterSelect;
    public StageSelectGroup stageSelect;
    public TouchCollector touchCollector;

    public void OnClick() {
        print("BackButton pressed on " + titleScreen.state);
        if (titleScreen.state == TitleScreen.State.chapterSelect) {
            titleScreen.ToMain();
            chapterSelect.Dismiss();
        }
        else if (titleScreen.state == TitleScreen.State.stageSelect) {
            touchCollector.Cancel();
            titleScreen.state = TitleScreen.State.chapterSelect;
            stageSelect.Dismiss();
            chapterSelect.OnSettle(-1);
        }
        Audio.Play(Audio.audioIns.unequip);
    }
}

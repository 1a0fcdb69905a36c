/*
 * Opens the extras screen through the scene's TitleScreen, shows its exit button, version and id
 * objects, and plays a sound.
 */
using UnityEngine;

public class ExtrasButton : MonoBehaviour {

    public GameObject extrasExitButton;
    public GameObject gameVersion;
    public GameObject numId;

    void OnClick() {
        (FindObjectOfType(typeof(TitleScreen)) as TitleScreen).ToExtras();
        extrasExitButton.SetActive(true);
        gameVersion.SetActive(true);
        numId.SetActive(true);
		Audio.Play(Audio.audioIns.selectChapter);
    }
}

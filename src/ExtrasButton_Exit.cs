/*
 * Hides the version and id objects, then closes the credits if they are open, or otherwise leaves
 * the extras screen; a sound plays either way.
 */
using UnityEngine;

public class ExtrasButton_Exit : MonoBehaviour {
    public GameObject credits;
    public GameObject gameVersion;
    public GameObject numId;
    void OnClick() {

        gameVersion.SetActive(false);
        numId.SetActive(false);
        if (credits.activeSelf)
            credits.SetActive(false);
        else
            (FindObjectOfType(typeof(TitleScreen)) as TitleScreen).FromExtras();
        Audio.Play(Audio.audioIns.unequip);
    }
}

/*
 * Sets the global time scale to the configured value on either click message.
 */
using UnityEngine;

public class TimeScaleOnClick : MonoBehaviour {
    public float timeScale;
    void OnClick() {
        Time.timeScale = timeScale;
    }
    void OnClickNoAudio() {
        OnClick();
    }
}

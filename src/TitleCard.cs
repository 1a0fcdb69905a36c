/*
 * Once the attached Animation stops playing, loads the UniSDK level a single time; finished blocks
 * repeat loads.
 */
using UnityEngine;

public class TitleCard : MonoBehaviour
{
    private Animation titleCardAnimation;
    private bool finished;

    void Start(){
        this.titleCardAnimation = this.GetComponent<Animation>();
    }

    void Update(){
        if (! this.titleCardAnimation.isPlaying && ! finished) {
            this.finished = true;
            Application.LoadLevel ("UniSDK");
        }
    }
}

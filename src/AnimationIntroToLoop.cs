using UnityEngine;



public class AnimationIntroToLoop : MonoBehaviour {
	
	Animation anim;
	
	public string introName;
	public string loopName;

	// Use this for initialization
	void Start () {
			anim = GetComponent<Animation>();
	}
	
	// Update is called once per frame
	void Update () {
		if (Jive.IsFinished(anim[introName])) {
			// Overshoot past the intro's end carries into the loop. For example, time 2.1 on
			// length 2.0 starts the loop at 0.1.
			float time = anim[introName].time - anim[introName].length;
			anim.Play(loopName);
			anim[loopName].time = time;
		}
	}
}

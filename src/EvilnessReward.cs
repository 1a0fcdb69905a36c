/*
 * Moves a reward toward its parent's origin and makes it swell in the middle of the trip. On
 * arrival it adds 2 evilness, restarts a particle pop and destroys itself.
 */
using UnityEngine;

public class EvilnessReward : MonoBehaviour 
{
	float distInit;
	
	public float speed;
	public float acceleration;
	public float scaleHigh = 2;
	
	public void Fly()
	{
		Audio.Play(Audio.audioIns.rewardFly);
		// Manhattan distance at launch, which Update uses to turn the remaining distance into a 0
		// to 1 progress value.
		distInit = Mathf.Abs(transform.localPosition.x) + Mathf.Abs(transform.localPosition.y);
	}
	
	void Update()
	{
		Vector3 localPosition = transform.localPosition;
		float dist = (Mathf.Abs(localPosition.x) + Mathf.Abs(localPosition.y))/distInit;
		// Scale peaks halfway: dist 0.5 gives scaleHigh (2 by default), and dist 1 or 0 gives 1.
		float scale = (1-Mathf.Abs(dist-.5f)*2) * (scaleHigh-1) + 1;
		transform.localScale = new Vector3(scale, scale, 1);
		Jive.ReachForVector(ref localPosition, Vector3.zero, ref speed, acceleration);
		transform.localPosition = localPosition;
		
		if (Jive.Equals(localPosition, Vector3.zero))
		{ 
			Game.evilness = globalData.Encryptnum(globalData.Decryptionnum(Game.evilness)+2);
			Destroy(gameObject);
			GameObject pe = GameObject.FindGameObjectWithTag("EvilnessParticlePop").transform.GetChild(0).gameObject;
			// Switching it off and then on restarts the particle effect.
			pe.SetActive(false);
			pe.SetActive(true);
			Audio.Play(Audio.audioIns.rewardDone);
		}
	}
}

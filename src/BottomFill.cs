/*
 * After Clear, shrinks the object's width evenly to zero over timeEnd seconds and then destroys
 * it. For example, with timeEnd 2, at time 0.5 the width is 0.75 of the original.
 */
using UnityEngine;

public class BottomFill : MonoBehaviour {

	bool clearing;
	float xScaleNat;
	float time;
	public float timeEnd;
	// Use this for initialization
	void Start () {
		xScaleNat = transform.localScale.x;
	}
	
	public void Clear () {
		clearing = true;
	}
	
	// Update is called once per frame
	void Update () {
		if ( clearing )
		{
			time += Time.deltaTime;
			if ( time >= timeEnd )
				Destroy(gameObject);
			else
			{
				Vector3 newScale = transform.localScale;
				newScale.x = (1-time/timeEnd)*xScaleNat;
				transform.localScale = newScale;
			}
		}
	}
}

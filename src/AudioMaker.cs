using UnityEngine;

public class AudioMaker : MonoBehaviour {

	public GameObject audioProto;
	public bool primaryMaker;

	// Use this for initialization
	void Awake () {
		// If there's already another AudioMaker, destroy this one.
		if ( !primaryMaker )
		{
			Destroy(gameObject);
			return;
		}
		
		// If there's no audioprefab, create one.
		GameObject[] audios = GameObject.FindGameObjectsWithTag("Audio");
		int size = audios.Length;
		if ( size == 0 )
		{
			GameObject audio = Instantiate(audioProto, Vector3.zero, Quaternion.identity) as GameObject;
		}
	}
}

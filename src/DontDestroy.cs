/*
 * Keeps its object alive across scene loads, counting each later load in gen.
 */
using UnityEngine;

public class DontDestroy : MonoBehaviour {
	
	int gen = 1;
	void Start () {
		DontDestroyOnLoad (gameObject);
	}

	void OnLevelWasLoaded(int level)
	{
		gen++;
	}
}

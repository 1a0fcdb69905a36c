/*
 * On start, loads a random scene from scene_demo1 to scene_demo<numDemoScenes>.
 */
using UnityEngine;

public class RandomScene : MonoBehaviour 
{
	public int numDemoScenes = 5;

	void Start()
	{
		int sceneToLoad = Random.Range(0, numDemoScenes);
		sceneToLoad++;
		Application.LoadLevel("scene_demo" + sceneToLoad);
	}
}

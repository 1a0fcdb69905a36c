using UnityEngine;

/// <summary>
/// Every callback is empty, so this component does nothing at runtime.
/// </summary>
public class Analytics : MonoBehaviour
{
		void Awake ()
		{
		}
		
		// Use this for initialization
		void Start ()
		{
		}
		
		// Update is called once per frame
		void Update ()
		{
		
		}
}

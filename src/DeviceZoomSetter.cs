/*
 * On pad screens, widens the main camera's orthographic view by 1.125 times padSizeFactor and,
 * when a Control exists, swaps in pad-specific bound offsets.
 */
using UnityEngine;

public class DeviceZoomSetter : MonoBehaviour {
	public const float boundLowOffsetDefault = -1.25f;
	
	public float padSizeFactor = 1;
	public float padBoundLowOffset = -1.12f;
	public float padBoundHighOffset = 2.6f;

	void Awake () {
		if(ResolutionAdjust.isPad){
			Camera.main.orthographicSize *= 1.125f * padSizeFactor;
			
			if(Control.control){
				Control.control.boundLowOffset = padBoundLowOffset;
				Control.control.boundHighOffset = padBoundHighOffset;
			}
		}
	}
}

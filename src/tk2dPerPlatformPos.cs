/*
 * Sets the local position once at startup from ResolutionAdjust.GetScale: 0 selects pos1x, 1
 * selects pos2x, and any other value selects pos4x.
 */
using UnityEngine;

public class tk2dPerPlatformPos : MonoBehaviour 
{
    public Vector3 pos1x = Vector3.zero;
    public Vector3 pos2x = Vector3.zero;
    public Vector3 pos4x = Vector3.zero;
        
    void Awake()
    {
        int scale = ResolutionAdjust.GetScale();
        if (scale == 0)
            this.transform.localPosition = pos1x;
        else if (scale == 1)
            this.transform.localPosition = pos2x;
        else
            this.transform.localPosition = pos4x;
        // The component then removes itself, so the position is applied only once.
        Destroy(this);
    }
}

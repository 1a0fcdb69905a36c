/*
 * Polls touch input each frame into static fields that other code can read. Update first saves the
 * previous frame's touches and count in the Old fields, then copies the active touches, up to
 * fingerMax. Comparing touching with touchingOld lets callers detect presses and releases.
 */
using UnityEngine;

public struct Touchy
{
    public Vector3 position; //screen space
    public int fingerId;
    public TouchPhase phase;
    public Touchy(Vector3 position, int fingerId, TouchPhase phase){
        this.position = position;
        this.fingerId = fingerId;
        this.phase = phase;
    }
}

public class Touches : MonoBehaviour
{
    /// <summary>
    /// With one slot, only the first touch that Input reports is read.
    /// </summary>
    private const int fingerMax = 1;
    public static Touchy[] touches = new Touchy[fingerMax];
    public static Touchy[] touchesOld = new Touchy[fingerMax];
    public static bool touching = false;
    public static bool touchingOld = false;

    public static int touchCount = 0;
    public static int touchCountOld = 0;

    private static Vector3 firstTouchPositionInternal;
    public static Vector3 firstTouchPosition {
        get {
            return firstTouchPositionInternal;
        }
    }

    private bool fingerIdChanged(int touchCount){
        for (int i = 0; i < touchCount; i++)
            if (touches[i].fingerId != touchesOld[i].fingerId)
                return true;
        return false;
    }

    void OnEnable(){
        touches = new Touchy[fingerMax];
        touchesOld = new Touchy[fingerMax];
        touchCount = 0;
    }

    void Update(){
        for (int i = 0; i < touchCount; i++)
            touchesOld[i] = touches[i];
        touchCountOld = touchCount;

        touchCount = 0;
        for (int i = 0; i < Mathf.Min (fingerMax, Input.touchCount); i++) {
            var touch = Input.GetTouch (i);
            var touchy = new Touchy(touch.position, touch.fingerId, touch.phase);
            // Ended and Canceled touches are left out, so on the frame a finger lifts, touchCount
            // falls to zero.
            if (touchy.phase == TouchPhase.Began || touchy.phase == TouchPhase.Moved || touchy.phase == TouchPhase.Stationary) {
                touches[touchCount] = touchy;
                touchCount++;
            }
            // Updated for every polled touch, including ended ones, so it keeps the last position
            // after release.
            firstTouchPositionInternal = touchy.position;
        }

        touchingOld = touching;
        touching = touchCount > 0;
    }
}

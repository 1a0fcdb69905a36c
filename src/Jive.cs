using UnityEngine;
using System;
using System.Collections.Generic;


public static class Jive
{
    // changing this is not enough (you also need to change the settings in the 2D Toolkit prefab)
    public const float uiPixelsToUnit = 0.0013020834f;

    public static TrapShelf trapShelf
    {
        get
        {
            GameObject go = GameObject.FindGameObjectWithTag("TrapShelf");
            // a GO is fake-null after being destroyed
            if (go != null)
                return go.GetComponent<TrapShelf>();
            return null;
        }
    }

    public static Transform ingameRoot { get { return GameObject.FindGameObjectWithTag("Ingame").transform; } }

    public static GameObject iapLoading { get { return GameObject.FindGameObjectWithTag("IAPLoadingReferrer").GetComponent<IAPLoadingReferrer>().loading; } }

    public static float guiWidth
    {
        get
        {
            return GameObject.FindGameObjectWithTag("BRAnchor").transform.localPosition.x - GameObject.FindGameObjectWithTag("BLAnchor").transform.localPosition.x;
        }
    }

    public static float guiHeight
    {
        get
        {
            return GameObject.FindGameObjectWithTag("TLAnchor").transform.localPosition.y - GameObject.FindGameObjectWithTag("BLAnchor").transform.localPosition.y;
        }
    }

    public static Vector3 ClampComponents(Vector3 v, float min, float max)
    {
        return new Vector3(
            Mathf.Clamp(v.x, min, max),
            Mathf.Clamp(v.y, min, max),
            Mathf.Clamp(v.z, min, max)
        );
    }

    public static bool ManhattanDistanceExceeds(Vector3 v, float distance)
    {
        return Mathf.Abs(v.x) + Mathf.Abs(v.y) + Mathf.Abs(v.z) > distance;
    }

    public static float ManhattanDistance(Vector3 v1, Vector3 v2)
    {
        return Mathf.Abs(v1.x - v2.x) + Mathf.Abs(v1.y - v2.y) + Mathf.Abs(v1.z - v2.z);
    }

    public static bool IsZero(Vector3 v, float m = 0.001f)
    {
        return IsZero(v.x, m) && IsZero(v.y, m) && IsZero(v.z, m);
    }

    public static bool IsZero(float f, float m = 0.001f)
    {
        return Mathf.Abs(f) < m;
    }

    // these guys are NOT your usual Equals methods, they're actually SAFE! D:OwO
    public static bool Equals(float f1, float f2)
    {
        return IsZero(f1 - f2);
    }

    public static bool Equals(Vector3 v1, Vector3 v2)
    {
        return IsZero(v1 - v2);
    }

    public static T SelectRandomly<T>(this T[] array)
    {
        // An empty array makes Range return 0, which is out of bounds.
        return array[UnityEngine.Random.Range(0, array.Length)];
    }


    // hide recursively
    public static void Show(Transform transform, bool show)
    {
        Renderer renderer = transform.GetComponent<Renderer>();
        if (renderer)
        {
            renderer.enabled = show;
        }
        foreach (Transform child in transform)
        {
            Show(child, show);
        }
    }

    public static void ShowUI(Transform transform, bool show)
    {
        UISprite nguiSprite = transform.GetComponent<UISprite>();
        if (nguiSprite)
        {
            nguiSprite.enabled = show;
        }
        foreach (Transform child in transform)
        {
            ShowUI(child, show);
        }
    }

    // set alpha recursively (not that NGUI needs this)
    public static void Alpha(Transform transform, float alpha)
    {
        UIWidget widget = transform.GetComponent<UIWidget>();
        if (widget)
        {
            widget.alpha = alpha;
        }
        foreach (Transform child in transform)
        {
            Alpha(child, alpha);
        }
    }

    // increase depth recursively (not that NGUI needs this, either)
    public static void Pullout(Transform parent, int pullout, bool toFront)
    {
        UIWidget widget = parent.GetComponent<UIWidget>();
        if (widget)
        {
            widget.depth += toFront ? pullout : -pullout;
        }
        foreach (Transform child in parent)
        {
            Pullout(child, pullout, toFront);
        }
    }

    // you can use Component.GetComponentsInChildren, but it's buggy if the children don't have the array member
    public static T[] GetComponentsInChildrenRecursive<T>(GameObject go) where T : Component
    {
        // The buffer is sized by a first pass, so the hierarchy must not change between the count
        // and the fill.
        int count = GetComponentsInChildrenRecursiveCount<T>(go.transform);
        T[] buffer = new T[count];
        int i = 0;

        GetComponentsInChildrenRecursiveCall<T>(go, buffer, ref i);

        return buffer;
    }

    public static void GetComponentsInChildrenRecursiveCall<T>(GameObject go, T[] buffer, ref int i) where T : Component
    {
        T component = go.GetComponent<T>();
        if (component)
        {
            buffer[i] = component;
            i++;
        }
        foreach (Transform child in go.transform)
        {
            GetComponentsInChildrenRecursiveCall<T>(child.gameObject, buffer, ref i);
        }
    }

    public static int GetComponentsInChildrenRecursiveCount<T>(Transform transform) where T : Component
    {
        int result = 0;
        if (transform.GetComponent<T>())
        {
            result++;
        }
        foreach (Transform child in transform)
        {
            result += GetComponentsInChildrenRecursiveCount<T>(child);
        }
        return result;
    }
    public static float RealAccelerationToReach(float offset, float velFrom, float acceleration)
    {
        // offset = velFrom * t + (acceleration * t) * t * 0.5
        // makes t = (-velFrom + sqrt(velFrom * velFrom + 2 offset * acceleration)) / acceleration
        // acceleration = (velTo - velFrom) / t (F=ma)
        float velTo = Mathf.Sign(offset) * Mathf.Sqrt(2 * acceleration * Mathf.Abs(offset));
        // Uses velTo = sqrt(2*a*|offset|), the speed from which braking at a stops exactly on
        // target; e.g. offset 2, acceleration 4 gives velTo 4. The needed change is spread over a
        // single frame.
        float realAccelerationWouldBe = (velTo - velFrom) / Time.deltaTime;
        // but make sure that doesn't go out of hand! or we'll be in trouble!! in... trouble... ...errr...
        float limitedAcceleration = Mathf.Clamp(realAccelerationWouldBe, -acceleration, acceleration);
        return limitedAcceleration;
    }
    public static void ReachForAngle(ref float state, float stateTo, ref float vel, float acceleration)
    {
        // need the diff, preferably in (-180, 180)
        float diff = (stateTo - state) % 360;
        // (this = turned more than 180 degrees) ? 1 : 0
        int greaterThan = (int)((diff / 180));
        // 1 - this
        int lessThanOrEqualTo = Mathf.Abs((greaterThan - 1));
        // (greaterThan == 1) ? diff - 360 : diff
        diff = ((greaterThan) * (diff - 360)) + ((lessThanOrEqualTo) * diff);

        if (!Jive.IsZero(diff))
        {
            float correctLinearAcceleration = RealAccelerationToReach(diff, vel, acceleration);

            // accelerate, thenceforth
            vel += correctLinearAcceleration * Time.deltaTime;
            float distanceOfAngularTravel = vel * Time.deltaTime;
            // A sign change means this step would overshoot, so it snaps to stateTo, which leaves
            // vel unchanged.
            if (Mathf.Sign(diff) != Mathf.Sign(diff - distanceOfAngularTravel))
            {
                state = stateTo;
            }
            else
            {
                state += distanceOfAngularTravel;
            }
        }
    }

    /*
    accelerate towards stateTo :]
    speed may oscillate by botching linear acceleration formula
    but it is the only way I know to have linear acceleration work in a general way
    will only work sensibly on single-axis movements
	*/
    public static void ReachForVector(ref Vector3 state, Vector3 stateTo, ref float speed, float acceleration)
    {
        Vector3 diffV = stateTo - state;
        if (!Jive.IsZero(diffV))
        {
            float diffMagnitude = diffV.magnitude;
            float accelerationForYou = RealAccelerationToReach(diffMagnitude, speed, acceleration);

            // accelerate, thenceforth
            speed += accelerationForYou * Time.deltaTime;
            float distanceNormalTravel = speed * Time.deltaTime;
            // Snaps once the step is longer than the remaining distance; speed keeps its value, so
            // the next call starts with that speed.
            if (diffMagnitude < distanceNormalTravel)
            {
                state = stateTo;
            }
            else
            {
                // Moves along the normalised direction; direction may change between frames, which
                // is why this is only sensible on one axis.
                state += diffV / diffMagnitude * distanceNormalTravel;
            }
        }
    }

    // accelerate towards higher speed (possibly in negDir direction)
    public static void LinearAccelerate(Transform transform, Rigidbody rigidbody, Vector3 toTarget, float speed, float accel)
    {
        // Only the x axis is driven; y and z velocity pass through, except that the clamp below
        // scales the whole vector.
        float speedNow = Mathf.Abs(rigidbody.velocity.x);

        Vector3 dir = new Vector3(Mathf.Sign(toTarget.x), 0, 0);
        // accelerations towards the real deal
        Vector3 accelerationVector = dir * RealAccelerationToReach(Mathf.Abs(toTarget.x), speedNow, accel);
        rigidbody.AddForce(accelerationVector, ForceMode.Acceleration);
        // clamp that!
        rigidbody.velocity = ClampMagnitude(rigidbody.velocity, speedNow, speed);
    }

    // decelerate to 0
    public static void Halt(Rigidbody rigidbody, float accel)
    {
        float speedNow = Mathf.Abs(rigidbody.velocity.x);

        // When x velocity is 0 this divides 0 by 0 and gives NaN, which the check below skips.
        Vector3 dirNow = new Vector3(rigidbody.velocity.x / speedNow, 0, 0);
        // a verrrry hectic filtration of NaNs
        if (!IsNaN(dirNow))
        {
            // The deceleration is capped so that one fixed step brings the speed to zero at most,
            // never past it.
            rigidbody.AddForce(-Mathf.Clamp(speedNow / Time.fixedDeltaTime, 0, accel) * dirNow, ForceMode.Acceleration);
        }
    }

    public static int PlayAnimation(AnimationState[] anims, int index)
    {
        for (int i = 0; i < anims.Length; i++)
        {
            if (i == index)
            {
                anims[i].weight = 1;
            }
            else
            {
                anims[i].weight = 0;
            }
        }
        return index;
    }

    public static void PlayAnimation(Animation animation, string name)
    {
        // Every state is reset first, so only the named clip keeps weight; a name not in the
        // Animation fails at the lookup.
        foreach (AnimationState state in animation)
        {
            state.enabled = false;
            state.time = 0;
            state.weight = 0;
        }
        AnimationState ai = animation[name];
        ai.time = 0;
        ai.weight = 1;
        ai.speed = 1;
        animation[name].enabled = true;
    }

    // accepts targetTime = length
    public static void PlayAnimationEnd(Animation anim, string name)
    {
        anim.Play(name);
        // Jumping to length and then sampling shows the final pose at once.
        anim[name].time = anim[name].length;
        anim.Sample();
    }

    public static void EndAnimation(Animation anim)
    {
        foreach (AnimationState state in anim)
        {
            state.time = 0;
            state.weight = 0;
            state.enabled = false;
        }
    }

    public static bool IsFinished(this AnimationState anim)
    {
        // True one frame early, so the last frame counts as finished.
        return anim.time + Time.deltaTime >= anim.length;
    }

    public static bool AllAnimationsFinished(Transform t)
    {
        Animation anim = t.GetComponent<Animation>();
        if (anim)
        {
            foreach (AnimationState state in anim)
            {
                // get only active,
                if (state.enabled
                // not WrapMode.Once
                && state.wrapMode == WrapMode.ClampForever
                // not finished
                && state.time + Time.deltaTime < state.length)
                {
                    return false;
                }
            }
        }
        // check children recursively too
        foreach (Transform child in t)
        {
            if (!AllAnimationsFinished(child))
            {
                return false;
            }
        }
        return true;
    }

    // fade everything except the enabler... to fade :D
    public static void QuickFadeExcept(AnimationState dontFade, AnimationState[] anims)
    {
        foreach (AnimationState anim in anims)
        {
            if (anim != dontFade)
            {
                // Halving each call makes the weight approach zero without reaching it;
                // EnableOnWeight then disables it below 0.001.
                anim.weight *= 0.5f;
            }
        }
    }

    public static void EnableOnWeight(AnimationState[] anims)
    {
        foreach (AnimationState anim in anims)
        {
            // if it IS blended in
            if (!Jive.IsZero(anim.weight) && !anim.enabled)
            {
                // ENABLE AND HANDOUT
                anim.time = 0;
                anim.enabled = true;
            }
            else
            // if it ISN'T blended in
            if (Jive.IsZero(anim.weight) && anim.enabled)
            {
                // FREE IT UP
                anim.enabled = false;
            }
        }
    }

    // face left/right
    public static void Face(Transform transform, float dir)
    {
        Vector3 localScaleIs1 = transform.localScale;
        // Only the sign of x scale changes, so the size is kept; a dir of 0 counts as facing
        // right.
        transform.localScale = new Vector3(Mathf.Abs(localScaleIs1.x) * Mathf.Sign(dir), localScaleIs1.y, localScaleIs1.z);
    }
    // delay measured as anim.time == delayThen, not delayNow == 0
    public static bool TickDelay(AnimationState anim, ref float delayNow, float delay)
    {
        delayNow -= Time.deltaTime;
        bool result = false;
        if (delayNow <= 0)
        {
            result = true;
            // Large sentinel, so true comes back once until the animation wraps and resets the
            // delay.
            delayNow = 99999;
        }
        float timeNow = anim.time;
        float lengthFlat = anim.length;
        if (timeNow > lengthFlat)
        {
            // stalls at delayThen (but only cuz we got no time variable...)
            delayNow = delay - (timeNow - lengthFlat);
            anim.time = timeNow % lengthFlat;
        }
        return result;
    }

    public static void TrapOnDie(GameObject trap)
    {
        Notification.Notify(trap, NotifyOf.trapDestroyed);
        Game.Explosion(trap.GetComponent<Construct>().center);
        Audio.Play(Audio.audioIns.trapDestroyed);
        GameObject.Destroy(trap);
    }

    public static void TrapOnHit(GameObject trap, float damage, GameObject hitter)
    {
        trap.GetComponent<Effects>().FlashWhite();
        // This value is read but never used.
        Attackable attackable = trap.GetComponent<Attackable>();
        Notification.Notify(trap, NotifyOf.trapDamaged);
    }

    public static float RightBound(this Transform t)
    {
        Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(t);
        return bounds.center.x + bounds.extents.x;
    }

    // convert a point from world to panel coords
    public static Vector3 WorldToPanel(Vector3 worldPos)
    {
        Camera cam = Camera.main;
        // ultranamic! from http://forum.unity3d.com/threads/40084-How-to-convert-World-space-coordinates-into-Panel-space
        // relative to the main camera's y
        worldPos.y -= cam.transform.position.y;
        // up z, cuz!
        return new Vector3(WorldToPanelX(worldPos.x), WorldToPanelY(worldPos.y), 0);
    }

    public static float WorldToPanelX(float x)
    {
        Camera cam = Camera.main;
        // Scales by the fraction of the visible ortho width, 2*size*aspect, to GUI width.
        return guiWidth * (x / (cam.orthographicSize * 2 * cam.aspect));
    }

    public static float WorldToPanelY(float y)
    {
        return guiHeight * (y / (Camera.main.orthographicSize * 2));
    }

    // ah! why shouldn't that work differently?
    public static Vector3 LastTouchPosition()
    {
        Vector2 v = UICamera.lastTouchPosition;
        return new Vector3(v.x, v.y, 0);
    }
    public static float Pulse(float speedPulse, float low, float high)
    {
        // just one lousy parameter? hmmm i dunno
        // works in the 0 to 1 range, and then scale to the desired interval
        float pulse = (Mathf.Sin(Time.realtimeSinceStartup * (speedPulse * 2 * Mathf.PI)) + 1) * 0.5f;
        return low + pulse * (high - low);
    }

    public static Vector3 ClampMagnitude(Vector3 vector, float nowMagnitude, float maxMagnitude)
    {
        // nowMagnitude is given by the caller and not recomputed here; it must be non-zero when
        // larger than maxMagnitude.
        return nowMagnitude > maxMagnitude ? vector / nowMagnitude * maxMagnitude : vector;
    }

    public static bool IsNaN(Vector3 vector)
    {
        return float.IsNaN(vector.x) || float.IsNaN(vector.y) || float.IsNaN(vector.z);
    }

    public static bool Contains(Coords[] array, Coords element)
    {
        foreach (Coords traversedElement in array)
        {
            if (traversedElement == element)
            {
                return true;
            }
        }
        return false;
    }

    public static void RandomReorder<T>(List<T> list)
    {
        int i;
        T replaceMe;
        // Fisher-Yates shuffle: each slot swaps with a random slot at or after it, and Range
        // excludes the upper bound.
        for (i = 0; i < list.Count - 1; i++)
        {
            int selector = UnityEngine.Random.Range(i, list.Count);
            replaceMe = list[selector];
            list[selector] = list[i];
            list[i] = replaceMe;
        }
    }
}
// collision layer numbers
public class Layers
{
    public const int gui = 8;
    public const int minion = 9;
    public const int enemy = 10;
    public const int castle = 11;
    // big zone for the fire balls (and others?) to be able to collide as raycasts only
    public const int castleOnly = 12;
    public const int trap = 13;
    public const int projectile = 14;
    // an invisible box that kills enemies
    public const int wipe = 15;
    public const int pickup = 16;
    // light ball phases through walls...
    public const int chandelier = 17;

    public const int spreader = 18;

    public const int princess = 20;

    public const int flyingMonkey = 21;

    public const int spreaderDoor = 22;
}

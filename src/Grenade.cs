/*
 * Slides a grenade horizontally from where it was enabled to xTarg over a fixed time. It then
 * waits for its child's grenade animation to finish. After that it destroys every trap-layer
 * construct at coords, places goo there, and removes itself.
 */
using UnityEngine;

public class Grenade : MonoBehaviour {
    const float durationRecip = 0.53333336f;
    public float xStart, xTarg;
    public Coords coords;
    private float time;
    private bool once;
    private AnimationState animState;

    private void OnEnable() {
        xStart = transform.position.x;
        animState = transform.GetChild(0).animation["grenade"];
    }

    private void FixedUpdate() {
        // Normalised progress from 0 to 1; 1 / 0.53333336 ≈ 1.875 s of travel, so time 0.9375
        // gives 0.5.
        float timeLast = time * durationRecip;
        time += Time.deltaTime;
        float timeNow = time * durationRecip;

        // On the step that crosses 1, x is snapped exactly to xTarg, because the interpolation
        // below stops short of it.
        if (timeNow >= 1 && timeLast < 1) {
            Vector3 newPos = transform.position;
            newPos.x = xTarg;
            transform.position = newPos;
        }

        else if (timeNow < 1) {
            Vector3 newPos = transform.position;
            // Linear interpolation: at progress 0.5, x sits halfway between xStart and xTarg.
            newPos.x = xTarg * timeNow + xStart * (1 - timeNow);
            transform.position = newPos;
        }

        else if (Jive.IsFinished(animState) && !once) {
            // Destroy takes effect only at the end of the frame, so once keeps the blast from
            // running again before then.
            once = true;

            Construct floor = Castle.GetConstruct(coords, VerticalPlacement.floor);
            Construct wall = Castle.GetConstruct(coords, VerticalPlacement.wall);
            Construct ceiling = Castle.GetConstruct(coords, VerticalPlacement.ceiling);

            if (floor && floor.gameObject.layer == Layers.trap) {
                floor.GetComponent<Attackable>().Destroy();
                floor.Remove();
            }
            // One construct can fill several placements, so the comparisons keep it from being
            // destroyed and removed twice.
            if (wall && wall.gameObject.layer == Layers.trap && wall != floor) {
                wall.GetComponent<Attackable>().Destroy();
                wall.Remove();
            }
            if (ceiling && ceiling.gameObject.layer == Layers.trap && ceiling != floor && ceiling != wall) {
                ceiling.GetComponent<Attackable>().Destroy();
                ceiling.Remove();
            }

            // The goo is placed only after the traps at coords have been cleared.
            Transform gooIns = Instantiate(Protos.goo) as Transform;
            Construct construct = gooIns.GetComponent<Construct>();
            construct.SetOrigin(coords);
            construct.Place();

            Destroy(gameObject);
        }
    }
}

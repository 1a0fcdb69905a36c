/*
 * Shows an ice block over another renderer for a set time. It then plays its break animation,
 * bursts two particle systems, and destroys itself once both have died out.
 */
using UnityEngine;

public class IceBlock : MonoBehaviour {

    public Animation anim;
    public ParticleSystem p1, p2;
    private float delay = -1;

    private const float scale = 0.8f;

    public void Initialize(Renderer r, float delay) {
        // The clip length is subtracted so the break animation ends when the given delay runs out;
        // e.g. 3 s with a 0.5 s clip starts breaking after 2.5 s. Without Initialize, the -1
        // default breaks at once.
        this.delay = delay - anim["iceBlock_disable"].length;
        Bounds a = anim.renderer.bounds, b = r.bounds;
        // Scales to the target's bounds relative to its own, shrunk by 0.8; e.g. a target 2 wide
        // over an own width of 1 gives x 1.6.
        transform.localScale = new Vector3(b.size.x / a.size.x, b.size.y / a.size.y, 1) * scale;
    }

    private void Update() {
        delay -= Time.deltaTime;
        if (delay <= 0) {
            anim.Play("iceBlock_disable");
            if (Jive.IsFinished(anim["iceBlock_disable"])) {
                p1.Play();
                p2.Play();
                // The huge value marks the next phase and stays above 9999 long after the
                // particles finish.
                delay = 999999;
            }
        }

        else if (delay > 9999) {
            // ParticleSystem.IsAlive is false only once a system has stopped emitting and has no
            // live particles, so the object outlasts both bursts.
            if (!p1.IsAlive() && !p2.IsAlive()) {
                Destroy(gameObject);
            }
        }
    }
}

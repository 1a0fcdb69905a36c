/*
 * Keeps a healing effect alive only while Heal is called every physics step. Each step counts up,
 * and two steps without a Heal remove this component and the child named Healing.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Hero/Healing")]
public class Healing : MonoBehaviour {

    const int framesToDie = 2;
    private int framesSinceHeal;
	
	private void FixedUpdate() {
        ++framesSinceHeal; // Much less prone to bugs than by time
        // Example: Heal sets 0, the next step makes 1 and the one after makes 2, which ends the
        // effect; the equality test fires once.
        if (framesSinceHeal == framesToDie) {
            Destroy(this);
		    Destroy(transform.Find("Healing").gameObject);
        }
	}

    public void Heal() {
        framesSinceHeal = 0;
    }
}

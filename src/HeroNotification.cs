/*
 * Shows an alert tied to a window construct. Notify spawns the left or right alert prefab under
 * the in-game UI root and plays the notify sound. Each instance then follows the window on screen
 * until its HeroesAlert animation finishes.
 */
using UnityEngine;

public class HeroNotification : MonoBehaviour {
    const float yOffset = 120f;
    private Construct window;

    public static void Notify(Construct window) {
        Transform heroNotificationIns;
        // Windows whose origin x is below 5 get the left-side variant; all others get the
        // right-side one.
        if (window.GetOrigin().x < 5)
            heroNotificationIns = Protos.heroNotificationL;
        else heroNotificationIns = Protos.heroNotificationR;
        GameObject goIns = Instantiate(heroNotificationIns.gameObject) as GameObject;
        Transform tr = goIns.transform;
        tr.parent = Jive.ingameRoot;
        // Setting parent keeps world scale, so the prefab's own local scale is put back after
        // reparenting.
        tr.localScale = heroNotificationIns.localScale;
        HeroNotification script = goIns.GetComponent<HeroNotification>();
        script.window = window;
        Audio.Play(Audio.audioIns.heroNotify);
    }

    private void Update() {
        // Converts the window's floor centre from world to panel space and lifts it 120 units,
        // every frame, so the alert tracks the window.
        transform.localPosition = Jive.WorldToPanel(Castle.GetFloorCenter(window.GetOrigin())) + new Vector3(0, yOffset, 0);
        if (Jive.IsFinished(animation["HeroesAlert"])) {
            Destroy(gameObject);
        }
    }
}

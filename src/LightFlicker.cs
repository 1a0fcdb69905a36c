/*
 * Makes a chain of per-floor light overlays flicker out one after another. OnEnable sizes each
 * overlay over its storey and records the starting instance in a shared static. Flicker starts
 * that instance. Update then toggles its renderer along a sine wave until its flicker count is
 * spent, destroys it, and begins the next link via nextUp or nextDown. The last link destroys the
 * parent and reports to the game.
 */
using UnityEngine;

public class LightFlicker : MonoBehaviour {
	
	// start with our own floor downwards
    public static bool up = false;
    public int floor;
    public LightFlicker nextDown = null;
    public LightFlicker nextUp = null;

    public int flickers = 0;
    public AudioClip lightbuzz;

    static LightFlicker first = null;

    // how many times a second
    public float speed = 1;
    float time = -1; 

	// Use this for initialization
	void OnEnable(){

        // Only this component is destroyed here, not its GameObject.
        if (floor >= Game.floorsPlayable)
        {
            Object.Destroy(this);
        }
        else
        {
            // With up false the highest floor becomes first; with up true, the lowest.
            if (!first || (up && first.floor > floor || !up && first.floor < floor))
            {
                first = this;
            }

            float xMin = Castle.GetStoreyLeftExtreme(floor) - 0.90000004f;
            float xMax = Castle.GetStoreyRightExtreme(floor) + 0.90000004f;
            // set size straight, not via preset scale or something, because precise size :|
            transform.localScale = new Vector3(xMax - xMin, 5.361702f, 1);
            transform.position = new Vector3((xMax + xMin) / 2, Castle.GetWallCenter(new Coords(0, floor)).y - 1.438326f, -3);
        }
	}
	
	// Update is called once per frame
	void Update () {
	
		if(Input.GetKeyDown(KeyCode.K)){
			Flicker();
		}
		
        if (time >= 0)
        {
            time += Time.deltaTime;
            bool wasEnabled = renderer.enabled;
            // With speed 1 the renderer is on for time in (0, 0.5) and off in (0.5, 1).
            bool isEnabled = Mathf.Sin(speed * time * 2 * Mathf.PI) > 0;
            renderer.enabled = isEnabled;
            if (isEnabled != wasEnabled)
            {
                flickers--;
                if (flickers == 0)
                {
                    GameObject.Destroy(gameObject);
                    LightFlicker lf = up ? nextUp : nextDown;
                    if (lf)
                    {
                        lf.Begin();
                    }
                    else
                    {
                        GameObject.Destroy(transform.parent.gameObject);
                        Game.game.FlickerDone();
                    }
                    Audio.Play(lightbuzz);
                }
            }
        }
	}

    void Begin()
    {
        // Update stays idle while time is -1; zero arms it.
        time = 0;
    }

    public static void Flicker()
    {
        first.Begin();
    }
}

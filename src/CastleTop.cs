/*
 * Places the castle's top piece above the current storey. When down is set, it drills the top
 * piece down two storeys instead. SetFloor picks the action: it fits the ceiling to the storey
 * width, then either snaps straight to position or starts a jump, a drill or a drill intro. Update
 * moves each action forward frame by frame, sliding y from yStart to yTarg over a set window of
 * the playing clip's time and snapping to yTarg when the clip ends. During a drill it calls
 * Game.game.FloorAdded once, after revealDelay seconds.
 */
using UnityEngine;

public class CastleTop : MonoBehaviour
{
    enum State
    {
        idle,
        jumping,
        drillenable,
        drillloop,
        drilldisable,
    }

    const float z = -4;
    const float revealDelay = 0.4f;

    bool jumping = false;
    public bool down = false;
    public Animation ani;
    AnimationState anim;

    public Transform ceiling;
    public float t1;
    public float t2;

    public float t1d = 14f / 30f;
    public float t2d = 21f / 36f;
    float yTarg = -1;
    float yStart;
    float time;
    State state = State.idle;

    void OnEnable()
    {
        // The clip state comes from the "Master" child's Animation; Jump plays the clip by name on
        // ani, and Update reads this state for timing.
        anim = transform.Find("Master").animation["Enable"];
        Jive.PlayAnimationEnd(ani, "Enable");
    }

    public bool ready
    {
        get
        {
            // Only jumping and drillloop block; the drillenable and drilldisable clips still
            // report ready.
            return state != State.drillloop && state != State.jumping;
        }
    }

    public void SetFloor(int floor, bool initial = false, bool firstRun = false)
    {
        if (!down)
        {
            float left = Castle.GetStoreyLeftExtremeOutside(floor);
            float right = Castle.GetStoreyRightExtremeOutside(floor);
            Vector3 cTemp = ceiling.localPosition;
            // Centres the ceiling between the storey's outer edges and stretches it to their
            // width, e.g. left -3, right 5 gives x 1 and scale 8.
            ceiling.localPosition = new Vector3((right + left) * 0.5f, cTemp.y, cTemp.z);
            ceiling.localScale = new Vector3(right - left, 1f, 1f);
        }

        if (initial)
        {
            // When down, the top sits two floors below the given floor, matching the drill target.
            transform.position = new Vector3(0, Castle.GetFloorTop(floor - (down ? 2 : 0)), z);
        }
        else
        {
            // On a first run the intro clip plays first; Update then calls Drill(Castle.floors -
            // 1), so the floor passed here is not used on that path.
            if (down && firstRun)
            {
                ani.Play("drillenable");
                state = State.drillenable;
            }
            else if (down)
                Drill(floor);
            else
                Jump(floor);
        }
    }

    public void Jump(int floor)
    {
        time = 0;
        ani.Stop();
        ani.Play(anim.name);
        if (Game.game.state != Game.State.addingFloors)
            Audio.Play(Audio.audioIns.floorAdded);
        yStart = transform.position.y;
        yTarg = Castle.GetFloorTop(floor - (down ? 2 : 0));
        state = State.jumping;
    }

    void Drill(int floor)
    {
        time = 0;
        ani.Stop();
        ani.Play("drillloop");
        if (down)
        {
            MakeDust();
            KickUpDirt(true);
            if (Game.game.state != Game.State.addingFloors)
                Audio.Play(Audio.audioIns.evilsteinDrill);
        }
        yStart = transform.position.y;
        // The drill target is always two floors below, whatever down is.
        yTarg = Castle.GetFloorTop(floor - 2);
        state = State.drillloop;
    }

    void Update()
    {
        switch (state)
        {
            case State.drillenable:
                if (Jive.IsFinished(ani["drillenable"]))
                {
                    ani.Stop();
                    Drill(Castle.floors - 1);
                }
                break;
            case State.drillloop:
                if (Jive.IsFinished(ani["drillloop"]))
                {
                    state = State.idle;
                    transform.position = new Vector3(0, yTarg, z);
                }
                else
                {
                    // y stays at yStart until clip time t1d, reaches yTarg at t2d, and moves
                    // linearly in between; with the defaults, clip time 0.525 gives aT 0.5,
                    // halfway.
                    float l = t2d - t1d;
                    float aT = Mathf.Clamp((ani["drillloop"].time - t1d) / l, 0f, 1f);
                    transform.position = new Vector3(0, yStart + (yTarg - yStart) * aT, z);
                }
                break;
            case State.drilldisable:
                if (Jive.IsFinished(ani["drilldisable"]))
                    state = State.idle;
                break;
            case State.jumping:
                if (Jive.IsFinished(anim))
                {
                    state = State.idle;
                    transform.position = new Vector3(0, yTarg, z);
                }
                else
                {
                    float l = t2 - t1;
                    // Same interpolation as the drill, using the inspector window t1 to t2 on the
                    // jump clip.
                    float aT = Mathf.Clamp((anim.time - t1) / l, 0f, 1f);
                    transform.position = new Vector3(0, yStart + (yTarg - yStart) * aT, z);
                }
                break;
        }
        if (down && state == State.drillloop)
        {
            // Drill resets time to 0, so the crossing test fires FloorAdded exactly once per
            // drill; if the clip ends before 0.4 s the state becomes idle and it never fires.
            float lastTime = time;
            time += Time.deltaTime;
            if (lastTime < revealDelay && time >= revealDelay)
                Game.game.FloorAdded();
        }
    }

    void MakeDust()
    {
        Instantiate(Protos.floorDrillDust, transform.position, Quaternion.identity);
    }

    void KickUpDirt(bool fast)
    {
        Transform particleDirt = transform.Find("Master/EvilsteinDrill_Dirt_Particle System");
        Transform particleDust = transform.Find("Master/EvilsteinDrill_Dust_Particle System");
        // The fast flag picks the levelStart_ clip variants.
        particleDirt.animation.Play(fast ? "levelStart_enableDirt" : "enableDirt");
        particleDust.animation.Play(fast ? "levelStart_enable_dustParticle" : "enable_dustParticle");
        particleDirt.particleSystem.Play();
        particleDust.particleSystem.Play();
    }

    public void ClearBottom()
    {
        Transform bottomFill = transform.Find("BottomFill");
        // Does nothing when there is no BottomFill child.
        if (bottomFill)
            bottomFill.GetComponent<BottomFill>().Clear();
    }
}

/*
 * Drives a troll trap's animations with a small state machine: after the settle clip it idles,
 * claps (idleB) at random intervals, shows a low or high hit pose when struck, and on death plays
 * explode and then reports to Jive. Start caches the clips and registers OnHit and OnDie with the
 * Attackable, and one timer serves both the idle and lowHit states.
 */
using UnityEngine;

public class Troll : MonoBehaviour
{
   private enum State
   {
      settle,
      idle,
      lowHit,
      highHit,
      die,
   };
		
   private const int idleA = 0;
   private const int idleB = 1;
   private const int lowHit = 2;
   private const int highHit = 3;
   private const int settlePose = 4;
   private const int explode = 5;
		
   public float clapDelayMin;
   public float clapDelayMax;
   private float timer;
   public AudioClip deathClip;
		
   private State state = State.settle;
   /// <summary>
   /// Start fills this in the Animation component's enumeration order, which the index constants
   /// assume; at most six clips fit.
   /// </summary>
   private AnimationState[] anims = new AnimationState[6];
		
   // How long the troll should be in low-hit state.
   public float hitTime = 1.0f;
		
   // Health at or below which a hit puts the troll into the high-hit pose.
   public float healthBeforeScared = 1.0f;
		
   private void Start()
   {
      int index = 0;
      foreach (AnimationState knownClip in animation) {
         anims[index++] = knownClip;
      }
			
      Attackable att = GetComponent<Attackable>();
      att.onDie = OnDie;
      att.onHit = OnHit;
   }
		
   private void Update()
   {
      AnimationState settle = animation["settle"];
			
      timer -= Time.deltaTime;
      switch (state) {
      case State.settle:
         if (Jive.IsFinished(settle))
            state = State.idle;
         break;
      case State.idle:
         // Once timer runs out, idleB is replayed each frame until it finishes, then idleA resumes
         // with a new random delay; timer starts at 0, so the first clap comes at once.
         if (timer <= 0.0f)
            animation.Play("idleB");
         if (Jive.IsFinished(anims[idleB])) {
            animation.Play("idleA");
            timer = Random.Range(clapDelayMin, clapDelayMax);
         }
         break;
      case State.lowHit:
         if (timer <= 0.0f) {
            state = State.idle;
            animation.Play("idleA");
            timer = Random.Range(clapDelayMin, clapDelayMax);
         }
         break;
      case State.die:
         if (Jive.IsFinished(animation["explode"]))
            Jive.TrapOnDie(gameObject);
         break;
      }
   }
		
   private void OnDie()
   {
      state = State.die;
      animation.Play("explode");
		
      Audio.Play(deathClip);
   }
		
   private void OnHit(float damage, GameObject hitter)
   {
      Jive.TrapOnHit(gameObject, damage, hitter);
      if (state != State.die) {
         // Update has no highHit case, so that pose holds until death; e.g. with
         // healthBeforeScared 1.0, a health of 0.5 chooses highHit.
         if (GetComponent<Attackable>().healthNow <= healthBeforeScared) {
            state = State.highHit;
            animation.Play("highHit");
         } else {
            state = State.lowHit;
            animation.Play("lowHit");
            timer = hitTime;
         }
      }
      Audio.PlayTrollHit();
   }
}

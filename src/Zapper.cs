/*
 * Runs an electric trap that, once placed, waits for a shockable character in its own castle cell,
 * hits and shocks it, then looks for further targets in nearby cells, spawning a scaled arc for
 * each hop. Start wires the Attackable and Construct callbacks, and OnPlace moves it from lifted
 * to idle. FixedUpdate then cycles through idle, attack for shockTime, and cooldown for cooldown
 * seconds before searching again.
 */
using UnityEngine;

public class Zapper : MonoBehaviour {
	enum State
	{
		lifted,
		cooldown,
		idle,
		attack,
	}

   const int maxVictims = 3;
   const float arcLength = 5.0f;
   /// <summary>
   /// Static, so every zapper shares it: slot 0 holds the first target and slot 1 the first chained
   /// target, and later searches skip both.
   /// </summary>
   static Character[] victims = new Character[2];

   public Transform arcProto;
   public GameObject electricity;
   public Transform origin;
   public int chainCount = 1;

   /// <summary>
   /// Attack length comes from the shared influence durations, at the shock entry.
   /// </summary>
   float shockTime { get { return TrapMeta.durations [(int)Character.Inf.Shock]; } }

   // Time between shocks.
   public float cooldown = 1.0f;
   float delay = 0.0f;

   // Damage done per shock.
   public float damage;
   public AudioClip attackBig;

   State state = State.lifted;

   void Start () {
      Attackable att = GetComponent<Attackable>();
      att.onDie = OnDie;
      att.onHit = OnHit;
      GetComponent<Construct>().onPlace = OnPlace;
   }

   void FixedUpdate ()
   {
      switch (state) {
         case State.cooldown:
            delay -= Time.deltaTime;
            if (delay <= 0.0f)
               state = State.idle;
            break;
         case State.idle:
            // Range 0 searches only the zapper's own cell; index 0 never excludes anyone and
            // records the pick in victims[0].
            Character attackTarget = FindBestFrom (transform, 0, 0);
            if (attackTarget) {
               Vector3 lastPos = origin.position;
               // Only slot 1 needs clearing, because a found first target has just overwritten
               // slot 0.
               ClearVictims ();
               bool doubleTarget = false;
               for (int i = 1; i <= chainCount; ++i){
                  attackTarget.GetComponent<Attackable>().Hit(damage, gameObject, 0f, true);
                  attackTarget.Influence(Character.Inf.Shock, -1.0f);
                  Challenge.ReportZapper();
                  Vector3 target = attackTarget.center;
                  Vector3 direction = target - lastPos;
                  // Angle of the hop in the XY plane, e.g. direction (1,1) gives 45 degrees; the
                  // arc sits at the hop's midpoint.
                  float angle = Mathf.Atan2(direction.y, direction.x)
                     * Mathf.Rad2Deg;
                  Transform arc = Instantiate(arcProto, (lastPos + target) * 0.5f,
                        Quaternion.Euler(0f, 180f, angle))
                     as Transform;
                  // Scale is distance over arcLength, e.g. 10 units gives 2, and 5 units gives 1.
                  float scale = direction.magnitude / arcLength;
                  arc.localScale = new Vector3 (scale, scale, 1f);

                  // Find next target
                  attackTarget = FindBestFrom(attackTarget.transform, 1, i);
                  if (attackTarget)
                     doubleTarget = true;
                  else
                     break;
               }

               animation.Play("attack");
               if(doubleTarget)Audio.Play(attackBig);
               electricity.SetActive(true);
               // Electricity stays on for the shock influence duration, then the attack case
               // starts the cooldown.
               delay = shockTime;
               state = State.attack;

            }
            break;
         case State.attack:
            delay -= Time.deltaTime;
            if (delay <= 0.0f) {
               animation.Stop();
               Jive.PlayAnimationEnd(animation, "settle");
               electricity.SetActive(false);
               delay = cooldown;
               state = State.cooldown;
            }
            break;
      }
   }

   Character FindBestFrom (Transform t, int range, int i)
   {
      Character best = null;
      // Large sentinel; best == null accepts the first candidate regardless.
      float minDist = 99999.0f;

      for (int dir = -range; dir <= range; ++dir) {
         Coords c = Castle.GetCoords(t.position) + new Coords(dir, 0);
         if (Castle.IsInBounds(c) && Castle.IsInCastle(c)) {
            CharMapICP<Character> chars = CharMap.GetCharacters(c);

            foreach (Character ch in chars) {
               if (ch && ch.isShockable) {
                  // Distance is measured along x from the zapper itself, not from t.
                  float dist = Mathf.Abs (transform.position.x -
                        ch.transform.position.x);
                  if (best == null || dist < minDist) {
                     if (!Shocked(ch,i)) {
                        best = ch;
                        minDist = dist;
                        // Overwritten whenever a nearer candidate wins, so the slot ends up
                        // holding the returned character; indices 2 and up are not recorded.
                        if(i < victims.Length)
                           victims[i] = ch;
                     }
                  }
               }
            }
         }
      }

      return best;
   }

   bool Shocked(Character c, int i)
   {
      if (i == 0)
         return false;
      else
         return (victims[0] == c || victims[1] == c);
   }
   void ClearVictims()
   {
      victims[1] = null;
   }

   void OnPlace ()
   {
      state = State.idle;
   }

   void OnDie () {
      Jive.TrapOnDie (gameObject);
   }

   void OnHit (float damage, GameObject hitter) {
      Jive.TrapOnHit (gameObject, damage, hitter);
   }
}

/*
 * Drives one enemy character across the castle tile grid toward a goal, traps or an exit, carrying
 * a goal once grabbed. Each FixedUpdate first settles a task and a target from the current tile,
 * then runs the step for the current State, then blends animation weights from velocity. Assigning
 * the state property runs one-time entry and exit effects, and a single step may assign it several
 * times. Influences keep per-type timers that TickInfluences counts down; they change speed, state
 * and tint. A static set holds characters not yet dead; members leave on death, destruction or a
 * fatal tumble, and rejoin when a reviving character is found.
 */
using UnityEngine;
using System.Collections.Generic;

public class Character : MonoBehaviour, Center
{
	// Position constants.
	private const float killBoxX = 30.0f;
	/// <summary>
	/// FixedUpdate drops any carried goal and destroys the character once its position leaves the
	/// box |x| &lt;= killBoxX, |y| &lt;= killBoxY.
	/// </summary>
	private const float killBoxY = 42.893616f;

	// Photo-op constants.
	private const float sexyKnightMinPhotoDelay = 4.0f;
	/// <summary>
	/// Seconds between SexyKnight photo stops, drawn afresh on entering run and after each photo.
	/// </summary>
	private const float sexyKnightMaxPhotoDelay = 6.0f;

	// Ladder-jump constants.
	private const float sexyKnightLadderJumpSpeed = 11.0f;

	// Attack constants.
	private const int ranbowRangeTiles = 3;
	/// <summary>
	/// Awake loads the entry delay into vals.marineMinThrowTime and each throw reloads the between
	/// delay; once that runs out, a throw still needs a per-step draw below 0.15 × deltaTime, about
	/// 0.003 at a 0.02 s step.
	/// </summary>
	public const float marineMinThrowTimeEntry = 2.0f;
	private const float marineMinThrowTimeBetween = 12.0f;
	private const float marineThrowChancePerSec = 0.15f;
	/// <summary>
	/// Time into the grenade animation at which the projectile is spawned.
	/// </summary>
	private const float marineGrenadeTime = 2.562875f;

	// Simple AI constants.
	private const float ladderHopSpeed = 4.0f;
	/// <summary>
	/// Sideways distance from the ladder tile center where toLadder parks the character; the door
	/// task also uses six times it, 3 units, as a leftward target offset.
	/// </summary>
	private const float ladderOffset = 0.5f;
	/// <summary>
	/// Climbing hops off once its y is above the top floor center minus 0.2.
	/// </summary>
	private const float ladderHopAt = -0.2f;
	/// <summary>
	/// Melee attackers stand 1.3 × 1.5 = 1.95 units beside the attacked tile's center; at the front
	/// door it is also the x distance at which attacking starts.
	/// </summary>
	private const float trapStandoff = 1.3f;

	// Tumble constants.
	private const float tumbleAngularVelocity = 2.0f * Mathf.PI;
	/// <summary>
	/// Tumbling spins one turn per second in a random direction and keeps 95% of the incoming
	/// velocity.
	/// </summary>
	private const float tumbleVelocityProportion = 0.95f;

	// Death constants.
	private const float deadTime = 4.0f;

	// Animation constants.
	private const int run = 0;
	/// <summary>
	/// Indices into anims, which Awake fills in the order the Animation component lists its states,
	/// so each prefab's clip order must match these numbers; several types reuse the same index for
	/// different clips.
	/// </summary>
	private const int shock = 1;
	private const int attack = 2;
	private const int hit = 3;
	private const int die = 4;
	private const int idle = 5;
	private const int jump = 6;
	private const int jumpHold = 7;
	private const int land = 8;
	private const int climb = 9;
	private const int photo = 3; // Hit is disabled for the Sexy Knight, so its animations are 1 earlier.
	/// <summary>
	/// SexyKnight slots that SetJumpMode swaps with jump, jumpHold and land; dismantle is the
	/// AdventureMan slot that SetAttackMode swaps with attack.
	/// </summary>
	private const int jumpAlt = 9;
	private const int jumpHoldAlt = 10;
	private const int landAlt = 11;
	private const int dismantle = 10;

	// Ninja Constants.
	private const int ceilingcrawl = 9;
	/// <summary>
	/// Ninja-only slots above the shared ones, which is why its anims array has 14 entries.
	/// </summary>
	private const int ceilingattack = 10;
	private const int ceilingdiefall = 11;
	private const int ceilingdie = 12;
	private const int ceilinghit = 13;

	// Speargood constants.
	private const int attackStart = 3;
	private const int attackEnd = 7;
	private const int floatDown = 8;
	/// <summary>
	/// Index of the revive animation, played in the revive state and watched for completion.
	/// </summary>
	private const int cpr = 3;

	// Marine constants.
	private const int grenade = 3;
	/// <summary>
	/// Marine ladder-flying slots used by the jet, jetHold and jetLand states.
	/// </summary>
	private const int jet = 9;
	private const int jetHold = 10;
	private const int jetLand = 11;

	// Door leaving constants.
	private const float closeToEdge = 2f;
	/// <summary>
	/// Seconds a character stays hidden inside a door before the doorExit teleport.
	/// </summary>
	private const float doorDelay = 1f;

	// Influence constants.
	private const int infCount = 7;

	// Ladder climbing constants
	private const float climbLadderYOffset = -0.34f;
	
	// Shield constants
	private const string shieldArmPath = "LK_Master_jnt/LK_Com_jnt/Arm_shield_DUMMY_jnt";
	/// <summary>
	/// Arm joints toggled by scale: GetShield shows the shield arm and hides the empty one, and
	/// LoseShield reverses it.
	/// </summary>
	private const string emptyArmPath = "LK_Master_jnt/LK_Com_jnt/R_shoulder_jnt";

	// States.
	public enum State
	{
		wait,
		run,
		grab,
		toGap,
		toLadder,
		climb,
		ladderFall,
		trapDoorFall,
		attack,
		jump,
		jumpHold,
		land,
		die,
		dead,
		doorDelay,
		doorExit,
		siegeLadder,
		treadmill,
		tumble,
		shock,
		ceilingJump,
		ceilingFall,
		jumpLadder,
		photo,
		floatUp,
		floatDown,
		attackStart,
		revive,
		jet,
		jetHold,
		jetFall,
		jetLand,
		grenade,
		grenadeEnd
	}

	// Types.
	public enum Type
	{
		/// <summary>
		/// Awake folds the shield, miner and vac knight variants into LittleKnight, and
		/// SexyKnightGold into SexyKnight, after using them for helmet and shield setup, so later
		/// code only sees the base types.
		/// </summary>
		LittleKnight,
		LittleKnightShieldWood,
		LittleKnightShieldSteel,
		SexyKnight,
		AdventureMan,
		Ninja,
		Ranbow,
		Superhero,
		SexyKnightGold,
		Archer,
		LKMiner,
		LKMinerWood,
		LKMinerSteel,
		Lifeguard,
		Marine,
		LKVac,
		LKVacWood,
		LKVacSteel
	}

	// Tasks.
	public enum Task
	{
		wait,
		princess,
		traps,
		door,
		kill,
		siegeLadder,
		newDirective,
		revive
	}

	// Directives.
	private enum Directive
	{
		/// <summary>
		/// Set randomly by NewDirective; taskFromDirective turns it back into traps or princess
		/// whenever a task ends.
		/// </summary>
		princess,
		traps
	}

	// Influence types, indented in TrapMeta.trapMetaProto.
	public enum Inf
	{
		/// <summary>
		/// Order is precedence: the highest index with a live timer sets the tint, and each value
		/// indexes infTimers and the TrapMeta duration, coefficient and color arrays.
		/// </summary>
		Chill,
		Fire,
		Poison,
		Shock,
		Freeze,
		None,
		ShockMinion
	}

	// Components
	public Transform transform;
	public Rigidbody rigidbody;
	public Attackable attackable;
	public Effects effects;
	/// <summary>
	/// Copy of speed taken in Awake; ending Chill or Freeze restores speed from it, and the run
	/// animation's playback rate is normalized by it.
	/// </summary>
	public float speedNatural;
	public float powerupChance;
	public float screamPickupChance;
	/// <summary>
	/// Current attack target; the kill task and attack state read it, and a null or dead target
	/// sends the character back to its directive or to the door.
	/// </summary>
	public Attackable atk;
	public Spreader spreader;

	// State data
	private float jumpHoldStartY;
	private float totalTumbleTime;
	public Minion targetedBy;
	public CharacterVals vals;
	private SiegeLadder ladder;
	private Directive directive;

	// Stateful, public
	public Task task;
	/// <summary>
	/// Raw backing field; assigning it directly skips the guard and entry effects of the state
	/// property, which Revive relies on.
	/// </summary>
	public State stateInternal;
	/// <summary>
	/// State to return to when a shock influence ends; ExitMaiden also restores it.
	/// </summary>
	public State previousState;
	public Type type;

	// Stateful, hidden
	AnimationState[] anims;
	private Goal intendGoal;
	/// <summary>
	/// World point the current task heads for; arrival is judged by comparing its tile with the
	/// character's own.
	/// </summary>
	private Vector3 target = Vector3.zero;
	/// <summary>
	/// Steering vector handed to LinearAccelerate; it survives between steps, so the melee side
	/// choice reads the previous step's value before it is rebuilt.
	/// </summary>
	private Vector3 toTarget = Vector3.zero;
	/// <summary>
	/// Goal currently held; while it is set, NewDirective does nothing and a finished kill task
	/// sends the character to the door task.
	/// </summary>
	public Goal carriedGoal;

	// Tunable parameters
	public float accel = 1.0f;
	public float speed = 1.0f;
	public float jumpSpeedLateral = 1.0f;
	public float jumpSpeedVertical = 1.0f;
	public float climbSpeed = 1.0f;
	public float damage = 1.0f;
	public float carryOffset = 1.0f;
	public float doomShekelChance = 1.0f;
	public float trapAgroChance = 1.0f;
	public float atkDelay = 99999.0f;
	/// <summary>
	/// Countdown shared by several states: attack cooldown, SexyKnight photo timer, door delay and
	/// the dead-body timer, so entering one of those states reloads it.
	/// </summary>
	public float atkDelayNow = 99999.0f;
	private float maxTumbleTime = 8.0f;
	/// <summary>
	/// Section of the current tile, or 255 outside the grid; the scans stop at tiles whose section
	/// differs.
	/// </summary>
	private int section = 255;

	// List of all living characters.
	static HashSet<Character> chars = new HashSet<Character>();
	/// <summary>
	/// Reflects the set's membership: added in Awake, removed on dead, on destroy or on a fatal
	/// tumble, and re-added when a reviver is found.
	/// </summary>
	public static int Count {
		get{
			return chars.Count;
		}
	}

	public float speedReal {
		get{
			return Mathf.Abs (rigidbody.velocity.x);
		}
	}
	
	public float facing {
		get {
			// +1 or -1 from the sign of the x scale, so mirroring the model is what turns the
			// character around.
			return Mathf.Sign(transform.localScale.x);
		}
	}

	Construct atkTrap {
		get {
			return vals.atkTrap;
		}
		set {
			if(vals) vals.atkTrap = value;
		}
	}

	bool onCeiling {
		get {
			return vals.onCeiling;
		}
		set {
			vals.onCeiling = value;
		}
	}

	float ceilingTarget {
		get {
			return vals.ceilingTarget;
		}
		set {
			vals.ceilingTarget = value;
		}
	}

	Transform ricochet {
		get {
			return vals.ricochet;
		}
		set {
			vals.ricochet = value;
		}
	}

	Renderer ricochetRenderer {
		get {
			// Looks the mesh child up by name on every access.
			return vals.ricochet.Find ("ranbow_ricochet_mesh").renderer;
		}
	}

	Transform ranbowArm {
		get {
			return vals.ranbowArm;
		}
		set {
			vals.ranbowArm = value;
		}
	}

	Transform superheroHead {
		get {
			return vals.superheroHead;
		}
		set {
			vals.superheroHead = value;
		}
	}

	Transform superheroEyes {
		get {
			return vals.superheroEyes;
		}
		set {
			vals.superheroEyes = value;
		}
	}

	Transform superheroLaser {
		get {
			return vals.superheroLaser;
		}
		set {
			vals.superheroLaser = value;
		}
	}

	Transform archerArm {
		get {
			return vals.archerArm;
		}
		set {
			vals.archerArm = value;
		}
	}

	Transform archerArmO1 {
		get {
			return vals.archerArmO1;
		}
		set {
			vals.archerArmO1 = value;
		}
	}

	Transform archerArmO2 {
		get {
			return vals.archerArmO2;
		}
		set {
			vals.archerArmO2 = value;
		}
	}

	Transform archerArrow {
		get {
			return vals.archerArrow;
		}
		set {
			vals.archerArrow = value;
		}
	}

	public Vector3 center {
		get {
			// Center of the collider's world bounds, used for tile lookups instead of the pivot.
			return collider.bounds.center;
		}
	}

	public Vector3 Center()
	{
		return center;
	}

	public bool isRanged {
		get {
			// Ranged types skip the melee leash in the attack state and are judged only by the
			// dismantle-only flag in CanAttack.
			return (type == Type.Ranbow ||
			        type == Type.Superhero ||
			        type == Type.Archer);
		}
	}

	public State state {
		get {
			return stateInternal;
		}
		set {
			// Once in die, dead or tumble, only dead can be assigned; any other value is silently
			// ignored.
			if (value == State.dead ||
			    !(state == State.die ||
			  	state == State.dead ||
			  	state == State.tumble)) {
				State oldState = state;
				stateInternal = value;

				// Stuff that happens once when you enter a new state.
				if (oldState != value) {
					if (value == State.attack) {
						// A Superhero entering attack from anywhere but attackStart is redirected
						// there first; attackStart later sets attack again with attackStart as the
						// old state, which reaches the normal branch.
						if (type == Type.Superhero && oldState != State.attackStart)
						{
							state = State.attackStart;
						}
						else if (type == Type.Archer) {
							// Archers swap the two idle arm meshes for the aiming arm; leaving
							// attack swaps them back.
							archerArmO1.localScale = Vector3.zero;
							archerArmO2.localScale = Vector3.zero;
							archerArm.localScale = Vector3.one;
						}
						else
						{
							int attackAnimationInt = attack;
							
							// Use the ceiling attack animation for a ninja on the ceiling.
							if (type == Type.Ninja && onCeiling)
							{
								// A ceiling ninja uses the index returned for the ceiling attack
								// clip, so the timer reset below hits that clip.
								attackAnimationInt = Jive.PlayAnimation(anims, ceilingattack);
							}
							
							anims[attackAnimationInt].time = 0;
							// Restarts the cooldown that TickDelay runs down in the attack step.
							atkDelayNow = atkDelay;
						}
					}
					else if (value == State.climb) {
						anims[climb].time = 0;
						anims[climb].enabled = true;
						// A new directive queued here is resolved only after the climb ends,
						// because the newDirective task waits out climbing and jumping states.
						NewDirective ();
					}
					else if (value == State.doorDelay) {
						// The door wait hides every child and the collider, zeroes motion and
						// reuses atkDelayNow as a one-second countdown; a carried goal is hidden
						// with it.
						atkDelayNow = doorDelay;
						rigidbody.velocity = Vector3.zero;
						foreach (Transform child in transform) {
							child.gameObject.SetActive(false);
						}
						collider.enabled = false;
						if (carriedGoal) {
							carriedGoal.EnterDoor ();
							Jive.Show (carriedGoal.transform, false);
						}
					}
					else if (value == State.doorExit) {
						// Teleports to the between point of the door paired with the one on the
						// current tile, and starts walking opposite that door's dir.
						Construct counterpart = Castle.GetConstruct(Castle.GetCoords(transform.position)).GetComponent<Door>().neighbor;
						Door newExit = counterpart.GetComponent<Door>();
						transform.position = newExit.between;
						rigidbody.velocity = new Vector3(speed * -newExit.dir, 0, 0);
						foreach (Transform child in transform) {
							child.gameObject.SetActive(true);
						}
						collider.enabled = true;
						if (carriedGoal) {
							Jive.Show (carriedGoal.transform, true);
						}
						NewDirective ();
					}
					else if (value == State.treadmill) {
						rigidbody.velocity = Vector3.zero;
						// Treadmill characters stop and float; their step only updates facing.
						rigidbody.useGravity = false;
						if (type == Type.Ninja) {
							Coords coords = Castle.GetCoords(center);
							FlipForFloor(coords);
						}
					}
					else if (value == State.tumble) {
						// Unlocks Z rotation and sets a spin of ±2π rad/s; the center of mass is
						// lifted to the capsule center so the body spins around its middle.
						rigidbody.constraints &= ~RigidbodyConstraints.FreezeRotationZ;
						rigidbody.angularVelocity = new Vector3 (0, 0, Mathf.Sign (Random.value - 0.5f) * tumbleAngularVelocity);
						rigidbody.centerOfMass = new Vector3(0, GetComponent<CapsuleCollider>().center.y * transform.localScale.y, 0);
						rigidbody.velocity *= tumbleVelocityProportion;
						Vector3 pos = transform.position;
						// Moving 6 units off z = 0 makes canBeAttacked false for the rest of the
						// tumble.
						pos.z -= 6;
						transform.position = pos;
					}
					else if (value == State.ceilingJump) {
						rigidbody.useGravity = false;
						Coords coords = Castle.GetCoords(center);
						anims[jump].time = 0.0f;
						Tile tileAbove = Castle.GetTile(new Coords(coords.x, coords.y + 1));
						// Ceiling height is 0.8 above the current tile's wall center, or above the
						// wall center of the tile overhead when that tile is a gap or ladder top,
						// so the ninja climbs through it.
						ceilingTarget = Castle.GetWallCenter(coords).y + 0.8f;
						if (tileAbove == Tile.Gap || tileAbove == Tile.LadderTop) {
							ceilingTarget = Castle.GetWallCenter (new Coords (coords.x, coords.y + 1)).y + 0.8f;
						}
					}
					else if (value == State.ceilingFall) {
						rigidbody.useGravity = false;
						Coords coords = Castle.GetCoords(center);
						// Landing height is 0.7 above the floor center of the first tile at or
						// below the current one that is not a gap, ladder top or empty; it falls
						// back to the clamped current row.
						ceilingTarget = Castle.GetFloorCenter(new Coords(coords.x, Mathf.Max (0, coords.y))).y + 0.7f;
						for (int i = coords.y; i >= 0; i--) {
							Tile currentTile = Castle.GetTile (new Coords (coords.x, i));
							if (currentTile != Tile.Gap && currentTile != Tile.LadderTop && currentTile != Tile.Empty) {
								ceilingTarget = Castle.GetFloorCenter(new Coords(coords.x, Mathf.Max (0, i))).y + 0.7f;
								break;
							}
						}
						// On the bottom row while carrying, the target is set far below, so the
						// fall has no floor to end at.
						if (coords.y == 0 && carriedGoal) {
							ceilingTarget = -100;
						}
					}
					else if (value == State.die) {
						// Dying ninjas get a landing height like ceilingFall, used if they die on
						// the ceiling; here only gaps and ladder tops are skipped.
						if (type == Type.Ninja) {
							Coords coords = Castle.GetCoords(center);
							ceilingTarget = Castle.GetFloorCenter(new Coords(coords.x, Mathf.Max (0, coords.y))).y + 0.7f;
							for (int i = coords.y; i >= 0; i--) {
								Tile currentTile = Castle.GetTile (new Coords (coords.x, i));
								if (currentTile != Tile.Gap && currentTile != Tile.LadderTop) {
									ceilingTarget = Castle.GetFloorCenter(new Coords(coords.x, Mathf.Max (0, i))).y + 0.7f;
									break;
								}
							}
						}
					}
					else if (value == State.dead) {
						// Dead bodies get deadTime, 4 seconds, on atkDelayNow and leave the living
						// set; the dead step may still bring them back through a reviver.
						atkDelayNow = deadTime;
						spreader.mobile = false;
						chars.Remove (this);
					}
					else if (value == State.jump || value == State.jumpLadder) {
						if(type == Type.SexyKnight) {
							// SexyKnight picks the upward clip set for a ladder jump and the
							// normal set otherwise, before the jump clip is reset.
							SetJumpMode(value == State.jumpLadder ? true : false);
						}
						anims [jump].time = 0;
						anims [jump].weight = 1;
						
						if(value == State.jumpLadder) {
							NewDirective();
						}
					}
					else if (value == State.land) {
						// Landing clears jump hold, stops the body and disables gravity, since the
						// run state also moves without it.
						anims[jumpHold].weight = 0;
						anims[land].time = 0;
						anims[land].weight = 1;
						rigidbody.velocity = Vector3.zero;
						rigidbody.useGravity = false;
					}
					else if (value == State.photo) {
						anims[photo].time = 0;
					}
					else if (value == State.run) {
						rigidbody.useGravity = false;
						if (type == Type.SexyKnight) {
							// Each time a SexyKnight starts running, it draws a fresh wait of 4 to
							// 6 seconds before its next photo.
							atkDelayNow = Random.Range(sexyKnightMinPhotoDelay, sexyKnightMaxPhotoDelay);
						}
						else if (type == Type.Superhero) {
							Jive.PlayAnimation(anims, run);
						}
					}
					else if (value == State.floatDown) {
						// Floats move at walk speed straight down or up; floatUp borrows the jump
						// clip.
						rigidbody.velocity = new Vector3 (0, -speed, 0);
						Jive.PlayAnimation(anims, floatDown);
					}
					else if (value == State.floatUp) {
						rigidbody.velocity = new Vector3 (0, speed, 0);
						Jive.PlayAnimation(anims, jump);
					}
					else if (value == State.attackStart) {
						Jive.PlayAnimation(anims, attackStart);
						anims[attackStart].time = 0;
					}
					else if (value == State.revive) {
						Jive.PlayAnimation(anims, cpr);
					}
					else if (value == State.jet) {
						anims[jet].time = 0;
						Jive.PlayAnimation(anims, jet);
						NewDirective ();
					}
					else if (value == State.jetHold) {
						Jive.PlayAnimation(anims, jetHold);
						vals.marineFire1.SetActive(true);
						vals.marineFire2.SetActive(true);
						rigidbody.velocity = new Vector3 (0, climbSpeed, 0);
					}
					else if (value == State.jetFall) {
						rigidbody.useGravity = true;
						vals.marineFire1.SetActive(false);
						vals.marineFire2.SetActive(false);
					}
					else if (value == State.jetLand) {
						anims[jetLand].time = 0;
						Jive.PlayAnimation(anims, jetLand);
						rigidbody.velocity = Vector3.zero;
						rigidbody.useGravity = false;
					}
					else if (value == State.grenade) {
						anims[grenade].time = 0;
						Jive.PlayAnimation(anims, grenade);
					}

					// Stuff that happens even if not in a new state, if those states are entered.
					if (value == State.jumpHold || value == State.ladderFall ||
						value == State.trapDoorFall || value == State.tumble) {

						// Airborne states share the jump-hold pose and turn gravity on; this block
						// too sits inside the change check.
						anims[jump].weight = 0;
						anims[jumpHold].time = 0;
						anims[jumpHold].weight = 1;
						rigidbody.useGravity = true;
					}

					// Stuff that happens once when you exit a state.
					if (oldState == State.attack) {
						// Leaving attack undoes the aiming visuals: Ranbow and Superhero aim bones
						// reset to 180° Y, their ricochet or laser is hidden, archer arms swap
						// back, and AdventureMan's particle emission stops.
						if (type == Type.Ranbow) {
							ranbowArm.eulerAngles = new Vector3 (0, 180, 0);
							ricochetRenderer.enabled = false;
						}
						else if (type == Type.Superhero) {
							superheroHead.eulerAngles = new Vector3 (0, 180, 0);
							superheroLaser.renderer.enabled = false;
						}
						else if (type == Type.Archer) {
							archerArmO1.localScale = Vector3.one;
							archerArmO2.localScale = Vector3.one;
							archerArm.localScale = Vector3.zero;
						}
						else if (type == Type.AdventureMan && GetComponentInChildren<ParticleSystem>() != null) {
							GetComponentInChildren<ParticleSystem>().enableEmission = false;
						}
					}
					if (oldState == State.doorExit) {
						// After leaving a door, the character is snapped to its tile's floor
						// height and depth, keeping x, and the spreader's door mode is turned off.
						Vector3 nexitPos = transform.position;
						float x = nexitPos.x;
						Vector3 ncenter = Castle.GetFloorCenter(Castle.GetCoords(nexitPos));
						transform.position = new Vector3(x, ncenter.y, ncenter.z);

						spreader.EnableDoor(false);
					}
				}
			}
		}
	}

	// For revives.
	public void ExitMaiden() {
		// Goes back to previousState through the guarded setter, then re-enables the children and
		// the collider.
		state = previousState;
		foreach (Transform child in transform) {
			child.gameObject.SetActive(true);
		}
		collider.enabled = true;
	}

	//
	// Unity events.
	//

	void OnDestroy ()
	{
		// Keeps the static set free of destroyed objects.
		chars.Remove (this);
	}

	void Awake ()
	{
		// Joining the set here means every character counts from creation, while still in the
		// default wait state.
		chars.Add (this);

		// Setup events.
		Attackable a = GetComponent<Attackable> ();
		// Attackable reports hits and death back through these callbacks.
		a.onHit = OnHit;
		a.onDie = OnDie;
		
		// Setup parts.
		vals = GetComponent<CharacterVals> ();
		
		// Setup animation list.
		if(type == Type.LittleKnight || type == Type.LittleKnightShieldWood ||
			type == Type.LittleKnightShieldSteel || type == Type.LKMiner ||
			type == Type.LKMinerWood || type == Type.LKMinerSteel || type == Type.LKVac ||
			type == Type.LKVacWood || type == Type.LKVacSteel) {
			Transform helmet = transform.Find("LK_Master_jnt/LK_Com_jnt/master_head_jnt");
			// One of the first three helmet children, chosen at random, is shown; the others are
			// hidden unless they are miner or snorkel parts, which keep their scale.
			int whichHelmet = Random.Range(0, 3);
			int whichHelmetI = 0;
			foreach(Transform child in helmet) {
				if(whichHelmetI == whichHelmet) {
					child.localScale = new Vector3(1f, 1f, 1f);
				}
				else if(!child.name.Contains("Miner") && !child.name.Contains("Snorkel")) {
					child.localScale = Vector3.zero;
				}
				
				whichHelmetI++;
			}

			if(type == Type.LittleKnightShieldWood || 
			   type == Type.LittleKnightShieldSteel ||
			   type == Type.LKMinerWood ||
			   type == Type.LKMinerSteel ||
			   type == Type.LKVacWood ||
			   type == Type.LKVacSteel) {
				// Must run before type is collapsed below, since GetShield reads the variant to
				// choose wood or steel and which part the shield protects.
				GetShield();
			}
			
			type = Type.LittleKnight;
		}
		if(type == Type.SexyKnightGold) type = Type.SexyKnight;
		switch(type) {
		// Array length per base type; it must cover every state on the Animation component, which
		// the loop below copies in order.
		case Type.LittleKnight: anims = new AnimationState[10]; break;
		case Type.SexyKnight: anims = new AnimationState[12]; break;
		case Type.AdventureMan: anims = new AnimationState[11]; break;
		case Type.Ninja: anims = new AnimationState[14]; break;
		case Type.Ranbow: anims = new AnimationState[10]; break;
		case Type.Superhero: anims = new AnimationState[9]; break;
		case Type.Archer: anims = new AnimationState[10]; break;
		case Type.Lifeguard: anims = new AnimationState[10]; break;
		case Type.Marine: anims = new AnimationState[12]; break;
		default: anims = new AnimationState[10]; break;
		}
		int i = 0;
		// Each clip starts at zero weight; the state logic raises the ones it wants.
		this.animation.enabled = true;
		foreach (AnimationState ani in animation){
			anims[i] = ani;
			ani.weight = 0;
			i++;
		}

		// Setup some instance-based stuffs.
		speedNatural = speed;
		// Marines wait the entry delay before their first grenade can be considered.
		if (type == Type.Marine) {
			vals.marineMinThrowTime = marineMinThrowTimeEntry;
		}
	}

	// returns i of the animation found
	// animations have to have unique names
	int PlayAnimationNamed(string animationName) {
		// Gives full weight to the clip with this name and zero to all others, and returns its
		// index, or 0 when none matches.
		int ret = 0;
		int i = 0;
		foreach(AnimationState anim in animation) {
			if(anim.name == animationName) {
				anim.weight = 1;
				ret = i;
			}
			else anim.weight = 0;

			i++;
		}

		return ret;
	}

	public bool canBeAttacked {
		get{
			// Only characters on the z = 0 plane in a grounded, interactive state can be targeted.
			return (transform.position.z == 0 &&
			        (state == State.run ||
			 		state == State.grab ||
			 		state == State.attack ||
			        state == State.treadmill ||
			        state == State.grenade ||
			        state == State.grenadeEnd));
		}
	}

	void Update ()
	{
		
	}

	void FixedUpdate ()
	{
		// Locals shadow the component properties for the rest of the step.
		Transform transform = this.transform;
		Rigidbody rigidbody = this.rigidbody;
		
		// Check for fallen through a hole.
		if(transform.position.x < -killBoxX ||
		   transform.position.x > killBoxX ||
		   transform.position.y < -killBoxY ||
		   transform.position.y > killBoxY) {
			// A carried goal is dropped with gravity off before the character is removed.
			if(carriedGoal)
			{
				carriedGoal.Drop ();
				carriedGoal.rigidbody.useGravity = false;
				carriedGoal = null;
				print ("CHARACTER DROPPED ON KILLBOX TEST");
			}
			state = State.die;
			Destroy (gameObject);
			return;
		}
		
		// Check for tumble state.
		if (state == State.tumble) {
			// Tumblers keep only the jump-hold pose and die after 8 seconds; the early return
			// skips all other logic, including influences.
			Jive.QuickFadeExcept (anims[jumpHold], anims);
			totalTumbleTime += Time.deltaTime;
			if (totalTumbleTime > maxTumbleTime) {
				if (carriedGoal) {
					carriedGoal.Drop ();
					carriedGoal.rigidbody.useGravity = false;
					carriedGoal = null;
				}
				state = State.die;
				Destroy (gameObject);
			}
			return;
		}
		
		// Register with the character map.
		if (state != State.doorDelay &&
			state != State.die &&
			state != State.dead) {
			// Registered again every physics step unless hidden in a door, dying or dead.
			CharMap.Register (this);
		}
		
		// Process influences.
		TickInfluences ();
		
		// Prepare some locals.
		bool runStopper = false;
		bool isTrapKillVert = false;
		
		// Facts.
		Coords coords = Castle.GetCoords(center);
		// The default step is one tile forward; the task logic below replaces it with a tile delta
		// toward the target.
		Coords coordsFacing = new Coords((int)facing, 0);
		// Section is refreshed every step before anything compares sections.
		section = Castle.IsInBounds(coords) ? Castle.GetSection(coords) : 255;
		if(Castle.IsInBounds(coords) && Castle.IsInCastle(coords)) {
			// Task switch for transition, when we're on the grid.
			while(true) {
				// The loop resolves task changes within one step: branches that switch task
				// continue to re-evaluate, the others break. For example, traps with no attackable
				// trap becomes princess, continues, and the princess branch sets the move.
				if(task == Task.wait) {
					task = taskFromDirective;
					state = State.run;
				} else if(task == Task.princess) {
					// Go to princess.
					coordsFacing = Navigation.f.GetMove(coords);
					// The step comes from Navigation.f for this tile, and the target is the
					// position of the goal GetGoal returns.
					intendGoal = Goal.GetGoal(coords);
					target = intendGoal.transform.position;
				} else if(task == Task.traps) {
					// Find an attack target.
					Construct constr = ScanForAttack();
					// A found trap switches to kill, with AdventureMan set to its dismantle clip;
					// finding no trap sets the directive to princess.
					if(constr) {
						atk = constr.GetComponent<Attackable>();
						task = Task.kill;
						if(type == Type.AdventureMan) {
							SetAttackMode(true);
						}
					}
					else {
						directive = Directive.princess;
						task = Task.princess;
						continue;
					}
				} else if(task == Task.door) {
					// Go to door.
					coordsFacing = Navigation.r.GetMove(coords);
					// In vacation mode the target is the floor center of the vacation ladder
					// indexed by Navigation.r's goal, plus an offset; otherwise it is 3 units left
					// of the ladder (Game.down) or door floor center, with a forced left step when
					// standing on the door tile going up.
					if(Game.vacation) {
						target = Castle.GetFloorCenter(Castle.ladderCoordsVacation[Navigation.r.GetGoal(Castle.GetIndex(coords))]) + Castle.ladderVacationOffset;
					}
					else {
						target = Castle.GetFloorCenter(Game.down ? Castle.ladderCoords : Castle.doorCoords) - new Vector3(ladderOffset*6, 0, 0);
						if(coords == Castle.doorCoords && !Game.down) {
							coordsFacing = new Coords(-1, 0);
						}
					}
				} else if(task == Task.kill) {
					// Attack.
					if(atk && !atk.isDead) {
						// The attack plan runs only while the target is alive and on this row;
						// otherwise control falls through to the reset code below.
						if(Castle.GetCoords(atk.transform.position).y == coords.y) {
							Coords atkCoords = Castle.GetCoords(atk.transform.position);
							if (type == Type.Ranbow || type == Type.Superhero || type == Type.Archer) {
								// We're a ranged attacker; only move so far from the thing attacked.
								// Also, stay out of gaps.
								
								// Pick the best coordinate for moving close to a wall in a clear shot.
								int bestX = 0;
								// Searches the seven columns within 3 tiles of the target for the
								// nearest one that is walkable (any column for Superhero) and in
								// this section. At x = 5 attacking x = 10, column 7 wins if
								// usable. With none, bestX stays 0.
								int bestDist = 99999;
								for(int x = atkCoords.x - ranbowRangeTiles; x <= atkCoords.x + ranbowRangeTiles; x++) {
									int dist = Mathf.Abs(x - coords.x);
									Coords nc = new Coords(x, atkCoords.y);
									if(Castle.IsWalkable(nc) || type == Type.Superhero) {
										if(dist < bestDist) {
											if(Castle.GetSection(nc) != section) continue;
											bestX = x;
											bestDist = dist;
										}
									}
								}
								
								// Get going to that coordinate.
								Coords cd = new Coords(bestX, atkCoords.y);
								coordsFacing = cd - coords;
								Vector3 mcenter = Castle.GetFloorCenter(cd);
								target = mcenter;
								
								// Check the actual target position to modify some really close actions.
								if(coords.x == cd.x)
								{
									// Already in that column and within three wall widths of the
									// target: stay put by targeting the current position.
									if(Mathf.Abs(transform.position.x - Castle.GetFloorCenter(atkCoords).x) <= Castle.wallWidth * ranbowRangeTiles) {
										target = transform.position;
									}
								}
							} else {
								// We're a melee attacker; walk up to the thing attacked.
								// Also, stay out of gaps.
								Vector3 center = Castle.GetFloorCenter(atkCoords);
								// Candidate stands are 1.5 units either side of the target; a side
								// whose neighbor tile is not walkable is pushed 1000 units away so
								// it never wins. With center 10 and x = 7, left at 8.5 (1.5 away)
								// beats right at 11.5.
								float whichSideL = center.x - 1.5f - (Castle.IsWalkable(atkCoords + new Coords(-1, 0)) ? 0 : 1000);
								float whichSideR = center.x + 1.5f + (Castle.IsWalkable(atkCoords + new Coords(1, 0)) ? 0 : 1000);
								float x = transform.position.x;
								float whichSide = Mathf.Abs (whichSideL - x) < Mathf.Abs (whichSideR - x) ? -1 : 1;
								// If our own tile's neighbor on the chosen side is in another
								// section and the last steering vector was longer than 2 units,
								// the other side is used.
								if(Castle.GetSection(coords + new Coords((int)whichSide, 0)) != section && Mathf.Abs(toTarget.x) > 2f) {
									whichSide = -whichSide;
								}
								
								// Stop running at walls.
								Construct atkVal = atk.GetComponent<Construct>();
								// A blocking construct on our own tile is attacked in place.
								if(atkVal && atkVal.blocks && atkVal.GetOrigin() == coords) {
									target = transform.position;
									coordsFacing = Coords.zero;
								} else {
									// The target sits 1.95 units off the center on the chosen
									// side, and the step points at the neighboring tile on that
									// side.
									target = center + new Vector3(whichSide * trapStandoff * 1.5f, 0, 0);
									atkCoords.x += (int)whichSide;
									coordsFacing = atkCoords - coords;
								}
							}
							
							// Stop a ninja after jumping from a ceiling.
							if(type == Type.Ninja && atkTrap != null) {
								// A ninja attacking a ceiling trap climbs up first; for a floor
								// trap it drops from the ceiling unless it is standing over a gap.
								if(atkTrap.verticalPlacement == VerticalPlacement.ceiling) {
									if(!onCeiling) {
										state = State.ceilingJump;
									}
								}
								else if(atkTrap.verticalPlacement == VerticalPlacement.floor) {
									isTrapKillVert = true;
									Tile currentTile = Castle.GetTile(coords);
									if(onCeiling && currentTile != Tile.Gap) {
										state = State.ceilingFall;
									}
								}
							}
							break;
						}
					}
					// Target gone or off this row: aim bones and attack effects are reset before a
					// new task is picked.
					if (type == Type.Ranbow) {
						ranbowArm.eulerAngles = new Vector3 (0, 180, 0);
						ricochetRenderer.enabled = false;
					} else if (type == Type.Superhero) {
						superheroHead.eulerAngles = new Vector3 (0, 180, 0);
						superheroLaser.renderer.enabled = false;
					} else if (type == Type.Archer) {
						archerArm.eulerAngles = new Vector3 (0, 180, 0);
					}
					// A carrier returns to the door task; the others go back to their directive's
					// task, and the loop re-evaluates.
					if (carriedGoal) {
						task = Task.door;
						state = State.run;
						continue;
					}
					else {
						task = taskFromDirective;
						state = State.run;
						continue;
					}
				} else if(task == Task.siegeLadder) {
					break;
				} else if(task == Task.newDirective) {
					// The new directive is applied only outside ladder, jump, landing and
					// door-exit states; inside them the task stays newDirective and the default
					// forward step is kept.
					if(state != State.jumpLadder &&
					   state != State.jumpHold &&
					   state != State.land &&
					   state != State.doorExit &&
					   state != State.climb) {
						task = taskFromDirective;
						continue;
					}
				} else {
					// Look for a new directive.
					if(vals != null) {
						// Revive task: with no character to revive, fall back to princess;
						// otherwise head for that character.
						if(!vals.reviveChar) {
							task = Task.princess;
							continue;
						}
						target = vals.reviveChar.transform.position;
					}
					coordsFacing = Castle.GetCoords(target) - coords;
				}
				
				break;
			}
		} else if (task == Task.wait) {
			// Off the castle grid, waiting characters hold still.
			coordsFacing = Coords.zero;
			target = transform.position;
		} else if (task == Task.siegeLadder) {
			// Siege climbers get an effectively unbounded upward step, so the branches that wait
			// for a zero step do not fire.
			coordsFacing = new Coords(0, 99999);
		} else if (!FrontDoor.destroyed && state != State.attack) {
			// Until the front door is destroyed, outsiders head for a point 2.8 units left of the
			// door floor center, and switch to attacking the FrontDoor-tagged object once within
			// 1.3 units in x.
			float whichSide = trapStandoff;
			
			coordsFacing = Castle.doorCoords + new Coords(-1, 0) - coords;
			target = Castle.GetFloorCenter(Castle.doorCoords) - new Vector3(1.5f + whichSide, 0, 0);
			if(Mathf.Abs (target.x - transform.position.x) < whichSide) {
				atk = GameObject.FindGameObjectWithTag("FrontDoor").GetComponent<Attackable>();
				state = State.attack;
			}
			else state = State.run;
		} else if (FrontDoor.destroyed && state == State.attack) {
			state = State.run;
		} else {
			// Go back to the freedom rail.
			coordsFacing = new Coords(-(int)Mathf.Sign(transform.position.x) * Princess.xToMe, 0);
			// Otherwise step toward x = 0 by Princess.xToMe tiles and aim at the origin; one row
			// above the ladder the step is zeroed.
			target = Vector3.zero;

			if(coords == Castle.ladderCoords + new Coords(0, 1)) {
				coordsFacing = Coords.zero;
			}
		}
		// Turns the tile step into a direction; the cases below replace it with real offsets where
		// precise movement is needed.
		toTarget = coordsFacing.ToVector3 ();
		
		// Dynamic responses to goal intents.
		Coords targetCoords = Castle.GetCoords(target);
		if(state != State.treadmill) {
			// Beside a shielded princess on her row, within one tile, the character switches to
			// attacking the nearby scream machine if there is one.
			if(task == Task.princess && PrincessShield.activeForCoords(section, coords.y) && intendGoal.type == Goal.Type.princess && coords.y == targetCoords.y && (coords.x >= targetCoords.x - 1 && coords.x <= targetCoords.x + 1)) {
				Construct machine = Game.game.GetScreamMachineNear(section, coords.y);
				if(machine != null) {
					atk = machine.GetComponentInChildren<Attackable>();
					task = Task.kill;
				}
			} else if(coordsFacing == Coords.zero && targetCoords == coords) {
				// On the target's tile the exact offset is used, and runStopper lets the run step
				// stop within 0.02 units.
				toTarget = target - transform.position;
				runStopper = true;
			} else if(coordsFacing == Coords.zero && targetCoords != coords) {
				// Special case: if we're approaching a goal we want to stop by, we get a Tile.Basic there.
				Tile currentTile = Castle.GetTile(coords);
				// A door tile that is the princess's own scream machine origin is treated as plain
				// floor, so the character stops there instead of entering.
				if(intendGoal != null && intendGoal.type == Goal.Type.princess && currentTile == Tile.Door && coords == intendGoal.GetComponent<Princess>().screamMachine.GetOrigin()) {
					currentTile = Tile.Basic;
				}
				if (currentTile == Tile.Door) {
					// Ninja falls.
					if(type == Type.Ninja && onCeiling) {
						state = State.ceilingFall;
					}

					// Enter the door.
					Door door = Castle.GetConstruct(coords).GetComponent<Door>();
					Vector3 doorBetween = door.between;
					Vector3 apos = transform.position;
					Vector3 doorCenter = Castle.GetWallCenter(coords);
					float distToDoor = Mathf.Abs(doorCenter.x - apos.x);
					// Entry begins within 0.8 units of the door center on its start side, or once
					// already at the door's depth; the character is snapped to the between point
					// and walks toward enterThrough.
					if((distToDoor < 0.8f && door.IsOnStartSide(apos)) || apos.z == doorBetween.z) {
						apos = new Vector3(apos.x, doorBetween.y, doorBetween.z);
						transform.position = apos;
						spreader.EnableDoor(true);
						toTarget = door.enterThrough - apos;
						
						// Player is through, instruct player to exit.
						if (door.IsOnEndSide(transform.position)) {
							// Reaching the end side starts the hidden wait.
							state = State.doorDelay;
						}
					}
					else {
						// Not yet at the door: walk to its entry point first.
						toTarget = door.enterFrom - transform.position;
					}
				}
				else if (currentTile == Tile.Ladder && state != State.jumpLadder && state != State.jumpHold && state != State.climb && state != State.floatDown && state != State.floatUp && state != State.jet && state != State.jetHold && state != State.shock) {
					// A ceiling ninja drops before ladders; Superhero floats to the floor above,
					// and the others walk to the ladder side.
					if(type == Type.Ninja && onCeiling) {
						state = State.ceilingFall;
					}
					else {
						if(type == Type.Superhero) {
							state = State.toGap;
							// For Superhero, jumpSpeedVertical is reused as a target height in
							// world y; toGap, floatUp and floatDown compare against it.
							jumpSpeedVertical = Castle.GetFloorCenter(coords + new Coords(0, 1)).y;
						}
						else state = State.toLadder;
					}
				}
				else if ((currentTile == Tile.LadderTop || currentTile == Tile.Empty) &&
				         state != State.climb && state != State.jumpHold &&
				         state != State.floatDown && state != State.floatUp &&
				         state != State.jet && state != State.jetHold) {
					// Standing on a ladder top or empty tile: Superhero floats to the floor below,
					// the ninja uses ceilingFall, and the others fall.
					if(type == Type.Superhero) {
						state = State.toGap;
						jumpSpeedVertical = Castle.GetFloorCenter(coords + new Coords(0, -1)).y;
					}
					else if(type == Type.Ninja) {
						state = State.ceilingFall;
					}
					else state = State.ladderFall;
				} else {
					// Superhero floating shortcut.
					if(Castle.IsInBounds (coords) && Castle.IsInCastle (coords) && type == Type.Superhero) {
						if(task == Task.princess || task == Task.door) {
							if(state != State.floatDown && state != State.floatUp) {
								// With no level change from the tile itself, Superhero may float
								// through a gap toward the target's row, and with mustMove it
								// walks toward the middle if it cannot.
								SuperheroFloatShortcut(coords, targetCoords, true);
							}
						}
					}
				}
			}
			else if(Castle.IsInBounds (coords) && Castle.IsInCastle (coords) && type == Type.Superhero) {
				if(task == Task.princess || task == Task.door) {
					if(state != State.floatDown && state != State.floatUp) {
						SuperheroFloatShortcut(coords, targetCoords, false);
					}
				}
			}
			
			// Ninja AI.
			if(type == Type.Ninja) {
				// dir follows the steering sign; the side tile checked is one column in that
				// direction and one row up.
				int dir = (int)Mathf.Sign(toTarget.x);
				Tile currentTile = Castle.GetTile (coords);
				Tile currentTileSide = Castle.GetTile (new Coords (coords.x + dir, coords.y + 1));
				
				// Set up ceilings.
				if(!onCeiling) {
					if(Castle.IsInBounds (coords) &&
					   Castle.IsInCastle (coords) &&
					   Castle.GetCoords (target) != coords &&
					   Castle.GetCoords (target).y != coords.y &&
					   currentTile != Tile.Door &&
					   currentTile != Tile.Ladder &&
					   currentTile != Tile.LadderTop &&
					   Castle.IsWalkable (new Coords(coords.x, coords.y + 1)) &&
					   currentTileSide != Tile.Gap &&
					   state != State.jumpHold &&
					   state != State.jump &&
					   state != State.trapDoorFall) {
						// A ground ninja whose target is on another row jumps to the ceiling when
						// the tile above is walkable and the diagonal tile ahead is not a gap,
						// outside doors, ladders and jumps.
						state = State.ceilingJump;
					}
				}
				else {
					Tile oneAbove = Castle.GetTile(new Coords(coords.x, coords.y + 1));
					// A ceiling ninja drops at a gap overhead or ahead, or on reaching the target
					// tile unless it is attacking.
					if(oneAbove == Tile.Gap || currentTileSide == Tile.Gap || (Castle.GetCoords (target) == coords && task != Task.kill)) {
						state = State.ceilingFall;
					}
				}
			}
		}
		// Run!
		switch(state) {
		case State.wait:
			rigidbody.velocity = Vector3.zero;
			break;
		case State.run:
			// A live Freeze timer holds the character still; removal resets the timer to -1.
			if(infTimers[(int)Inf.Freeze] >= 0) {
				rigidbody.velocity = Vector3.zero;
				break;
			}
			// Keeps running unless it is both on the target tile and within 0.02 units of the
			// target; then the branches below pick grab, attack or revive.
			if(Mathf.Abs (toTarget.x) > 0.02f || !runStopper) {
				float sign = Mathf.Sign (toTarget.x);
				Jive.LinearAccelerate (transform, rigidbody, toTarget, speed, accel);
				Jive.Face (transform, sign);
				
				// Check for pit and jump.
				Coords pitCoords = new Coords(coords.x + (int)sign, coords.y);
				// A gap in the next tile starts a jump once within 2 units of that tile's wall
				// center; ceiling ninjas and Superhero never jump here.
				if(Castle.GetTile (pitCoords) == Tile.Gap) {
					// Check for if a "ceiling gap"
					if (type != Type.Ninja || !onCeiling) {
						if(Mathf.Abs (transform.position.x - Castle.GetWallCenter(pitCoords).x) < 2f && type != Type.Superhero) {
							state = State.jump;
						}
					}
				}
				
				// Check for trap, turn to it, and initiate killing.
				Construct constrA = Castle.GetConstruct (pitCoords);
				Construct constrB = Castle.GetConstruct(coords);
				// A blocking construct here or ahead becomes the kill target, preferring the one
				// on our own tile.
				if((constrA && constrA.blocks) || (constrB && constrB.blocks)) {
					// If both A and B are present, we prioritize B.
					if (constrB && constrB.blocks) constrA = constrB;
					atk = constrA.GetComponent<Attackable>();
					atkTrap = constrA.GetComponent<Construct>();
					task = Task.kill;
				}
				else if(type == Type.SexyKnight) {
					// Otherwise a SexyKnight counts down to its next photo stop.
					atkDelayNow -= Time.deltaTime;
					if(atkDelayNow < 0) {
						state = State.photo;
						atkDelayNow = Random.Range(sexyKnightMinPhotoDelay, sexyKnightMaxPhotoDelay);
					}
				}
				else if(type == Type.Marine && Castle.IsInCastle(coords) && !carriedGoal) {
					// Marines inside the castle without a goal may throw only after the minimum
					// delay, on a random draw, and when ScanForGrenadeTileX finds a walkable tile
					// ahead.
					vals.marineMinThrowTime -= Time.deltaTime;
					if(vals.marineMinThrowTime <= 0 && Random.value < marineThrowChancePerSec * Time.deltaTime &&
					   ScanForGrenadeTileX() != -1) {
						vals.marineMinThrowTime = marineMinThrowTimeBetween;
						state = State.grenade;
					}
				}
			}
			else if(task == Task.princess && !intendGoal.grabbed) {
				// In chapter 4 a real princess behind an active shield is not grabbed; the
				// character attacks her scream machine instead. Decoys are grabbed.
				if(Game.game.chapter4) {
					if(intendGoal.type == Goal.Type.decoy) {
						state = State.grab;
					}
					else if(!intendGoal.GetComponent<Princess>().screamMachine.princessShield.active) {
						state = State.grab;
					}
					else {
						// Get the thang and kill it. Else, get the thang.
						Construct machine = intendGoal.GetComponent<Princess>().screamMachine;
						if(machine != null) {
							atk = machine.GetComponentInChildren<Attackable>();
							task = Task.kill;
						}
					}
				}
				else {
					state = State.grab;
				}
			}
			else if(task == Task.kill) {
				state = State.attack;
			}
			else if(task == Task.revive) {
				Audio.Play(Audio.audioIns.lifeGuardCpr);
				state = State.revive;
			}
			break;
		case State.grab:
			// Cut the target if it's non-null.
			if(!intendGoal.grabbed) {
				// Only an ungrabbed goal is taken; either way the character goes back to running,
				// now with the door task if it took one.
				intendGoal.Grab (this);
				carriedGoal = intendGoal;
				task = Task.door;
			}
			state = State.run;
			break;
		case State.toGap:
			// Walks to the tile center, then once within 0.03 units floats up or down toward the
			// height stored in jumpSpeedVertical.
			toTarget = Castle.GetFloorCenter(coords) - transform.position;
			float toGapSign = Mathf.Sign(toTarget.x);
			Jive.LinearAccelerate (transform, rigidbody, toTarget, speed, accel);
			Jive.Face (transform, toGapSign);
			if(Mathf.Abs(toTarget.x) < 0.03f) {
				state = Mathf.Sign (jumpSpeedVertical - transform.position.y) < 0 ? State.floatDown : State.floatUp;
			}
			break;
		case State.toLadder:
			// Parks 0.5 units from the ladder center on whichever side the character is on, then
			// picks jet for Marines, a ladder jump for SexyKnight and ninja, and climbing for the
			// others.
			Vector3 ladderCenter = Castle.GetFloorCenter(coords);
			float ladderSide = Mathf.Sign (transform.position.x - ladderCenter.x);
			Vector3 position = ladderCenter + new Vector3(ladderSide * ladderOffset, 0, 0);
			toTarget = position - transform.position;
			float toTargetSign = Mathf.Sign (toTarget.x);
			Jive.LinearAccelerate (transform, rigidbody, toTarget, speed, accel);
			Jive.Face (transform, toTargetSign);
			if(Mathf.Abs(toTarget.x) < 0.03f) {
				if(type == Type.Marine) {
					state = State.jet;
				}
				else if(type == Type.SexyKnight || type == Type.Ninja) {
					state = State.jumpLadder;
				}
				else state = State.climb;
			}
			break;
		case State.climb:
			// Shock freezes the climber in place; otherwise it rises at climbSpeed with only the
			// climb clip weighted.
			if(!isShocked()) {
				rigidbody.velocity = new Vector3(0, climbSpeed, 0);
				Jive.QuickFadeExcept(anims[climb], anims);
				anims[climb].weight = 1;
				// At a ladder top, once above floor center minus 0.2, it hops up at 4 units per
				// second into jumpHold, landing back at that floor's height.
				if(Castle.GetTile(coords) == Tile.LadderTop && transform.position.y - Castle.GetFloorCenter(coords).y > ladderHopAt) {
					anims[climb].weight = 0;
					rigidbody.velocity = new Vector3(0, ladderHopSpeed, 0);
					state = State.jumpHold;
					jumpHoldStartY = Castle.GetFloorCenter(coords).y;
				}
			}
			else {
				rigidbody.velocity = new Vector3(0, 0, 0);
			}
			break;
		case State.ladderFall:
			Jive.QuickFadeExcept(anims[jumpHold], anims);
			// Lands only while falling, at or below the floor center, on a tile that is not a
			// ladder top or empty; otherwise it keeps falling to a lower row.
			if (rigidbody.velocity.y < 0 && transform.position.y <= Castle.GetFloorCenter (coords).y && Castle.GetTile (coords) != Tile.LadderTop && Castle.GetTile (coords) != Tile.Empty) {
				state = State.land;
			}
			
			// Update position.
			Vector3 fallPos = transform.position;
			if (coords.y < Castle.floors) {
				// While on a floor row, x is clamped to that storey's extremes, so a falling
				// character stays within the storey's horizontal span.
				fallPos.x = Mathf.Clamp (fallPos.x, Castle.GetStoreyLeftExtreme (coords.y), Castle.GetStoreyRightExtreme (coords.y));
				transform.position = fallPos;
			}
			break;
		case State.trapDoorFall:
			Jive.QuickFadeExcept(anims[jumpHold], anims);
			bool isWalkable = Castle.IsWalkable (coords);
			Construct contstr = Castle.GetConstruct (coords);
			TrapDoor door = null;
			if (contstr) {
				door = contstr.GetComponent<TrapDoor>();
				if (door) {
					// An open trap door makes its tile unlandable, and KeepOpen is called on every
					// step a character falls through it.
					isWalkable = isWalkable && !door.isOpen;
					door.KeepOpen ();
				}
			}
			if (rigidbody.velocity.y < 0 && transform.position.y <= Castle.GetFloorCenter (coords).y && isWalkable) {
				state = State.land;
			}
			break;
		case State.attack:
			if (atk == null) {
				state = State.run;
			}
			else {
				float attackRange = atk.transform.position.x - transform.position.x;
				// Melee attackers farther than 1.25 wall widths from the target go back to running
				// toward it.
				if (!isRanged && Mathf.Abs (attackRange) > Castle.wallWidth * 1.25f) {
					state = State.run;
				}
				else {
					Jive.Halt (rigidbody, accel);
					Jive.Face (transform, Mathf.Sign (attackRange));
					int attackAnimationInt = attack;
					
					// Use the ceiling attack animation for a ninja on the ceiling.
					if (type == Type.Ninja && onCeiling)
					{
						attackAnimationInt = Jive.PlayAnimation(anims, ceilingattack);
					}
					
					// TickDelay decides when a blow lands; archers fire an arrow, the others deal
					// damage directly, and attack sounds play only while the game is on.
					if (Jive.TickDelay (anims [attackAnimationInt], ref atkDelayNow, atkDelay)) {
						// check if can attack
						
						if(type == Type.Archer) {
							// The arrow is spawned at the arrow bone with the arm's rotation and
							// mirrored by facing.
							Transform arrow = Instantiate(Protos.arrow, archerArrow.position, archerArm.rotation) as Transform;
							Vector3 ascale = arrow.localScale; ascale.x *= Mathf.Sign (facing); arrow.localScale = ascale;
							arrow.GetComponent<Arrow>().Fire(atk, gameObject, facing);
						} else {
							atk.Hit(damage, gameObject);
						}
						if(type == Type.AdventureMan) {
							if(GetComponentInChildren<ParticleSystem>() != null) {
								// Particles run only while dismantling a trap that is still
								// standing.
								GetComponentInChildren<ParticleSystem>().enableEmission = !atk.isDead && adventureManIsAttackingTrap;
							}
						}
						else if(type == Type.Ranbow) {
							// The ricochet effect is moved just in front of the target's center
							// and its attack clip is restarted.
							ricochet.position = new Vector3(0, 0, -0.05f) + atk.center;
							AnimationState a = ricochet.animation["attack"];
							a.time = 0; a.enabled = true; a.weight = 1;
							ricochetRenderer.enabled = true;
						}
						
						// trigger attack sound
						if(Game.playing) {
							Audio.PlayCharacterAttack(type);
						}
					}
					if(type == Type.Ranbow || type == Type.Superhero || type == Type.Archer) {
						// Do bendy arm. Yikers.
						Transform armBone = null;
						switch(type) {
						case Type.Ranbow: armBone = ranbowArm; break;
						case Type.Superhero: armBone = superheroHead; break;
						case Type.Archer: armBone = archerArm; break;
						}
						// The aim bone angle is the vector angle to the target, mirrored by
						// facing: facing right toward a point up-right at 45° gives z = -45.
						Vector3 atkTargetVec = atk.center - armBone.position;
						float arot = -(facing == -1 ? 180 : 0);
						armBone.eulerAngles = new Vector3(0,180,-facing * (Mathf.Atan2 (atkTargetVec.y, atkTargetVec.x) * Mathf.Rad2Deg) + arot);
						
						if(type == Type.Superhero) {
							Transform laser = superheroLaser;
							// The laser sits halfway along the head-to-target vector, with its x
							// scale proportional to the distance.
							laser.transform.position = superheroEyes.position + atkTargetVec * 0.5f;
							Vector3 laserscale = laser.localScale; laser.localScale = new Vector3(atkTargetVec.magnitude * 3.44f, laserscale.y, laserscale.z);
							laser.eulerAngles = armBone.eulerAngles;
							superheroLaser.renderer.enabled = true;
						}
					}
				}
			}
			break;
		case State.jump:
			Jive.QuickFadeExcept(anims[jump], anims);
			Jive.Halt (rigidbody, accel);
			if (Jive.IsFinished (anims[jump])) {
				// After the jump windup finishes, the character launches forward and up; jumpHold
				// lands when it falls back to this row's floor height.
				rigidbody.velocity = new Vector3(facing * jumpSpeedLateral, jumpSpeedVertical, 0);
				state = State.jumpHold;
				jumpHoldStartY = Castle.GetFloorCenter (coords).y;
			}
			break;
		case State.jumpHold:
			Jive.QuickFadeExcept(anims[jumpHold], anims);
			// Landing needs downward speed, so the rising part of an arc never triggers it.
			if (rigidbody.velocity.y < 0 && transform.position.y <= jumpHoldStartY) {
				state = State.land;
			}
			break;
		case State.land:
			Jive.QuickFadeExcept(anims[land], anims);
			if (Jive.IsFinished (anims[land])) {
				anims[land].weight = 0;
				state = State.run;
			}
			break;
		case State.die:
			int animationToPlay = die;
			if (type == Type.Ninja)
			{
				if (onCeiling)
				{
					animationToPlay = ceilingdiefall;
					// A ceiling ninja falls at climbSpeed until its landing height, then plays the
					// ceiling death clip before becoming dead.
					if (transform.position.y <= ceilingTarget)
					{
						rigidbody.velocity = Vector3.zero;
						anims[ceilingdiefall].weight = 0;
						anims[ceilingdie].weight = 1;
						animationToPlay = ceilingdie;
						Jive.QuickFadeExcept(anims[animationToPlay], anims);
						if (Jive.IsFinished (anims[animationToPlay])) {
							state = State.dead;
						}
					}
					else
					{
						anims[ceilingdiefall].weight = 1;
						anims[ceilingdie].weight = 0;
						rigidbody.velocity = new Vector3(0, -climbSpeed, 0);
					}
				}
				else
				{
					Jive.QuickFadeExcept(anims[animationToPlay], anims);
					if (Jive.IsFinished (anims[animationToPlay])) {
						state = State.dead;
					}
				}
			}
			else
			{
				Jive.QuickFadeExcept(anims[animationToPlay], anims);
				if (Jive.IsFinished (anims[animationToPlay])) {
					state = State.dead;
				}
			}
			break;
		case State.dead:
			// While the countdown is within deadTime, the body looks for a reviver each step; a
			// hit loads 99999, so this check stops and the body stays until a dying reviver
			// reloads deadTime, after which counting and searching resume.
			if(atkDelayNow <= deadTime && Castle.IsInBounds (coords)) {
				Character save = ScanForLifeguard ();
				if(save) {
					save.Revive(this);
					atkDelayNow = 99999;
					chars.Add(this);
				}
				else chars.Remove(this);
			}
			// Once the countdown runs out the body is destroyed: 4 seconds after dying when no
			// reviver is found.
			atkDelayNow -= Time.deltaTime;
			if(atkDelayNow <= 0) {
				Destroy (gameObject);
			}
			break;
		case State.doorDelay:
			atkDelayNow -= Time.deltaTime;
			if(atkDelayNow <= 0) {
				state = State.doorExit;
			}
			break;
		case State.doorExit:
			// Walks opposite the current tile's door dir; once on its start side, a carried goal
			// is told it has exited and running resumes.
			Door oldExit = Castle.GetConstruct(coords).GetComponent<Door>();
			if(oldExit != null) {
				float oldDir = oldExit.dir;
				rigidbody.velocity = new Vector3(speed * -oldDir, 0, 0);
				Jive.Face (transform, -oldDir);
				if(oldExit.IsOnStartSide(transform.position)) {
					if(carriedGoal) {
						carriedGoal.ExitDoor();
					}
					state = State.run;
				}
			}
			else {
				state = State.run;
			}
			break;
		case State.ceilingJump:
			// The jump windup plays with the ninja held still; then it rises on the clip after
			// jump (jumpHold) until its center reaches the ceiling height.
			if (anims[jump].time < anims[jump].length) {
				rigidbody.velocity = Vector3.zero;
				anims[jump].weight = 1;
			}
			else {
				Jive.PlayAnimation(anims, jump + 1);
				rigidbody.velocity = new Vector3(0, climbSpeed, 0);
				if(center.y >= ceilingTarget) {
					onCeiling = true;
					rigidbody.velocity = Vector3.zero;
					FlipForCeiling(coords);
					state = State.run;
					anims[run].weight = 0;
					spreader.yOffsetEnable = false;
				}
			}
			break;
		case State.ceilingFall:
			Jive.PlayAnimation(anims, jumpHold);
			rigidbody.velocity = new Vector3(0, -climbSpeed, 0);
			// Descends at climbSpeed until the landing height set on entry, then flips upright
			// onto that floor.
			if(transform.position.y <= ceilingTarget) {
				Jive.PlayAnimation(anims, run);
				FlipForFloor(coords);
				onCeiling = false;
				rigidbody.velocity = Vector3.zero;
				state = State.run;
				spreader.yOffsetEnable = true;
			}
			break;
		case State.siegeLadder:
			anims [run].weight = 1;
			if (!ladder.movingIn) {
				// While the ladder is not moving in, the character climbs along its anchor's up
				// axis; vertical motion is dropped while it is still short of the ladder's x and
				// moving toward it.
				rigidbody.velocity = ladder.anchorObject.transform.up * speed;
				float siegeSpeed = rigidbody.velocity.x;
				if(transform.position.x < ladder.transform.position.x && siegeSpeed > 0 || transform.position.x > ladder.transform.position.x && siegeSpeed < 0) {
					rigidbody.velocity = new Vector3(rigidbody.velocity.x, 0, 0);
				}
			}
			// Above the target floor's center height, the climb ends with a new directive.
			if (transform.position.y > Castle.GetFloorCenter (new Coords (0, ladder.GetComponent<SiegeLadder>().targetFloor)).y) {
				rigidbody.velocity = new Vector3(rigidbody.velocity.x, 0, 0);
				state = State.run;
				NewDirective();
			}
			break;
		case State.treadmill:
			Jive.Face (transform, 1);
			break;
		case State.jumpLadder:
			Jive.QuickFadeExcept(anims[jump], anims);
			Jive.Halt (rigidbody, accel);
			if (Jive.IsFinished (anims[jump])) {
				// Ladder jumps go straight up at 11 and land on the floor center one row up.
				rigidbody.velocity = new Vector3(0, sexyKnightLadderJumpSpeed, 0);
				state = State.jumpHold;
				jumpHoldStartY = Castle.GetFloorCenter (coords + new Coords(0, 1)).y;
				Audio.PlayCharacterJump(type);
			}
			break;
		case State.photo:
			// The photo clip starts only once horizontal speed is under 0.001, and running resumes
			// when the clip finishes.
			Jive.Halt (rigidbody, accel);
			// Play photo animation if not enabled.
			if(Jive.IsZero(rigidbody.velocity.x, 0.001f) && !anims[photo].enabled) {
				Jive.PlayAnimation(anims, photo);
			}
			if (Jive.IsFinished (anims[photo])) {
				anims[photo].weight = 0;
				state = State.run;
			}
			break;
		case State.floatUp:
			Vector3 floatUpVel = rigidbody.velocity;
			floatUpVel.x = 0;
			floatUpVel.z = 0;
			rigidbody.velocity = floatUpVel;
			// Horizontal drift is cancelled each step; the float stops once past the target height
			// stored in jumpSpeedVertical.
			if(transform.position.y > jumpSpeedVertical) {
				rigidbody.velocity = Vector3.zero;
				state = State.run;
			}
			break;
		case State.floatDown:
			Vector3 floatDownVel = rigidbody.velocity;
			floatDownVel.x = 0;
			floatDownVel.z = 0;
			rigidbody.velocity = floatDownVel;
			if(transform.position.y < jumpSpeedVertical) {
				rigidbody.velocity = Vector3.zero;
				state = State.run;
			}
			break;
		case State.attackStart:
			Jive.Halt (rigidbody, accel);
			// Superhero windup; on completion the attack clip is played and attack entered, which
			// the setter now lets through.
			if (Jive.IsFinished (anims[attackStart])) {
				Jive.PlayAnimation(anims, attack);
				state = State.attack;
			}
			break;
		case State.revive:
			Jive.Halt (rigidbody, accel);
			// When the CPR clip ends, the stored character is revived and this one returns to the
			// princess task.
			if (Jive.IsFinished (anims[cpr])) {
				vals.reviveChar.Revive();
				vals.reviveChar = null;
				task = Task.princess;
				state = State.run;
			}
			break;
		case State.jet:
			Jive.Halt (rigidbody, accel);
			if (Jive.IsFinished (anims[jet])) {
				state = State.jetHold;
			}
			break;
		case State.jetHold:
			Jive.QuickFadeExcept(anims[jetHold], anims);
			// Jet flight ends on a ladder top tile once above its floor center; the character then
			// falls under gravity to that floor.
			if (transform.position.y > Castle.GetFloorCenter (coords).y && Castle.GetTile (coords) == Tile.LadderTop) {
				state = State.jetFall;
			}
			break;
		case State.jetFall:
			Jive.QuickFadeExcept(anims[jetHold], anims);
			if (transform.position.y <= Castle.GetFloorCenter (coords).y) {
				state = State.jetLand;
			}
			break;
		case State.jetLand:
			if (Jive.IsFinished (anims[jetLand])) {
				anims[jetLand].weight = 0;
				state = State.run;
			}
			break;
		case State.grenade:
			Jive.Halt(rigidbody, accel);
			// At the release time a target tile is chosen again, and the grenade is aimed 1.5
			// units to our side of that tile's center: a tile at 10 seen from x = 6 gives 8.5.
			if(anims[grenade].time >= marineGrenadeTime) {
				// Locate grenade target.
				Coords grenadeTile = new Coords(ScanForGrenadeTileX(), coords.y);
				float xShift = Castle.GetWallCenter(grenadeTile).x;
				xShift += Mathf.Sign(transform.position.x - xShift) * 1.5f;
				
				// Fire grenade.
				Transform trans = Instantiate(Protos.grenade, vals.marineGrenadeOrigin.position, Protos.grenade.rotation) as Transform;
				Vector3 gscale = trans.localScale; gscale.x *= facing; trans.localScale = gscale;
				Grenade thingz = trans.GetComponent<Grenade>();
				thingz.xTarg = xShift;
				thingz.coords = grenadeTile;
				if(Game.playing) {
					Audio.Play(Audio.audioIns.marineThrow);
				}
				state = State.grenadeEnd;
			}
			break;
		case State.grenadeEnd:
			Jive.Halt (rigidbody, accel);
			if(Jive.IsFinished (anims[grenade])) {
				state = State.run;
				anims [grenade].weight = 0;
			}
			break;
		}

		//
		// Set animation parameters.
		//
		
		// Derived from velocity.
		if(state != State.dead && state != State.die && state != State.climb
		   && state != State.siegeLadder && state != State.jumpLadder && state != State.ladderFall
		   && state != State.ceilingJump && state != State.ceilingFall
		   && state != State.trapDoorFall && state != State.tumble
		   && state != State.revive && state != State.jet && state != State.jetHold
		   && state != State.jetFall && state != State.jetLand && state != State.grenade
		   && type != Type.Superhero) {
			if(type != Type.SexyKnight) {
				// For all but SexyKnight, slot 3 (hit for most types, grenade or cpr for Marine
				// and Lifeguard) fades linearly over its length while enabled; halfway through it
				// has weight 0.5.
				anims[photo].weight = (anims[photo].enabled ? 1 - anims[photo].time / anims[photo].length : 0);
			}
			// The run clip's rate follows signed speed over natural speed, and its weight follows
			// speed over current speed; at speed 2 moving at 1 this gives run 0.5 and idle 0.5.
			anims[run].speed = rigidbody.velocity.x * facing / speedNatural;
			anims[run].weight = rigidbody.velocity.magnitude / speed;

			float reverseWeight = 1 - rigidbody.velocity.magnitude / speed;
			if(state == State.jump || state == State.jumpHold || state == State.land) {
				anims[run].weight = 0;
			}
			else if(state == State.attack) {
				anims[idle].weight = 0;
				anims[attack].weight = reverseWeight;
				// Ninjas use whole-clip attack or ceiling attack playback instead of blending.
				if(type == Type.Ninja) {
					anims[attack].weight = 0;
					if(onCeiling) {
						Jive.PlayAnimation (anims, ceilingattack);
					}
					else {
						Jive.PlayAnimation (anims, attack);
					}
				}
			}
			else if(state == State.photo) {
				anims[idle].weight = 0;
			}
			else if(state == State.treadmill) {
				Jive.QuickFadeExcept (anims[run], anims);
				// On a treadmill the run clip plays at full weight and normal rate even though the
				// body is still.
				anims[run].speed = 1;
				anims[run].weight = 1;
			}
			else {
				anims[idle].weight = reverseWeight;
				anims[attack].weight = 0;

				// Copypasted from the run animation switch, for the ninja. Less SwitchCopasing.
				if(type == Type.Ninja) {
					if(onCeiling) {
						Jive.PlayAnimation (anims, ceilingcrawl);
					}
					else if(state != State.jumpLadder) {
						Jive.PlayAnimation (anims, run);
					}
				}
			}
		}

		Jive.EnableOnWeight (anims);
	}

	//
	// Public-interface stuff.
	//
	private Task taskFromDirective {
		get {
			return directive == Directive.traps ? Task.traps : Task.princess;
		}
	}

	public void NewDirective() {
		// Carriers keep their door task; the others roll traps against trapAgroChance and leave
		// the task as newDirective for the loop to resolve.
		if(!carriedGoal) {
			directive = Random.value < trapAgroChance ? Directive.traps : Directive.princess;
			task = Task.newDirective;
		}
	}

	public void Go() {
		state = State.run;
		NewDirective ();
	}

	public void Wait() {
		task = Task.wait;
		state = State.wait;
	}

	public void PrincessSnatched() {
		task = Task.princess;
	}

	public void DecoyPrincessExploded() {
		// Clears the goal without calling Drop, unlike DropCarriedGoal.
		task = Task.princess;
		carriedGoal = null;
	}

	public bool DropCarriedGoal() {
		// Returns whether a goal was held; the holder goes back to seeking the princess.
		if(carriedGoal != null) {
			carriedGoal.Drop ();
			carriedGoal = null;
			task = Task.princess;
			return true;
		}
		return false;
	}

	public void TrapDoorFall() {
		// Superheroes ignore trap doors.
		if(type != Type.Superhero) {
			state = State.trapDoorFall;
		}
	}

	public bool Tumble(Vector3 vel, float damage) {
		// Damage that would kill triggers rewards and a tumble instead of the die state and
		// removes the character from the set; otherwise the character takes the damage and is
		// shoved. Returns whether it tumbled.
		Attackable a = GetComponent<Attackable>();

		// Get the thing done.
		if(a.WillDie (damage)) {
			a.Hit (0, gameObject);
			OnDie2();
			chars.Remove (this);
			rigidbody.velocity = vel * tumbleVelocityProportion;
			state = State.tumble;
			spreader.Disable ();
			return true;
		}
		else {
			a.Hit (damage, gameObject);
			Shove (vel * tumbleVelocityProportion);
			return false;
		}
	}

	void Shove(Vector3 vel) {
		// Only grounded states take the shove, and only horizontally.
		if (state == State.run ||
		    state == State.grab ||
		    state == State.toGap ||
		    state == State.toLadder ||
		    state == State.attack ||
		    state == State.land ||
		    state == State.photo ||
		    state == State.attackStart) {
			vel.y = 0;
			rigidbody.velocity = vel;
		}
	}

	/// <summary>
	/// Ignores the request while climbing, on a treadmill, throwing a grenade, or already fighting
	/// a Minion; otherwise drops any goal and targets the attacker, attacking at once unless it
	/// must run there first.
	/// </summary>
	public void ForceAttack(Attackable atker, bool mustRunToAttacker = false) {
		// If the condition for exclusion can't happen without the below condition, no need to ever check the above condition.
		if(
			state == State.climb ||
			state == State.treadmill ||
			state == State.grenade ||
			(task == Task.kill &&
			 atk &&
			 atk.GetComponent<Minion>()
		)) {
			return;
		}

		// Save the goal if it's being carried.
		if (carriedGoal) {
			carriedGoal.Drop ();
			carriedGoal = null;
		}
		// Do stuffs anyway!
		atk = atker;
		if (!mustRunToAttacker) {
			state = State.attack;
		}
		task = Task.kill;
		// AdventureMan switches back to its normal attack clip.
		if(type == Type.AdventureMan) {
			SetAttackMode(false);
		}
	}

	//
	// Mostly callbacks.
	//

	void OnHit (float damage, GameObject gameObject)
	{
		// Types other than SexyKnight, Ranbow, Superhero, Marine and Lifeguard stop ground motion
		// and restart the hit clip (ceiling hit for a ceiling ninja), which is skipped during a
		// ceiling jump.
		if(state != State.die && state != State.dead) {
			// Play hit animation.
			if(type != Type.SexyKnight && type != Type.Ranbow &&
			   type != Type.Superhero && type != Type.Marine &&
			   type != Type.Lifeguard) {
				if(state != State.jump && state != State.jumpHold){
					rigidbody.velocity = Vector3.zero;
				}
				int hitAnimationNumber = hit;
				bool omitHit = false;
				if(type == Type.Ninja) {
					if(onCeiling) {
						hitAnimationNumber = ceilinghit;
					}
					if(state == State.ceilingJump) {
						omitHit = true;
					}
				}
				if(!omitHit) {
					anims[hitAnimationNumber].time = 0;
					anims[hitAnimationNumber].enabled = true;
					anims[hitAnimationNumber].weight = 1;
				}
			}
			
			// Play sound effect, unless dragging a saw.
			if(!gameObject.name.ToLower ().Contains ("saw") && Game.playing) {
				// The gameObject here is the parameter, the hitting object, whose name is checked
				// for a saw.
				Audio.PlayCharacterHit(type);
			}
			
			// Flash white.
			GetComponent<Effects>().FlashWhite();
		}
	}

	void Revive() {
		// Brings a dead body back; the state is written to stateInternal because the state setter
		// refuses to leave dead.
		Audio.Play (Audio.audioIns.lifeGuardRevived);
		attackable.Revive ();
		stateInternal = State.run;
		anims[die].enabled = false;
		anims[die].weight = 0;
		gameObject.layer = Layers.enemy;
		GetComponent<Collider>().isTrigger = true;
		spreader.mobile = true;
	}

	void OnDie ()
	{
		// Death while airborne or climbing turns into a fatal tumble; the listed types stop in
		// place, and the rest keep their speed into the die clip.
		if(state == State.die || state == State.dead) {
			return;
		}
		else if(state == State.climb || state == State.ladderFall ||
		   state == State.trapDoorFall || state == State.jumpHold ||
		   state == State.ceilingJump || state == State.ceilingFall ||
		   state == State.jumpLadder || state == State.floatUp ||
		   state == State.floatDown || state == State.jetHold ||
		   state == State.jetFall) {
			Tumble (rigidbody.velocity, 9999999f);
			return;
		}
		else if(type == Type.SexyKnight || type == Type.Ranbow ||
		        type == Type.Superhero || type == Type.Lifeguard || type == Type.Marine) {
			rigidbody.velocity = Vector3.zero;
		}

		OnDie2 ();

		state = State.die;

		// Play die animation.
		{
			int dieAnim = die;
			if(type == Type.Ninja) {
				if(onCeiling) {
					dieAnim = ceilingdiefall;
				}
			}
			anims[dieAnim].time = 0;
			anims[dieAnim].enabled = true;
			anims[dieAnim].weight = 1;
		}

		// Disable collider.
		gameObject.layer = Layers.castleOnly;
		// The body moves to the castle-only layer; only ninjas become triggers.
		GetComponent<Collider>().isTrigger = type == Type.Ninja ? true : false;
	}

	void OnDie2() {
		// Play sound effect.
		Audio.PlayCharacterDie (type);

		// Money and powerups.
		float rnd = Random.value;
		// One random draw is tested against cumulative chances. With shekel 0.1, powerup 0.2 at
		// night 5 (0.2 − 0.1 = 0.1) and scream 0.05, a shekel drops below 0.1, a powerup below 0.2
		// and a scream below 0.25. Powerup chance reaches 0 at night 10.
		float powerupChanceWithBonus = Mathf.Clamp(powerupChance - powerupChance * (Game.night / 10f), 0, 1);
		if (rnd < doomShekelChance) {
			Pickup.Create (transform.position, PickupType.doomShekel);
		}
		else if (rnd < doomShekelChance + powerupChanceWithBonus) {
			Pickup.Create (transform.position, PickupType.powerup);
		}
		else if(rnd < doomShekelChance + powerupChanceWithBonus + screamPickupChance) {
			Pickup.Create (transform.position, PickupType.scream);
		}

		// Drop the carried goal, if any.
		if(carriedGoal) {
			carriedGoal.Drop ();
			carriedGoal = null;
		}

		// Cancel out revives.
		if(type == Type.Lifeguard && vals.reviveChar) {
			// A dying lifeguard reloads its patient's dead timer, so that body counts down and
			// searches again.
			vals.reviveChar.atkDelayNow = deadTime;
		}

		// Report deaths on a treadmill.
		if(state == State.treadmill) {
			// OnDie runs this before entering die, so the treadmill state is still visible here.
			Challenge.ReportTreadmill (true);
		}

		// Report the kill to the challenge, so the appropriate fancies can be awarded.
		Challenge.ReportKill (this);

		// Score
		Score.ReportKill();
	}

	void OnTriggerStay(Collider other) {
		Trap trap = other.GetComponent<Trap>();
		// Any attacked trap in contact hurts the character on every physics step of that contact.
		if(trap && trap.attacked) {
			GetComponent<Attackable>().Hit(trap.damage, trap.gameObject, trap.critChance);
		}
	}

	//
	// Influences.
	//
	private float[] infTimers = new float[] {-1, -1, -1, -1, -1, -1, -1};

	/// <summary>
	/// infTimers holds the seconds left for each Inf, or -1 when inactive. Precedence picks the
	/// highest index with time left: Fire and Freeze both active gives Freeze; none active gives
	/// Chill.
	/// </summary>
	private Inf highestPrecedenceActiveInfluence {
		get {
			for(int i = infCount - 1; i >= 0; i--) {
				if(infTimers[i] > 0) return (Inf)i;
			}
			return Inf.Chill;
		}
	}

	private bool activeInfluences {
		get{
			bool ret = false;
			foreach(float inf in infTimers) {
				ret = ret || inf > 0;
			}
			return ret;
		}
	}

	public bool HasInfluence(Inf inf) {
		return infTimers [(int)inf] > 0;
	}

	/// <summary>
	/// A duration of -1 takes the default from TrapMeta; reapplying an influence just resets its
	/// timer. None is ignored, as is Freeze on a climber.
	/// </summary>
	public void Influence(Inf inf, float duration = -1) {
		if (inf == Inf.None)
			return;

		// Check for an influence on a climbing man, which shouldn't be possible.
		if(inf == Inf.Freeze && state == State.climb) {
			return;
		}

		// Default duration.
		if (duration == -1)
			duration = TrapMeta.durations [(int)inf];

		// Hangle influence timer.
		infTimers [(int)inf] = duration;
		
		// Apply behaviors.
		float coef = Game.game.trapMeta.coefs[(int)inf];
		switch(inf) {
		case Inf.Chill:
			// Chill and Fire cancel each other.
			if(infTimers[1] > 0) {
				RemoveInfluence(Inf.Fire);
			}
			speed = speedNatural * coef;
			break;
		case Inf.Fire:
			if(infTimers[0] > 0) {
				RemoveInfluence(Inf.Chill);
			}
			// One fire effect per character, found by name and parented at the center.
			if(!transform.Find ("FireParticleSystem")) {
				Transform ipsys = Game.game.trapMeta.fireParticleSystemProto;
				Transform psys = Instantiate(ipsys) as Transform;
				psys.transform.position = center;
				psys.transform.parent = transform;
				psys.name = ipsys.name;
				Challenge.ReportFire();

				Audio.Play(Audio.audioIns.fire);
			}
			break;
		case Inf.Poison:
			Audio.Play(Audio.audioIns.poison);
			break;
		case Inf.Shock:
			// Shock applies only in shockable states and once per effect; it stops the character,
			// saves the state and enters shock, which is restored when the timer ends.
			if(isShockable) {
				if(!transform.Find ("Shock")) {
					Transform item = Instantiate(Protos.shock, center, Quaternion.identity) as Transform;
					item.parent = transform;
					item.gameObject.name = "Shock";
					
					rigidbody.velocity = Vector3.zero;
					// run + shock is slot 1, named shock above.
					Jive.PlayAnimation (anims, run + shock);
					previousState = state;
					state = State.shock;
					Audio.Play(Audio.audioIns.shock);
				}
			}
			break;
		case Inf.ShockMinion:
			if(isShockable) {
				if(!transform.Find ("ShockMinion")) {
					Transform item = Instantiate(Protos.shockMinion, center, Quaternion.identity) as Transform;
					item.parent = transform;
					item.gameObject.name = "ShockMinion";
					
					rigidbody.velocity = Vector3.zero;
					Jive.PlayAnimation(anims, run + shock);
					previousState = state;
					state = State.shock;
					Audio.Play(Audio.audioIns.shock);
				}
			}
			break;
		case Inf.Freeze:
			// Freeze takes hold only of runners: it stops them, pauses the whole Animation
			// component and spawns an ice block for the duration.
			if(state == State.run) {
				if(!transform.Find("IceBlock")) {
					Transform item = Instantiate(Protos.ice, center, Protos.ice.rotation) as Transform;
					rigidbody.velocity = Vector3.zero;
					animation.enabled = false;
					item.gameObject.name = "IceBlock";
					item.GetComponent<IceBlock>().Initialize(GetComponent<Effects>().renderers[0], duration);
					Audio.Play(Audio.audioIns.freeze);
				}
			}
			break;
		}

		// Apply color if high prec.
		if(highestPrecedenceActiveInfluence == inf) {
			// The tint changes only when the new influence is the highest-ranked active one.
			effects.SetBaseColor(Game.game.trapMeta.colors[(int)inf]);
		}
	}

	public void TickInfluences() {
		// Counts live timers down; Fire, Poison and Shock deal their coefficient as damage per
		// second while the character is not dying.
		for(int i = 0; i < infCount; i++) {
			float oldTimer = infTimers[i];
			if(oldTimer > 0) {
				infTimers[i] -= Time.deltaTime;

				Inf infType = (Inf)i;
				if(infType == Inf.Fire || infType == Inf.Poison || infType == Inf.Shock) {
					if(state != State.dead && state != State.die) {
						attackable.Hit(Game.game.trapMeta.coefs[i] * Time.deltaTime, gameObject, 0, false);
					}
				}
				
				if(infTimers[i] <= 0) {
					RemoveInfluence ((Inf)i);
				}
			}
		}
	}

	private bool isShocked() {
		// True while either shock variant has time left; climbing pauses while it holds.
		for(int i = 0; i < infCount; i++) {
			Inf inf = (Inf)i;
			if(inf == Inf.Shock || inf == Inf.ShockMinion) {
				if(infTimers[i] > 0) {
					return true;
				}
			}
		}
		return false;
	}

	private void RemoveInfluence(Inf inf) {
		// Resets the timer and undoes the effect; ending Chill or Freeze restores natural speed.
		infTimers[(int)inf] = -1;
		switch(inf) {
		case Inf.Chill:
			speed = speedNatural;
			break;
		case Inf.Fire:
			Transform item = transform.Find ("FireParticleSystem");
			if(item) {
				Destroy (item.gameObject);
			}
			break;
		case Inf.Shock:
			Transform item2 = transform.Find ("Shock");
			if(item2) {
				Destroy (item2.gameObject);
			}
			anims[run + shock].weight = 0;
			// Leaves shock through the state setter, so it has no effect once the character is
			// dying.
			state = previousState;
			break;
		case Inf.ShockMinion:
			Transform item3 = transform.Find ("ShockMinion");
			if(item3) {
				Destroy (item3.gameObject);
			}
			anims[run + shock].weight = 0;
			state = previousState;
			break;
		case Inf.Freeze:
			speed = speedNatural;
			animation.enabled = true;
			break;
		}

		// The tint falls back to the next highest active influence, or to the base color when none
		// remain.
		if(!activeInfluences)
			effects.ResetBaseColor();
		else effects.SetBaseColor(Game.game.trapMeta.colors[(int)highestPrecedenceActiveInfluence]);
	}

	//
	// Traps and attacking.
	//
	public bool isShockable {
		get {
			// States in which a shock can start.
			return state == State.run ||
			       state == State.toLadder ||
			       state == State.attack ||
			       state == State.climb ||
			       state == State.grenade ||
			       state == State.grenadeEnd ||
			       state == State.treadmill;
		}
	}

	//
	// Siege stuffs.
	//
	
	public void ClimbSiegeLadder(SiegeLadder ladderObject)
	{
		Transform objectTransform = ladderObject.transform;
		
		// Places the character at the anchor distance along the ladder's up axis, subtracting the
		// ladder's own z and lowering it by 0.34, facing toward x = 0.
		transform.position = objectTransform.position + objectTransform.up * ladderObject.anchor - new Vector3(0, 0, objectTransform.position.z) + new Vector3(0, climbLadderYOffset, 0);
		Jive.Face (transform, -Mathf.Sign(transform.position.x));
		
		ladder = ladderObject;
		task = Task.siegeLadder;
		state = State.siegeLadder;
	}
	
	public void ChangeToJumpHoldUp() {
		state = State.jumpHold;
		Coords coords = Castle.GetCoords(transform.position);
		// The landing height is the floor center two rows up.
		jumpHoldStartY = Castle.GetFloorCenter (coords + new Coords(0,2)).y;
	}
	
	public void ChangeToJumpHold() {
		// Also setting previousState means a shock that ends during the jump returns to jumpHold.
		previousState = State.jumpHold;
		state = State.jumpHold;
		Coords coords = Castle.GetCoords(transform.position);
		jumpHoldStartY = Castle.GetFloorCenter (coords).y;
	}

	//
	// Shield stuff
	//
	public void LoseShield(Shield shield) {
		// Only objects whose name contains "shield" swap the arm back.
		if(shield.name.Contains("shield")) {
			Transform newArm = transform.Find (shieldArmPath);
			newArm.localScale = Vector3.zero;
			
			Transform oldArm = transform.Find (emptyArmPath);
			oldArm.localScale = new Vector3(1, 1, 1);
		}
	}
	
	void GetShield() {
		// Clones the wood or steel shield template from the ShieldHolder-tagged object onto the
		// shield arm, with the template's local pose.
		bool wood = type == Type.LittleKnightShieldWood || type == Type.LKMinerWood ||
						type == Type.LKVacWood;
		
		Transform shieldHolder = GameObject.FindGameObjectWithTag ("ShieldHolder").transform;
		Transform shieldPosHolder = wood ? shieldHolder.Find ("wood_shield_jnt/wood_shield") : shieldHolder.Find ("steel_shield_jnt/steel_shield");
		Vector3 localPosition = shieldPosHolder.localPosition;
		Quaternion localRotation = shieldPosHolder.localRotation;
		
		Transform newArm = transform.Find (shieldArmPath);
		newArm.localScale = new Vector3 (1, 1, 1);
		
		Transform oldArm = transform.Find (emptyArmPath);
		oldArm.localScale = Vector3.zero;
		
		Transform shield = Instantiate (shieldPosHolder) as Transform;
		shield.parent = wood ? newArm.Find ("Arm_shield_jnt/R_hand_shield_jnt/wood_shield_jnt") : newArm.Find ("Arm_shield_jnt/R_hand_shield_jnt/steel_shield_jnt");
		shield.localPosition = localPosition;
		shield.localRotation = localRotation;
		shield.localScale = new Vector3 (1, 1, 1);
		// By variant, the shield guards the miner helmet, the snorkel, or the character's own
		// Attackable.
		shield.GetComponent<Shield> ().Hold (type == Type.LKMinerSteel || type == Type.LKMinerWood ? transform.
           			Find ("LK_Master_jnt/LK_Com_jnt/master_head_jnt/Helmet_Miner_DUMMY_jnt/Helmet").GetComponent<Attackable> () : 
			type == Type.LKVacWood || type == Type.LKVacSteel ? transform.
			Find ("LK_Master_jnt/LK_Com_jnt/master_head_jnt/Helmet_Snorkel_DUMMY_jnt/Snorkel").GetComponent<Attackable> () : 
		             GetComponent<Attackable> ());
	}
	
	public bool hasShield {
		get{
			return attackable.shield;
		}
	}

	//
	// Life guard stuff.
	//
	Character ScanForLifeguard(int dir = 0, int offset = 0, float distBest = 999999, Character charBest = null, bool lastRun = false) {
		// Two passes along this row within the floor and section: first in a random direction from
		// our tile, then the other way starting one tile over. Each pass stops at the first tile
		// holding an eligible character; the nearest from both passes is returned.
		if(!lastRun) dir = (int)Mathf.Sign (Random.value - 0.5f);
		
		Coords coords = Castle.GetCoords(center) + new Coords(offset, 0);
		bool seenTrap = false;
		while(!seenTrap && (coords.x >= Castle.GetFloorStart (coords.y) && coords.x <= Castle.GetFloorEnd (coords.y)) &&
		      Castle.GetSection (coords) == section) {
			CharMapICP<Attackable> atks = CharMap.GetGuards(coords);
			foreach(Attackable atk in atks) {
				Character enemyChar = atk.GetComponent<Character>();
				// Eligible means not carrying, not this character, not already reviving, in a
				// running, jumping, landing, treadmill or shock state, and reachable along a path
				// from here.
				if(!enemyChar.carriedGoal && enemyChar != this && !enemyChar.vals.reviveChar) {
					if(enemyChar.state == State.run || enemyChar.state == State.jump ||
					   enemyChar.state == State.jumpHold ||
					   enemyChar.state == State.land || enemyChar.state == State.treadmill || enemyChar.state == State.shock) {
						if(FindAttackPath (coords)) {
							float dist = Mathf.Abs (enemyChar.transform.position.x - center.x);
							if(dist < distBest) {
								charBest = enemyChar; distBest = dist;
							}
							seenTrap = true;
						}
					}
				}
			}
			
			coords.x += dir;
		}
		
		return lastRun ? charBest : ScanForLifeguard(-dir, -dir, distBest, charBest, true);
	}

	void Revive(Character character) {
		// Hands the body to this character, whose run step starts CPR on reaching it.
		task = Task.revive;
		vals.reviveChar = character;
	}

	public void RegisterLifeguard() {
		// Registers the Attackable rather than the character, under the same conditions as the
		// step's own registration.
		if(state != State.doorDelay && state != State.die && state != State.dead) {
			CharMap.Register (attackable);
		}
	}
	
	int ScanForGrenadeTileX(int dir = 0, int offset = 0, int tileX = -1, bool lastRun = false) {
		// Scans from one tile ahead in the facing direction to the floor or section edge; the
		// first walkable tile is taken, and each later one replaces it with even odds. Returns -1
		// if none is found.
		dir = (int)facing; offset = dir;
		
		Coords coords = Castle.GetCoords(center) + new Coords(offset, 0);
		while((coords.x >= Castle.GetFloorStart (coords.y) && coords.x <= Castle.GetFloorEnd (coords.y)) &&
		      Castle.GetSection (coords) == section) {
			if(Castle.IsWalkable (coords)) {
				if(tileX == -1 ||
					Random.value < 0.5f) tileX = coords.x;
			}
			
			coords.x += dir;
		}
		
		return tileX;
	}

	//
	// Trap scanning.
	//

	// Returns true if there are no gaps that we must jump over. Incorporates ranged attacking but not walls,
	// necessarily.
	bool FindAttackPath(Coords to) {
		// Walks from our tile toward the target; one gap is jumpable, but two in a row block
		// melee. Ranged types pass if the target lies within 3 tiles of the tile before the gaps:
		// with gaps at 4 and 5, going from 2 to 8 gives |8 − 3| = 5, so the path is blocked.
		Coords from = Castle.GetCoords (transform.position);
		int dir = (int)Mathf.Sign (to.x - from.x);
		bool lastGap = false;
		
		Coords coords = from;
		while(Mathf.Sign (to.x - coords.x) != -dir) {
			Tile currentTile = Castle.GetTile(coords);
			if(currentTile == Tile.Gap) {
				if (!lastGap) {
					lastGap = true;
				}
				else {
					return type == Type.Superhero || ((type == Type.Archer || type == Type.Ranbow) &&
					                                  Mathf.Abs (to.x - (coords.x - dir * 2)) <= ranbowRangeTiles);
				}
			}
			else {
				lastGap = false;
			}
			
			coords.x += dir;
		}
		
		return true;
	}
	
	Construct ScanForAttack(int dir = 0, int offset = 0, int distBest = 999999, Construct trapBest = null, bool lastRun = false) {
		// The same two-pass scan as ScanForLifeguard, for trap-layer constructs this type can
		// attack and reach; returns the nearest or null.
		if(!lastRun) dir = (int)Mathf.Sign (Random.value - 0.5f);
		
		Coords coords = Castle.GetCoords(center) + new Coords(offset, 0);
		bool seenTrap = false;
		while(!seenTrap && (coords.x >= Castle.GetFloorStart (coords.y) && coords.x <= Castle.GetFloorEnd (coords.y)) &&
		      Castle.GetSection (coords) == section) {
			Construct ctrct = Castle.GetConstruct (coords);
			if (ctrct && ctrct.gameObject.layer == Layers.trap &&
			    CanAttack (ctrct) &&
			    FindAttackPath (coords)) {
				int dist = Mathf.Abs (coords.x - Castle.GetCoords (center).x);
				if(dist < distBest) {
					trapBest = ctrct; distBest = dist;
				}
				seenTrap = true;
			}
			
			coords.x += dir;
		}
		
		return lastRun ? trapBest : ScanForAttack (-dir, -dir, distBest, trapBest, true);
	}

	bool AdventureManCanDismantle(Construct trap) {
		// Floor or wall traps with a walkable tile on either side.
		Coords coords = trap.GetOrigin();
		return (trap.verticalPlacement == VerticalPlacement.floor || trap.verticalPlacement == VerticalPlacement.wall) &&
			(Castle.IsWalkable (coords - new Coords(1, 0)) ||
			 Castle.IsWalkable (coords + new Coords(1, 0)));
	}

	bool AnyoneCanAttack(Construct trap) {
		// Melee needs the same access and a trap not marked dismantle-only.
		return AdventureManCanDismantle(trap) && !trap.GetComponent<Attackable>().dismantleOnly;
	}
	
	bool RanbowCanAttack(Construct trap) {
		return !trap.GetComponent<Attackable>().dismantleOnly;
	}
	
	bool CanAttack(Construct trap) {
		// AdventureMan is judged by access only, ranged types only by the dismantle-only flag, and
		// the others by both.
		if(type == Type.AdventureMan) {
			return AdventureManCanDismantle (trap);
		}
		if(isRanged) {
			return RanbowCanAttack (trap);
		}
		return AnyoneCanAttack (trap);
	}
	
	void SuperheroFloatShortcut(Coords coords, Coords targetCoords, bool mustMove) {
		// Floats up through a gap overhead toward a higher target, or down through the current gap
		// toward a lower one.
		Tile currentTile = Castle.GetTile(coords);
		Tile oneAbove = Castle.GetTile(coords + new Coords(0, 1));
		if(targetCoords.y > coords.y && oneAbove == Tile.Gap) {
			state = State.toGap;
			jumpSpeedVertical = Castle.GetFloorCenter(coords + new Coords(0, 1)).y;
		}
		else if(targetCoords.y < coords.y && currentTile == Tile.Gap) {
			state = State.toGap;
			jumpSpeedVertical = Castle.GetFloorCenter(coords - new Coords(0, 1)).y;
		}
		else if(mustMove) {
			// Try running to the middle door 'cause ma man's stuck.
			state = State.run;
			// Stuck: steer toward x = 0.
			toTarget = new Vector3(-transform.position.x, 0, 0);
			print ("superhero canna do it");
		}
	}

	bool adventureManIsAttackingTrap {
		get {
			// True when the attack slot currently holds the dismantle clip.
			return anims [attack].name == "dismantle";
		}
	}

	void SetAttackMode(bool toTrap) {
		// Swaps the attack and dismantle slots so the attack index plays the wanted clip; the
		// swapped-out clip is silenced.
		if(toTrap != adventureManIsAttackingTrap) {
			AnimationState dismantleAnimation = anims[attack];
			anims[attack] = anims[dismantle];
			anims[dismantle] = dismantleAnimation;
			anims[dismantle].weight = 0;
		}
	}
	
	bool sexyKnightIsJumpUp {
		get {
			return anims [jump].name == "jump_up";
		}
	}
	
	void SetJumpMode(bool toUp) {
		print (anims [jump].name + ", " +sexyKnightIsJumpUp);
		// When the current set is not the wanted one, judged by the jump slot's name, swaps jump,
		// jumpHold and land with their alternates.
		if(toUp != sexyKnightIsJumpUp) {
			AnimationState a = anims[jump];
			anims[jump] = anims[jumpAlt];
			anims[jumpAlt] = a;
			anims[jumpAlt].weight = 0;

			AnimationState b = anims[jumpHold];
			anims[jumpHold] = anims[jumpHoldAlt];
			anims[jumpHoldAlt] = b;
			anims[jumpHoldAlt].weight = 0;

			AnimationState c = anims[land];
			anims[land] = anims[landAlt];
			anims[landAlt] = c;
			anims[landAlt].weight = 0;
		}
	}
	
	void FlipForCeiling(Coords coords) {
		// Forces a negative y scale and moves the character to 0.96 above the wall center.
		float newFlipScaleY = transform.localScale.y < 0 ? transform.localScale.y : -transform.localScale.y;
		transform.localScale = new Vector3(transform.localScale.x, newFlipScaleY, transform.localScale.z);
		float offsetY = 0.96f;
		float ceilingYplayer = Castle.GetWallCenter (coords).y + offsetY;
		Vector3 newPos = new Vector3(transform.position.x, ceilingYplayer, transform.position.z);
		transform.position = newPos;
	}
	
	void FlipForFloor(Coords coords) {
		// Forces a positive y scale and snaps the character to the floor center.
		float newFlipScaleY = transform.localScale.y > 0 ? transform.localScale.y : -transform.localScale.y;
		transform.localScale = new Vector3(transform.localScale.x, newFlipScaleY, transform.localScale.z);
		float offsetY = 0f;
		float floorYent = Castle.GetFloorCenter (coords).y - offsetY;
		Vector3 newPos = new Vector3(transform.position.x, floorYent, transform.position.z);
		transform.position = newPos;
	}

	public static bool AnyCharacterInsideCastle() {
		// True if any character in the set stands on an in-castle tile.
		foreach (Character chara in chars) {
			Vector3 position = chara.transform.position;
			Coords coords = Castle.GetCoords(position);
			if (Castle.IsInBounds (coords) && Castle.IsInCastle (coords)) {
				return true;
			}
		}
		return false;
	}
}

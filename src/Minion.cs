/*
 * Drives a placeable minion unit through falling, idling, wandering, spotting targets and acting
 * on them, with variant behaviour selected by its Type. Assigning the state property runs one-time
 * entry actions, and FixedUpdate then runs the per-state behaviour each physics step and blends
 * animation weights from velocity. After landing, the minion's reachable span of tiles on its
 * floor is computed once, and that span bounds every later scan and walk. Static members handle
 * dragging a new minion, checking floor limits and dropping it, and they share one lifted instance
 * across all minions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Minion : MonoBehaviour, Center {
	/// <summary>
	/// Each value has entry actions in the state setter and per-step behaviour in FixedUpdate;
	/// walk1 to walk4, charge, chargeEnd and dizzy are reached only by massive minions, and toSing
	/// to singEnd only by medics.
	/// </summary>
	enum State {
		hold, fall, settle, alert, stand, walk, run, attack,
		walk1, walk2, walk3, walk4, charge, chargeEnd, dizzy,
		toSing, singStart, sing, singEnd
	};
	public enum Type {
		basic, bomb, massive, medic, fire, spark
	};
	
	/// <summary>
	/// Placement limits used by Tick: at most 3 non-spark minions on one floor, and at most 6
	/// objects tagged SparkMinion in the whole scene.
	/// </summary>
	const int maxMinionsPerFloor = 3;
	const int maxSparkMinions = 6;
	const float medicMinionHealRate = 15f;
	const float bombMinionRange = 5;
	const float bombMinionExplodeYOffset = 0.9312f;
	const float massiveMinionCooldownInit = 20f;

	const float margin = 0.4f;
	
	/// <summary>
	/// Counts down the remaining idle time while standing; the stand entry action sets it.
	/// </summary>
	float stateTimer = -1;
	public float speedRun = 1;
	public float speedWalk = 1;
	public float accel = 1;
	public float standTimeMin = 1;
	public float standTimeMax = 1;
	public float walkDistMin = 1;
	public float walkDistMax = 1;
	
	/// <summary>
	/// Attack interval handed to Jive.TickDelay; atkDelayNow holds the running countdown and is
	/// also reused as the dizzy timer.
	/// </summary>
	public float atkDelay = 99999;
	float atkDelayNow = 99999;
	public float damage = 1;
	public static float bombMinionFireChance, minionFireChance;
	
	/// <summary>
	/// scanX walks one tile per call between scanXstart and scanXend, which are the inclusive tile
	/// bounds of the reachable floor span set by InitializeScan.
	/// </summary>
	int scanX;
	int scanXdir;
	int scanXstart;
	int scanXend;

	Vector3 target = Vector3.zero;
	Vector3 toTarget = Vector3.zero;
	Attackable atk;
	Character atkChar;
	bool attacking = false;
	
	public float critChance = 0f;

	/// <summary>
	/// Slot indices into anims; different types keep different clips in the same slot, so hold and
	/// dizzy share 0, walk and walk1 share 2, attack and singStart share 5, and walk2 and sing
	/// share 8.
	/// </summary>
	const int hold = 0, dizzy = 0, run = 1, walk = 2, walk1 = 2, idle = 3, alert = 4,
		attack = 5, singStart = 5, settle = 6, fall = 7, walk2 = 8, sing = 8, walk3 = 9, singEnd = 9,
		walk4 = 10, chargeEnd = 11;
	
	/// <summary>
	/// Distances in world x: arrival tolerances for walking and running, and the range at which a
	/// running minion starts attacking.
	/// </summary>
	const float atTargetWalkMargin = 0.02f, atTargetRunMargin = 0.05f, attackMargin = 2.4f;
	
	public float loopSoundTimer = 0f;
	
	/// <summary>
	/// Static, so every massive minion's dizzy time reads the same value until ResetData restores
	/// the initial 20.
	/// </summary>
	public static float massiveMinionCooldown = massiveMinionCooldownInit;
	
	/// <summary>
	/// Clears the static fire chances and cooldown, which otherwise carry over between uses because
	/// they belong to the class.
	/// </summary>
	public static void ResetData() {
		bombMinionFireChance = 0f;
		minionFireChance = 0f;
		massiveMinionCooldown = massiveMinionCooldownInit;
	}
	
	public AudioClip alertClip, placeClip;
	int section;
	
	public Type type;
	State stateInternal;
	/// <summary>
	/// Entry actions run only when the value actually changes. Some branches assign state again, so
	/// one assignment can chain, for example walk to walk1, or run to charge.
	/// </summary>
	State state {
		get {
			return stateInternal;
		} set {
			if (state != value) {
				stateInternal = value;
				if (value == State.fall) {
					anims[fall].weight = 1;
					rigidbody.useGravity = true;
				} else if (value == State.settle) {
					// Roll for upgrade: with probability minionFireChance, a basic minion is
					// swapped for a fire minion clone that starts falling at the same position,
					// and this one is destroyed with an explosion effect.
					if (type == Type.basic && Random.value < minionFireChance) {
						GameObject newMinion = Instantiate(Protos.fireMinion.gameObject, transform.position, transform.rotation) as GameObject;
						newMinion.SetActive(true);
						Minion minion = newMinion.GetComponent<Minion>();
						minion.state = State.fall;
						Destroy(gameObject);
						Game.Explosion(center);
					} else if (type == Type.spark) {
						GameObject newMinion = TrapMeta.Instantiate(TrapType.SparkMinion);
						newMinion.transform.position = transform.position;
						newMinion.transform.rotation = transform.rotation;
						Destroy(gameObject);
						return;
					}
					anims[settle].weight = 1;
					rigidbody.useGravity = false;
					rigidbody.velocity = Vector3.zero;
					// Sets the scan span before the registrar starts reporting this minion to
					// CharMap on each physics step.
					InitializeScan();
					GetComponent<MinionMapRegistrar>().enabled = true;
				} else if (value == State.alert) {
					if (type == Type.massive) {
						anims[walk1].weight = 0;
						anims[sing].weight = 0;
						anims[walk3].weight = 0;
						anims[walk4].weight = 0;
					}
				} else if (value == State.stand) {
					if (type == Type.massive) {
						anims[dizzy].weight = 0;
					} else if (type == Type.medic) {
						anims[walk3].weight = 0;
					}
					anims[alert].weight = 0;
					anims[alert].time = 0;
					stateTimer = Random.Range(standTimeMin, standTimeMax);
				} else if (value == State.walk) {
					anims[alert].weight = 0;
					anims[alert].time = 0;
					Coords coords = Castle.GetCoords(center);
					// The walk distance has a random sign, for example -1.7 from x 3.0 gives a
					// target of 1.3, clamped to the floor extremes.
					float distToWalk = Random.Range(walkDistMin, walkDistMax) * Mathf.Sign(Random.value - 0.5f);
					float xTarget = Mathf.Clamp(transform.position.x + distToWalk,
						lExtremeAt(coords.y), rExtremeAt(coords.y));
					target = transform.position;
					target.x = xTarget;
					if (type == Type.massive)
						state = State.walk1;
				} else if (value == State.run) {
					anims[alert].weight = 0;
					ResetAttack();
					// A massive minion that finds a target skips running and charges instead; with
					// no target, FindTarget sets stand.
					if (type == Type.massive) {
						FindTarget();
						if (atk)
							state = State.charge;
					}
				} else if (value == State.attack) {
					if (type == Type.bomb)
						Audio.Play(Audio.audioIns.bombMinionExplode);
				} else if (value == State.walk1) {
					Jive.PlayAnimation(anims, walk1);
					anims[walk1].time = 0;
					anims[walk1].speed = 1f;
				} else if (value == State.walk2) {
					Jive.PlayAnimation(anims, sing);
					anims[sing].time = 0;
					anims[sing].speed = 1f;
				} else if (value == State.walk3) {
					Jive.PlayAnimation(anims, walk3);
					anims[walk3].time = 0;
					anims[walk3].speed = 1f;
				} else if (value == State.walk4) {
					Jive.PlayAnimation(anims, walk4);
					anims[walk4].time = 0;
					anims[walk4].speed = 1f;
				} else if (value == State.charge) {
					// Fixes the direction once; during the charge the minion keeps moving along
					// facing regardless of where the target goes.
					toTarget = atk.transform.position - transform.position;
					Jive.Face(transform, toTarget.x);
					loopSoundTimer = 0f;
				} else if (value == State.chargeEnd) {
					Jive.PlayAnimation(anims, chargeEnd);
					anims[chargeEnd].time = 0f;
					Audio.Play(Audio.audioIns.massiveMinionWall);
				} else if (value == State.dizzy) {
					// The dizzy countdown starts from the shared massive cooldown, and FixedUpdate
					// returns to stand when it drops below zero.
					atkDelayNow = massiveMinionCooldown;
					Jive.PlayAnimation(anims, dizzy);
				} else if (value == State.toSing) {
					anims[alert].weight = 0;
					Audio.Play(Audio.audioIns.minionHeal);
				} else if (value == State.singStart) {
					// Zeroes velocity so the medic stays on the tile it reached.
					Halt();
					Jive.PlayAnimation(anims, singStart);
					anims[singStart].time = 0;
				} else if (value == State.sing) {
					Jive.PlayAnimation(anims, sing);
					anims[sing].time = 0;
					Transform notes = transform.Find("Notes");
					notes.GetComponent<ParticleSystem>().enableEmission = true;
					// Note particles are rotated to match which way the medic faces.
					notes.eulerAngles = facing == 1 ? new Vector3(270, 180, 0) : new Vector3(270, 0, 0);
					Transform heart = transform.Find("Heart");
					Jive.Show(heart, true);
					heart.animation.Play();
					loopSoundTimer = 0f;
				} else if (value == State.singEnd) {
					Jive.PlayAnimation(anims, singEnd);
					anims[singEnd].time = 0;
					Transform notes = transform.Find("Notes");
					notes.GetComponent<ParticleSystem>().enableEmission = false;
					Transform heart = transform.Find("Heart");
					Jive.Show(heart, false);
					heart.animation.Stop();
				}
			}
		}
	}
	
	AnimationState[] anims;
	
	/// <summary>
	/// Wires hit and death callbacks. It then copies the Animation component's states into anims in
	/// their enumeration order, so the prefab's clip order must match the slot constants. The array
	/// has 8 slots, 12 for massive and 10 for medic.
	/// </summary>
	void Awake() {
		Attackable attackable = GetComponent<Attackable>();
		attackable.onHit = OnHit;
		attackable.onDie = OnDie;
		
		switch (type) {
		case Type.basic:	anims = new AnimationState[8];	break;
		case Type.bomb:		anims = new AnimationState[8];	break;
		case Type.massive:	anims = new AnimationState[12];	break;
		case Type.medic:	anims = new AnimationState[10];	break;
		case Type.fire:		anims = new AnimationState[8];	break;
		case Type.spark:	anims = new AnimationState[8];	break;
		}
		int i = 0;
		foreach (AnimationState anim in animation) {
			anims[i] = anim;
			i++;
		}
		Jive.PlayAnimation(anims, hold);
	}
	
	void FixedUpdate() {
		// The charge sound is replayed each time the previous play's clip length has elapsed.
		loopSoundTimer -= Time.deltaTime;
		if (state == State.charge && loopSoundTimer < 0f && state == State.charge) {
			Audio.Play(Audio.audioIns.massiveMinionCharge);
			loopSoundTimer = Audio.audioIns.massiveMinionCharge.length;
		}
		switch (state) {
		case State.hold:
			break;
		case State.fall:
			Jive.QuickFadeExcept(anims[fall], anims);
			Vector3 pos = transform.position;
			Coords coords = Castle.GetCoords(pos);
			Tile above = Castle.GetTile(coords);
			// Landing needs downward motion and a position at or below the floor center. A gap
			// only lets the minion keep falling if the floor below is in play. A spark minion also
			// keeps falling through a ladder top with an in-bounds, in-play floor beneath.
			if (rigidbody.velocity.y < 0) {
				if (transform.position.y <= Castle.GetFloorCenter(coords).y &&
					(above != Tile.Gap || !Castle.IsInPlay(coords.y-1)) &&
					(above != Tile.LadderTop ||
					!Castle.IsInBounds(new Coords(coords.x, coords.y-1)) ||
					!Castle.IsInPlay(coords.y-1) ||
					type != Type.spark)
				) {
					// The section is recorded before settling, because InitializeScan limits the
					// span to tiles of the same section.
					section = Castle.GetSection(coords);
					pos.y = Castle.GetFloorCenter(coords).y;
					transform.position = pos;
					state = State.settle;
				}
			}
			break;
		case State.settle:
			if (Jive.IsFinished(anims[settle]))
				state = State.stand;
			break;
		case State.alert:
			Jive.Halt(rigidbody, accel);
			anims[alert].weight = 1;
			Jive.QuickFadeExcept(anims[alert], anims);
			if (Jive.IsFinished(anims[alert]))
				FindTarget();
			break;
		case State.stand:
			Jive.Halt(rigidbody, accel);
			if (Jive.IsZero(rigidbody.velocity.x))
				Jive.QuickFadeExcept(anims[idle], anims);
			stateTimer -= Time.deltaTime;
			if (stateTimer <= 0)
				state = State.walk;
			ScanForAlert();
			break;
		case State.walk:
			Walk();
			break;
		case State.run:
			// Chasing continues only while the target lives, can be attacked and is on the same
			// floor; otherwise the minion rescans, which may drop it back to stand.
			if (atk && !atk.isDead && atkChar.canBeAttacked && Castle.GetCoords(atkChar.center).y == Castle.GetCoords(center).y) {
				toTarget = atk.transform.position - transform.position;
				Jive.Face(transform, toTarget.x);
				if (Mathf.Abs(toTarget.x) < attackMargin)
					Attack();
				else {
					Jive.LinearAccelerate(transform, rigidbody, toTarget, speedRun, accel);
					ResetAttack();
				}
			} else {
				ResetAttack();
				FindTarget();
			}
			break;
		case State.attack:
			break;
		// Massive wandering loops through walk1 (moving), walk2 (stopped), walk3 (moving) and
		// walk4 (stopped), each step ending when its clip finishes. Stopped steps still scan for
		// alerts, and reaching the walk target in Walk sets stand.
		case State.walk1:
			Walk();
			if (Jive.IsFinished(anims[walk1]))
				state = State.walk2;
			break;
		case State.walk2:
			Halt();
			ScanForAlert();
			if (Jive.IsFinished(anims[sing]))
				state = State.walk3;
			break;
		case State.walk3:
			Walk();
			if (Jive.IsFinished(anims[walk3]))
				state = State.walk4;
			break;
		case State.walk4:
			Halt();
			ScanForAlert();
			if (Jive.IsFinished(anims[walk4]))
				state = State.walk1;
			break;
		case State.charge:
			// The charge ends once the x position passes the floor extreme in the facing
			// direction.
			Jive.LinearAccelerate(transform, rigidbody, new Vector3(facing, 0, 0), speedRun, accel);
			Coords coordsCharge = Castle.GetCoords(transform.position);
			float x = transform.position.x;
			if ((x < lExtremeAt(coordsCharge.y) && facing == -1) ||
				(x > rExtremeAt(coordsCharge.y) && facing == 1)) {
				state = State.chargeEnd;
			}
			break;
		case State.chargeEnd:
			Halt();
			if (Jive.IsFinished(anims[chargeEnd]))
				state = State.dizzy;
			break;
		case State.dizzy:
			atkDelayNow -= Time.deltaTime;
			if (atkDelayNow < 0)
				state = State.stand;
			break;
		case State.toSing:
			// The medic runs to the wall center of its target's tile and starts singing within
			// 0.05 units of it.
			if (atk && !atk.isDead) {
				Coords c = Castle.GetCoords(atk.transform.position);
				Vector3 targetPos = Castle.GetWallCenter(c);
				toTarget = targetPos - transform.position;
				Jive.Face(transform, toTarget.x);
				if (Mathf.Abs(toTarget.x) < atTargetRunMargin)
					state = State.singStart;
				else
					Jive.LinearAccelerate(transform, rigidbody, toTarget, speedRun, accel);
			} else
				FindTarget();
			break;
		case State.singStart:
			if (Jive.IsFinished(anims[singStart]))
				state = State.sing;
			break;
		case State.sing:
			// Singing lasts while Heal finds anything nearby that is not at full health.
			if (!Heal())
				state = State.singEnd;
			break;
		case State.singEnd:
			if (Jive.IsFinished(anims[singEnd]))
				state = State.stand;
			break;
		}
		
		// Blends clips by speed: at 0.5 units per second with speedWalk 1, walk weight is 0.5 and
		// idle weight is 0.5. Ratios above 1 are not clamped.
		if (state == State.stand || state == State.walk) {
			float speedRatio = Mathf.Abs(rigidbody.velocity.x) / speedWalk;
			anims[walk1].speed = speedRatio;
			anims[walk1].weight = speedRatio;
			anims[idle].weight = 1 - speedRatio;
		} else if (state == State.run && !attacking) {
			float speedRatio = Mathf.Abs(rigidbody.velocity.x) / speedRun;
			anims[run].speed = speedRatio;
			anims[run].weight = speedRatio;
			anims[attack].weight = 1 - speedRatio;
		} else if (state == State.charge || state == State.toSing) {
			float speedRatio = Mathf.Abs(rigidbody.velocity.x) / speedRun;
			anims[run].speed = speedRatio;
			anims[run].weight = speedRatio;
			anims[idle].weight = 1 - speedRatio;
		}
		Jive.EnableOnWeight(anims);
	}
	
	/// <summary>
	/// Probes one tile per call, bouncing between the span ends, so the whole span is swept over
	/// several steps; a single-tile span keeps probing the same tile. A medic alerts on damaged
	/// allies, and the others alert on attackable characters.
	/// </summary>
	void ScanForAlert() {
		Coords coords = Castle.GetCoords(center);
		
		if (scanXstart != scanXend) {
			if (scanX == scanXstart) {
				scanXdir = 1;
			} else if (scanX == scanXend) {
				scanXdir = -1;
			}
			scanX += scanXdir;
		}
		
		Coords coordsScan = new Coords(scanX, coords.y);
		
		bool canAlert = false;
		if (type == Type.medic) {
			IEnumerator<Attackable> healablesInScanPos = GetHealables(coordsScan);
			if (healablesInScanPos.MoveNext()) {
				canAlert = true;
			}
		} else {
			if (!CharMap.IsEmptyCharacters(coordsScan)) {
				foreach (Character character in CharMap.GetCharacters(coordsScan)) {
					if (character.canBeAttacked) {
						canAlert = true;
						break;
					}
				}
			}
		}
		if (canAlert) {
			state = State.alert;
			Audio.Play(alertClip);
		}
	}
	
	/// <summary>
	/// The medic goes to sing at its target; others record the Character and run. With no target
	/// found, the minion stands.
	/// </summary>
	void FindTarget() {
		Attackable newTarget = ScanForTarget();
		if (newTarget) {
			atk = newTarget;
			if (type == Type.medic)
				state = State.toSing;
			else {
				atkChar = atk.GetComponent<Character>();
				state = State.run;
			}
		} else
			state = State.stand;
	}
	
	/// <summary>
	/// Scans in a random direction from its own tile, then recurses once the other way, starting
	/// one tile over and keeping the best distance. For example, from x 4 with dir +1, it checks 4,
	/// 5 and so on, then 3, 2 and so on. Each pass stops after the first tile that gives any better
	/// candidate.
	/// </summary>
	Attackable ScanForTarget(int dir = 0, int offset = 0, float distBest = 999999, Attackable atkBest = null, bool lastRun = false, bool excTarg = true) {
		if (!lastRun) dir = (int) Mathf.Sign(Random.value - 0.5f);
		
		Coords coords = Castle.GetCoords(center) + new Coords(offset, 0);
		Vector3 pos = transform.position;
		bool isFound = false;
		while (!isFound && coords.x >= scanXstart && coords.x <= scanXend) {
			if (type == Type.medic) {
				foreach (Minion minion in CharMap.GetMinions(coords)) {
					float dist = Mathf.Abs(minion.transform.position.x - pos.x);
					Attackable att = minion.GetComponent<Attackable>();
					if (minion != this && !att.isFullHealth && dist < distBest) {
						atkBest = att;
						distBest = dist;
						isFound = true;
					}
				}
				Construct c = Castle.GetConstruct(coords);
				if (c && c.gameObject.layer == Layers.trap) {
					Attackable att = c.GetComponent<Attackable>();
					if (!att.isFullHealth) {
						float dist = Mathf.Abs(Castle.GetWallCenter(coords).x - pos.x);
						if (dist < distBest) {
							atkBest = att;
							distBest = dist;
							isFound = true;
						}
					}
				}
			} else {
				foreach (Character character in CharMap.GetCharacters(coords)) {
					float dist = Mathf.Abs(character.transform.position.x - pos.x);
					Attackable att = character.GetComponent<Attackable>();
					if (character.canBeAttacked && dist < distBest) {
						if (!excTarg || !character.targetedBy) {
							atkBest = att;
							distBest = dist;
							isFound = true;
						}
					}
				}
			}
			coords.x += dir;
		}
		if (lastRun) {
			if (type == Type.medic)
				return atkBest;
			else {
				// If every candidate is already targeted by someone, the whole scan is repeated
				// with targeted characters allowed. The chosen character is then marked as
				// targeted by this minion.
				if (!atkBest && excTarg)
					return ScanForTarget(0, 0, 999999, null, false, false);
				else if (atkBest) {
					atkBest.GetComponent<Character>().targetedBy = this;
				}
				return atkBest;
			}
		}
		else return ScanForTarget(-dir, -dir, distBest, atkBest, true, excTarg);
	}
	
	/// <summary>
	/// Walk also ends via stand when within 0.02 units of the target, and it scans for alerts every
	/// step.
	/// </summary>
	void Walk() {
		toTarget = target - transform.position;
		if (Mathf.Abs(toTarget.x) > atTargetWalkMargin)
			Jive.LinearAccelerate(transform, rigidbody, toTarget, speedWalk, accel);
		else
			state = State.stand;
		Jive.Face(transform, toTarget.x);
		ScanForAlert();
	}
	
	void Halt() {
		rigidbody.velocity = Vector3.zero;
	}
	
	/// <summary>
	/// Animation and the forced counterattack start only on the first attack step; later steps keep
	/// fading other clips.
	/// </summary>
	void Attack() {
		Jive.Halt(rigidbody, accel);
		if (!attacking) {
			anims[attack].weight = 1;
			anims[attack].time = 0;
			atkChar.ForceAttack(GetComponent<Attackable>());
		}
		attacking = true;
		Jive.QuickFadeExcept(anims[attack], anims);
		if (type == Type.bomb) {
			// A bomb minion explodes once its attack clip finishes, then destroys itself and
			// disables its own updates.
			if (Jive.IsFinished(anims[attack])) {
				Explode();
				Destroy(gameObject);
				enabled = false;
			}
		} else {
			// Damage is dealt each time TickDelay reports that the attack delay elapsed.
			if (Jive.TickDelay(anims[attack], ref atkDelayNow, atkDelay)) {
				atk.Hit(damage, gameObject, critChance);
				Audio.PlayMinionAttack();
				if (type == Type.fire)
					atk.GetComponent<Character>().Influence(Character.Inf.Fire, -1);
				else if (type == Type.basic)
					Challenge.ReportLittleMinionAttack();
			}
		}
	}
	
	/// <summary>
	/// Called whenever the target leaves attack range, so the next attack restarts its clip and
	/// full delay.
	/// </summary>
	void ResetAttack() {
		attacking = false;
		anims[attack].time = 0;
		anims[attack].enabled = false;
		atkDelayNow = atkDelay;
	}
	
	void OnHit(float damage, GameObject hitter) {
		GetComponent<Effects>().FlashWhite();
	}

	void OnDie() {
		Game.Explosion(center);
		Destroy(gameObject);
		Audio.Play(type == Type.massive ? Audio.audioIns.massiveMinionDeath : Audio.audioIns.minionDeath);
	}
	
	public void Drop() {
		state = State.fall;
	}
	
	/// <summary>
	/// Extends left and right from the current tile until a gap, a different section or the floor
	/// end. For example, at x 4 with a gap at 1 and a new section at 7, the span is 2 to 6 and
	/// scanX starts at 4.
	/// </summary>
	void InitializeScan() {
		Coords coords = Castle.GetCoords(center);
		
		int i = coords.x;
		for (; i >= Castle.GetFloorStart(coords.y); i--) {
			Coords testCoords = new Coords(i, coords.y);
			if (Castle.GetTile(testCoords) == Tile.Gap || Castle.GetSection(testCoords) != section)
				break;
		}
		scanXstart = i = i + 1;
		i = coords.x;
		for (; i <= Castle.GetFloorEnd(coords.y); i++) {
			Coords testCoords = new Coords(i, coords.y);
			if (Castle.GetTile(testCoords) == Tile.Gap || Castle.GetSection(testCoords) != section)
				break;
		}
		scanXend = i = i - 1;
		
		scanX = (scanXstart + scanXend) / 2;
		
		// The direction is random, and it is flipped if it would point out of the span at once; a
		// single-tile span gets direction 0.
		scanXdir = (scanXstart == scanXend) ? 0 : (int) Mathf.Sign(Random.value - 0.5f);
		if ((scanX == scanXstart && scanXdir == -1) || (scanX == scanXend && scanXdir == 1))
			scanXdir = -scanXdir;
	}
	
	void OnTriggerEnter(Collider other) {
		TriggerInner(other);
	}
	
	/// <summary>
	/// While charging, each character touched is tumbled; a character that does not tumble is
	/// forced to attack this minion.
	/// </summary>
	void TriggerInner(Collider other) {
		if (state == State.charge) {
			Character character = other.GetComponent<Character>();
			if (character && !character.Tumble(rigidbody.velocity, damage))
				character.ForceAttack(GetComponent<Attackable>(), true);
		}
	}

	/// <summary>
	/// Walk limits reach 1.1 units past the centers of the end tiles: 1.5 outward minus the 0.4
	/// margin.
	/// </summary>
	float lExtremeAt(int y) {
		return Castle.GetFloorCenter(new Coords(scanXstart, y)).x + margin - 1.5f;
	}
	float rExtremeAt(int y) {
		return Castle.GetFloorCenter(new Coords(scanXend, y)).x - margin + 1.5f;
	}
	
	/* MISC */

	public Vector3 center {
		get {
			return collider.bounds.center;
		}
	}
	public Vector3 Center() { return center; }
	/// <summary>
	/// Gives +1 or -1 from the sign of the x scale, which Jive.Face presumably flips.
	/// </summary>
	public float facing {
		get {
			return Mathf.Sign(transform.localScale.x);
		}
	}
	
	/* PLACEMENT */
	
	static Minion lifted = null;
	/// <summary>
	/// Found on each enable; it shows the floor highlight and whether placement is allowed while
	/// dragging.
	/// </summary>
	static PlacementOverlay overlay;
	
	void OnEnable() {
		overlay = FindObjectOfType(typeof(PlacementOverlay)) as PlacementOverlay;
	}
	
	/// <summary>
	/// Stores the minion being dragged in shared static state; Tick does nothing until this is set.
	/// </summary>
	public static void Lift(Minion minion) {
		lifted = minion;
		Construct.placementResult = Construct.PlacementResult.none;
	}
	
	public static bool IsLifted(GameObject gameObject) {
		return lifted && gameObject == lifted.gameObject;
	}
	
	public static Coords minionPlacedAt;
	static bool canPlace = true;
	
	/// <summary>
	/// Each call while dragging moves the lifted minion under the touch, offset up and toward the
	/// camera, and recomputes canPlace. When the touch ends, it drops the minion if canPlace allows
	/// or destroys it. The drop uses the canPlace from the last drag frame, except where the
	/// deadzone or spark ladder checks clear it.
	/// </summary>
	public static void Tick() {
		if (lifted) {
			Vector3 pos = Touches.firstTouchPosition;
			bool drop = false;
			// Outside of play area
			bool cancelled = false;
			// Releasing into the bottom deadzone cancels silently, with no placement result
			// reported.
			if (pos.y < Control.deadzone) {
				canPlace = false;
				drop = true;
				cancelled = true;
			}
			Vector3 dragOffset = new Vector3(0, 1.5f, -10);
			drop = drop || !Touches.touching;
			if (drop) {
				Vector3 minionPos = Castle.ScreenToPlane(Camera.main, pos) + dragOffset;
				Coords minionCoords = Castle.GetCoords(minionPos);
				bool blockedBySparkLadder = false;
				if (Castle.GetTile(minionCoords) == Tile.LadderTop && lifted.type == Type.spark && !Castle.IsInPlay(minionCoords.y-1)) {
					canPlace = false;
					blockedBySparkLadder = true;
				}
				// A successful drop restores z to 0 and starts the fall from the current position.
				if (canPlace) {
					Vector3 origPos = lifted.transform.position;
					origPos.z = 0;
					lifted.transform.position = origPos;
					Audio.Play(lifted.placeClip);
					lifted.Drop();
					DragIcon.Bought();
					Challenge.ReportMinionPlace();
				} else {
					Destroy(lifted.gameObject);
					if (!cancelled) {
						Construct.placementResult = lifted.type == Type.spark
							? Construct.PlacementResult.sparkMinionMax
							: Construct.PlacementResult.minionMax;
						if (blockedBySparkLadder)
							Construct.placementResult = Construct.PlacementResult.sparkLadderTop;
						Tutorial.TrapPlaced();
					}
				}
				lifted = null;
				SelectedTrapIcon.Hide();
				overlay.Enable(false);
			} else {
				Vector3 minionPos = Castle.ScreenToPlane(Camera.main, pos) + dragOffset;
				Coords minionCoords = Castle.GetCoords(minionPos);
				// Out-of-play floors are pulled back into the playable range, which is computed
				// with DownAdjust in down mode.
				if (!Castle.IsInPlay(minionCoords.y)) {
					if (Game.down)
						minionCoords.y = Mathf.Clamp(minionCoords.y, Castle.DownAdjust(true, Game.floorsPlayable - 1), Castle.DownAdjust(true, 0));
					else
						minionCoords.y = Game.floorsPlayable - 1;
				}
				float floorWalkHeight = Castle.GetFloorCenter(minionCoords).y;
				float leftExtreme = Castle.GetStoreyLeftExtreme(minionCoords.y);
				float rightExtreme = Castle.GetStoreyRightExtreme(minionCoords.y) - 0.5f;
				if (minionPos.x < leftExtreme) {
					minionPos.x = leftExtreme;
					minionCoords = new Coords(Castle.GetFloorStart(minionCoords.y), minionCoords.y);
				} else if (minionPos.x > rightExtreme) {
					minionPos.x = rightExtreme;
					minionCoords = new Coords(Castle.GetFloorEnd(minionCoords.y), minionCoords.y);
				}
				// Vertical drag is limited to the floor's band, with no lower limit over a gap.
				minionPos.y = Mathf.Clamp(minionPos.y, Castle.GetTile(minionCoords) == Tile.Gap ? -999 : floorWalkHeight,
					-2 + floorWalkHeight + Castle.wallHeight - 1.438326f);
				minionPos.z = -10;
				// Moves down past gaps, and for spark minions past ladder tops with a playable
				// floor beneath, so the shown floor is the one it would land on.
				while (Castle.GetTile(minionCoords) == Tile.Gap ||
					(Castle.IsInBounds(new Coords(minionCoords.x, minionCoords.y-1))
					&& Castle.GetTile(minionCoords) == Tile.LadderTop
					&& lifted.type == Type.spark
					&& Castle.IsInPlay(minionCoords.y-1))) {
					minionCoords.y -= 1;
				}
				
				// If clamping changed the floor, the minion snaps to that floor's height and
				// within 1.425 of the nearest non-gap tile center. If every tile were a gap, the
				// fallback tile would be x 5.
				if (Game.down) {
					int yClamped = Mathf.Clamp(minionCoords.y, Castle.DownAdjust(true, Game.floorsPlayable-1), Castle.DownAdjust(true, 0));
					if (yClamped != minionCoords.y) {
						minionCoords.y = yClamped;
						minionPos.y = Castle.GetFloorCenter(minionCoords).y;
						float distX = 9999999;
						int closestX = 5;
						for (int _x = Castle.GetFloorStart(minionCoords.y); _x <= Castle.GetFloorEnd(minionCoords.y); _x++) {
							Coords _coords = new Coords(_x, minionCoords.y);
							float thisX = Mathf.Abs(Castle.GetFloorCenter(_coords).x - minionPos.x);
							if (Castle.GetTile(_coords) != Tile.Gap && thisX < distX) {
								distX = thisX;
								closestX = _x;
							}
						}
						float centerX = Castle.GetFloorCenter(new Coords(closestX, minionCoords.y)).x;
						minionPos.x = Mathf.Clamp(minionPos.x, centerX - 1.425f, centerX + 1.425f);
					} else {
						minionCoords.y = yClamped;
					}
				}
				
				// A spark limit counts the whole scene, while other types count minions already
				// registered on this floor.
				if (lifted.type == Type.spark) {
					canPlace = GameObject.FindGameObjectsWithTag("SparkMinion").Length < maxSparkMinions;
				} else {
					int minionsHere = 0;
					for (minionCoords.x = Castle.GetFloorStart(minionCoords.y); minionCoords.x <= Castle.GetFloorEnd(minionCoords.y); minionCoords.x++)
						foreach (Minion minion in CharMap.GetMinions(minionCoords))
							minionsHere++;
					canPlace = minionsHere < maxMinionsPerFloor;
				}
				
				overlay.Enable(true);
				overlay.canPlace = canPlace;
				overlay.SetFloor(minionCoords.y);
				
				minionPlacedAt = minionCoords;
				lifted.transform.position = minionPos;
			}
		}
	}
	
	/// <summary>
	/// Lazily yields, in order, every other damaged minion on the tile, then the tile's construct
	/// if it is a damaged trap.
	/// </summary>
	public IEnumerator<Attackable> GetHealables(Coords coords) {
		foreach (Minion minion in CharMap.GetMinions(coords)) {
			if (minion != this) {
				Attackable att = minion.GetComponent<Attackable>();
				if (!att.isFullHealth)
					yield return att;
			}
		}
		Construct trap = Castle.GetConstruct(coords);
		if (trap && trap.gameObject.layer == Layers.trap) {
			Attackable att = trap.GetComponent<Attackable>();
			if (!att.isFullHealth)
				yield return att;
		}
	}
	
	/// <summary>
	/// Heals everything damaged on this tile and its two neighbours at 15 per second, for example
	/// 0.3 per 0.02-second step. The first time a target is healed, it gets a Healing component and
	/// an effect attached to it. Returns false when nothing was healed.
	/// </summary>
	bool Heal() {
		bool singing = false;
		for (int i = -1; i <= 1; i++) {
			Coords healableCoords = Castle.GetCoords(center) + new Coords(i, 0);
			IEnumerator<Attackable> healables = GetHealables(healableCoords);
			while (healables.MoveNext()) {
				Attackable heal = healables.Current;
				Healing healing = heal.GetComponent<Healing>();
				if (!healing) {
					healing = heal.gameObject.AddComponent<Healing>();
					Transform fx = Instantiate(Protos.healing) as Transform;
					fx.name = Protos.healing.name;
					Vector3 pos;
					if (heal.gameObject.layer == Layers.trap)
						pos = heal.GetComponent<Construct>().center;
					else
						pos = heal.GetComponent<Minion>().center;
					pos.z = -3;
					fx.transform.position = pos;
					fx.transform.parent = heal.transform;
				}
				heal.Heal(medicMinionHealRate * Time.deltaTime);
				healing.Heal();
				singing = true;
			}
		}
		return singing;
	}
	
	/// <summary>
	/// Area damage uses the bomb range of 5 and may set fire based on bombMinionFireChance; the
	/// visual is raised by the fixed y offset.
	/// </summary>
	void Explode() {
		Game.ExplosionDamage(center, bombMinionRange, damage, gameObject,
			Random.value < bombMinionFireChance);
		Game.ExplosionBombMinion(center + new Vector3(0, bombMinionExplodeYOffset, 0));
		Audio.Play(Audio.audioIns.bombMinionExplode);
	}
}

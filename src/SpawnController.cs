/*
 * The controller runs enemy waves as a state machine inside FixedUpdate. Begin starts at firstWave
 * in the starting state, and the delay countdown then moves to spawning. While spawning, the
 * chosen rank's spawners are ticked. When time runs out or every spawner is done, no Characters
 * remain, and Game approves, NextWave moves to betweenWaves and later spawns again. Each wave
 * picks one rank at random. The static Spawn sends spawner requests through the controller from
 * the last Begin call, placing enemies at windows (via a siege ladder or drill), at the door, or
 * on ladders. The GetEdit accessors serve editing through clamped indexes.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class SpawnController : MonoBehaviour {

    private const float waveEndOffset = 5;
    private const float nerfedHealth = 29;
    private const float ladderVacationJumpSpeed = 14;

    /// <summary>
    /// Begin sets this field, and the static Spawn needs it.
    /// </summary>
    private static SpawnController spawnController;

	[SerializeField][HideInInspector] public List<Wave> waves = new List<Wave>();
	[SerializeField][HideInInspector] public int firstWave;
	private Wave wave; //The current wave and rank
	private Rank rank;
	private List<Spawner> spawners;

	public float delay = 0f;
	private List<Transform> windows = new List<Transform>();

	[SerializeField][HideInInspector] public float delayStart = 1;
	[SerializeField][HideInInspector] public float delayBetween = 1;
	private enum State {stopped, starting, spawning, betweenWaves};
	private State state = State.stopped;
	/// <summary>
	/// Begin sets this to firstWave-1 so that NextWave's increment lands on firstWave.
	/// </summary>
	private int waveInd = -1;
	public bool nerfEnemies;

    /// <summary>
    /// MemberwiseClone is shallow. Only the wave list is rebuilt with copied waves, while fields
    /// such as spawners, windows, wave and rank stay shared with the original.
    /// </summary>
    public SpawnController Copy()
    {
        SpawnController controller = MemberwiseClone() as SpawnController;
        controller.waves = new List<Wave>(waves);
        for(int i = 0; i < waves.Count; i++)
        {
            controller.waves[i] = waves[i].Copy();
        }

        return controller;
    }

	/// <summary>
	/// This returns true in every state other than starting.
	/// </summary>
	public bool TimeToSpawningLessThan(float t)
	{
		if(state != State.starting)
			return true;

		return delay <= t;
	}

	/// <summary>
	/// The value is the fraction of the wave elapsed, with the last 5 seconds excluded. For a 30 s
	/// wave with delay 20, (20-5)/30 = 0.5, which gives 0.5. Any exception, such as no current
	/// wave, gives 0.
	/// </summary>
	public float normalizedWaveTime { get { try { return 1 - Mathf.Clamp((delay - waveEndOffset) / wave.time, 0f, 1f); } catch(System.Exception e) { return 0; } } }


	public void Begin()
	{
        spawnController = this;
		waveInd = firstWave-1;
		NextWave();
		// Begin overrides the state and delay that NextWave set, so the first wave waits
		// delayStart instead.
		state = State.starting;
		delay = delayStart;
	}

	private void BeginSpawning()
	{
		Game.ReportWaveStarted();
		state = State.spawning;
		foreach(var spawner in spawners)
		{
			spawner.Begin();
		}
		delay = waves[waveInd].time;
	}

	public void NextWave()
	{
		waveInd++;
		wave = waves[waveInd];
		// Random.Range with int bounds excludes the max, so any rank can be picked.
		rank = wave.ranks[Random.Range(0, wave.ranks.Count)];
		spawners = rank.spawners;
		// Spawning resumes through BeginSpawning once delayBetween runs out.
		state = (state == State.stopped) ? State.spawning : State.betweenWaves;
		delay = delayBetween;
	}

	void FixedUpdate()
	{
		delay -= Time.deltaTime;

		if (state == State.starting)
		{
			if(delay <= 0)
			{
				BeginSpawning();
			}
		}
		else if (state == State.spawning)
		{
			bool finished = true;
			// Spawners are ticked only while time remains. Once delay hits 0, finished stays true
			// and only the end check runs.
			if(delay > 0)
			foreach(var spawner in spawners)
			{
				spawner.Tick();
				finished &= spawner.done;
			}

			if(delay <= 0 || finished)
			{
				// The wave ends only when no Characters are left and Game.ReportWaveComplete
				// agrees. Otherwise the check repeats every step.
				if(Character.Count == 0)
				{
					if(Game.ReportWaveComplete())
					{
						NextWave();
					}
				}
			}
		}
		else if (state == State.betweenWaves)
		{
			if(delay <= 0)
			{
				BeginSpawning();
			}
		}
	}

    public static void Spawn(Character.Type type, SpawnerLoc loc, int windowIndex)
    {
        spawnController.SpawnInternal(type, loc, windowIndex);
    }

	private void SpawnInternal(Character.Type type, SpawnerLoc loc, int windowIndex)
	{
		// SPAWN A CHARACTER OF TYPE TYPE IN WINDOW WINDOWINDEX	
		switch(loc)
		{
			case(SpawnerLoc.Window):
			{
				#region WindowAssignment
		
				// Windows are counted floor by floor, left before right, and windowIndex picks the
				// nth one. If floor 0 has both and floor 1 only a right window, index 2 is floor
				// 1's right window. A windowIndex that is not found spawns nothing.
				Construct window = null;
				bool left = false;
				int index = 0;

				for(int y = 0; y < Game.floorsPlayable; y++)
				{
					Construct lWindow = Castle.GetLeftWindow(Castle.DownAdjust(Game.down, y));
					if(lWindow)
					{
						if (index == windowIndex)
						{
							window = lWindow;
							left = true;
						}
						index++;
					}

					Construct rWindow = Castle.GetRightWindow(Castle.DownAdjust(Game.down, y));
					if(rWindow)
					{
						if (index == windowIndex)
						{
							window = rWindow;
						}
						index++;
					}
				}

				#endregion WindowAssignment
				if(window)
				{
					SiegeLadder ladder = null;
						
					// If the window hasn't been used, bring the ladder
					if(!windows.Contains(window.transform))
					{
						// Record window
						windows.Add(window.transform);
						// Only the first use of a window brings a drill (when Game.down) or a
						// ladder, and then a notification. Later uses reuse window.siegeLadder.
						if(Game.down)
						{
							Transform drillTransform = Instantiate(Protos.siegeDrill) as Transform;
							SiegeDrill sd = drillTransform.GetComponent<SiegeDrill>();
							sd.Initialize(window.GetOrigin(), left);
						}
						else
						{
							Transform ladderPrefab = Game.game.chapter4 ? Protos.siegeLadderWhite : Protos.siegeLadder;
							Transform newLadder = Instantiate(ladderPrefab) as Transform;
							ladder = newLadder.GetComponent<SiegeLadder>();
							ladder.rotateToFloor(window.GetOrigin().y, left);
							window.siegeLadder = ladder;
							// The window is moved 3 units along -z.
							window.transform.position += new Vector3(0, 0, -3);
						}

						HeroNotification.Notify(window);

					}
						// Otherwise, get the last spawned siege ladder
					else if(!Game.down)
					{
						ladder = window.siegeLadder;
					}

					// Now spawn from it
					Character.Type protoType = (CharProtos.GetProtoType(type).type);
					// The prototype's type is read before instantiating and written back
					// afterward, in every branch.
					Transform spawned = Instantiate(CharProtos.GetProto(type).transform) as Transform;
					Character ch = spawned.GetComponent<Character>();
					CharProtos.GetProtoType(type).type = protoType;

					if(Game.down)
					{
						Coords c = window.GetOrigin();
						// In down mode the ladder stays null. The enemy is placed on the window's
						// floor at x -3 or 13 and starts directly.
						spawned.position = Castle.GetFloorCenter(new Coords(left ? -3 : 13, c.y));
						ch.Go();
					}
					else
					{
						ch.ClimbSiegeLadder(ladder);
					}
				}
				break;
			}
			case(SpawnerLoc.Door):
			{
				Character.Type protoType = (CharProtos.GetProtoType(type).type);
				Transform spawned = Instantiate(CharProtos.GetProto(type).transform) as Transform;
				CharProtos.GetProtoType(type).type = protoType;

				// Door enemies appear at x -3, on floor Castle.floors in down mode and on floor 0
				// otherwise.
				spawned.position = Castle.GetFloorCenter(new Coords(-3, Game.down ? Castle.floors : 0));
				spawned.GetComponent<Character>().Go();

				if(nerfEnemies)
				{
					spawned.GetComponent<Attackable>().health = nerfedHealth;
					spawned.GetComponent<Attackable>().healthNow = nerfedHealth;
				}
				break;
			}
			default:
			{
				// Index 0 is used for LadderLeft and index 1 for any other location that reaches
				// this case.
				Coords coords = Castle.ladderCoordsVacation[(loc == SpawnerLoc.LadderLeft) ? 0 : 1];
				Character.Type protoType = (CharProtos.GetProtoType(type).type);
				Transform spawned = Instantiate(CharProtos.GetProto(type).transform) as Transform;
				CharProtos.GetProtoType(type).type = protoType;
				spawned.position = Castle.GetFloorCenter(coords) + Castle.ladderVacationOffset;
				Character ch = spawned.GetComponent<Character>();
				
				ch.NewDirective();
				
				if(
					(ch.type == Character.Type.Ninja)||
					(ch.type == Character.Type.SexyKnight)
				)
				{
					ch.rigidbody.velocity = new Vector3(0, ladderVacationJumpSpeed, 0);
					ch.ChangeToJumpHoldUp();
				}
				else if(ch.type == Character.Type.Superhero)
				{
					// Superheroes get the target floor's y in jumpSpeedVertical and float up to
					// it.
					ch.jumpSpeedVertical = Castle.GetFloorCenter(coords).y;
					ch.state = Character.State.floatUp;
				}
				else if(ch.type == Character.Type.Marine)
				{
					ch.state = Character.State.jetHold;
				}
				else
				{
					spawned.GetComponent<Character>().state = Character.State.climb;
				}
				
				break;
			}
		}
	}

	/// <summary>
	/// These are the selected wave, rank, spawner and enemy indexes that the GetEdit accessors use.
	/// </summary>
	[HideInInspector] public int waveEd, rankEd, spawnerEd, enemyEd;

	public Wave GetEditWave()
	{
		return waves[waveEd];
	}

	public Rank GetEditRank()
	{
		return GetEditWave().ranks[rankEd];
	}

	public Spawner GetEditSpawner()
	{
		return GetEditRank().spawners[spawnerEd];
	}

	public Enemy GetEditEnemy()
	{
		return GetEditSpawner().enemies[enemyEd];
	}

	public List<Wave> GetEditWaves()
	{
		// Each list accessor clamps its index into range. An empty list leaves the index at -1.
		waveEd = Mathf.Clamp(waveEd, 0, waves.Count - 1);
		return waves;
	}

	public List<Rank> GetEditRanks()
	{
		List<Rank> ranks = GetEditWave().ranks;
		rankEd = Mathf.Clamp(rankEd, 0, ranks.Count - 1);
		return ranks;
	}

	public List<Spawner> GetEditSpawners()
	{
		List<Spawner> spawners = GetEditRank().spawners;
		spawnerEd = Mathf.Clamp(spawnerEd, 0, spawners.Count - 1);
		return spawners;
	}

	public List<Enemy> GetEditEnemies()
	{
		List<Enemy> enemies = GetEditSpawner().enemies;
		enemyEd = Mathf.Clamp(enemyEd, 0, enemies.Count - 1);
		return enemies;
	}
}

/// <summary>
/// A wave holds a set of alternative ranks (one is chosen per play) and its spawn time in seconds.
/// </summary>
[System.Serializable]
public class Wave : Name
{
    [SerializeField]public List<Rank> ranks = new List<Rank>();
    [SerializeField]public string name = string.Empty;
    [SerializeField]public float time = 30;
    public string GetName() { return name; }

    /// <summary>
    /// The clone gets its own rank list of copied ranks and its name with " CPY" appended.
    /// </summary>
    public Wave Copy()
    {
        Wave wave = MemberwiseClone() as Wave;
        wave.ranks = new List<Rank>(ranks);
        wave.name = name + " CPY";
        for(int i = 0; i < ranks.Count; i++)
        {
            wave.ranks[i] = ranks[i].Copy();
        }

        return wave;
    }
}

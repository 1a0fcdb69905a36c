/*
 * Keeps the static catalog for 27 trap kinds and turns it into live prototype objects. The catalog
 * holds purchase and upgrade prices, scream costs, cooldowns, per-level upgrade effects and
 * display texts, alongside each trap's saved purchase flag and upgrade count. On Start the scene
 * instance fills descriptions, default purchases and lock tiers. Initialize then clones the
 * assigned trap and projectile assets into prototypes, and ApplyUpgrades replays every bought
 * upgrade onto those prototypes, onto the shared cost and cooldown arrays and onto Minion statics.
 * The static Instantiate overloads clone those upgraded prototypes, while Purchase and Upgrade
 * change the saved state, persist it, and Upgrade replays all upgrades again. Every per-trap table
 * is indexed by the numeric TrapType value, so row order must follow that enum.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


/// <summary>
/// Static members carry all catalog and saved state; the one MonoBehaviour instance supplies the
/// asset arrays and becomes the parent of the prototypes.
/// </summary>
public class TrapMeta : MonoBehaviour {

	/// <summary>
	/// Length of every per-trap array; TrapType values are used directly as indices 0..26, so
	/// adding a trap means growing every table below in the same order.
	/// </summary>
	public	const	int						countTraps = 27;
	/// <summary>
	/// Upgrade ceiling: each upgrades row has five entries, each costs row five upgrade prices
	/// after its purchase price, and each statistics row six texts, one per level 0..5.
	/// </summary>
	public	const	int						upgradeLevels = 5;

			const	bool					Fire_BombMinion = false;
	public	const	float					trapExplosionRange = 4f;
	public	const	float					trapExplosionDamage = 100f;
	
	//Traps
			static string[]					descr				= new string[countTraps];
			/// <summary>
			/// Tier each trap needs before it can be bought; entries not set in Start keep the
			/// enum's zero value, which IsLocked compares against the tier reached.
			/// </summary>
			static LockTier[]				locks				= new LockTier[countTraps];

	//Costs
			static readonly int[][]			costs				= new int[][] {
				new int[] {250,		100,	200,	300,	400,	500},
				new int[] {50,		100,	200,	300,	400,	500},
				new int[] {500,		150,	200,	300,	450,	600},
				new int[] {750,		150,	200,	300,	400,	600},
				new int[] {750,		100,	200,	300,	400,	600},
				new int[] {50,		100,	200,	300,	400,	500},
				new int[] {500,		250,	250,	250,	250,	250},
				new int[] {1200,	200,	300,	400,	600,	750},
				new int[] {750,		150,	200,	300,	450,	600},
				new int[] {1000,	200,	300,	400,	600,	750},
				new int[] {50,		100,	200,	300,	400,	500},
				new int[] {1000,	200,	300,	400,	600,	750, },
				new int[] {1200,	300,	400,	600,	700,	800},
				new int[] {750,		200,	300,	400,	600,	750},
				new int[] {50,		100,	200,	300,	400,	500},
				new int[] {1500,	300,	400,	600,	700,	900},
				new int[] {1200,	300,	400,	500,	600,	750},
				new int[] {50,		100,	200,	300,	400,	500},
				new int[] {100,		100,	200,	300,	400,	500},
				new int[] {500,		150,	200,	300,	450,	600},
				new int[] {1500,	300,	400,	600,	700,	900},
				new int[] {1200,	200,	300,	400,	600,	750},
				new int[] {750,		200,	300,	400,	600,	750},
				new int[] {250,		100,	200,	300,	400,	600},
				new int[] {1200,	300,	450,	600,	700,	850},
				new int[] {1200,	300,	450,	600,	700,	850},
				new int[] {1000,	300,	450,	600,	700,	850}
			};
	/// <summary>
	/// Base scream price per trap in TrapType order, copied into costScreams by Initialize and
	/// ResetData. U.Cost upgrades then overwrite the copy, e.g. Buzzsaw (index 4) starts at 100,
	/// drops to 90 after its second upgrade and to 75 after its fifth.
	/// </summary>
	public	static readonly int[]			costScreamsInit		= new int[] {	
				125,	125,	175,	175,	100,	125,	150,	225,	 175,	185,	 60,	210,
				225,	135,	110,	225,	200,	 75,	200,	125,	 200,  	150,	150,  	 75,
				300,	210,	180
			};
			/// <summary>
			/// Only Initialize, ResetData and U.Cost upgrades write this array here, so reading it
			/// before Initialize yields zeros.
			/// </summary>
			public static int[]				costScreams			= new int[countTraps];	//Modified during play

	//Cooldowns
	public	static readonly float[]			cooldownsInit		= new float[] {
		 6,   6,  35,  15,   6,   6,   7,  50,  15,   8,		//borders on alignment
		 6,  20,  40,  15,   8,  25,  20,   5,  20,   5,
		30,   7,  35,  10,  80,  20,  15
	};
			/// <summary>
			/// Same scheme as costScreams, fed from cooldownsInit: e.g. Boot (index 3) starts at 15
			/// and becomes 10 once its fourth upgrade applies U.Cooldown.
			/// </summary>
			public static float[]			cooldowns			= new float[countTraps];	//Modified during play

	//Progression
		    static TrapData[]				trapData			= new TrapData[countTraps];
			/// <summary>
			/// Purchase counts at which tiers open: index 1 (11 traps) for silver, index 2 (16) for
			/// gold. ToTier indexes this array by the LockTier value, so the enum's numeric order
			/// must match these positions.
			/// </summary>
			static readonly int[]			lockTierBoundaries	= new int[] { 0, 11, 16 };

	//Internal
	public	static	TrapMeta				trapMeta;
	/// <summary>
	/// Source assets, one slot per TrapType; Initialize skips empty slots, leaving the matching
	/// prototype null.
	/// </summary>
	public 			GameObject[]			traps				= new GameObject[countTraps];
	/// <summary>
	/// Source assets indexed by ProjType; projProtos is sized from this array's length.
	/// </summary>
	public			GameObject[]			projectiles;
	/// <summary>
	/// Clones made once by Initialize and parented under this object. Upgrades write into them and
	/// Instantiate(TrapType) clones them, so traps spawned before an upgrade keep the older values.
	/// </summary>
	public	static	GameObject[]			protos				= new GameObject[countTraps];
	public	static	GameObject[]			projProtos;
			
	//Static Getters
	public static LockTier lockTierReached {
		// Recounts purchases on every read, e.g. with 12 traps bought: 12 is not below 11 but is
		// below 16, so silver is returned.
		get { 
			int c = countPurchased;
			if (c < lockTierBoundaries[1]) 
				return LockTier.none;
			if (c < lockTierBoundaries[2]) 
				return LockTier.silver;
			return LockTier.gold;
		}
	}

	/// <summary>
	/// Walks all 27 records on each call, so every IsLocked, ToTier or lockTierReached query pays
	/// for a full scan.
	/// </summary>
	public static int	countPurchased {
		get {
			int			c = 0;
			foreach (TrapData data in trapData) {
				if (data.purchased)
					++c;
			}
			return (c);
		}
	}
	
	//Stuff for data Managing
	struct	Up {
		/// <summary>
		/// Selects the effect ApplyUpgrade performs; param is the value it writes, cast to int for
		/// count-like targets such as chain counts and hits.
		/// </summary>
		public	U			type;
		public	float		param;
		public	int			graphicLevel;	//0 => doesn't count
		public Up(U type, float param, int graphicLevel = 0) {
			this.type			 = type;
			this.param			 = param;
			this.graphicLevel	 = graphicLevel;
		}
	}
	/// <summary>
	/// Indexes projProtos, so its order must match the order of the projectiles array assigned on
	/// this component.
	/// </summary>
	public enum ProjType {
		AcidDrip,
		Fireball,
		Harpoon,
		Laser,
		Ball
	}
	/// <summary>
	/// Every value has a case in ApplyUpgrade, and that switch has no default, so a new value
	/// without a case is silently ignored. Trap-specific values come first, then Cooldown, Cost and
	/// Defence, which act on whichever trap owns the upgrade, then stat groups each tied to one
	/// fixed target.
	/// </summary>
	public enum U {
		//Traps
		ACFreezeChance,
		ACDuration,
		
		CupidBotSlaveCount,
		FireballCannonFire,
		
		GeneratorRate,
		
		LaserShock,
		
		MassiveMinionCooldown,
		
		MinionFireChance,
		
		PirateCannonFireChance,
		SlotMachineLuck,
		TeslaCoilChainCount,
		
		ToxicVentDuration,
		TreadmillDuration,
		
		IronMaidenScreams,
		
		SparkMinionSpeed,
		


		/// <summary>
		/// These three use the trapType passed to ApplyUpgrade instead of a fixed trap, so one
		/// entry works in any trap's row.
		/// </summary>
		Cooldown,
		Cost,
		Defence,
		
		Attack_AcidDripper,
		Attack_Boot,
		Attack_MassiveMinion,
		Attack_Spikes,
		Attack_IronMaiden,
		
		CriticalChance_Buzzsaw,
		CriticalChance_Crossbow,
		CriticalChance_Minion,
		CriticalChance_Spikes,
		CriticalChance_Tentacles,
		
		AttackSpeed_AcidDripper,
		AttackSpeed_Crossbow,
		AttackSpeed_FireballCannon,
		AttackSpeed_Tentacles,
		
		PoisonChance_AcidDripper,
		PoisonChance_Tentacles,
		
		ShockChance_Generator,
		ShockChance_Treadmill,
		
		Fire_BombMinion,
		Fire_DecoyPrincess,

		ReuseTime_Boot,
		ReuseTime_Laser,
		ReuseTime_PirateCannon,
		ReuseTime_SlotMachine,
		ReuseTime_Stomper,
		
		Hits_Boulder,
		Hits_SparkMinion,
		
		ExplodeChance_FireballCannon,
		ExplodeChance_Treadmill
	}
	
	//Statics: Scream-spawned traps
	static float						MassiveMinionCooldown;
	/// <summary>
	/// Along with MassiveMinionCooldown, holds Minion's static value as captured by Initialize
	/// before ApplyUpgrades overwrites the Minion field.
	/// </summary>
	static float						MinionFireChance;
	
	//Internal
	bool								initialized = false;
	public string[]						influenceNames;
	public Color[]						colors;
	public float[]						coefs;
	
	public Transform					fireParticleSystemProto;

	public static readonly float[]		durations			= new float[] 
	{
		2,3,3,3,7,0,2
	};

	/// <summary>
	/// Row i is replayed onto trap (TrapType)i, and entry j is the effect gained by the (j+1)th
	/// upgrade. ApplyUpgrades applies entries in order, so a later entry of the same U replaces an
	/// earlier one, e.g. AC at full level ends with freeze chance 0.17, not 0.1.
	/// </summary>
	static readonly			Up[][]				upgrades	= new Up [][] {		//See below (index aligns with index in "traps")
		new Up[] {	//AC (sitting on man-trap)
			new Up(U.ACFreezeChance, 	0.1f), 
			new Up(U.ACDuration, 		14f),
			new Up(U.Cost,				100),
			new Up(U.ACFreezeChance,	0.17f),
			new Up(U.ACDuration, 		18f)
		},
		new Up[] {	//Dripper (Overhead)
			new Up(U.PoisonChance_AcidDripper,		0.1f),
			new Up(U.Attack_AcidDripper,			10),
			new Up(U.PoisonChance_AcidDripper,		0.15f),
			new Up(U.AttackSpeed_AcidDripper,		1),
			new Up(U.PoisonChance_AcidDripper,		0.2f)
		},
		new Up[] {	//Bomb Minion (Spawned by (Heart))
			new Up(U.Cooldown,				28),
			new Up(U.Fire_BombMinion,		0.2f),
			new Up(U.Cooldown,				22),
			new Up(U.Cost,					150),
			new Up(U.Fire_BombMinion,		0.7f)
		},
		new Up[] {	//Boot
			new Up(U.Attack_Boot,			85, 	graphicLevel: 1),
			new Up(U.Cost,					150),
			new Up(U.ReuseTime_Boot,		9),
			new Up(U.Cooldown,				10),
			new Up(U.Attack_Boot,			100, 	graphicLevel: 2)
		},
		new Up[] {	//Buzzsaw
			new Up(U.CriticalChance_Buzzsaw,0.02f),
			new Up(U.Cost,					90),
			new Up(U.Defence,				150),
			new Up(U.CriticalChance_Buzzsaw,0.05f),
			new Up(U.Cost,					75)
		},
		new Up[] {	//Crossbow
			new Up(U.CriticalChance_Crossbow,0.1f),
			new Up(U.Defence,				100, 	graphicLevel: 1),
			new Up(U.AttackSpeed_Crossbow,	1.5f),
			new Up(U.CriticalChance_Crossbow,0.16f),
			new Up(U.Defence,				150,	graphicLevel: 2)
		},
		new Up[] {	//Cupid Bot
			new Up(U.Cost,						0),
			new Up(U.Cooldown,					0),
			new Up(U.Cost,						0),
			new Up(U.Cooldown,					0),
			new Up(U.CupidBotSlaveCount,		0),
		},
		new Up[] {	//Decoy Princess
			new Up(U.Cooldown,						40),
			new Up(U.Fire_DecoyPrincess,	0.3f),
			new Up(U.Cost,							210),
			new Up(U.Fire_DecoyPrincess,	0.6f),
			new Up(U.Cost,							195)
		},
		new Up[] {	//Fat Demon
			new Up(U.Defence,				405, 	graphicLevel: 1),
			new Up(U.Cooldown,				12),
			new Up(U.Cost,					165),
			new Up(U.Cooldown,	 			9),
			new Up(U.Defence,				475, 	graphicLevel: 2)
		},
		new Up[] {	//FireballCannon
			new Up(U.FireballCannonFire,	1f),
			new Up(U.Cost,					175),
			new Up(U.AttackSpeed_FireballCannon,	2.5f),
			new Up(U.Cost,					165),	
			new Up(U.ExplodeChance_FireballCannon,0.5f)
		},
		new Up[] {	//Generator
			new Up(U.ShockChance_Generator,		0.1f),
			new Up(U.GeneratorRate,			8),
			new Up(U.Cost,					50),
			new Up(U.ShockChance_Generator,		0.2f),
			new Up(U.GeneratorRate,			7)
		},
		new Up[] {	//HeadLaser
			new Up(U.ReuseTime_Laser,		14),
			new Up(U.Cost,					190),
			new Up(U.Cooldown,				16),
			new Up(U.ReuseTime_Laser,		12),
			new Up(U.LaserShock,			0.3f, graphicLevel: 1)
		},
		new Up[] {	//Heart
			new Up(U.MassiveMinionCooldown,		16),
			new Up(U.Defence,					160, graphicLevel: 1),
			new Up(U.Cost,						200),
			new Up(U.MassiveMinionCooldown,		12),
			new Up(U.Attack_MassiveMinion,		175, graphicLevel: 2)
		},
		new Up[] {	//Jack-in-box
			new Up(U.Cooldown,					12),
			new Up(U.Cost,						125),
			new Up(U.Defence,					75),
			new Up(U.Cost,						115),
			new Up(U.Defence,					95),
		},
		new Up[] {	//LuckySpawner
			new Up(U.MinionFireChance,			0.1f, graphicLevel: 1),
			new Up(U.CriticalChance_Minion,		0.1f),
			new Up(U.Cost,						100),
			new Up(U.MinionFireChance,			0.2f),
			new Up(U.Cooldown,					5)
		},
		new Up[] {	//Pirate Cannon
			new Up(U.Cooldown,							20),
			new Up(U.Cost,								200),
			new Up(U.Cooldown,							15),
			new Up(U.ReuseTime_PirateCannon,			8),
			new Up(U.PirateCannonFireChance,			0.4f)
		},
		new Up[] {	//Slot Machine
			new Up(U.SlotMachineLuck,					1.2f),
			new Up(U.ReuseTime_SlotMachine,				11),
			new Up(U.Cooldown,							12),
			new Up(U.Cost,								180),
			new Up(U.SlotMachineLuck,					1.4f)
		},
		new Up[] {	//Spikes
			new Up(U.Attack_Spikes,				25, graphicLevel: 1),
			new Up(U.CriticalChance_Spikes,		0.1f),
			new Up(U.Defence,					125, graphicLevel: 2),
			new Up(U.CriticalChance_Spikes,		0.15f),
			new Up(U.Attack_Spikes,				32, graphicLevel: 3),
		},
		new Up[] {	//Stomper
			new Up(U.ReuseTime_Stomper,		17),
			new Up(U.Cost,					190),
			new Up(U.Cooldown,				15),
			new Up(U.ReuseTime_Stomper,		14),
			new Up(U.Cost,					175)
		},
		new Up[] {	//Tentacles
			new Up(U.AttackSpeed_Tentacles,		2,		graphicLevel: 1),
			new Up(U.CriticalChance_Tentacles,	0.1f),
			new Up(U.Cost,						115),
			new Up(U.CriticalChance_Tentacles,	0.2f),
			new Up(U.PoisonChance_Tentacles,	0.25f, graphicLevel: 2)
		},
		new Up[] {	//Tesla Coil
			new Up(U.TeslaCoilChainCount,	2),
			new Up(U.Cooldown,				25),
			new Up(U.Cost,					180),
			new Up(U.Cooldown,				20),
			new Up(U.TeslaCoilChainCount,	3),
		},
		new Up[] {	//Toxic Vent
			new Up(U.ToxicVentDuration,		5),
			new Up(U.Cooldown,				5),
			new Up(U.Cost,					125),
			new Up(U.ToxicVentDuration,		6),
			new Up(U.Cost,					110)
		},
		new Up[] {	//Trap door
			new Up(U.Cost,					135),
			new Up(U.Cooldown,				32),
			new Up(U.Cost,					120),
			new Up(U.Cooldown,				26),
			new Up(U.Defence,				160, 	graphicLevel: 1),
		},
		new Up[] {	//Treadmill
			new Up(U.TreadmillDuration,		13),
			new Up(U.ShockChance_Treadmill,	0.07f),
			new Up(U.TreadmillDuration,		16),
			new Up(U.ShockChance_Treadmill,	0.2f),
			new Up(U.ExplodeChance_Treadmill,0.4f),
		},
		new Up[] {	//Boulder + Pull
			new Up(U.Hits_Boulder,			10),
			new Up(U.Cost,					285),
			new Up(U.Cooldown,				70),
			new Up(U.Cost,					275),
			new Up(U.Hits_Boulder,			12)
		},
		new Up[] {	//Water
			new Up(U.Attack_IronMaiden,		85),
			new Up(U.Cooldown,				17),
			new Up(U.Attack_IronMaiden,		100),	
			new Up(U.Cost,					200),
			new Up(U.IronMaidenScreams,		2),
		},
		new Up[] {	//Waxline
			new Up(U.SparkMinionSpeed,		7),
			new Up(U.Cost,					175),
			new Up(U.Cooldown,				11),
			new Up(U.Cost,					170),
			new Up(U.Hits_SparkMinion,		10),
			
		},
		
	};
	/// <summary>
	/// Display text per trap and level 0..5, chosen by GetStatistics from the current upgrade
	/// count; the bracketed tags are markup for the text renderer and are kept as written.
	/// </summary>
	public static readonly string[][]	statistics			= new string[][] {
		new string[] {	//AC
			"减速时间：[d56ecf]短[-]",
			"减速时间：[d56ecf]短[-]  冰冻概率：[d56ecf]低[-]",
			"减速时间：[d56ecf]中[-]  冰冻概率：[d56ecf]低[-]",
			"减速时间：[d56ecf]中[-]  冰冻概率：[d56ecf]低[-]",
			"减速时间：[d56ecf]中[-]  冰冻概率：[d56ecf]中[-]",
			"减速时间：[d56ecf]长[-]  冰冻概率：[d56ecf]中[-]"
		},
		new string[] { //Dripper
			"攻击：[d56ecf]低[-]  速度：[d56ecf]低[-]",
			"攻击：[d56ecf]低[-]  速度：[d56ecf]低[-]  奖励：[d56ecf]+中毒[-]",
			"攻击：[d56ecf]中[-]  速度：[d56ecf]低[-]  奖励：[d56ecf]+中毒[-]",
			"攻击：[d56ecf]中[-] 速度：[d56ecf]低[-] 奖励：[d56ecf]+中毒概率 x2[-]",
			"攻击：[d56ecf]中[-] 速度：[d56ecf]中[-] 奖励：[d56ecf]+中毒概率 x2[-]",
			"攻击：[d56ecf]中[-] 速度：[d56ecf]中[-] 奖励：[d56ecf]+中毒概率 x3[-]"
		},
		new string[] {	//Bomb Minion
			"伤害：[d56ecf]高[-]  重建：[d56ecf]很慢[-]",
			"伤害：[d56ecf]高[-]  重建：[d56ecf]慢[-]",
			"伤害：[d56ecf]高[-]  重建：[d56ecf]慢[-] 奖励：[d56ecf]+火伤[-]",
			"伤害：[d56ecf]高[-]  重建：[d56ecf]中[-] 奖励：[d56ecf]+火伤[-]",
			"伤害：[d56ecf]高[-]  重建：[d56ecf]中[-] 奖励：[d56ecf]+火伤[-]",
			"伤害：[d56ecf]高[-]  重建：[d56ecf]中[-] 奖励：[d56ecf]+火伤 x2[-]"
		},
		new string[] { //Boot
			"伤害：[d56ecf]中[-]  重建：[d56ecf]中[-]  冷却：[d56ecf]中[-]",
			"伤害：[d56ecf]中[-]  重建：[d56ecf]中[-]  冷却：[d56ecf]中[-]",
			"伤害：[d56ecf]中[-]  重建：[d56ecf]中[-]  冷却：[d56ecf]中[-]",
			"伤害：[d56ecf]中[-]  重建：[d56ecf]中[-]  冷却：[d56ecf]短[-]",
			"伤害：[d56ecf]中[-]  重建：[d56ecf]快[-]  冷却：[d56ecf]短[-]",
			"伤害：[d56ecf]高[-]  重建：[d56ecf]快[-]  冷却：[d56ecf]短[-]"
		},
		new string[] { //Buzzsaw
			"伤害：[d56ecf]中[-]  防御：[d56ecf]低[-]",
			"伤害：[d56ecf]中[-] 防御：[d56ecf]低[-] 奖励：[d56ecf]+暴击[-]",
			"伤害：[d56ecf]中[-] 防御：[d56ecf]低[-] 奖励：[d56ecf]+暴击[-]",
			"伤害：[d56ecf]中[-] 防御：[d56ecf]中[-] 奖励：[d56ecf]+暴击[-]",
			"伤害：[d56ecf]中[-] 防御：[d56ecf]中[-] 奖励：[d56ecf]+暴击 x2[-]",
			"伤害：[d56ecf]中[-] 防御：[d56ecf]中[-] 奖励：[d56ecf]+暴击 x2[-]"
		},
		new string[] { //Crossbow
			"伤害：[d56ecf]低[-]  速度：[d56ecf]中[-]  防御：[d56ecf]低[-]",
			"速度：[d56ecf]中[-]  防御：[d56ecf]低[-]  奖励：[d56ecf]+暴击[-]",
			"速度：[d56ecf]中[-]  防御：[d56ecf]中[-]  奖励：[d56ecf]+暴击[-]",
			"速度：[d56ecf]快[-]  防御：[d56ecf]中[-]  奖励：[d56ecf]+暴击[-]",
			"速度：[d56ecf]快[-]  防御：[d56ecf]中[-]  奖励：[d56ecf]+暴击 x2[-]",
			"速度：[d56ecf]快[-]  防御：[d56ecf]高[-]  奖励：[d56ecf]+暴击 x2[-]"
		},
		new string[] { //Cupid bot
			"重建：[d56ecf]慢[-]",
			"重建：[d56ecf]中[-]",
			"重建：[d56ecf]中[-]",
			"重建：[d56ecf]中[-]",
			"重建：[d56ecf]快[-]",
			"重建：[d56ecf]快[-]  奖励：[d56ecf]+捆绑2个[-]"
		},
		new string[] { //Decoy Princess
			"伤害：[d56ecf]很高[-]  重建：[d56ecf]慢[-]",
			"伤害：[d56ecf]很高[-]  重建：[d56ecf]中[-]",
			"伤害：[d56ecf]很高[-] 重建：[d56ecf]中[-] 奖励：[d56ecf]+火伤[-]",
			"伤害：[d56ecf]很高[-] 重建：[d56ecf]中[-] 奖励：[d56ecf]+火伤[-]",
			"伤害：[d56ecf]很高[-] 重建：[d56ecf]中[-] 奖励：[d56ecf]+火伤[-]",
			"伤害：[d56ecf]很高[-] 重建：[d56ecf]中[-] 奖励：[d56ecf]+火伤 x2[-]"
		},
		new string[] { //Fat Demon
			"防御：[d56ecf]高[-]  重建：[d56ecf]慢[-]",
			"防御：[d56ecf]很高[-]  重建：[d56ecf]慢[-]",
			"防御：[d56ecf]很高[-]  重建：[d56ecf]中[-]",
			"防御：[d56ecf]很高[-]  重建：[d56ecf]中[-]",
			"防御：[d56ecf]很高[-]  重建：[d56ecf]中[-]",
			"防御：[d56ecf]超高[-]  重建：[d56ecf]中[-]"
		},
		new string[] { //FireballCannon
			"伤害：[d56ecf]高[-]  速度：[d56ecf]低[-]  奖励：[d56ecf]+火防[-]",
			"伤害：[d56ecf]高[-] 速度：[d56ecf]低[-] 奖励：[d56ecf]+火防[-]",
			"伤害：[d56ecf]高[-] 速度：[d56ecf]低[-] 奖励：[d56ecf]+火防[-]",
			"伤害：[d56ecf]高[-] 速度：[d56ecf]中[-] 奖励：[d56ecf]+火防[-]",
			"伤害：[d56ecf]高[-] 速度：[d56ecf]中[-] 奖励：[d56ecf]+火防[-]",
			"速度：[d56ecf]高[-] 奖励：[d56ecf]火防+爆炸[-]"
		},
		new string[] { //Generator
			"速率：[d56ecf]慢[-]  防御：[d56ecf]低[-]",
			"速率：[d56ecf]慢[-]  防御：[d56ecf]低[-] 奖励：[d56ecf]+电击[-]",
			"速率：[d56ecf]中[-]  防御：[d56ecf]低[-]  奖励：[d56ecf]+电击[-]",
			"速率：[d56ecf]中[-]  防御：[d56ecf]低[-]  奖励：[d56ecf]+电击[-]",
			"速率：[d56ecf]中[-] 防御：[d56ecf]低[-] 奖励：[d56ecf]电击 x2[-]",
			"速率：[d56ecf]快[-] 防御：[d56ecf]低[-] 奖励：[d56ecf]电击 x2[-]"
		},
		new string[] { //Headlaser
			"伤害：[d56ecf]高[-]  重建：[d56ecf]很慢[-]  冷却：[d56ecf]慢[-]",
			"伤害：[d56ecf]高[-]  重建：[d56ecf]很慢[-]  冷却：[d56ecf]中[-]",
			"伤害：[d56ecf]高[-]  重建：[d56ecf]很慢[-]  冷却：[d56ecf]中[-]",
			"伤害：[d56ecf]高[-]  重建：[d56ecf]慢[-]  冷却：[d56ecf]中[-]",
			"伤害：[d56ecf]高[-]  重建：[d56ecf]慢[-]  冷却：[d56ecf]快[-]",
			"重建：[d56ecf]中[-] 冷却：[d56ecf]中[-] 奖励：[d56ecf]+电击[-]"
		},
		new string[] { //Heart
			"伤害：[d56ecf]高[-]  防御：[d56ecf]中[-]  眩晕：[d56ecf]极低[-]",
			"伤害：[d56ecf]高[-]  防御：[d56ecf]中[-]  眩晕：[d56ecf]低[-]",
			"伤害：[d56ecf]高[-]  防御：[d56ecf]中[-]  眩晕：[d56ecf]低[-]",
			"伤害：[d56ecf]高[-]  防御：[d56ecf]中[-]  眩晕：[d56ecf]低[-]",
			"伤害：[d56ecf]高[-]  防御：[d56ecf]中[-]  眩晕：[d56ecf]中[-]",
			"伤害：[d56ecf]很高[-]  防御：[d56ecf]中[-]  眩晕：[d56ecf]中[-]"
		},
		new string[] { //Jackinbox
			"防御：[d56ecf]很低[-]  重建：[d56ecf]慢[-]",
			"防御：[d56ecf]很低[-]  重建：[d56ecf]中[-]",
			"防御：[d56ecf]很低[-]  重建：[d56ecf]中[-]",
			"防御：[d56ecf]低[-]  重建：[d56ecf]中[-]",
			"防御：[d56ecf]低[-]  重建：[d56ecf]中[-]",
			"防御：[d56ecf]中[-]  重建：[d56ecf]中[-]"
		},
		new string[] { //LuckySpawner
			"伤害：[d56ecf]低[-]  速度：[d56ecf]快[-]  重建：[d56ecf]快[-]",
			"重建：[d56ecf]快[-]  奖励：[d56ecf]+火恶魔[-]",
			"奖励：[d56ecf]火恶魔+暴击[-]",
			"奖励：[d56ecf]火恶魔+暴击[-]",
			"奖励：[d56ecf]火恶魔 x2 + 暴击[-]",
			"奖励：[d56ecf]火恶魔 x2 + 暴击[-]"
		},
		new string[] { //Pirate Cannon
			"伤害：[d56ecf]很高[-] 冷却：[d56ecf]慢[-] 重建：[d56ecf]很慢[-]",
			"伤害：[d56ecf]很高[-] 冷却：[d56ecf]慢[-] 重建：[d56ecf]慢[-]",
			"伤害：[d56ecf]很高[-] 冷却：[d56ecf]慢[-] 重建：[d56ecf]慢[-]",
			"伤害：[d56ecf]很高[-] 冷却：[d56ecf]慢[-] 重建：[d56ecf]中[-]",
			"伤害：[d56ecf]很高[-] 冷却：[d56ecf]慢[-] 重建：[d56ecf]中[-]",
			"冷却：[d56ecf]中[-] 重建：[d56ecf]中[-] 奖励：[d56ecf]+火伤[-]"
		},
		new string[] { //SlotMachine
			"幸运：[d56ecf]低[-]  冷却：[d56ecf]低[-]  重建：[d56ecf]低[-]",
			"幸运：[d56ecf]中[-]  冷却：[d56ecf]低[-]  重建：[d56ecf]低[-]",
			"幸运：[d56ecf]中[-]  冷却：[d56ecf]中[-]  重建：[d56ecf]低[-]",
			"幸运：[d56ecf]中[-]  冷却：[d56ecf]中[-]  重建：[d56ecf]低[-]",
			"幸运：[d56ecf]中[-]  冷却：[d56ecf]中[-]  重建：[d56ecf]中[-]",
			"幸运：[d56ecf]高[-]  冷却：[d56ecf]中[-]  重建：[d56ecf]中[-]"
		},
		new string[] { //Spikes
			"伤害：[d56ecf]中[-]  速度：[d56ecf]低[-]  防御：[d56ecf]低[-]",
			"伤害：[d56ecf]中[-]  速度：[d56ecf]低[-]  防御：[d56ecf]低[-]",
			"伤害：[d56ecf]中[-]  奖励：[d56ecf]+暴击[-]",
			"伤害：[d56ecf]中[-]  防御：[d56ecf]中[-]  奖励：[d56ecf]+暴击[-]",
			"伤害：[d56ecf]中[-]  防御：[d56ecf]中[-]  奖励：[d56ecf]+暴击 x2[-]",
			"伤害：[d56ecf]高[-]  防御：[d56ecf]中[-]  奖励：[d56ecf]+暴击 x2[-]"
		},
		new string[] { //Stomper
			"伤害：[d56ecf]很高[-] 重建：[d56ecf]很慢[-] 冷却：[d56ecf]很慢[-]",
			"伤害：[d56ecf]很高[-] 重建：[d56ecf]很慢[-] 冷却：[d56ecf]慢[-]",
			"伤害：[d56ecf]很高[-] 重建：[d56ecf]很慢[-] 冷却：[d56ecf]慢[-]",
			"伤害：[d56ecf]很高[-] 重建：[d56ecf]慢[-] 冷却：[d56ecf]慢[-]",
			"伤害：[d56ecf]很高[-] 重建：[d56ecf]慢[-] 冷却：[d56ecf]中[-]",
			"伤害：[d56ecf]很高[-] 重建：[d56ecf]慢[-] 冷却：[d56ecf]中[-]"
		},
		new string[] { //Tentacles
			"伤害：[d56ecf]低[-]  速度：[d56ecf]低[-]",
			"伤害：[d56ecf]低[-]  速度：[d56ecf]中[-]",
			"伤害：[d56ecf]低[-]  速度：[d56ecf]中[-]  奖励：[d56ecf]+暴击[-]",
			"伤害：[d56ecf]低[-]  速度：[d56ecf]中[-]  奖励：[d56ecf]+暴击[-]",
			"伤害：[d56ecf]低[-]  速度：[d56ecf]中[-] 奖励：[d56ecf]+暴击 x2[-]",
			"速度：[d56ecf]中[-]  奖励：[d56ecf]+暴击 x2 +中毒[-]"
		},
		new string[] { //TeslaCoil
			"伤害：[d56ecf]高[-]  重建：[d56ecf]低[-]",
			"伤害：[d56ecf]高[-]  重建：[d56ecf]低[-]  奖励：[d56ecf]+羁绊[-]",
			"伤害：[d56ecf]高[-]  重建：[d56ecf]中[-]  奖励：[d56ecf]+羁绊[-]",
			"伤害：[d56ecf]高[-]  重建：[d56ecf]中[-]  奖励：[d56ecf]+羁绊[-]",
			"伤害：[d56ecf]高[-]  重建：[d56ecf]快[-]  奖励：[d56ecf]+羁绊[-]",
			"伤害：[d56ecf]高[-] 重建：[d56ecf]快[-] 奖励：[d56ecf]+羁绊 x2[-]"
		},
		new string[] { //Toxic Vent
			"中毒时间：[d56ecf]低[-]  伤害：[d56ecf]低[-]  重建：[d56ecf]中[-]",
			"中毒时间：[d56ecf]中[-]  伤害：[d56ecf]低[-]  重建：[d56ecf]中[-]",
			"中毒时间：[d56ecf]中[-]  伤害：[d56ecf]低[-]  重建：[d56ecf]快[-]",
			"中毒时间：[d56ecf]中[-]  伤害：[d56ecf]低[-]  重建：[d56ecf]快[-]",
			"中毒时间：[d56ecf]长[-]  伤害：[d56ecf]低[-]  重建：[d56ecf]快[-]",
			"中毒时间：[d56ecf]长[-]  伤害：[d56ecf]低[-]  重建：[d56ecf]快[-]"
		},
		new string[] { //Trap Door
			"防御：[d56ecf]低[-]  重建：[d56ecf]很慢[-]",
			"防御：[d56ecf]低[-]  重建：[d56ecf]很慢[-]",
			"防御：[d56ecf]低[-]  重建：[d56ecf]慢[-]",
			"防御：[d56ecf]低[-]  重建：[d56ecf]慢[-]",
			"防御：[d56ecf]低[-]  重建：[d56ecf]中[-]",
			"防御：[d56ecf]中[-]  重建：[d56ecf]中[-]"
		},
		new string[] { //Treadmill
			"持续时间：[d56ecf]低[-]",
			"持续时间：[d56ecf]中[-]",
			"持续时间：[d56ecf]中[-] 奖励：[d56ecf]电击[-]",
			"持续时间：[d56ecf]高[-] 奖励：[d56ecf]+电击[-]",
			"持续时间：[d56ecf]高[-] 奖励：[d56ecf]+电击[-]",
			"持续时间：[d56ecf]高[-] 奖励：[d56ecf]+电击扩散[-]"
		},
		new string[] { //Boulder + Pull
			"重建：[d56ecf]很慢[-]  伤害：[d56ecf]很高[-]",
			"重建：[d56ecf]很慢[-]  奖励：[d56ecf]+持续时间[-]",
			"重建：[d56ecf]很慢[-]  奖励：[d56ecf]+持续时间[-]",
			"重建：[d56ecf]慢[-]  奖励：[d56ecf]+持续时间[-]",
			"重建：[d56ecf]慢[-]  奖励：[d56ecf]+持续时间[-]",
			"重建：[d56ecf]慢[-]  奖励：[d56ecf]+持续时间 x2[-]"
		},
		new string[] {	//Iron Maiden
			"伤害：[d56ecf]低[-]  捕获英雄：[d56ecf]1[-]",
			"伤害：[d56ecf]中[-]  捕获英雄：[d56ecf]1[-]",
			"伤害：[d56ecf]中[-]  捕获英雄：[d56ecf]1[-] 重建：[d56ecf]中[-]",
			"伤害：[d56ecf]高[-]  捕获英雄：[d56ecf]1[-] 重建：[d56ecf]中[-]",
			"伤害：[d56ecf]高[-]  捕获英雄：[d56ecf]1[-] 重建：[d56ecf]中[-]",
			"伤害：[d56ecf]高[-]  捕获英雄：[d56ecf]2[-] 重建：[d56ecf]中[-]"
		},
		new string[] { //Waxline
			"速度：[d56ecf]慢[-]  重建：[d56ecf]慢[-]",
			"速度：[d56ecf]中[-]  重建：[d56ecf]慢[-]",
			"速度：[d56ecf]中[-]  重建：[d56ecf]中[-]",
			"速度：[d56ecf]中[-]  重建：[d56ecf]中[-] 奖励：[d56ecf]+持续时间[-]",
			"速度：[d56ecf]中[-]  重建：[d56ecf]中[-] 奖励：[d56ecf]+持续时间[-]",
			"速度：[d56ecf]中[-]  重建：[d56ecf]中[-] 奖励：[d56ecf]+持续时间 x2[-]"
		}
	};
	/// <summary>
	/// Five texts per trap, one per upgrade step, read by GetGotUpgrade at the current upgrade
	/// count.
	/// </summary>
	public static readonly string[][]	gotUpgrade			= new string[][] {
		new string[] { 
			"增加冷冻效果！", "延长减速时间！",
			"减少资源消耗！", "增加冷冻概率！", "延长减速时间！"
		},
		new string[] { 
			"增加中毒效果！", "提高伤害！", "增加中毒概率！",
			"加速滴液！", "增加中毒概率！"
		},
		new string[] { 
			"加速重建！", "增加火焰效果！", "加速重建！", "减少资源消耗！",
			"提高火焰伤害！"
		},
		new string[] { 
			"提高伤害！", "减少资源消耗！", "减少冷却时间！",
			"加速重建！", "提高伤害！"
		},
		new string[] { 
			"增加暴击概率！", "减少资源消耗！", "提高防御！",
			"增加暴击概率！", "减少资源消耗！"
		},
		new string[] { 
			"增加暴击概率！", "提高防御！", "加速！", "增加暴击概率！",
			"提高防御！"
		},
		new string[] { 
			"减少资源消耗！", "加速重建！", "减少资源消耗！",
			"加速重建！", "双倍催眠状态！"
		},
		new string[] { 
			"加速重建！", "增加火焰效果！", "减少资源消耗！",
			"增加火焰效果！", "减少资源消耗！"
		},
		new string[] { 
			"提高防御！", "加速重建！", "减少资源消耗！",
			"加速重建！", "提高防御！"
		},
		new string[] { 
			"火盾！", "减少资源消耗！", "加速！", "减少资源消耗！",
			"增加爆炸概率！"
		},
		new string[] { 
			"增加电击效果！", "加速资源生产！", "减少资源消耗！",
			"增加电击概率！", "加速资源生产！"
		},
		new string[] { 
			"减少冷却时间！", "减少资源消耗！", "加速重建！",
			"减少冷却时间！", "增加电击效果！"
		},
		new string[] { 
			"减少发呆时间！", "提高防御！", "减少资源消耗！",
			"减少发呆时间！", "提高攻击！"
		},
		new string[] { 
			"加速重建！", "减少资源消耗！", "提高防御！",
			"减少资源消耗！", "提高防御！"
		},
		new string[] { 
			"增加火恶魔效果！", "增加暴击效果！", "减少资源消耗！",
			"增加火恶魔出现概率！", "加速重建！"
		},
		new string[] { 
			"加速重建！", "提高防御！", "减少资源消耗！", 
			"减少冷却时间！", "增加火球效果！"
		},
		new string[] { 
			"提升运气！", "减少冷却时间！", "加速重建！",
			"减少资源消耗！", "提升运气！"
		},
		new string[] { 
			"提高伤害！", "增加暴击效果！",  "提高防御！", 
			"增加暴击概率！", "提高伤害！"
		},
		new string[] { 
			"减少冷却时间！", "减少资源消耗！", "加速重建！", 
			"减少冷却时间！", "减少资源消耗！"
		},
		new string[] { 
			"加速攻击！", "增加暴击效果！", "减少资源消耗！",
			"增加暴击概率！", "增加中毒效果！"
		},
		new string[] { 
			"增加捆绑效果！", "加速重建！", "减少冷却时间！", 
			"加速重建！", "增加捆绑数量！"
		},
		new string[] { 
			"延长中毒时间！", "加速重建！", "减少资源消耗！", 
			"延长中毒时间！", "减少资源消耗！"
		},
		new string[] { 
			"减少资源消耗！", "加速重建！", "减少资源消耗！",
			"加速重建！", "提高防御！"
		},
		new string[] { 
			"延长跑步时间！", "电击防护！", "延长跑步时间！", 
			"增加电击概率！", "增加爆炸效果！"
		},
		new string[] { 
			"延长持续时间！", "减少资源消耗！", "加速重建！",
			"减少资源消耗！", "延长持续时间！"
		},
		new string[] { 
			"提高伤害！", "加速重建！", "提高伤害！", 
			"减少资源消耗！", "增加额外的资源！"
		},
		new string[] { 
			"加速！", "减少资源消耗！", "加速重建！",
			"减少资源消耗！", "延长持续时间！"
		}
	};
	/// <summary>
	/// Five texts per trap describing what the next upgrade gives; once the count reaches
	/// upgradeLevels, GetNextUpgrade returns a fixed full-level text instead.
	/// </summary>
	public static readonly string[][]	nextUpgrade			= new string[][] {
		new string[] {
			"增加冷冻英雄的效果", "增加减速的持续时间", "减少资源消耗", 
			"增加冷冻概率", "增加减速的持续时间"
		}, 
		new string[] {
			"增加使英雄中毒效果", "提高酸滴液伤害", "增加中毒概率",
			"加速酸液滴速", "增加中毒概率"
		},
		new string[] {
			"加速恶魔的重建", "增加点燃英雄的效果", "加速恶魔的重建", 
			"减少恶魔的资源消耗", "增加点燃英雄的概率"
		},
		new string[] {
			"增加攻击伤害", "减少资源消耗", "减少陷阱的冷却时间", 
			"加速陷阱的重建", "增加攻击伤害"
		},
		new string[] {
			"增加暴击效果", "减少资源消耗", "增加防御对抗袭击者",
			"增加暴击概率", "减少资源消耗"
		},
		new string[] {
			"增加暴击效果", "增加防御对抗袭击者", "加快射击速度",
			"增加暴击概率", "增加防御对抗袭击者"
		},
		new string[] {
			"减少资源消耗", "加速陷阱的重建", "减少资源消耗", 
			"加速陷阱的重建", "同时催眠2个英雄"
		},
		new string[] {
			"加速陷阱的重建", "增加英雄着火的效果", "减少资源消耗",
			"增加英雄着火的概率", "减少资源消耗"
		},
		new string[] {
			"提高巨魔防御", "加速巨魔的重建", "减少资源消耗", 
			"加速巨魔的重建", "提高巨魔防御"
		},
		new string[] {
			"点燃袭击者", "减少资源消耗", "加快攻击速度", 
			"减少资源消耗", "如果损坏有概率爆炸"
		},
		new string[] {
			"增加电击袭击者的效果", "加速资源生产", "减少资源消耗",
			"增加电击袭击者的概率", "加速资源生产"
		},
		new string[] {
			"减少冷却时间", "减少资源消耗", "加速重建", 
			"减少冷却时间", "增加电击袭击者的效果"
		},
		new string[] {
			"减少发呆时间", "提高防御", "减少资源消耗",
			"减少发呆时间", "增加攻击效果"
		},
		new string[] {
			"加速重建", "减少资源消耗", "增加奶妈的防御", 
			"减少资源消耗", "增加奶妈的防御"
		},
		new string[] {
			"增加火恶魔的培育", "增加暴击效果", "减少资源消耗", 
			"增加火恶魔的培育概率", "加速重建"}, 
		new string[] {
			"加速重建", "减少资源消耗", "加速重建",
			"减少冷却时间", "增加火球效果"
		}, 
		new string[] {
			"提升你的运气", "减少冷却时间", "加速重建", 
			"减少资源消耗", "提升你的运气"
		}, 
		new string[] {
			"提高伤害", "增加暴击效果", "增加防守抵御破坏",
			"增加暴击概率", "提高伤害"
		}, 
		new string[] {
			"减少冷却时间", "减少资源消耗", "加速重建", 
			"减少冷却时间", "减少资源消耗"
		}, 
		new string[] {
			"加速攻击", "增加暴击效果", "减少资源消耗", 
			"增加暴击概率", "增加使英雄中毒效果"
		}, 
		new string[] {
			"把周围的英雄绑起来", "加速重建", "减少资源消耗",
			"加速重建", "捆绑更多的英雄"
		}, 
		new string[] {
			"延长中毒时间", "加速重建", "减少资源消耗",
			"延长中毒时间", "减少资源消耗"
		}, 
		new string[] {
			"减少资源消耗", "加速重建", "减少资源消耗", 
			"加速重建", "增加防守抵御破坏"
		}, 
		new string[] {
			"延长跑步时间", "增加电击拆迁者的效果", "延长跑步时间",
			"增加电击拆迁者的概率", "如果损坏有概率爆炸"
		}, 
		new string[] {
			"延长持续时间", "减少资源消耗", "加速重建", 
			"减少资源消耗", "延长持续时间"
		}, 
		new string[] {
			"提高伤害", "加速重建", "提高伤害", 
			"减少资源消耗", "生产更多的资源"
		}, 
		new string[] {
			"加速移动", "减少资源消耗", "加速重建",
			"减少资源消耗", "延长持续时间"
		}
	};
	/// <summary>
	/// Per-trap flag in TrapType order, returned by DoesDamage.
	/// </summary>
	public static readonly bool[]		doesDamage			= new bool[] {
		false,	//AC
		true,	//Dripper
		true,	//Bomb Minion
		true,	//Boot
		true,	//BuzzSaw
		true,	//Crossbow
		true,	//Cupidbot
		true,	//Decoy Princess
		false,	//Fat Demon
		true,	//FireballCannon
		false,	//Generator
		true,	//HeadLaser
		true,	//Heart
		false,	//Jackinbox
		true,	//Lucky Spawner
		true,	//PirateCannon
		false,	//Slot Machine
		true,	//Spikes
		true,	//Stomper
		true,	//Tentacles
		true,	//TeslaCoil
		true,	//ToxicVent
		false,	//TrapDoor
		false,	//Treadmill
		true,	//Boulder + Pull
		true,	//Water
		true	//WaxLine
	};

	//Overrides
	void Awake() {
		// Assigned in Awake so the singleton exists before any Start runs, including this
		// instance's own Start, whose Initialize calls ApplyUpgrades through trapMeta.
		trapMeta			= this;
	}
	
	/// <summary>
	/// Fills the static tables, then builds prototypes; the table writes repeat on every Start,
	/// while Initialize's flag limits cloning to once per instance.
	/// </summary>
	void Start() {
		//Descriptions
		descr[(int) TrapType.AC]			 = "冰冻所有途经的英雄并使其减速一段时间。brrr！";
		descr[(int) TrapType.AcidDripper]		 = "来自上方的死亡威胁！安装在裂缝或是梯子的上面来袭击多个英雄。";
		descr[(int) TrapType.BombMinion]		 = "将多个英雄立即赶出城堡！炸弹魔鬼与您志同道合。";
		descr[(int) TrapType.Boot]			 = "点击给英雄一脚！比其他的手动陷阱恢复的更快。";
		descr[(int) TrapType.Buzzsaw]		 = "安装在天花板上造成美妙的折磨！";
		descr[(int) TrapType.Crossbow]		 = "远程攻击！在远方用弓箭打得英雄找不到北。";
		descr[(int) TrapType.CupidBot]		 = "爱无处不在！丘比特之箭让英雄马上与你坠入爱河！";
		descr[(int) TrapType.DecoyPrincess]			 = "诱骗英雄来营救山寨公主";
		descr[(int) TrapType.FatTroll]		 = "这个帅哥用他的大肚子阻挡途经的英雄。";
		descr[(int) TrapType.FireballCannon] = "从远处点燃英雄！给予重创！";
		descr[(int) TrapType.Generator]		 = "生产额外的资源来加速你搭建陷阱。好好算算！";
		descr[(int) TrapType.Laser]			 = "一次发射3条激光束，击杀这些讨厌的英雄！";
		descr[(int) TrapType.MassiveMinion] 		 = "来势汹汹！大块头恶魔在整个楼层狂奔。";
		descr[(int) TrapType.MedicMinion]			 = "治愈破损的陷阱和佣兵。她是个有爱心的人，不是打手！";
		descr[(int) TrapType.Minion]			 = "佣兵没有空间限制！是黑暗统治者的好朋友。";
		descr[(int) TrapType.PirateCannon]	 = "点击来装备，清扫整个楼层。yaaarrr！";
		descr[(int) TrapType.SlotMachine]	 = "试试你的运气！你是下一个大赢家吗？";
		descr[(int) TrapType.Spikes]		 = "安装在地面上，刺穿这些不速之客。ouch！";
		descr[(int) TrapType.Stomper]		 = "点击从天花板放下秤砣。视屏游戏的城堡主题";
		descr[(int) TrapType.Tentacles] 	 = "从天花板上抽打英雄，甚至可以夺走他们可恶的盾牌！";
		descr[(int) TrapType.TeslaCoil]		 	 = "击杀途经的英雄，用绳子把他们绑成一捆，揍死他们。";
		descr[(int) TrapType.ToxicVent]			 = "释放PM2.5，毒害途经的英雄和制造伤害。快戴好口罩！";
		descr[(int) TrapType.TrapDoor]		 = "使英雄坠落楼下一层。一夜回到解放前！";
		descr[(int) TrapType.Treadmill]		 = "使一个英雄停止攻击原地跑步。感受一下吧！";
		descr[(int) TrapType.IronMaiden]			 = "点击英雄，制造一些伤害，同时可以生产资源。棒棒哒！";
		descr[(int) TrapType.Boulder]		 = "倾斜你的设备，将这个巨石推向英雄！";
		descr[(int) TrapType.SparkMinion]		 = "在城堡的墙壁上流窜，电击沿途碰到的英雄。流动的电流！";
		
		//Traploading Data
		trapData[(int) TrapType.Spikes].purchased 		= true;
		// Spikes, Crossbow and Generator start purchased; these are plain writes to trapData, so a
		// later ResetData clears them and a later Read replaces them.
		trapData[(int) TrapType.Crossbow].purchased 	= true;
		trapData[(int) TrapType.Generator].purchased 	= true;

		// Five traps need silver and six need gold; the rest keep the default tier.
		locks[(int) TrapType.FireballCannon]	= LockTier.silver;
		locks[(int) TrapType.Laser]				= LockTier.silver;
		locks[(int) TrapType.MedicMinion]				= LockTier.silver;
		locks[(int) TrapType.ToxicVent]				= LockTier.silver;
		locks[(int) TrapType.Buzzsaw]			= LockTier.silver;
		
		locks[(int) TrapType.CupidBot]			= LockTier.gold;
		locks[(int) TrapType.DecoyPrincess]				= LockTier.gold;
		locks[(int) TrapType.MassiveMinion]				= LockTier.gold;
		locks[(int) TrapType.PirateCannon]		= LockTier.gold;
		locks[(int) TrapType.SlotMachine]		= LockTier.gold;
		locks[(int) TrapType.TeslaCoil]				= LockTier.gold;
		
		// Runs after the writes above; ApplyUpgrades inside reads trapData as it stands now, so
		// counts loaded later only reach the prototypes on the next Upgrade call.
		Initialize();
	}
		
	//Static Methods
	public static void PurchaseAll() {
		// Marks every trap bought, saves and refreshes the Scroller view; upgrade counts stay as
		// they are.
		for (int i = 0; i < trapData.Length; ++i) {
			trapData[i].purchased = true;
		}
		Persistent.Save();
		Scroller.Refresh();
	}
	
	/// <summary>
	/// Checks neither IsLocked nor the price, and does not refresh the Scroller the way PurchaseAll
	/// does.
	/// </summary>
	public static void Purchase(TrapType trap) {
		trapData[(int) trap].purchased = true;
		Persistent.Save();
	}
	
	public static bool IsPurchased(TrapType trap) {
		return (trapData[(int) trap].purchased);
	}
	/// <summary>
	/// True once the count reaches upgradeLevels, the only case where GetUpgradeCost returns -1.
	/// </summary>
	public static bool IsFullyUpgraded(TrapType trap) {
		return GetUpgradeCost(trap) == -1;
	}

	/// <summary>
	/// Reports to Challenge first, then bumps the saved count, persists and replays all upgrades.
	/// Nothing here caps the count; it must stay at or below upgradeLevels because ApplyUpgrades
	/// indexes the five-entry row with it.
	/// </summary>
	public static void Upgrade(TrapType trap) {
		Challenge.ReportTrapUpgrade();
		++trapData[(int) trap].upgrade;
		Persistent.Save();
		trapMeta.ApplyUpgrades();
	}

#region Locks
	/// <summary>
	/// Purchases still needed for a tier, e.g. silver with 8 traps bought gives 11 - 8 = 3; the
	/// result becomes zero or negative once the tier is reached.
	/// </summary>
	public static int ToTier(LockTier tier) {
		return lockTierBoundaries[(int) tier] - countPurchased;
	}
	
	/// <summary>
	/// Compares enum order: a gold trap stays locked while the tier reached is none or silver.
	/// </summary>
	public static bool IsLocked(TrapType trap) {
		return (locks[(int) trap] > lockTierReached);
	}
#endregion

	public static LockTier GetLockTier(TrapType trap) {
		return locks[(int) trap];
	}
	
	public static int GetUpgradeLevel(TrapType trap) {
		return trapData[(int) trap].upgrade;
	}
	
	/// <summary>
	/// Scans backwards from the newest applied upgrade and returns the first nonzero graphicLevel.
	/// Spikes with 4 upgrades checks entry 3 (0), then entry 2 (2), and returns 2; with 0 upgrades
	/// the loop is skipped and 0 comes back.
	/// </summary>
	public static int GetGraphicLevel(TrapType trap) {
		for (int i = GetUpgradeLevel(trap) - 1; i >= 0; --i) {
			int	level = upgrades[(int) trap][i].graphicLevel;
			if (level != 0) 
				return level;
		}
		return 0;
	}

	public static string GetDescription(TrapType trap) {
		return (descr[(int) trap]);
	}

	/// <summary>
	/// Rows hold six entries, so every count from 0 to 5 picks a text here.
	/// </summary>
	public static string GetStatistics(TrapType trap) {
		int	u = trapData[(int) trap].upgrade;
		return (statistics[(int) trap][u]);
	}
	
	/// <summary>
	/// Indexes the five-entry row by the current count.
	/// </summary>
	public static string GetGotUpgrade(TrapType trap) {
		int	u = trapData[(int) trap].upgrade;
		return (gotUpgrade[(int) trap][u]);
	}
	
	/// <summary>
	/// At count 5 there is no next step, so the fixed text is returned before the five-entry row is
	/// indexed.
	/// </summary>
	public static string GetNextUpgrade(TrapType trap) {
		int	u = trapData[(int) trap].upgrade;
		if (u == upgradeLevels)
			return ("满级!");
		return (nextUpgrade[(int) trap][u]);
	}

	/// <summary>
	/// Column 0 of each costs row is the purchase price; columns 1..5 are the upgrade prices.
	/// </summary>
	public static int GetPurchaseCost(TrapType trap) {
		return (costs[(int) trap][0]);
	}

	public static int GetUpgradeCost(TrapType trap) {
		// Price of the next step: with 2 upgrades done, u = 3 and costs[trap][3] is returned; with
		// 5 done, u = 6 exceeds upgradeLevels and -1 marks full level.
		int	u = trapData[(int) trap].upgrade + 1;
		return (u > upgradeLevels ? -1 : costs[(int) trap][u]);
	}

	//Subroutines
	
	//Loading
	public static void Read(System.IO.BinaryReader r, int rf = 0) {
		// Reads records in TrapType order; rf drops the last rf entries, e.g. rf = 2 reads 25
		// records and leaves the final two with their current values. This lets a stream holding
		// fewer records than countTraps be read, while Write always emits all 27.
		for (int i = 0; i < trapData.Length - rf; ++i) {
			trapData[i].Read(r);
		}
	}
	//Saving
	public static void Write(System.IO.BinaryWriter w) {
		// Emits records in TrapType order, the same order Read consumes them.
		foreach (var data in trapData) {
			data.Write(w);
		}
	}
	//Reset
	public static void ResetData() {
		// Restores base scream costs and cooldowns and resets Minion statics, then replaces every
		// record with an unpurchased, zero-upgrade one, which also clears Start's three default
		// purchases. Prototypes keep whatever upgrade values were already written into them.
		for (int i = 0; i < countTraps; ++i)
			costScreams[i] = costScreamsInit[i];
		for (int i = 0; i < countTraps; ++i)
			cooldowns[i] = cooldownsInit[i];
		
		Minion.ResetData();
		
		for (int i = 0; i < trapData.Length; ++i) {
			TrapData data = new TrapData();
			data.purchased = false;
			data.upgrade = 0;
			trapData[i] = data;
		}
	}

	//Static Synthesis
	public static GameObject Instantiate(TrapType type) {
		// Clones the upgraded prototype, not the asset in traps, so the copy carries every applied
		// upgrade; SetActive(true) is needed because a clone inherits the prototype's active
		// state.
		GameObject trap = Instantiate(protos[(int) type]) as GameObject;
		trap.SetActive(true);
		return (trap);
	}

	/// <summary>
	/// Same as the trap overload, cloning from projProtos so projectile upgrades such as laser
	/// shock and drip damage carry over.
	/// </summary>
	public static GameObject Instantiate(ProjType type) {
		GameObject proj = Instantiate(projProtos[(int) type]) as GameObject;
		proj.SetActive(true);
		return (proj);
	}
	
	//Lazy init
	void Initialize() {
		// The flag lives on the instance, so a second instance would rebuild the static prototype
		// arrays.
		if (initialized) return;
		initialized = true;
		
		// Captures Minion's statics before ApplyUpgrades below writes upgraded values into them.
		MassiveMinionCooldown = Minion.massiveMinionCooldown;
		MinionFireChance = Minion.minionFireChance;
		
		// Copies base costs and cooldowns first so that ApplyUpgrades overwrites base values, not
		// leftovers.
		for (int i = 0; i < countTraps; ++i)
			costScreams[i] = costScreamsInit[i];
		for (int i = 0; i < countTraps; ++i)
			cooldowns[i] = cooldownsInit[i];
		
		for (int i = 0; i < countTraps; ++i) {
			// Uses Unity's object truthiness, so an empty or destroyed slot is skipped.
			if (traps[i]) {
				// Prototypes are clones, so upgrade writes never modify the assets referenced by
				// traps.
				protos[i] = Instantiate(traps[i]) as GameObject;
				protos[i].transform.parent = transform;
			}
		}
		
		// Sized by the projectiles array, not by the number of ProjType values.
		projProtos = new GameObject[projectiles.Length];
		for (int i = 0; i < projectiles.Length; ++i) {
			if (projectiles[i]) {
				projProtos[i] = Instantiate(projectiles[i]) as GameObject;
				projProtos[i].transform.parent = transform;
			}
		}
		
		//ApplyUpgrades must be called after allover trap instantiation
		trapMeta.ApplyUpgrades();
	}
	
	void OnLevelWasLoaded() {
		// Unity scene-load callback; it only logs.
		print("Loaded @ TrapMeta");
	}

	/// <summary>
	/// For each trap, replays its first upgrade-count entries onto prototypes and shared arrays,
	/// then swaps visuals if any applied entry carries a graphic level. Values are assigned, not
	/// added, so calling it again with the same counts gives the same result.
	/// </summary>
	void ApplyUpgrades() {
		for (int i = 0; i < countTraps; ++i) {
			TrapType	trap	 = (TrapType) i;
			Up[]		ups		 = upgrades[i];
			int			upCount	 = trapData[i].upgrade;
			for (int j = 0; j < upCount; ++j) 
				ApplyUpgrade(ups[j], trap); 

			// The following if has no braces and governs the whole if/else below, so traps with
			// graphic level 0 keep their textures unchanged.
			int	level = GetGraphicLevel(trap);
			if (level != 0)
			if (trap == TrapType.TrapDoor) {
				// The trap door swaps models by scale, showing the steel joint at full size and
				// shrinking the wood joint to zero; its only graphic level comes from its fifth
				// upgrade.
				protos[i].transform.Find("root_jnt/steel_dummy_jnt").localScale	= Vector3.one;
				protos[i].transform.Find("root_jnt/wood_dummy_jnt").localScale	= Vector3.zero;
			} else {
				// Every ResolutionAdjust renderer under the prototype gets the new texture; the
				// first one's material supplies the current texture name.
				ResolutionAdjust[] ras		= Jive.GetComponentsInChildrenRecursive<ResolutionAdjust>(protos[i].gameObject);
				Material mat = null; string name = string.Empty;
				int ex = -1;
				// An empty renderer list or a missing texture throws here; the handler logs the
				// trap and material, and ex keeps its -1.
				try {
					mat	 = ras[0].renderer.material;
					name = mat.mainTexture.name;
					ex   = name.IndexOf("_upgrade");
				} catch (System.Exception e) {
					print("UPGRADE GFX DUN GOOF'D:");
					print(trap);
					if (mat) {
						print(mat.name);
						Debug.Log(mat.mainTexture, mat.mainTexture);
					}
				}
				// ex stays -1 when the try block threw before IndexOf, so the swap is skipped.
				if (ex != -1) {
					// Cuts the name at the first "_upgrade" and appends a new suffix, e.g. level 2
					// turns "X_upgrade..." into "X_upgrade_03_atlas", loaded from
					// Textures/X_upgrade_03_atlas; level + 1 is parenthesized so it adds before
					// concatenation.
					name = name.Remove(name.IndexOf("_upgrade")) +
							"_upgrade_0" + (level + 1) + "_atlas";
					mat.mainTexture = Resources.Load("Textures/" + name) as Texture;
					// Resources.Load yields null when no texture matches the name, and that null
					// is then assigned to every renderer.
					foreach (var ra in ras) ra.renderer.material.mainTexture = mat.mainTexture;
				}
			}
		}
	}
	
	/// <summary>
	/// Writes one effect's param into its target. Trap-specific and stat cases use a fixed
	/// prototype, projectile prototype or Minion static regardless of trapType, while Cooldown,
	/// Cost and Defence act on trapType.
	/// </summary>
	void ApplyUpgrade(Up up, TrapType trapType) {
		float arg = up.param;
		switch  (up.type) {
		//Traps:
		case U.ACFreezeChance:
			protos[(int) TrapType.AC].GetComponent<AC>().freezeChance = arg;
			break;
		case U.ACDuration: 
			protos[(int) TrapType.AC].GetComponent<AC>().duration = arg;
			break;
		case U.CupidBotSlaveCount:
			//UNUSED
			break;
			
		case U.FireballCannonFire:
			// Only switches the hit influence to fire; the 1f param is not read.
			protos[(int) TrapType.FireballCannon].GetComponent<Trap>().hitInf = Character.Inf.Fire;
			break;
			
			
		case U.GeneratorRate: 
			// The cast truncates toward zero; the table only holds whole numbers for this target.
			protos[(int) TrapType.Generator].GetComponent<Generator>().cyclesPerScream = (int) arg;
			break;
			
			
		case U.LaserShock:
			// Shock is set on the laser projectile prototype, so it applies to each laser spawned
			// afterwards through Instantiate(ProjType).
			Projectile p = projProtos[(int) ProjType.Laser].GetComponent<Projectile>();
			p.influence	 = Character.Inf.Shock;
			p.infChance	 = arg;
			break;
			
		case U.MassiveMinionCooldown:
			// This and MinionFireChance go to Minion statics, so they affect all minions at once
			// rather than through a prototype.
			Minion.massiveMinionCooldown = arg;
			break;
		case U.MinionFireChance:
			Minion.minionFireChance = arg;
			break;
			
			
			
		case U.PirateCannonFireChance:
			protos[(int) TrapType.PirateCannon].GetComponent<Cannon>().fireChance = arg;
			break;
		case U.SlotMachineLuck:
			protos[(int) TrapType.SlotMachine].GetComponent<SlotMachine>().luck = arg;
			break;
		case U.TeslaCoilChainCount:
			protos[(int) TrapType.TeslaCoil].GetComponent<Zapper>().chainCount = (int) arg;
			break;
			
			
		case U.ToxicVentDuration:
			protos[(int) TrapType.ToxicVent].GetComponent<ToxicVent>().duration = arg;
			break;
		case U.TreadmillDuration:
			protos[(int) TrapType.Treadmill].GetComponent<Treadmill>().duration = arg;
			break;
			
			
		case U.IronMaidenScreams:
			protos[(int) TrapType.IronMaiden].GetComponent<IronMaiden>().screams = (int) arg;
			break;
			
		case U.SparkMinionSpeed: 
			protos[(int) TrapType.SparkMinion].GetComponent<SparkMinion>().speed = arg;
			break;
			
			
			
		//Universal:
		case U.Cooldown:
			// Overwrites the live value; costScreams and cooldowns return to base only through
			// Initialize and ResetData.
			cooldowns[(int) trapType] = arg;
			break;
		case U.Cost:
			costScreams[(int) trapType] = (int) arg;
			break;
		case U.Defence:
			// Sets Attackable.health on the owning trap's prototype, which must carry an
			// Attackable component.
			protos[(int) trapType].GetComponent<Attackable>().health = arg;
			break;
			
			
		case U.Attack_AcidDripper:
			// Damage is set on the drip projectile prototype, not on the dripper trap.
			projProtos[(int) TrapMeta.ProjType.AcidDrip].GetComponent<Drip>().damage = arg;
			break;
		case U.Attack_Boot:
			protos[(int) TrapType.Boot].GetComponent<Boot>().damage = arg;
			break;
		case U.Attack_MassiveMinion:
			protos[(int) TrapType.MassiveMinion].GetComponent<Minion>().damage = arg;
			break;
		case U.Attack_Spikes:
			protos[(int) TrapType.Spikes].GetComponent<Trap>().damage = arg;
			break;
		case U.Attack_IronMaiden:
			protos[(int) TrapType.IronMaiden].GetComponent<IronMaiden>().damage = arg;
			break;
			
			
			
		case U.CriticalChance_Buzzsaw:
			protos[(int) TrapType.Buzzsaw].GetComponent<Trap>().critChance = arg;
			break;
		case U.CriticalChance_Crossbow:
			// Crossbow crit is set on the Harpoon projectile prototype, the crossbow trap itself
			// is untouched.
			projProtos[(int) ProjType.Harpoon].GetComponent<Projectile>().critChance = arg;
			break;
		case U.CriticalChance_Minion:
			protos[(int) TrapType.Minion].GetComponent<Minion>().critChance = arg;
			break;
		case U.CriticalChance_Spikes:
			protos[(int) TrapType.Spikes].GetComponent<Trap>().critChance = arg;
			break;
		case U.CriticalChance_Tentacles:
			protos[(int) TrapType.Tentacles].GetComponent<Tentacles>().critChance = arg;
			break;
			
			
			
		case U.AttackSpeed_AcidDripper:
			protos[(int) TrapType.AcidDripper].GetComponent<Dripper>().speed = arg;
			break;
		case U.AttackSpeed_Crossbow:
			// AttackSpeed values are written into cooldown fields, e.g. Crossbow's third upgrade
			// sets Trap.cooldown to 1.5.
			protos[(int) TrapType.Crossbow].GetComponent<Trap>().cooldown = arg;
			break;
		case U.AttackSpeed_FireballCannon:
			protos[(int) TrapType.FireballCannon].GetComponent<Trap>().cooldown = arg;
			break;
		case U.AttackSpeed_Tentacles:
			protos[(int) TrapType.Tentacles].GetComponent<Tentacles>().cooldown = arg;
			break;

			
		case U.PoisonChance_AcidDripper:
			projProtos[(int) ProjType.AcidDrip].GetComponent<Drip>().poisonChance = arg;
			break;
		case U.PoisonChance_Tentacles:
			protos[(int) TrapType.Tentacles].GetComponent<Tentacles>().poisonChance = arg;
			break;
			
			
			
		case U.ShockChance_Generator:
			protos[(int) TrapType.Generator].GetComponent<Generator>().shockChance = arg;
			break;
		case U.ShockChance_Treadmill:
			protos[(int) TrapType.Treadmill].GetComponent<Treadmill>().shockChance = arg;
			break;
			
			
			
		case U.Fire_BombMinion:
			// Bomb minion fire chance goes to a Minion static; with both entries applied it ends
			// at 0.7.
			Minion.bombMinionFireChance = arg;
			break;
		case U.Fire_DecoyPrincess:
			protos[(int) TrapType.DecoyPrincess].GetComponent<DecoyPrincess>().fireChance = arg;
			break;
			
			
			
		
		case U.ReuseTime_Boot:
			protos[(int) TrapType.Boot].GetComponent<Boot>().cooldown = arg;
			break;
		case U.ReuseTime_Laser:
			// Laser reuse time maps to timePerShot on the Laser component.
			protos[(int) TrapType.Laser].GetComponent<Laser>().timePerShot = arg;
			break;
		case U.ReuseTime_PirateCannon:
			protos[(int) TrapType.PirateCannon].GetComponent<Cannon>().cooldown = arg;
			break;
		case U.ReuseTime_SlotMachine:
			protos[(int) TrapType.SlotMachine].GetComponent<SlotMachine>().cooldown = arg;
			break;
		case U.ReuseTime_Stomper:
			protos[(int) TrapType.Stomper].GetComponent<Stomper>().cooldown = arg;
			break;
			
			
		case U.Hits_Boulder:
			// Hit counts are cast to int, e.g. Boulder's 10, later replaced by 12.
			protos[(int) TrapType.Boulder].GetComponent<Boulder>().hitsLeft = (int) arg;
			break;
		case U.Hits_SparkMinion:
			protos[(int) TrapType.SparkMinion].GetComponent<SparkMinion>().hitsLeft = (int) arg;
			break;
			
			
		case U.ExplodeChance_FireballCannon:
			// Set on the cannon's Trap component, from the cannon's fifth upgrade.
			protos[(int) TrapType.FireballCannon].GetComponent<Trap>().explodeChance = arg;
			break;
		case U.ExplodeChance_Treadmill:
			protos[(int) TrapType.Treadmill].GetComponent<Treadmill>().explodeChance = arg;
			break;
		}
	}
	
	public static bool DoesDamage(TrapType trap) {
		// Plain lookup in the doesDamage table by TrapType value.
		return (doesDamage[(int) trap]);
	}
}

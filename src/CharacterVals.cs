using UnityEngine;

/// <summary>
/// Per-hero values and bones that Character reads through its accessors: the trap it attacks,
/// the ninja's ceiling, the hero types' arms, heads, lasers and arrows, the marine's jet flames
/// and grenade timing, and the hero a lifeguard is reviving.
/// </summary>
public class CharacterVals : MonoBehaviour
{
	[HideInInspector] public Construct atkTrap;
	[HideInInspector] public bool onCeiling;
	[HideInInspector] public float ceilingTarget;
	[HideInInspector] public Character reviveChar;
	[HideInInspector] public float marineMinThrowTime;

	public Transform ricochet;            // Ranbow (child "ranbow_ricochet_mesh")
	public Transform ranbowArm;
	public Transform superheroHead;
	public Transform superheroEyes;
	public Transform superheroLaser;
	public Transform archerArm;
	public Transform archerArmO1;
	public Transform archerArmO2;
	public Transform archerArrow;
	public GameObject marineFire1;
	public GameObject marineFire2;
	public Transform marineGrenadeOrigin;
}

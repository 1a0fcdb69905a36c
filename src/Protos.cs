/*
 * Exposes the scene's prototype Transforms through static fields, so other code can reach them
 * without a reference to this object. The inspector fills the instance fields ending in V. Awake
 * then copies each one into the static field with the same name minus the V. Until Awake has run,
 * the statics stay null, so other scripts that read them in their own Awake depend on Unity's
 * script execution order. A second instance in a scene would overwrite every static with its own
 * references.
 */
using UnityEngine;

// Root object contains all prototypes, to be copied as needed

public class Protos : MonoBehaviour
{
	/// <summary>
	/// Instance side, assigned in the inspector and read only by Awake below.
	/// </summary>
	public Transform	shekelV, screamV;
	public Transform	siegeLadderV, siegeLadderWhiteV;
	public Transform	notificationV;
	public Transform	heroNotificationLV, heroNotificationRV;
	public Transform	healingV, fireMinionV, iceV;
	public Transform	shockV, shockMinionV, criticalHitV;
	public Transform	flyingMonkeyV, frontDoorV, doorwayV, siegeTowerV;
	public Transform	cloudsV;
	public Transform	castleTopV, castleBottomV, castleTopVacationV;
	public Transform	siegeDrillV;
	public Transform	standardBackgroundV, dungeonBackgroundV, vacationBackgroundV;
	public Transform	groundV, fakeFloorV;
	public Transform	chandelierV;
	public Transform	floorDrillDustV;
	public Transform	powerupPickupV;
	public Transform	arrowV;
	public Transform	tapMeV;
	public Transform	evilnessRewardV;
	public Transform	sparkMinionV;
	public Transform	grenadeV;
	public Transform	gooV;

	/// <summary>
	/// Static side, read by other code; each field mirrors the V field of the same name above.
	/// </summary>
	public static Transform shekel, scream;
	public static Transform siegeLadder, siegeLadderWhite;
	public static Transform notification;
	public static Transform heroNotificationL, heroNotificationR;
	public static Transform healing, fireMinion, ice;
	public static Transform shock, shockMinion;
	public static Transform criticalHit;
	public static Transform flyingMonkey, frontDoor, doorway, siegeTower;
	public static Transform clouds;
	public static Transform castleTop, castleBottom, castleTopVacation;
	public static Transform siegeDrill;
	public static Transform standardBackground, dungeonBackground, vacationBackground;
	public static Transform ground, fakeFloor;
	public static Transform chandelier;
	public static Transform floorDrillDust;
	public static Transform powerupPickup;
	public static Transform arrow;
	public static Transform tapMe;
	public static Transform evilnessReward;
	public static Transform sparkMinion;
	public static Transform grenade;
	public static Transform goo;

	void Awake()
	{
		shekel = shekelV;
		scream = screamV;
		siegeLadder = siegeLadderV;
		siegeLadderWhite = siegeLadderWhiteV;
		notification = notificationV;
		heroNotificationL = heroNotificationLV;
		heroNotificationR = heroNotificationRV;
		healing = healingV;
		fireMinion = fireMinionV;
		ice = iceV;
		shock = shockV;
		shockMinion = shockMinionV;
		criticalHit = criticalHitV;
		flyingMonkey = flyingMonkeyV;
		frontDoor = frontDoorV;
		doorway = doorwayV;
		siegeTower = siegeTowerV;
		clouds = cloudsV;
		castleTop = castleTopV;
		castleBottom = castleBottomV;
		castleTopVacation = castleTopVacationV;
		siegeDrill = siegeDrillV;
		standardBackground = standardBackgroundV;
		dungeonBackground = dungeonBackgroundV;
		vacationBackground = vacationBackgroundV;
		ground = groundV;
		fakeFloor = fakeFloorV;
		chandelier = chandelierV;
		floorDrillDust = floorDrillDustV;
		powerupPickup = powerupPickupV;
		arrow = arrowV;
		tapMe = tapMeV;
		evilnessReward = evilnessRewardV;
		sparkMinion = sparkMinionV;
		grenade = grenadeV;
		goo = gooV;
	}
}

using UnityEngine;

/// <summary>
/// Something a hero or a trap drops: a scream, a doom shekel, evilness or a powerup. Tapping it
/// (or sweeping it up at the end of the night) credits it and removes it.
/// </summary>
public class Pickup : MonoBehaviour
{
	public PickupType type;
	public bool audio = true;   // play the pickup sound when collected

	bool collected;

	/// <summary>
	/// A new pickup of this type at the position (powerups from Protos.powerupPickup, screams from
	/// Protos.scream, the others from Protos.shekel).
	/// </summary>
	public static Transform Create(Vector3 position, PickupType type)
	{
		Transform proto = type == PickupType.powerup ? Protos.powerupPickup :
		                  type == PickupType.scream ? Protos.scream :
		                  Protos.shekel;
		Transform pickup = Instantiate(proto, position, proto.rotation) as Transform;
		pickup.GetComponent<Pickup>().type = type;
		return pickup;
	}

	// A touch on the pickup (the UI camera's press message).
	void OnPress(bool pressed)
	{
		if (pressed)
			OnTap();
	}

	public void OnTap()
	{
		if (collected)
			return;
		collected = true;

		AudioClip clip = null;
		switch (type)
		{
		case PickupType.scream:
			Game.ScreamPickedUp();
			clip = Audio.audioIns.screamPickup;
			break;
		case PickupType.doomShekel:
			Game.ShekelPickedUp();
			clip = Audio.audioIns.doomShekel;
			break;
		case PickupType.evilness:
			Game.evilness = globalData.Encryptnum(globalData.Decryptionnum(Game.evilness) + 1);
			clip = Audio.audioIns.doomShekel;
			break;
		case PickupType.powerup:
			PowerupStocks.stocks[(int)GetComponentInChildren<PowerupPickup>().type]++;
			Persistent.Save();
			clip = Audio.audioIns.powerup;
			break;
		}
		if (audio)
			Audio.Play(clip);
		Destroy(gameObject);
	}

	/// <summary>
	/// Collected without a tap or a sound (the castle is cleared away).
	/// </summary>
	public void Sweep()
	{
		audio = false;
		OnTap();
	}
}

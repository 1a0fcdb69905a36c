/*
 * Shows one of three powerup models by scaling the chosen one to one and the others to zero.
 */
using UnityEngine;

public class PowerupPickup : MonoBehaviour {
	bool givenType;
	public Powerup typeInternal;
	public Powerup type {
		get {
			return typeInternal;
		}
		set {
			typeInternal = value;
			givenType = true;
			switch (value) {
			case Powerup.doomsday:
				doomsday.localScale = Vector3.one;
				megaScream.localScale = Vector3.zero;
				shield.localScale = Vector3.zero;
				break;
			case Powerup.megaScream:
				doomsday.localScale = Vector3.zero;
				megaScream.localScale = Vector3.one;
				shield.localScale = Vector3.zero;
				break;
			case Powerup.shield:
				doomsday.localScale = Vector3.zero;
				megaScream.localScale = Vector3.zero;
				shield.localScale = Vector3.one;
				break;
			}
		}
	}
	
	public Transform doomsday;
	public Transform megaScream;
	public Transform shield;
	
	void Awake() {
		// A type assigned before Awake is kept; otherwise one of the first three Powerup values is
		// picked, since integer Random.Range excludes 3.
		if (!givenType) {
			type = (Powerup)Random.Range(0, 3);
		}
	}
}

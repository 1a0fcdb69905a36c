/*
 * Re-registers the sibling Minion with CharMap on every physics step.
 */
using UnityEngine;

public class MinionMapRegistrar : MonoBehaviour {

	Minion minion;
	
	void Start(){
		minion = GetComponent<Minion>();
	}

	void FixedUpdate () {
		CharMap.Register(minion);
	}
}

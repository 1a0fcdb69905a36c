/*
 * Each frame, shows the decrypted shekel or evilness count or the scream count, and replays the
 * bump animation whenever the value rises.
 */
using UnityEngine;

public class Counter : MonoBehaviour {
	
	public enum Type {shekel, evilness, scream}
	public Animation bump;
	public Type type;
	
	int countLast = -1;
	
	void Update() {
		int count = type == Type.scream ? Game.screams : (type == Type.shekel ? globalData.Decryptionnum(Game.shekels) : globalData.Decryptionnum(Game.evilness));
		GetComponent<UILabel>().text = string.Empty + count;
		
		// countLast starts at -1, so the first frame never bumps.
		if (count > countLast && countLast != -1) {
			bump.Stop();
			bump.Play();
		}
		
		countLast = count;
	}
}

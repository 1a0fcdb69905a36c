/*
 * Only plays the category sound when this button is clicked.
 */
using UnityEngine;

public class ChallengeLeaderboardButton : MonoBehaviour {
	
	public enum Type {challenge, leaderboard}
	public  Type type;
	
	void OnClick() {
		Audio.Play(Audio.audioIns.category);
	}
}

/*
 * Activates the UserProto object when clicked.
 */
using UnityEngine;

public class ToProtoButton : MonoBehaviour {

	public UserProto proto;
	
	void OnClick() {
        proto.ShowOn();
	}
}

/*
 * Plays the equip button's selected-state animation when the button is clicked.
 */
using UnityEngine;

public class BtnEquipSelect : MonoBehaviour {

	public Animation BtnEquip;
	
	void OnClick () 
	{
		BtnEquip.Play("BtnEquipSelectedState");
	}
}

/*
 * Starts the night from the shop once the trap shelf is ready, or during the second tutorial.
 * Otherwise a click shows the equip-more-traps hint and plays the can't-afford sound.
 */
using System;
using UnityEngine;

public class PlayButton : MonoBehaviour
{
	private bool active;

	public GameObject root;

	public TutorialShop tutorialShop;

	public GameObject equipMoreTraps;

	public float lowScale = 0.9f;

	private void OnClick()
	{
		if (this.active)
		{
			this.Click();
		}
		else
		{
			this.equipMoreTraps.SetActive(true);
			Audio.Play(Audio.audioIns.cantAfford);
		}
	}

	public void Click()
	{
		// The shelf is saved before the shop root is destroyed and the game's Begin coroutine is
		// started.
		TrapShelf.Save();
		UnityEngine.Object.Destroy(this.root);
		if (this.tutorialShop)
		{
			this.tutorialShop.ToGame();
		}
		base.StartCoroutine(Game.game.Begin());
		Audio.Play(Audio.audioIns.shopNext);
	}

	private void Update()
	{
		// Readiness is looked up by tag every frame. A not-ready button is drawn at half alpha.
		this.active = (GameObject.FindGameObjectWithTag("TrapShelf").GetComponent<TrapShelf>().isReady || Game.game.isTutorial2);
		base.GetComponent<UISprite>().alpha = ((!this.active) ? 0.5f : 1f);
		// The parent is shrunk to lowScale while the shelf is tight; nothing here restores the
		// scale.
		if (TrapShelf.isTight)
		{
			base.transform.parent.localScale = new Vector3(this.lowScale, this.lowScale, 1f);
		}
	}
}

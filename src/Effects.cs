/*
 * Tints the first material of each listed renderer. The base colour can be set, dimmed, reddened
 * or reset to the one captured at enable. A brief white flash sits on top, and Update restores the
 * base colour when the flash timer crosses zero.
 */
using UnityEngine;

public class Effects : MonoBehaviour
{
	const float flashDuration = .1f;
	const float dim = .7f;

	public Renderer[] renderers;
	Color defCol;
	public Color baseCol;
	float flashTimer;

	void OnEnable()
	{
		defCol = baseCol;
		ToBaseColor();
	}

	void Update()
	{
		float timerLast = flashTimer;
		flashTimer -= Time.deltaTime;
		
		if(timerLast > 0 && flashTimer <= 0)
			ToBaseColor();
	}

	public void FlashWhite()
	{
		SetTintInternal(new Color(1,1,1, 1));
		// A flash already running keeps its remaining time instead of restarting.
		flashTimer = flashTimer > 0 ? flashTimer : flashDuration;
	}
	public void TintRed()
	{
		SetBaseColor(new Color(1,0,0, .6f));
		ToBaseColor();
	}
	public void RemoveTint()
	{
		ResetBaseColor();
		ToBaseColor();
	}
	
	public void ResetBaseColor()
	{
		SetBaseColor(defCol);
	}
	
	public void SetBaseColor(Color color)
	{

		baseCol = color;
		// During a flash the new base colour is only stored, and Update applies it when the flash
		// ends.
		if(flashTimer <= 0)
			ToBaseColor();
	}
	
	public void DimOverlay()
	{
		SetBaseColor(new Color(dim,dim,dim, 0));
	}

	public void ToBaseColor()
	{
		SetTintInternal(baseCol);
	}

	void SetTintInternal(Color color)
	{
		foreach(Renderer renderer in renderers)
			renderer.materials[0].SetColor("_Color", color);
	}
}

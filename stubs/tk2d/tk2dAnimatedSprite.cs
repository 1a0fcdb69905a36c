// Stand-in for 2D Toolkit's tk2dAnimatedSprite: plays one clip of clipLength seconds (the stand-in for
// the clip's frames and frame rate), from Start when playAutomatically is set, and calls
// animationCompleteDelegate when it ends.
using UnityEngine;

public class tk2dAnimatedSprite : tk2dBaseSprite
{
	public delegate void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, int clipId);

	public AnimationCompleteDelegate animationCompleteDelegate;

	public float clipLength = 1f;
	public bool playAutomatically = false;

	float clipTime = 0f;
	bool playing = false;

	void Start()
	{
		playing = playAutomatically;
	}

	void Update()
	{
		if (!playing) return;
		clipTime += Time.deltaTime;
		if (clipTime >= clipLength)
		{
			playing = false;
			if (animationCompleteDelegate != null) animationCompleteDelegate(this, 0);
		}
	}
}

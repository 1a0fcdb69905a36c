// Stand-in for the engine's audio: UnityEngine.AudioClip (a named asset with a length) and UnityEngine.AudioSource
// (keeps its clip; no sound is made).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		// Seconds.
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;

		public void Play()
		{
		}

		public void PlayOneShot(AudioClip clip)
		{
		}

		public void Stop()
		{
		}
	}
}

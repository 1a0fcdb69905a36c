// Stand-in for the Unity 4 engine's legacy animation (UnityEngine.Animation, AnimationState, AnimationClip,
// WrapMode, TrackedReference): states are made on demand by name (AddClip gives one its clip's length and
// wrapMode), enabled states advance their time by deltaTime*speed each frame (Host.Step); a Default state stops
// at its length, while a Loop or ClampForever state's time keeps growing past it, as in the engine. The default
// `clip` plays when the object becomes active (playAutomatically). Nothing is animated; only the timing is kept.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Loop = 2,
		ClampForever = 8
	}

	public class TrackedReference
	{
		public static bool operator ==(TrackedReference x, TrackedReference y) { return ReferenceEquals(x, y); }
		public static bool operator !=(TrackedReference x, TrackedReference y) { return !ReferenceEquals(x, y); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public static implicit operator bool(TrackedReference exists) { return !ReferenceEquals(exists, null); }
	}

	public class AnimationClip : Object
	{
		// Seconds; a host that makes clips gives them their length.
		public float length = 1f;
		public WrapMode wrapMode;
	}

	public sealed class AnimationState : TrackedReference
	{
		internal Animation m_Animation;
		public float time;
		public float speed = 1f;
		public float weight;
		public bool enabled;
		public WrapMode wrapMode;
		public AnimationClip clip;
		public string name;

		public float length { get { return clip != null ? clip.length : 1f; } }

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		internal WrapMode EffectiveWrap
		{
			get
			{
				if (wrapMode != WrapMode.Default) return wrapMode;
				if (m_Animation != null && m_Animation.wrapMode != WrapMode.Default) return m_Animation.wrapMode;
				return clip != null ? clip.wrapMode : WrapMode.Default;
			}
		}

		internal void Advance(float dt)
		{
			if (!enabled) return;
			time += dt * speed;
			if (EffectiveWrap == WrapMode.Default && (time >= length || time < 0f))
			{
				enabled = false;
				time = 0f;
				weight = 0f;
			}
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_States = new List<AnimationState>();
		public WrapMode wrapMode;
		public AnimationClip clip;
		public bool playAutomatically = true;

		public AnimationState this[string name]
		{
			get { return State(name); }
		}

		AnimationState Find(string name)
		{
			foreach (AnimationState s in m_States)
				if (s.name == name) return s;
			return null;
		}

		AnimationState State(string name)
		{
			AnimationState s = Find(name);
			if (s != null) return s;
			s = new AnimationState();
			s.m_Animation = this;
			s.name = name;
			m_States.Add(s);
			return s;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState s = State(newName);
			s.clip = clip;
			if (clip != null) s.wrapMode = clip.wrapMode;
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in m_States)
					if (s.enabled) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = Find(name);
			return s != null && s.enabled;
		}

		public bool Play()
		{
			if (clip == null) return m_States.Count > 0 && Play(m_States[0].name);
			if (Find(clip.name) == null) AddClip(clip, clip.name);
			return Play(clip.name);
		}

		// The object became active (Host): the default clip starts.
		internal void PlayAutomatically()
		{
			if (playAutomatically && clip != null && m_Enabled) Play();
		}

		public bool Play(string animation)
		{
			AnimationState target = State(animation);
			foreach (AnimationState s in m_States)
			{
				if (s == target) continue;
				s.enabled = false;
				s.time = 0f;
				s.weight = 0f;
			}
			target.enabled = true;
			target.time = target.speed < 0f ? target.length : 0f;
			target.weight = 1f;
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState s in m_States) StopState(s);
		}

		public void Stop(string name)
		{
			AnimationState s = Find(name);
			if (s != null) StopState(s);
		}

		static void StopState(AnimationState s)
		{
			s.enabled = false;
			s.time = 0f;
			s.weight = 0f;
		}

		// Applies the current state times to the object; nothing to apply here.
		public void Sample() { }

		public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }

		internal void Tick(float dt)
		{
			foreach (AnimationState s in m_States.ToArray()) s.Advance(dt);
		}

		// Gives a clone its own states (Object.Instantiate).
		internal void CopyStatesFrom(Animation source)
		{
			m_States.Clear();
			foreach (AnimationState s in source.m_States)
			{
				AnimationState c = new AnimationState();
				c.m_Animation = this;
				c.name = s.name; c.clip = s.clip; c.time = s.time; c.speed = s.speed; c.weight = s.weight;
				c.enabled = s.enabled; c.wrapMode = s.wrapMode;
				m_States.Add(c);
			}
		}
	}
}

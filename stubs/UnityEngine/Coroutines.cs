// Stand-in for the Unity 4 engine's coroutine types (UnityEngine.YieldInstruction, WaitForSeconds, Coroutine)
// and the scheduler that resumes them once per frame after Update (driven by Host.Step).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal bool done;
		// What the routine waits for: null (next frame), a time, or an object with isDone.
		internal object waitFor;
		internal float resumeAt;
		internal int lastFrame = -1;

		internal Coroutine() { }

		// Moves the routine to its next yield; false when it has finished (or thrown).
		internal void Advance()
		{
			bool more;
			lastFrame = Time.frameCount;
			try
			{
				more = routine.MoveNext();
			}
			catch (Exception e)
			{
				Host.Report(e);
				more = false;
			}
			if (!more)
			{
				done = true;
				waitFor = null;
				return;
			}
			waitFor = routine.Current;
			WaitForSeconds w = waitFor as WaitForSeconds;
			if (w != null) resumeAt = Time.time + w.m_Seconds;
		}

		internal bool Ready()
		{
			object w = waitFor;
			if (w == null) return true;
			if (w is WaitForSeconds) return Time.time >= resumeAt;
			WWW www = w as WWW;
			if (www != null) return www.isDone;
			AsyncOperation op = w as AsyncOperation;
			if (op != null) return op.isDone;
			Coroutine c = w as Coroutine;
			if (c != null) return c.done;
			return true;
		}
	}

	internal static class Coroutines
	{
		internal static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine();
			c.routine = routine;
			c.owner = owner;
			if (routine == null || !owner || !owner.gameObject.activeInHierarchy)
			{
				if (routine != null)
					Debug.LogWarning("Coroutine couldn't be started because the game object is inactive or destroyed");
				c.done = true;
				return c;
			}
			running.Add(c);
			c.Advance();
			if (c.done) running.Remove(c);
			return c;
		}

		// Resumes, after Update, every routine whose wait is over; one waiting on a nested routine that ends in this
		// pass resumes in the same frame.
		internal static void Tick()
		{
			for (int pass = 0; pass < 8; pass++)
			{
				bool resumed = false;
				foreach (Coroutine c in running.ToArray())
				{
					if (c.done) { running.Remove(c); continue; }
					if (!c.owner || !c.owner.gameObject.activeInHierarchy)
					{
						c.done = true;
						running.Remove(c);
						continue;
					}
					if (pass > 0 && !(c.waitFor is Coroutine)) continue;
					if (c.lastFrame == Time.frameCount || !c.Ready()) continue;
					c.Advance();
					resumed = true;
					if (c.done) running.Remove(c);
				}
				if (!resumed) break;
			}
		}
	}
}

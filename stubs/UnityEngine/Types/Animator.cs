// Stand-in for the engine's UnityEngine.Animator: keeps the bool parameters that are set (no state machine).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		Dictionary<string, bool> bools = new Dictionary<string, bool>();

		public void SetBool(string name, bool value)
		{
			bools[name] = value;
		}
	}
}

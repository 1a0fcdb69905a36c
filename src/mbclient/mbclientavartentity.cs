using System;
using System.Collections;

namespace mbclient
{
	// The entity that stands for the player on the server (account, then avatar).
	public class mbclientavartentity : mbcliententity {
		public mbclientavartentity(string uuid) : base(uuid)
		{
		}

		public virtual void on_become_player()
		{
		}

		public virtual void on_lose_server()
		{
		}

		public virtual void on_reconnected(string extramsg)
		{
			Console.WriteLine("on_reconnected {0}: {1}", id, extramsg);
		}
	}
}

using System;
using System.Collections;

namespace mbclient
{
	// An entity the server created on this client; the server calls its public methods by name.
	public class mbcliententity {
		public string id;
		protected mbclient client;

		public mbcliententity(string uuid)
		{
			id = uuid;
		}

		public void sethandle(mbclient handle)
		{
			client = handle;
		}
	}
}

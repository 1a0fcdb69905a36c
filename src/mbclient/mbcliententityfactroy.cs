using System;

namespace mbclient
{
	// Makes the client-side entity of the type the server names (the classes of client_avatar.cs).
	public class mbcliententityfactroy {
		public static mbcliententity create_entity(string entitytype, string id)
		{
			mbcliententity entity;
			switch (entitytype) {
			case "ClientAccount":
				entity = new ClientAccount(id);
				break;
			case "ClientAvatar":
				entity = new ClientAvatar(id);
				break;
			default:
				Console.WriteLine("unknown entity type {0}", entitytype);
				entity = new mbcliententity(id);
				break;
			}
			mbcliententitymanager.addentity(entity);
			return entity;
		}
	}
}

/*
 * Keeps one static id-to-mbcliententity map shared by all callers; a null or unknown id gives null
 * from getentity and is ignored by delentity.
 */
using System;
using System.Collections.Generic;

namespace mbclient
{
	// The entities the server created on this client, by id.
	public class mbcliententitymanager {
		private static Dictionary<string, mbcliententity> entities = new Dictionary<string, mbcliententity>();

		public static void addentity(mbcliententity entity)
		{
			// The indexer replaces an entity already stored under the same id rather than throwing
			// as Add would.
			entities[entity.id] = entity;
		}

		public static mbcliententity getentity(string id)
		{
			mbcliententity entity;
			if (id != null && entities.TryGetValue(id, out entity)) {
				return entity;
			}
			return null;
		}

		public static void delentity(string id)
		{
			if (id != null) {
				entities.Remove(id);
			}
		}
	}
}

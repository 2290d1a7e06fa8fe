// Stands in for the SmartFoxServer 2X client API (Sfs2X): a room of the zone, as the server reported it on joining.
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities
{
	public class Room
	{
		// The room's variables (its settings), by name
		public ISFSObject Variables { get; set; }

		public RoomVariable GetVariable(string name) { return Variables != null && Variables.ContainsKey(name) ? new RoomVariable(name, Variables) : null; }

		public Room(int id)
		{
			Id = id;
		}

		public int Id { get; private set; }

		// A game room, not the lobby
		public bool IsGame { get; set; }
	}
}

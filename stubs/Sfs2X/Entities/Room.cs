// Stands in for the SmartFoxServer 2X client API (Sfs2X): a room of the zone, as the server reported it on joining.
namespace Sfs2X.Entities
{
	public class Room
	{
		public Room(int id)
		{
			Id = id;
		}

		public int Id { get; private set; }

		// A game room, not the lobby
		public bool IsGame { get; set; }
	}
}

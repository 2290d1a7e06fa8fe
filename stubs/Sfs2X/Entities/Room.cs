// Stands in for the SmartFoxServer 2X client API (Sfs2X): a room of the zone, as the server reported it on joining.
namespace Sfs2X.Entities
{
	public class Room
	{
		public Room(int id, string name, string groupId, bool isGame, int userCount)
		{
			Id = id;
			Name = name;
			GroupId = groupId;
			IsGame = isGame;
			UserCount = userCount;
		}

		public int Id { get; private set; }
		public string Name { get; private set; }
		public string GroupId { get; private set; }
		public bool IsGame { get; private set; }
		public int UserCount { get; private set; }
	}
}

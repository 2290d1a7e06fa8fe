// Stands in for the SmartFoxServer 2X client API (Sfs2X): a user of the zone, as the server reported it.
namespace Sfs2X.Entities
{
	public class User
	{
		public User(int id, string name, bool isItMe)
		{
			Id = id;
			Name = name;
			IsItMe = isItMe;
		}

		public int Id { get; private set; }
		public string Name { get; private set; }
		public bool IsItMe { get; private set; }
	}
}

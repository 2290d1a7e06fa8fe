// Stands in for the SmartFoxServer 2X client API (Sfs2X): the connection settings handed to SmartFox.Connect.
namespace Sfs2X.Util
{
	public class ConfigData
	{
		public string Host { get; set; }
		public int Port { get; set; }
		public string Zone { get; set; }
	}
}

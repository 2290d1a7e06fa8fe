// Stands in for the SmartFoxServer 2X client API (Sfs2X): the SmartFox client's event names.
using System.Collections;

namespace Sfs2X.Core
{
	public class SFSEvent : BaseEvent
	{
		/// <summary>
		/// Only these event names are defined here; Sfs2X's SFSEvent has many more, such as
		/// PUBLIC_MESSAGE.
		/// </summary>
		public const string SOCKET_ERROR = "socketError";
		public const string CONNECTION = "connection";
		public const string CONNECTION_LOST = "connectionLost";
		public const string CONNECTION_RETRY = "connectionRetry";
		public const string CONNECTION_RESUME = "connectionResume";
		public const string LOGIN = "login";
		public const string LOGIN_ERROR = "loginError";
		public const string LOGOUT = "logout";
		public const string ROOM_JOIN = "roomJoin";
		public const string ROOM_JOIN_ERROR = "roomJoinError";
		public const string EXTENSION_RESPONSE = "extensionResponse";

		public SFSEvent(string type, Hashtable args) : base(type, args)
		{
		}
	}
}

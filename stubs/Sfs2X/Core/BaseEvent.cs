// Stands in for the SmartFoxServer 2X client API (Sfs2X): an event with its type and parameters.
using System.Collections;

namespace Sfs2X.Core
{
	public class BaseEvent
	{
		public BaseEvent(string type, Hashtable args)
		{
			Type = type;
			Params = args ?? new Hashtable();
		}

		public string Type { get; set; }
		public IDictionary Params { get; set; }
	}
}

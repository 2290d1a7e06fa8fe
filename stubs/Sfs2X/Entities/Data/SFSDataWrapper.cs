// Stands in for the SmartFoxServer 2X client API (Sfs2X): one typed value held by an SFSObject or SFSArray.
namespace Sfs2X.Entities.Data
{
	public class SFSDataWrapper
	{
		public SFSDataWrapper(int type, object data)
		{
			Type = type;
			Data = data;
		}

		public SFSDataWrapper(SFSDataType type, object data) : this((int)type, data)
		{
		}

		public int Type { get; private set; }
		public object Data { get; private set; }
	}
}

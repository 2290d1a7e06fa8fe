// Stands in for the SmartFoxServer 2X client API (Sfs2X): the key/value container of typed values.
using Sfs2X.Util;

namespace Sfs2X.Entities.Data
{
	public interface ISFSObject
	{
		bool ContainsKey(string key);
		string[] GetKeys();
		int Size();
		string GetDump();
		SFSDataWrapper GetData(string key);

		bool GetBool(string key);
		byte GetByte(string key);
		short GetShort(string key);
		int GetInt(string key);
		long GetLong(string key);
		string GetUtfString(string key);
		ByteArray GetByteArray(string key);
		ISFSArray GetSFSArray(string key);
		void PutInt(string key, int val);
		void PutUtfString(string key, string val);
		void PutByteArray(string key, ByteArray val);
	}
}

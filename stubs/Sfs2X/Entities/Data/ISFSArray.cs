// Stands in for the SmartFoxServer 2X client API (Sfs2X): the indexed container of typed values.
using System.Collections;

namespace Sfs2X.Entities.Data
{
	public interface ISFSArray : IEnumerable
	{
		int Count { get; }
		int Size();
		SFSDataWrapper GetWrappedElementAt(int index);
		string GetDump();
		int GetInt(int index);
		long GetLong(int index);
		string GetUtfString(int index);
		int[] GetIntArray(int index);
		ISFSArray GetSFSArray(int index);
		ISFSObject GetSFSObject(int index);
	}
}

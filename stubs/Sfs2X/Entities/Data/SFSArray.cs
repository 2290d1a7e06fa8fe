// Stands in for the SmartFoxServer 2X client API (Sfs2X): SFSArray, a real indexed container of typed values.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Sfs2X.Entities.Data
{
	public class SFSArray : ISFSArray
	{
		private readonly List<SFSDataWrapper> dataHolder = new List<SFSDataWrapper>();

		public int Count { get { return dataHolder.Count; } }

		public int Size()
		{
			return dataHolder.Count;
		}

		public object GetElementAt(int index)
		{
			return dataHolder[index].Data;
		}

		public SFSDataWrapper GetWrappedElementAt(int index)
		{
			return dataHolder[index];
		}

		public void Add(SFSDataWrapper val)
		{
			dataHolder.Add(val);
		}

		// Enumerates the stored values themselves (callers do foreach (ISFSObject o in array) and Cast<ISFSObject>()).
		public IEnumerator GetEnumerator()
		{
			foreach (SFSDataWrapper w in dataHolder) yield return w.Data;
		}

		public string GetDump()
		{
			var sb = new StringBuilder();
			foreach (SFSDataWrapper w in dataHolder) SFSData.Dump(sb, null, w, 0);
			return sb.ToString();
		}
		/// <summary>
		/// These getters read through SFSData.As, so a value stored as another numeric kind is
		/// converted, where Sfs2X's SFSArray casts the stored value and throws on a mismatch.
		/// </summary>
		public int GetInt(int index) { return SFSData.As<int>(GetElementAt(index)); }
		public long GetLong(int index) { return SFSData.As<long>(GetElementAt(index)); }
		public string GetUtfString(int index) { return SFSData.As<string>(GetElementAt(index)); }
		public int[] GetIntArray(int index) { return SFSData.As<int[]>(GetElementAt(index)); }
		public ISFSArray GetSFSArray(int index) { return SFSData.As<ISFSArray>(GetElementAt(index)); }
		public ISFSObject GetSFSObject(int index) { return SFSData.As<ISFSObject>(GetElementAt(index)); }
		public void AddBool(bool val) { Add(new SFSDataWrapper(SFSDataType.BOOL, val)); }
		public void AddSFSArray(ISFSArray val) { Add(new SFSDataWrapper(SFSDataType.SFS_ARRAY, val)); }
		public void AddInt(int val) { Add(new SFSDataWrapper(SFSDataType.INT, val)); }
		public void AddLong(long val) { Add(new SFSDataWrapper(SFSDataType.LONG, val)); }
		public void AddUtfString(string val) { Add(new SFSDataWrapper(SFSDataType.UTF_STRING, val)); }
		public void AddSFSObject(ISFSObject val) { Add(new SFSDataWrapper(SFSDataType.SFS_OBJECT, val)); }
	}
}

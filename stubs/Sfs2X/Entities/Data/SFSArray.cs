// Stands in for the SmartFoxServer 2X client API (Sfs2X): SFSArray, a real indexed container of typed values.
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Sfs2X.Util;

namespace Sfs2X.Entities.Data
{
	public class SFSArray : ISFSArray
	{
		private readonly List<SFSDataWrapper> dataHolder = new List<SFSDataWrapper>();

		public static SFSArray NewInstance()
		{
			return new SFSArray();
		}

		public static ISFSArray NewFromJsonData(string jsonStr)
		{
			return (ISFSArray)SFSData.FromJToken(SFSData.ParseJson(jsonStr)).Data;
		}

		public int Count { get { return dataHolder.Count; } }

		public int Size()
		{
			return dataHolder.Count;
		}

		public bool IsNull(int index)
		{
			return GetElementAt(index) == null;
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

		public string ToJson()
		{
			return SFSData.ToJToken(new SFSDataWrapper(SFSDataType.SFS_ARRAY, this)).ToString(Newtonsoft.Json.Formatting.None);
		}

		public string GetDump()
		{
			var sb = new StringBuilder();
			foreach (SFSDataWrapper w in dataHolder) SFSData.Dump(sb, null, w, 0);
			return sb.ToString();
		}

		public bool GetBool(int index) { return SFSData.As<bool>(GetElementAt(index)); }
		public byte GetByte(int index) { return SFSData.As<byte>(GetElementAt(index)); }
		public short GetShort(int index) { return SFSData.As<short>(GetElementAt(index)); }
		public int GetInt(int index) { return SFSData.As<int>(GetElementAt(index)); }
		public long GetLong(int index) { return SFSData.As<long>(GetElementAt(index)); }
		public float GetFloat(int index) { return SFSData.As<float>(GetElementAt(index)); }
		public double GetDouble(int index) { return SFSData.As<double>(GetElementAt(index)); }
		public string GetUtfString(int index) { return SFSData.As<string>(GetElementAt(index)); }
		public string GetText(int index) { return SFSData.As<string>(GetElementAt(index)); }
		public bool[] GetBoolArray(int index) { return SFSData.As<bool[]>(GetElementAt(index)); }
		public ByteArray GetByteArray(int index) { return SFSData.As<ByteArray>(GetElementAt(index)); }
		public int[] GetIntArray(int index) { return SFSData.As<int[]>(GetElementAt(index)); }
		public long[] GetLongArray(int index) { return SFSData.As<long[]>(GetElementAt(index)); }
		public double[] GetDoubleArray(int index) { return SFSData.As<double[]>(GetElementAt(index)); }
		public string[] GetUtfStringArray(int index) { return SFSData.As<string[]>(GetElementAt(index)); }
		public ISFSArray GetSFSArray(int index) { return SFSData.As<ISFSArray>(GetElementAt(index)); }
		public ISFSObject GetSFSObject(int index) { return SFSData.As<ISFSObject>(GetElementAt(index)); }

		public void AddNull() { Add(new SFSDataWrapper(SFSDataType.NULL, null)); }
		public void AddBool(bool val) { Add(new SFSDataWrapper(SFSDataType.BOOL, val)); }
		public void AddByte(byte val) { Add(new SFSDataWrapper(SFSDataType.BYTE, val)); }
		public void AddShort(short val) { Add(new SFSDataWrapper(SFSDataType.SHORT, val)); }
		public void AddInt(int val) { Add(new SFSDataWrapper(SFSDataType.INT, val)); }
		public void AddLong(long val) { Add(new SFSDataWrapper(SFSDataType.LONG, val)); }
		public void AddFloat(float val) { Add(new SFSDataWrapper(SFSDataType.FLOAT, val)); }
		public void AddDouble(double val) { Add(new SFSDataWrapper(SFSDataType.DOUBLE, val)); }
		public void AddUtfString(string val) { Add(new SFSDataWrapper(SFSDataType.UTF_STRING, val)); }
		public void AddText(string val) { Add(new SFSDataWrapper(SFSDataType.TEXT, val)); }
		public void AddBoolArray(bool[] val) { Add(new SFSDataWrapper(SFSDataType.BOOL_ARRAY, val)); }
		public void AddByteArray(ByteArray val) { Add(new SFSDataWrapper(SFSDataType.BYTE_ARRAY, val)); }
		public void AddIntArray(int[] val) { Add(new SFSDataWrapper(SFSDataType.INT_ARRAY, val)); }
		public void AddLongArray(long[] val) { Add(new SFSDataWrapper(SFSDataType.LONG_ARRAY, val)); }
		public void AddDoubleArray(double[] val) { Add(new SFSDataWrapper(SFSDataType.DOUBLE_ARRAY, val)); }
		public void AddUtfStringArray(string[] val) { Add(new SFSDataWrapper(SFSDataType.UTF_STRING_ARRAY, val)); }
		public void AddSFSArray(ISFSArray val) { Add(new SFSDataWrapper(SFSDataType.SFS_ARRAY, val)); }
		public void AddSFSObject(ISFSObject val) { Add(new SFSDataWrapper(SFSDataType.SFS_OBJECT, val)); }
	}
}

// Stands in for the SmartFoxServer 2X client API (Sfs2X): the byte buffer stored in SFSObjects.
namespace Sfs2X.Util
{
	public class ByteArray
	{
		public ByteArray()
		{
			Bytes = new byte[0];
		}

		public ByteArray(byte[] buf)
		{
			Bytes = buf;
		}

		public byte[] Bytes { get; set; }
	}
}

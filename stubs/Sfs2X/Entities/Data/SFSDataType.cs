// Stands in for the SmartFoxServer 2X client API (Sfs2X): the type tags of SFSObject/SFSArray values.
namespace Sfs2X.Entities.Data
{
	public enum SFSDataType
	{
		NULL = 0,
		BOOL = 1,
		BYTE = 2,
		SHORT = 3,
		INT = 4,
		LONG = 5,
		FLOAT = 6,
		DOUBLE = 7,
		UTF_STRING = 8,
		BOOL_ARRAY = 9,
		BYTE_ARRAY = 10,
		INT_ARRAY = 12,
		LONG_ARRAY = 13,
		DOUBLE_ARRAY = 15,
		UTF_STRING_ARRAY = 16,
		SFS_ARRAY = 17,
		SFS_OBJECT = 18,
		TEXT = 20
	}
}

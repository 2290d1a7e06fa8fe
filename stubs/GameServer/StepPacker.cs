// Part of the game server stand-in: packs the fields of a game step into bytes, each field in its bit width, the first
// field in the highest bits of the first byte (the inverse of the game client's DecompressByteArray).
namespace GameServer
{
	public static class StepPacker
	{
		public static byte[] Pack(int[] widths, params int[] values)
		{
			int bits = 0;
			foreach (int width in widths)
				bits += width;
			byte[] packed = new byte[(bits + 7) / 8];
			int position = 0;
			for (int i = 0; i < widths.Length; i++)
			{
				for (int bit = widths[i] - 1; bit >= 0; bit--, position++)
				{
					if ((values[i] >> bit & 1) != 0)
						packed[position / 8] |= (byte)(0x80 >> position % 8);
				}
			}
			return packed;
		}
	}
}

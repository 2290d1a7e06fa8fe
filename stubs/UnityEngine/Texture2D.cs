// Stand-in for UnityEngine.Texture2D (Unity engine): keeps the image's bytes and reads its size from a PNG header;
// nothing is decoded or drawn.
namespace UnityEngine
{
	public class Texture2D : Object
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public int width { get; private set; }
		public int height { get; private set; }

		// The image file the texture was loaded from
		public byte[] bytes { get; private set; }

		// The pixels set one by one (a new texture is blank); Apply keeps them as they are
		Color[] pixels;

		public void SetPixel(int x, int y, Color color)
		{
			if (pixels == null) pixels = new Color[width * height];
			pixels[y * width + x] = color;
		}

		public void Apply()
		{
		}

		// Only PNG files load; any other data leaves the texture as it was
		public bool LoadImage(byte[] data)
		{
			byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			if (data == null || data.Length < 24) return false;
			for (int i = 0; i < signature.Length; i++)
				if (data[i] != signature[i]) return false;
			width = BigEndian(data, 16);
			height = BigEndian(data, 20);
			bytes = data;
			return true;
		}

		static int BigEndian(byte[] data, int at)
		{
			return data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3];
		}
	}
}

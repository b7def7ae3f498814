// Stand-in for UnityEngine.Texture and Texture2D: keep their size and bytes (EncodeToPNG gives them back); nothing is drawn.
namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		byte[] _png = new byte[0];
		public Texture2D() : this(2, 2) { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public bool LoadImage(byte[] data)
		{
			_png = data ?? new byte[0];
			// A PNG's IHDR holds the size at bytes 16..23.
			if (_png.Length >= 24 && _png[1] == 'P' && _png[2] == 'N' && _png[3] == 'G')
			{
				width = (_png[16] << 24) | (_png[17] << 16) | (_png[18] << 8) | _png[19];
				height = (_png[20] << 24) | (_png[21] << 16) | (_png[22] << 8) | _png[23];
				return true;
			}
			return _png.Length > 0;
		}
		public byte[] EncodeToPNG() { return _png; }
		public void Apply() { }
	}
}

/*
 * Compresses and decompresses byte arrays in GZip format through in-memory streams. Decompress
 * reads the whole stream into a new array.
 */
using System.IO;
using System.IO.Compression;

//----------------------------------------------------------------------------
// Compressione GZip dei dati salvati (Util_File nei PlayerPrefs, mappa e
// formule del dungeon)
public class Util_Compress
{
	public static byte[] Compress(byte[] data)
	{
		using (MemoryStream output = new MemoryStream())
		{
			// The GZipStream must be disposed before ToArray, because disposing writes the final
			// block and footer; reading earlier would give truncated data.
			using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
			{
				gzip.Write(data, 0, data.Length);
			}
			
			return output.ToArray();
		}
	}
	
	public static byte[] Decompress(byte[] data)
	{
		using (GZipStream gzip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
		{
			using (MemoryStream output = new MemoryStream())
			{
				gzip.CopyTo(output);
				
				return output.ToArray();
			}
		}
	}
}

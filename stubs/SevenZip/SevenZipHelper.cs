// Stand-in for the SevenZip (LZMA SDK) helper the game packs its save files with; hands on to .NET's
// System.IO.Compression. A packed file is a head of 100 bytes (the given text, padded with zeros) and the
// compressed data after it.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace SevenZip
{
	public static class SevenZipHelper
	{
		const int HeadLength = 100;

		public static void Zip(Stream input, string path, string head)
		{
			using (FileStream file = new FileStream(path, FileMode.Create))
			{
				byte[] bytes = new byte[HeadLength];
				Encoding.UTF8.GetBytes(head ?? string.Empty, 0, head == null ? 0 : head.Length, bytes, 0);
				file.Write(bytes, 0, HeadLength);
				using (DeflateStream zip = new DeflateStream(file, CompressionLevel.Optimal))
					input.CopyTo(zip);
			}
		}

		// Unpacks the file at source into dest; head tells that the file starts with the 100-byte head.
		public static void Unzip(string source, string dest, bool head)
		{
			using (FileStream file = new FileStream(source, FileMode.Open, FileAccess.Read))
			{
				if (head)
					file.Seek(HeadLength, SeekOrigin.Begin);
				using (DeflateStream zip = new DeflateStream(file, CompressionMode.Decompress))
				using (FileStream output = new FileStream(dest, FileMode.Create))
					zip.CopyTo(output);
			}
		}
	}
}

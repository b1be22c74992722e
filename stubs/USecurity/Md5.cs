// Stand-in for the game's Assets.USecurity.Md5 helper (a security plug-in): hands on to .NET's MD5; the hash of
// the text's UTF-8 bytes in lower-case hex.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Assets.USecurity
{
	public static class Md5
	{
		public static string ComputeHash(string value)
		{
			return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(value))).ToLowerInvariant();
		}
	}
}

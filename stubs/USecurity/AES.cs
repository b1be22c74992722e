// Stand-in for the game's Assets.USecurity.AES helper (a security plug-in): hands on to .NET's AES. The key text
// gives the key (its SHA-256) and the IV (its MD5); the cipher text is Base64.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Assets.USecurity
{
	public static class AES
	{
		public static string Encrypt(string value, string key)
		{
			using (Aes aes = Create(key))
			{
				byte[] plain = Encoding.UTF8.GetBytes(value);
				return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
			}
		}

		public static string Decrypt2Str(string value, string key)
		{
			using (Aes aes = Create(key))
			{
				byte[] cipher = Convert.FromBase64String(value);
				return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length));
			}
		}

		static Aes Create(string key)
		{
			byte[] text = Encoding.UTF8.GetBytes(key);
			Aes aes = Aes.Create();
			aes.Key = SHA256.HashData(text);
			aes.IV = MD5.HashData(text);
			return aes;
		}
	}
}

using System;
using System.Security.Cryptography;
using System.Text;

namespace GameSecurity {
	public static class EncryptionHash {
		/// <summary>
		/// Lowercase hex MD5 of the UTF-8 text; the server checks request hashes with it.
		/// </summary>
		public static string Md5Sum(string text) {
			return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
		}
	}
}

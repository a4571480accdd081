using System;
using System.Security.Cryptography;
using System.Text;

namespace GameSecurity {
	/// <summary>
	/// Authenticated encryption (AES-GCM) of text for saves, logs and cached levels. The output is
	/// Base64 of nonce, tag and cipher text; Decrypt throws on any text it did not make.
	/// </summary>
	public static class StringCipher {
		const string passphrase = "math quiz local data";
		const int nonceSize = 12;
		const int tagSize = 16;
		static readonly byte[] key = SHA256.HashData(Encoding.UTF8.GetBytes(passphrase));

		public static string Encrypt(string text) {
			byte[] plain = Encoding.UTF8.GetBytes(text);
			byte[] data = new byte[nonceSize + tagSize + plain.Length];
			RandomNumberGenerator.Fill(data.AsSpan(0, nonceSize));
			using (AesGcm aes = new AesGcm(key, tagSize)) {
				aes.Encrypt(data.AsSpan(0, nonceSize), plain, data.AsSpan(nonceSize + tagSize), data.AsSpan(nonceSize, tagSize));
			}
			return Convert.ToBase64String(data);
		}

		public static string Decrypt(string text) {
			byte[] data = Convert.FromBase64String(text);
			if(data.Length < nonceSize + tagSize){
				throw new CryptographicException("StringCipher.Decrypt: text too short");
			}
			byte[] plain = new byte[data.Length - nonceSize - tagSize];
			using (AesGcm aes = new AesGcm(key, tagSize)) {
				aes.Decrypt(data.AsSpan(0, nonceSize), data.AsSpan(nonceSize + tagSize), data.AsSpan(nonceSize, tagSize), plain);
			}
			return Encoding.UTF8.GetString(plain);
		}
	}
}

/*
 * Keeps append-only text logs in PlayerPrefs, one per key. The entries are joined with '|' and the
 * whole string is stored encrypted.
 */
using UnityEngine;

public class GameLog {
	public static void AddLog(string key, string text) {
		if(PlayerPrefs.HasKey(key)) {
			try {
				// The stored text is decrypted, extended and encrypted again; if decryption
				// throws, the old contents are replaced by the new entry alone.
				PlayerPrefs.SetString(key, GameSecurity.StringCipher.Encrypt( GameSecurity.StringCipher.Decrypt(PlayerPrefs.GetString(key)) + '|' + text));
			} catch {
				PlayerPrefs.SetString(key, GameSecurity.StringCipher.Encrypt(text));
			}
		} else {
			PlayerPrefs.SetString(key, GameSecurity.StringCipher.Encrypt(text));
		}
	}

	public static string GetLog(string key) {
		if(PlayerPrefs.HasKey(key)) {
			try {
				return GameSecurity.StringCipher.Decrypt(PlayerPrefs.GetString(key));
			} catch {
				// Unreadable data is deleted so it does not fail again.
				PlayerPrefs.DeleteKey(key);
				return null;
			}
		}
		return null;
	}

	public static void ClearLog(string key) {
		if(PlayerPrefs.HasKey(key)) {
			PlayerPrefs.DeleteKey(key);
		}
	}
}

/*
 * Holds the current text table as JSON in a lazily created singleton. Lookups fall back to the key
 * itself, so untranslated keys still show readable text.
 */
using UnityEngine;
using SimpleJSON;

namespace TextLocalization {
	public class Language {
		private static Language _instance;
		public static Language instance {
			get {
				if(_instance == null) {
					_instance = new Language();
				}
				return _instance;
			}
			
			// Allows the whole table holder to be swapped or cleared; a null causes a fresh empty
			// one on next access.
			set {
				_instance = value;
			}
		}

		public JSONClass txtJSON;

		public static void setLanguage(string text) {
			instance.txtJSON = (JSONClass)(SimpleJSON.JSONNode.Parse(text));
		}

		public static void loadFromResources(string file) {
			string txt = ((TextAsset)Resources.Load (file)).text;
			instance.txtJSON = (JSONClass)(SimpleJSON.JSONNode.Parse(txt));
		}

		/// <summary>
		/// Returns the key unchanged when no table is loaded or the key is missing.
		/// </summary>
		public static string text(string txt) {
			if(instance.txtJSON == null) {
				return txt;
			}
			string trans = instance.txtJSON[txt];
			if(trans == null) {
				return txt;
			}
			return trans;
		}

		/// <summary>
		/// Needs a table from setLanguage or loadFromResources first, since it merges into the
		/// existing one.
		/// </summary>
		public static void appendLanguage(string text) {
			instance.txtJSON.AppendParse(text);
		}

		/// <summary>
		/// Translates each piece separately and concatenates them. With "a" mapped to "X" and no
		/// entry for "b", text("a", "b") gives "Xb".
		/// </summary>
		public static string text(params string[] txt) {
			if(instance.txtJSON == null) {
				return string.Join(string.Empty, txt);
			}

			string fin = string.Empty;
			string s;
			for(int n=0; n<txt.Length; n++) {
				s = instance.txtJSON[txt[n]];
				if(s != null) {
					fin += s;
				} else {
					fin += txt[n];
				}
			}
			return fin;
		}
	}
}

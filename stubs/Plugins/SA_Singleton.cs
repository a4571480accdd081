// Stand-in for the plug-ins' singleton base (SA_Singleton) and the stand-in account settings the plug-in stand-ins read.
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Lazily created single instance of T; a plain object, no GameObject needed.
/// </summary>
public class SA_Singleton<T> where T : class, new() {
	static T _instance;

	public static T instance {
		get {
			if(_instance == null) {
				_instance = new T();
			}
			return _instance;
		}
	}
}

/// <summary>
/// Settings of the stand-in accounts, read from environment variables at each use.
/// </summary>
static class PluginSettings {
	public static string Get(string name, string def) {
		string v = Environment.GetEnvironmentVariable(name);
		return string.IsNullOrEmpty(v) ? def : v;
	}

	public static List<string> GetList(string name, string def) {
		List<string> list = new List<string>();
		foreach(string s in Get(name, def).Split(',')) {
			if(s.Trim().Length > 0) {
				list.Add(s.Trim());
			}
		}
		return list;
	}

	/// <summary>
	/// The string as a quoted JSON string.
	/// </summary>
	public static string Quote(string s) {
		StringBuilder sb = new StringBuilder("\"");
		foreach(char c in s ?? string.Empty) {
			switch(c) {
			case '"': sb.Append("\\\""); break;
			case '\\': sb.Append("\\\\"); break;
			case '\n': sb.Append("\\n"); break;
			case '\r': sb.Append("\\r"); break;
			case '\t': sb.Append("\\t"); break;
			default:
				if(c < ' ') {
					sb.Append("\\u").Append(((int)c).ToString("x4"));
				} else {
					sb.Append(c);
				}
				break;
			}
		}
		return sb.Append('"').ToString();
	}
}

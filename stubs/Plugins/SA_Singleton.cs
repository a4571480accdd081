// Stand-in for the plug-ins' singleton base (SA_Singleton) and the stand-in account settings the plug-in stand-ins read.
using System;
using System.Collections.Generic;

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
		return new SimpleJSON.JSONData(s ?? string.Empty, true).ToString();
	}
}

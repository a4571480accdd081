// Stand-in for the native dialog and share plug-ins (AndroidDialog, AndroidSocialGate) and their event types (UnionAssets.FLE).
using System.Collections.Generic;
using UnityEngine;
using UnionAssets.FLE;

namespace UnionAssets.FLE {
	public delegate void DataEventHandlerFunction(CEvent e);

	public class CEvent {
		public string name { get; private set; }
		public object data { get; private set; }
		public object dispatcher { get; private set; }

		public CEvent(string name, object data, object dispatcher) {
			this.name = name;
			this.data = data;
			this.dispatcher = dispatcher;
		}
	}
}

public enum AndroidDialogResult {
	YES,
	NO
}

/// <summary>
/// A dialog stays open until Answer answers it; Answer takes the newest open one.
/// </summary>
public class AndroidDialog {
	static readonly List<AndroidDialog> open = new List<AndroidDialog>();
	readonly Dictionary<string, List<DataEventHandlerFunction>> listeners = new Dictionary<string, List<DataEventHandlerFunction>>();

	public static AndroidDialog Create(string title, string message, string yes, string no) {
		AndroidDialog d = new AndroidDialog();
		open.Add(d);
		Debug.Log("Dialog: " + title + " | " + message + " [" + yes + "/" + no + "]");
		return d;
	}

	/// <summary>
	/// Dispatches "complete" with the result (a boxed int) as data.
	/// </summary>
	public static void Answer(AndroidDialogResult result) {
		if(open.Count == 0) {
			Debug.Log("Dialog: none open");
			return;
		}
		AndroidDialog d = open[open.Count - 1];
		open.RemoveAt(open.Count - 1);
		d.dispatch("complete", (int)result);
	}

	public void addEventListener(string name, DataEventHandlerFunction handler) {
		if(!listeners.ContainsKey(name)) {
			listeners[name] = new List<DataEventHandlerFunction>();
		}
		listeners[name].Add(handler);
	}

	public void removeEventListener(string name, DataEventHandlerFunction handler) {
		if(listeners.ContainsKey(name)) {
			listeners[name].Remove(handler);
		}
	}

	void dispatch(string name, object data) {
		if(!listeners.ContainsKey(name)) {
			return;
		}
		CEvent e = new CEvent(name, data, this);
		foreach(DataEventHandlerFunction h in listeners[name].ToArray()) {
			h(e);
		}
	}
}

public static class AndroidSocialGate {
	public static void StartShareIntent(string caption, string message, Texture2D texture, string packageNamePattern) {
		// Only prints: no share chooser opens and the texture goes nowhere, unlike the plug-in,
		// which starts an Android share intent.
		Debug.Log("Share (" + packageNamePattern + "): " + caption + " | " + message + (texture != null ? " [image]" : ""));
	}
}

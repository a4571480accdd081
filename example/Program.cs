/*
 * Runs the game without the engine's editor: it reads options, sets Application's data path,
 * language and reachability, starts StubServer.GameServer and maps every host to it, loads a
 * scene, then carries out one command per input line. Each command reaches an object through Find
 * (or Touch, which also requires it to be active) by a slash path of names, acts on it by message,
 * reflection or UIInput, and then runs one Engine.Frame, except after wait, show and unknown
 * words. Show prints paths built by Name, which Find accepts back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The start: does the engine's part in Unity's place. It starts the server stand-in, points the game's addresses
/// at it, loads the scenes and passes on a player's commands, one a line, running frames between them.
/// </summary>
public static class Program {
	public static int Main(string[] args) {
		return Run(args, Console.In);
	}

	public static int Run(string[] args, TextReader input) {
		// Without --data, every run shares one folder under the system temp path, so saved data
		// carries over between runs.
		string data = Path.Combine(Path.GetTempPath(), "mathquiz-data"), lang = "English", seed = null;
		bool offline = false;
		int scene = 0;
		for(int i = 0; i < args.Length; i++) {
			switch(args[i]) {
			case "--data": data = args[++i]; break;
			case "--lang": lang = args[++i]; break;
			case "--offline": offline = true; break;
			case "--seed": seed = args[++i]; break;
			case "--scene": scene = int.Parse(args[++i]); break;
			default: Console.WriteLine("unknown option " + args[i]); return 2;
			}
		}
		Directory.CreateDirectory(data);
		Application.persistentDataPath = data;
		Application.systemLanguage = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), lang, true);
		SetOnline(!offline);

		StubServer.GameServer server = new StubServer.GameServer(seed);
		// "*=" maps every host name to the address Start returns; it is set before any scene
		// loads.
		Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "*=" + server.Start());

		Scenes.Register();
		Application.LoadLevel(scene);
		// One frame after loading, so the first scene is up before the first command.
		Engine.Frame();

		string line;
		while((line = input.ReadLine()) != null) {
			line = line.Trim();
			if(line.Length == 0 || line.StartsWith("#"))
				continue;
			Console.WriteLine("> " + line);
			if(line == "quit")
				break;
			// A failing command only prints its message; later lines still run.
			try {
				Command(line);
			} catch(Exception e) {
				Console.WriteLine("error: " + e.Message);
			}
		}
		server.Stop();
		return 0;
	}

	static void SetOnline(bool online) {
		Application.internetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
	}

	static void Command(string line) {
		// Split into the verb and the rest of the line; rest is null for a lone word such as
		// "show".
		string[] w = line.Split(' ', 2);
		string rest = w.Length > 1 ? w[1] : null;
		switch(w[0]) {
		case "press":
			// Press and release go out in separate frames, and the frame after the switch follows
			// the release.
			GameObject pressed = Touch(rest);
			pressed.SendMessage("OnPress", true);
			Engine.Frame();
			pressed.SendMessage("OnPress", false);
			break;
		case "drag":
			Touch(rest).SendMessage("OnDrag", Vector2.zero);
			break;
		case "call":
			// call PATH METHOD [ARG]: the limit of 3 keeps spaces inside ARG.
			string[] c = rest.Split(' ', 3);
			Call(Touch(c[0]), c[1], c.Length > 2 ? c[2] : null);
			break;
		case "type":
			string[] t = rest.Split(' ', 2);
			Touch(t[0]).GetComponent<UIInput>().value = t.Length > 1 ? t[1] : string.Empty;
			break;
		case "key":
			Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
			break;
		case "dialog":
			AndroidDialog.Answer(rest == "yes" ? AndroidDialogResult.YES : AndroidDialogResult.NO);
			break;
		case "online":
		case "offline":
			SetOnline(w[0] == "online");
			break;
		case "wait":
			// Invariant culture, so "4.6" parses whatever the system locale; wait runs its own
			// frames and skips the extra one.
			Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture));
			return;
		case "show":
			if(rest == null) {
				// A bare "show" prints every root with its "#n" name.
				foreach(GameObject root in Engine.Roots())
					Show(root, Name(root));
			} else {
				Show(Find(rest), rest);
			}
			return;
		default:
			Console.WriteLine("commands: press, drag, call, type, key, dialog, online, offline, wait, show, quit");
			return;
		}
		Engine.Frame();
	}

	/// <summary>What a button's or an input's event delegate does in a scene: calls METHOD on the object's component that has it.</summary>
	static void Call(GameObject go, string method, string arg) {
		foreach(Component comp in go.GetComponents<Component>()) {
			// DeclaredOnly with a walk up BaseType finds private methods of base classes too; the
			// first component and type holding the name win.
			for(Type type = comp.GetType(); type != null; type = type.BaseType) {
				MethodInfo m = type.GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly);
				if(m == null)
					continue;
				ParameterInfo[] p = m.GetParameters();
				object[] a = new object[p.Length];
				if(p.Length > 0)
					a[0] = p[0].ParameterType.IsEnum ? Enum.Parse(p[0].ParameterType, arg) : Convert.ChangeType(arg, p[0].ParameterType, CultureInfo.InvariantCulture);
				m.Invoke(m.IsStatic ? null : comp, a);
				return;
			}
		}
		throw new Exception(go.name + " has no " + method);
	}

	/// <summary>Finds an object by its path of names; "#n" picks the n-th of equal names.</summary>
	static GameObject Find(string path) {
		GameObject found = null;
		foreach(string part in path.Split('/')) {
			string[] p = part.Split('#');
			// n counts from 1; for "Q(Clone)#2" the first match brings n to 1, the second to 0 and
			// is picked.
			int n = p.Length > 1 ? int.Parse(p[1]) : 1;
			// The first part is looked up among roots, each later part among the children of the
			// previous match.
			List<GameObject> candidates = found == null ? Engine.Roots() : Children(found);
			found = null;
			foreach(GameObject go in candidates) {
				if(go.name == p[0] && --n == 0) {
					found = go;
					break;
				}
			}
			if(found == null)
				throw new Exception("no object " + path);
		}
		return found;
	}

	/// <summary>An object on the screen that a player can reach.</summary>
	static GameObject Touch(string path) {
		GameObject go = Find(path);
		if(!go.activeInHierarchy)
			throw new Exception(path + " is not on the screen");
		return go;
	}

	static List<GameObject> Children(GameObject go) {
		List<GameObject> list = new List<GameObject>();
		for(int i = 0; i < go.transform.childCount; i++)
			list.Add(go.transform.GetChild(i).gameObject);
		return list;
	}

	/// <summary>The object's name, with "#n" when it is the n-th of equal names among its siblings.</summary>
	static string Name(GameObject go) {
		// n ends as go's place among equal names up to itself: the first gets no suffix, the
		// second of two "Q(Clone)" becomes "Q(Clone)#2", as Find expects.
		List<GameObject> siblings = go.transform.parent == null ? Engine.Roots() : Children(go.transform.parent.gameObject);
		int n = 0;
		foreach(GameObject s in siblings) {
			if(s.name == go.name)
				n++;
			if(s == go)
				break;
		}
		return n > 1 ? go.name + "#" + n : go.name;
	}

	/// <summary>Prints the screen under go: active labels with their text, sprites with their sprite name, inputs, bars and lists.</summary>
	static void Show(GameObject go, string path) {
		// An inactive object hides its whole subtree, so only what a player can see is printed.
		if(!go.activeInHierarchy)
			return;
		UILabel label = go.GetComponent<UILabel>();
		if(label != null && label.enabled)
			Console.WriteLine(path + ": " + label.text);
		UISprite sprite = go.GetComponent<UISprite>();
		if(sprite != null && sprite.enabled)
			Console.WriteLine(path + " [" + sprite.spriteName + "]");
		UIProgressBar bar = go.GetComponent<UIProgressBar>();
		if(bar != null)
			Console.WriteLine(path + " (" + bar.value.ToString("0.00", CultureInfo.InvariantCulture) + ")");
		UITextList list = go.GetComponent<UITextList>();
		if(list != null)
			foreach(string l in list.lines)
				Console.WriteLine(path + " | " + l);
		foreach(GameObject child in Children(go))
			Show(child, path + "/" + Name(child));
	}
}

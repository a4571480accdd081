using UnityEngine;

/// <summary>
/// What a scene file holds in Unity: objects, their components and the fields set on them. The start builds
/// each scene under an inactive root, sets every field, then activates it, as Unity loads a scene.
/// </summary>
static class Build {
	/// <summary>A new object under parent (a root when parent is null).</summary>
	public static GameObject Obj(string name, GameObject parent) {
		GameObject go = new GameObject(name);
		if(parent != null)
			go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>A new object under parent holding one component T.</summary>
	public static T Add<T>(string name, GameObject parent) where T : Component {
		return Obj(name, parent).AddComponent<T>();
	}

	public static UILabel Label(string name, GameObject parent, string text = "") {
		UILabel l = Add<UILabel>(name, parent);
		l.text = text;
		return l;
	}

	public static UISprite Sprite(string name, GameObject parent, string spriteName = "") {
		UISprite s = Add<UISprite>(name, parent);
		s.spriteName = spriteName;
		return s;
	}

	/// <summary>A touchable button: the script T, an NGUI UIButton and a collider on one object.</summary>
	public static T Button<T>(string name, GameObject parent) where T : Component {
		GameObject go = Obj(name, parent);
		go.AddComponent<UIButton>();
		go.AddComponent<Collider>();
		return go.AddComponent<T>();
	}
}

// Stand-in for NGUI: widgets, panels, buttons, inputs and bars that keep the state the scripts give them.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;

	public Transform cachedTransform { get { return transform; } }

	public float alpha {
		get { return color.a; }
		set { color = new Color(color.r, color.g, color.b, value); }
	}
}

public class UILabel : UIWidget {
	public string text = string.Empty;
	public int fontSize = 20;
	public int maxLineCount = 0;
}

public class UISprite : UIWidget {
	public string spriteName;

	public Vector2 localSize { get { return new Vector2(width, height); } }

	public void SetDimensions(int w, int h) {
		width = w;
		height = h;
	}
}

public class UIPanel : MonoBehaviour {
	public Vector2 clipOffset;

	public Transform cachedTransform { get { return transform; } }
}

public class UIButtonColor : MonoBehaviour {
	public enum State { Normal, Hover, Pressed, Disabled }

	public State state = State.Normal;

	public void SetState(State state, bool immediate) {
		this.state = state;
	}
}

public class UIButton : UIButtonColor {
}

public class UIInput : MonoBehaviour {
	public UILabel label;
	public bool isSelected;
	string mValue = string.Empty;

	// As in NGUI, the input's label shows its value.
	public string value {
		get { return mValue; }
		set {
			mValue = value;
			if (label != null) label.text = value;
		}
	}
}

public class UITextList : MonoBehaviour {
	public List<string> lines = new List<string>();

	public void Clear() {
		lines.Clear();
	}

	public void Add(string text) {
		lines.Add(text);
	}
}

public class UIProgressBar : MonoBehaviour {
	float mValue = 1f;

	public float value {
		get { return mValue; }
		set { mValue = Math.Clamp(value, 0f, 1f); }
	}
}

public class UISlider : UIProgressBar {
}

public class UIScrollView : MonoBehaviour {
	// Moves the view's transform and shifts its panel's clip offset the opposite way, so the content scrolls.
	public void MoveRelative(Vector3 relative) {
		transform.localPosition += relative;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) panel.clipOffset = new Vector2(panel.clipOffset.x - relative.x, panel.clipOffset.y - relative.y);
	}
}

public static class NGUIText {
	static readonly Regex symbols = new Regex(@"\[(?:[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|[0-9a-fA-F]{2}|-|/?[bisuc]|/?sub|/?sup|/?url(?:=[^\]]*)?)\]");

	// Removes NGUI's [..] markup: colours like [ff0000], [-], [b], [/b], [i], [u], [s], [sub], [sup], [url=..].
	public static string StripSymbols(string text) {
		return text == null ? null : symbols.Replace(text, string.Empty);
	}
}

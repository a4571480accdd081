using UnityEngine;

/// <summary>
/// A floating label: it runs the intro package's tweens, holds, runs the outro package, and
/// PlayAndForget then destroys it.
/// </summary>
public static class TextEffect {
	public static UILabel Play(string text, int size, Vector3 screenPos, TextEffectPackage intro, float hold, TextEffectPackage outro) {
		return start(text, size, screenPos, intro, hold, outro, false);
	}

	public static void PlayAndForget(string text, int size, Vector3 screenPos, TextEffectPackage intro, float hold, TextEffectPackage outro) {
		start(text, size, screenPos, intro, hold, outro, true);
	}

	static UILabel start(string text, int size, Vector3 screenPos, TextEffectPackage intro, float hold, TextEffectPackage outro, bool forget) {
		GameObject go = new GameObject("TextEffect");
		go.transform.localPosition = screenPos;
		UILabel label = go.AddComponent<UILabel>();
		label.text = text;
		label.fontSize = size;
		TextEffectRunner runner = go.AddComponent<TextEffectRunner>();
		runner.label = label;
		runner.intro = intro;
		runner.hold = hold;
		runner.outro = outro;
		runner.forget = forget;
		intro.step(label, 0f);
		return label;
	}
}

/// <summary>
/// Drives one TextEffect frame by frame.
/// </summary>
public class TextEffectRunner : MonoBehaviour {
	public UILabel label;
	public TextEffectPackage intro, outro;
	public float hold;
	public bool forget;
	private int stage = 0; // 0 intro, 1 hold, 2 outro, 3 done

	void Update() {
		switch(stage){
		case 0:
			if(intro.step(label, Time.deltaTime)) stage = 1;
			break;
		case 1:
			hold -= Time.deltaTime;
			if(hold <= 0) stage = 2;
			break;
		case 2:
			if(outro.step(label, Time.deltaTime)){
				stage = 3;
				if(forget) Destroy(gameObject);
			}
			break;
		}
	}
}

public class TextEffectPackage {
	private TextTween[] tweens;

	public TextEffectPackage(params TextTween[] tweens) {
		this.tweens = tweens;
	}

	/// <summary>
	/// Advances every tween; true once all of them have finished.
	/// </summary>
	public bool step(UILabel label, float deltaTime) {
		bool done = true;
		foreach(TextTween t in tweens){
			if(!t.step(label, deltaTime)) done = false;
		}
		return done;
	}
}

/// <summary>
/// One animated property; its timer runs from 0 to 1 at speed per second.
/// </summary>
public abstract class TextTween {
	private float speed;
	private float timer = 0f;

	protected TextTween(float speed) {
		this.speed = speed;
	}

	public bool step(UILabel label, float deltaTime) {
		timer += deltaTime * speed;
		if(timer > 1f) timer = 1f;
		apply(label, timer);
		return timer >= 1f;
	}

	protected abstract void apply(UILabel label, float t);
}

public class TextColorTween : TextTween {
	private Color from, to;

	public TextColorTween(Color from, Color to, float speed) : base(speed) {
		this.from = from;
		this.to = to;
	}

	protected override void apply(UILabel label, float t) {
		label.color = Color.Lerp(from, to, t);
	}
}

public class TextScaleTween : TextTween {
	private float from, to;

	public TextScaleTween(float from, float to, float speed) : base(speed) {
		this.from = from;
		this.to = to;
	}

	protected override void apply(UILabel label, float t) {
		label.transform.localScale = Vector3.one * Mathf.Lerp(from, to, t);
	}
}

public class TextPositionTween : TextTween {
	private Vector3 from, to;
	private Vector3 origin;
	private bool started = false;

	public TextPositionTween(Vector3 from, Vector3 to, float speed) : base(speed) {
		this.from = from;
		this.to = to;
	}

	/// <summary>
	/// from and to are offsets from the label's screen position.
	/// </summary>
	protected override void apply(UILabel label, float t) {
		if(!started){
			origin = label.transform.localPosition;
			started = true;
		}
		label.transform.localPosition = origin + Vector3.Lerp(from, to, t);
	}
}

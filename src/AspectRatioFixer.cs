/*
 * Stretches UI horizontally on screens wider than 9:16 portrait. The ratio is computed once and
 * shared by all instances through static fields. Each instance then scales its own sprite or
 * transform, moves its children, or does both, depending on its chosen type.
 */
using UnityEngine;

public class AspectRatioFixer : MonoBehaviour {
	/// <summary>
	/// Static, so the screen is measured only by the first instance to start; a later change of
	/// resolution is not picked up.
	/// </summary>
	private static bool init;
	static bool needFix = false;
	static float fixRate = 1.0f;
	public enum fixerType {scaleThis, scaleThisAndChildren, repositionChildren, scaleThisAndRepositionChildren}
	public fixerType type;

	static void initialize() {
		float ratio = (float)Screen.width/(float)Screen.height;
		// The small tolerance keeps an exact 9:16 screen from counting as wider. A 1200x1920
		// screen gives a ratio of 0.625, so fixRate is 0.625 / 0.5625, about 1.111.
		if(ratio > 9f/16f+0.0001f) {
			needFix = true;
			fixRate = ratio/(9f/16f);
		}

		init = true;
	}

	// Use this for initialization
	void Start () {
		if(!init) {
			initialize();
		}

		if(needFix) {
			switch(type) {
			case fixerType.scaleThis:
				ScaleThis();
				break;
			case fixerType.scaleThisAndChildren:
				ScaleThisAndChildren();
				break;
			case fixerType.repositionChildren:
				RepositionChildren();
				break;
			case fixerType.scaleThisAndRepositionChildren:
				ScaleThis();
				RepositionChildren();
				break;
			}
		}
	}

	void ScaleThis() {
		UISprite spr = GetComponent<UISprite>();
		if(spr == null) {
			return;
		}

		// Only the width grows; it is truncated to an int, so 100 * 1.111 gives 111.
		spr.SetDimensions( (int)(spr.localSize.x*fixRate), (int)(spr.localSize.y));
	}

	void ScaleThisAndChildren() {
		// This replaces any existing local scale, not multiplying it, and stretches all children
		// along with this object.
		transform.localScale = new Vector3(fixRate,1.0f,1.0f);
	}

	void RepositionChildren() {
		Transform myTrans = transform;
		for(int n=0;n<myTrans.childCount;n++) {
			Transform childTrans = myTrans.GetChild (n);
			// Only the direct children's x offsets are multiplied, spreading them apart without
			// resizing them.
			childTrans.localPosition = new Vector3 (childTrans.localPosition.x * fixRate, childTrans.localPosition.y, childTrans.localPosition.z);
		}
	}
}

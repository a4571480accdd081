/*
 * Fades a widget in and slides it from an offset to its original local position each time the
 * object is enabled. The original position is captured on first use and kept for later runs.
 */
using UnityEngine;
using System.Collections;

public class FadeIn : MonoBehaviour {
	UIWidget myWidget;
	float fadeInTimer;
	float flyInTimer;

	public float fadeInSpeed;
	public float flyInSpeed;
	public Vector3 flyInOrigin;

	private bool init;
	Vector3 origPos;
	Vector3 startPos;

	void OnEnable() {
		if(!init) {
			initialize();
		}
		StartCoroutine(tween());
	}

	public void resetPos() {
		if(!init) {
			initialize();
		}
		myWidget.cachedTransform.localPosition = origPos;
	}

	public void initialize() {
		myWidget = GetComponent<UIWidget>();
		// Cached once so that later runs still return to the first recorded position rather than
		// to wherever a tween left the widget.
		origPos = myWidget.cachedTransform.localPosition;
		startPos = origPos + flyInOrigin;
		init = true;
	}
	
	IEnumerator tween() {
		fadeInTimer = flyInTimer = 0;
		// Alpha and position advance at separate speeds; the loop ends only when both timers pass
		// 1, and Lerp clamps whichever finished first.
		while(fadeInTimer <= 1.0f || flyInTimer <= 1.0f) {
			fadeInTimer += Time.deltaTime * fadeInSpeed;
			flyInTimer += Time.deltaTime * flyInSpeed;
			myWidget.alpha = Mathf.Lerp(0, 1, fadeInTimer);
			myWidget.cachedTransform.localPosition = Vector3.Lerp(startPos, origPos, flyInTimer);
			yield return null;
		}
	}
}

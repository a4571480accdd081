/*
 * Shakes the transform it is attached to, through a static reference set in Start. Each shake runs
 * as a coroutine that offsets local position, and also rotation for ordinary shakes, along a
 * curve. At the end it resets the transform to zero.
 */
using UnityEngine;
using System.Collections;

public class CameraShake : MBehaviour {
	public static CameraShake camShake;
	/// <summary>
	/// Frame number of the last shake step, used to let several shakes running at once add their
	/// offsets instead of overwriting each other.
	/// </summary>
	int setCurveTime = 0;
	public AnimationCurve shakeC = new AnimationCurve (
		new Keyframe(0f,0.5f), 
		new Keyframe(0.33f,1f),
		new Keyframe(0.66f,0f),
		new Keyframe(1f,0.5f)
		);

	public AnimationCurve equakeC = new AnimationCurve (
		new Keyframe(0f,0.5f), 
		new Keyframe(0.33f,1f),
		new Keyframe(0.66f,0f),
		new Keyframe(1f,0.5f)
		);

	void Start () {
		camShake = this;
	}

	public static void earthquake(float duration) {
		// Earthquakes move only along y and do not rotate.
		camShake.StartCoroutine(camShake.shakeIt(new Vector3(0f,1f,0f), Vector3.zero, duration, true));
	}

	public static void shake(Vector3 pos, Vector3 rot) {
		camShake.StartCoroutine (camShake.shakeIt (pos, rot, 0.6f));
	}
	public IEnumerator shakeIt(Vector3 posForce, Vector3 rotForce, float duration, bool earthquake=false){
		float t = Time.deltaTime;

		while (t<=duration) {
			// The first shake to run in a frame sets the position outright, and any other running
			// in the same frame adds to it. An ordinary shake uses (curve - 0.5) * 8: at a third
			// of the way through, the curve is 1, giving +4 * posForce.
			if(Time.frameCount == setCurveTime) {
				// For an earthquake, the first and last quarter second follow the whole curve, and
				// the middle repeats the curve's first half-second every 0.5 s; the offset is
				// scaled by 5, so it stays within ±2.5 * posForce.
				transform.localPosition += posForce * (earthquake?(equakeC.Evaluate (t<0.25f || duration-t<0.25f ? t%1f : (t-0.25f)%0.5f)-0.5f)*5:(shakeC.Evaluate (t/duration)-0.5f)*8);
			}
			else {
				transform.localPosition = posForce * (earthquake?(equakeC.Evaluate (t<0.25f || duration-t<0.25f ? t%1f : (t-0.25f)%0.5f)-0.5f)*5:(shakeC.Evaluate (t/duration)-0.5f)*8);
			}
			if(!earthquake) {
				transform.localRotation = Quaternion.Euler( (shakeC.Evaluate(t/duration)-0.5f)*rotForce );
			}

			setCurveTime = Time.frameCount;
			t += Time.deltaTime;
			yield return null;
		}

		// Local position and rotation are reset to zero when a shake ends, whether or not other
		// shakes are still running.
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.Euler (0f, 0f, 0f);
	}

	void OnDestroy() {
		camShake = null;
	}
}

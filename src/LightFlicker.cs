/*
 * Flickers a light by scaling its starting intensity with one of several curves. A new curve is
 * picked at random each time a pass completes.
 */
using UnityEngine;

public class LightFlicker : MonoBehaviour {
	public AnimationCurve[] curve = new AnimationCurve[3];
	public float speed;

	Light myLight;
	float oriIntensity;
	float timer;
	int curveIndex;

	// Use this for initialization
	void Start () {
		myLight = GetComponent<Light> ();
		oriIntensity = myLight.intensity;
	}
	
	// Update is called once per frame
	void Update () {
		// The intensity is the curve value times the intensity read in Start; a curve value of 0.5
		// on a light that starts at 2 gives 1.
		myLight.intensity = curve [curveIndex].Evaluate (timer) * oriIntensity;
		timer += Time.deltaTime * speed;
		if(timer > 1.0f) {
			timer = 0;
			// The upper bound is exclusive for ints, so any curve in the array can be chosen,
			// including the same one again.
			curveIndex = UnityEngine.Random.Range(0,curve.Length);
		}
	}
}

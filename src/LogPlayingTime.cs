/*
 * Adds a fixed increment to a LogTime object at a fixed interval, on an object that survives scene
 * loads until destroy is called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LogPlayingTime : MonoBehaviour {
	LogTime timer;

	public void startTracking(LogTime t, float interval=36, float increment = 0.01f) {
		DontDestroyOnLoad(gameObject);
		timer = t;
		StartCoroutine(timeLooper(interval, increment));
	}

	IEnumerator timeLooper(float interval, float increment) {
		while(true) {
			// With the defaults, 0.01 is added every 36 seconds, so 100 ticks add 1.0 over 3600
			// seconds.
			yield return new WaitForSeconds(interval);
				timer.addTime(increment);
		}
	}

	public void destroy() {
		Destroy(gameObject);
	}
}

using UnityEngine;
using System;

/// <summary>
/// A time value driven by a "looper" GameObject with LogPlayingTime, which adds the increment
/// every interval seconds. With the interval alone it counts down by one each interval.
/// </summary>
public class LogTime {
	private float time;
	private LogPlayingTime looper;

	/// <summary>
	/// Raised with the new time after every addTime.
	/// </summary>
	public event Action<float> timeIncrement;

	public LogTime(float interval) : this(interval, -1f) {
	}

	public LogTime(float interval, float increment) {
		GameObject go = new GameObject("looper");
		looper = go.AddComponent<LogPlayingTime>();
		looper.startTracking(this, interval, increment);
	}

	public void setTime(float t) {
		time = t;
	}

	public void addTime(float t) {
		time += t;
		if(timeIncrement != null){
			timeIncrement(time);
		}
	}

	public void renameLooper(string name) {
		looper.gameObject.name = name;
	}

	/// <summary>
	/// Destroys the looper, so the time stops changing.
	/// </summary>
	public void release() {
		looper.destroy();
	}

	public static explicit operator float(LogTime t) {
		return t.time;
	}

	public string ToString(string format) {
		return time.ToString(format);
	}
}

/*
 * Plays a ping-pong sprite animation whose sprite names are frame numbers from start to end,
 * restarting at start each time the object is enabled.
 */
using UnityEngine;

public class AnimatedSprite : MonoBehaviour {
	public int start;
	public int end;
	public UISprite mySprite;
	public float speed;

	int current;
	float timer;
	int next = 1;

	void OnEnable() {
		current = start;
		mySprite.spriteName = current.ToString();
		timer = 0;
		next = 1;
	}

	// Update is called once per frame
	void Update () {
		// One frame advances each time timer reaches 1, so speed is roughly frames per second; any
		// leftover past 1 is dropped.
		timer += Time.deltaTime * speed;
		if(timer < 1) {
			return;
		}
		timer = 0;

		current += next;
		mySprite.spriteName = current.ToString();

		// Direction flips before stepping past either bound. With start 1 and end 3 the frames run
		// 1, 2, 3, 2, 1, 2, and so on.
		if(current+next > end || current+next < start) {
			next *= -1;
		}
	}
}

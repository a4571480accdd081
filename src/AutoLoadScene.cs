/*
 * After a first delay, loads a scene additively, then destroys its own object. The destruction
 * waits until the load finishes and at least delay2 seconds have passed since the load began.
 */
using UnityEngine;
using System.Collections;

public class AutoLoadScene : MonoBehaviour {
	public int scene;
	public float delay = 1.5f;
	public float delay2 = 1.5f;
	float startTime;

	// Use this for initialization
	void Start () {
		StartCoroutine( load() );
	}

	IEnumerator load() {
		yield return new WaitForSeconds(delay);

		// The deadline is taken before the load starts, so time spent loading counts toward
		// delay2.
		startTime = Time.time + delay2;
		AsyncOperation lvl = Application.LoadLevelAdditiveAsync(scene);
		yield return lvl;
		
		while(Time.time < startTime) {
			yield return null;
		}
		
		Destroy(gameObject);
	}
}

/*
 * Go waits delay seconds, then loads build scene SceneNumber.
 */
using UnityEngine;

public class LoadScene : MonoBehaviour {
	
	public int SceneNumber;
	public float delay;
	
	public void Go () {
		Invoke("delayed",this.delay);
	}
	
	void delayed () {
		Application.LoadLevel(SceneNumber);
	}
}

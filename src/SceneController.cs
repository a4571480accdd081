/*
 * Keeps one of four scene objects active, creating each from its prefab on first use and hiding or
 * destroying the previous one.
 */
using UnityEngine;

public class SceneController : MonoBehaviour {
	
	static SceneController instance;
	
	public GameObject[] scene = new GameObject[4];
	public GameObject[] scenePrefab = new GameObject[4];
	public int CurrentScene = 1;
	
	void Awake () {
		instance = this;
	}
	
	/// <summary>
	/// idx must index both arrays; passing the current index deactivates or destroys the scene just
	/// shown.
	/// </summary>
	public static void ChangeScene(int idx, bool destroyCurrent = false){
		if(instance.scene[idx] == null){
			instance.scene[idx] = (GameObject)Instantiate(instance.scenePrefab[idx]);
		}
		instance.scene[idx].SetActive(true);
		if(destroyCurrent){
			Destroy(instance.scene[instance.CurrentScene]);
		}else{
			instance.scene[instance.CurrentScene].SetActive(false);
		}
		
		instance.CurrentScene = idx;
	}

}

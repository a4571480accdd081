/*
 * Singleton camera controller: static methods let other scripts walk it into the dungeon, steer
 * its WaypointAgent, open or close the gate animation and replay pooled dust effects. Awake
 * assigns the static instance, so these calls need Awake to have run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using WaypointSystem;

public class DungeonCamera : MBehaviour {

	public Vector3 loginTargetPos;
	public GameObject dungeon;
	public WaypointAgent agent;
	public GameObject lightPrefab;
	
	public Animation gate;
	bool gateOpen=false;
	/// <summary>
	/// Static, so the enter sequence runs once per session, even across scene loads.
	/// </summary>
	static bool entered = false;

	public GameObject shakeDust;
	public GameObject[] dust;
	int dustIdx = 0;
	public float movementSpeed = 4;
	int dustCount=6;

	public static DungeonCamera instance = null;
	void Awake(){
		instance = this;
		DontDestroyOnLoad(gameObject);
		DontDestroyOnLoad(dungeon);
	}

	void Start(){//doing this at start to wait for cache at the 1st enter
		// Slot 0 is the original shakeDust; slots 1 to 5 are clones sharing its parent.
		dust = new GameObject[dustCount];
		dust[0] = shakeDust;
		Transform dustTrans = dust[0].transform;
		for(int i=1; i<dustCount; i++){
			dust[i] = (GameObject)Object.Instantiate(shakeDust, dustTrans.position, dustTrans.rotation);
			dust[i].transform.parent = dustTrans.parent;
		}
	}

	public static void loginSequence(){
		instance.StartCoroutine(instance.loginMovement());
	}


	public static void goIntoDungeon(){
		instance.transform.localPosition = new Vector3(0,2.5f,0);
		// The position reset happens on every call; only the enter sequence is guarded.
		if(entered)return;
		entered = true;
		instance.StartCoroutine(instance.enterSequence());
	}

	IEnumerator enterSequence(){
		StartCoroutine(resetCamPos());
		yield return null;

		transform.parent = instance.agent.transform;
		transform.localPosition = new Vector3(0,2.5f,0);
		instance.transform.localEulerAngles = Vector3.zero;
		yield return null;

		GameObject lght = (GameObject)Object.Instantiate(instance.lightPrefab);
		lght.transform.parent = instance.agent.transform;
		lght.transform.localPosition = new Vector3(0,3f,0.9767971f);
		yield return null;
		RenderSettings.ambientLight = new Color(0.44f,0.44f,0.44f);
	}

	IEnumerator resetCamPos(){
		yield return new WaitForSeconds(1);
		transform.localPosition = new Vector3(0,2.5f,0);//just in case it fails or is interupted
	}

	public static void openGate(){
		if(instance.gateOpen)return;
		instance.gateOpen = true;
		instance.gate.Play("open-slowly");
	}

	public static void closeGate(){
		if(!instance.gateOpen)return;
		instance.gateOpen = false;
		instance.gate.Play("close");

	}

	public static void goToWaypoint(Waypoint point){
		instance.agent.SetPath( point);
	}

	/// <summary>
	/// The string "open" opens the gate instead of being passed to SetPath.
	/// </summary>
	public static void goToWaypoint(string str){
		if(str=="open"){
			openGate();
		}else{
			instance.agent.SetPath(str);
		}
	}

	public static void ShakeDust(){
		// Toggling off then on re-triggers the slot; dustIdx wraps after the last slot, e.g. 5 to
		// 0.
		instance.dust[instance.dustIdx].SetActive(false);
		instance.dust[instance.dustIdx].SetActive(true);
		instance.dustIdx++;
		if(instance.dustIdx >= instance.dust.Length){
			instance.dustIdx = 0;
		}
	}

	IEnumerator loginMovement(){
		Vector3 origPos =transform.localPosition;
		float timer=0;
		// timer hits 1 after 1/movementSpeed seconds, 0.25 s at the default 4; Vector3.Lerp clamps
		// any overshoot to loginTargetPos.
		while(timer < 1){
			timer += Time.deltaTime * movementSpeed;
			transform.localPosition = Vector3.Lerp(origPos, loginTargetPos,timer);
			yield return null;
		}
	}

}

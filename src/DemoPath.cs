/*
 * After startingDelay seconds, enters the dungeon, opens the gate, then sends the camera's agent
 * to each waypoint in order, waiting until it stops moving.
 */
using UnityEngine;
using System.Collections;
using WaypointSystem;

public class DemoPath : MonoBehaviour {
	
	public float startingDelay = 3;
	public Waypoint[] waypoints= new Waypoint[1];
	
	void Start(){
		StartCoroutine(tour());	
	}
	
	IEnumerator tour(){
		yield return new WaitForSeconds(startingDelay);
		DungeonCamera.goIntoDungeon();
		DungeonCamera.openGate();
		
		foreach(Waypoint checkpoint in waypoints){
			// Null slots are skipped but still wait.
			if(checkpoint != null){
				DungeonCamera.goToWaypoint(checkpoint);
			}
			yield return null;
			while(DungeonCamera.instance.agent.IsMoving){
				yield return null;
			}
		}
	}
}

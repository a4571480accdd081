// Stand-in for the WaypointSystem library: waypoints mark places, an agent walks to one over the frames.
using System.Collections.Generic;
using UnityEngine;

namespace WaypointSystem {
	public class Waypoint : MonoBehaviour {
		internal static readonly List<Waypoint> live = new List<Waypoint>();

		void Awake() {
			live.Add(this);
		}

		void OnDestroy() {
			live.Remove(this);
		}
	}

	public class WaypointAgent : MonoBehaviour {
		public float speed = 50f;
		Waypoint target;

		public bool IsMoving { get { return target != null; } }

		public void SetPath(Waypoint point) {
			target = point;
		}

		public void SetPath(string name) {
			foreach (Waypoint w in Waypoint.live) {
				if (w != null && w.gameObject.name == name) {
					target = w;
					return;
				}
			}
			Debug.Log("No waypoint: " + name);
		}

		// Moves straight toward the target by speed per second; the agent is taken to be a root object,
		// so its local position is its world position.
		void Update() {
			if (target == null) return;
			Vector3 pos = transform.localPosition;
			Vector3 to = target.transform.position;
			float dx = to.x - pos.x, dy = to.y - pos.y, dz = to.z - pos.z;
			float dist = (float)System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
			float step = speed * Time.deltaTime;
			if (dist <= step) {
				transform.localPosition = to;
				Debug.Log("Waypoint: " + gameObject.name + " at " + target.gameObject.name);
				target = null;
			} else {
				float k = step / dist;
				transform.localPosition = new Vector3(pos.x + dx * k, pos.y + dy * k, pos.z + dz * k);
			}
		}
	}
}

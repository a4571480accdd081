/*
 * Declares an empty subclass of MonoBehaviour that adds no members.
 */
using UnityEngine;

public class MBehaviour : MonoBehaviour {
}

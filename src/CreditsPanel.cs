/*
 * Moves the dungeon camera to the credit waypoint whenever the panel is enabled.
 */
using UnityEngine;
public class CreditsPanel : MonoBehaviour
{
    void OnEnable(){
        DungeonCamera.goToWaypoint("credit");
    }
}

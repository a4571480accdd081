/*
 * On enable, shows defaultPanel among this object's children unless it is already active.
 * Otherwise, other children keep their current state.
 */
using UnityEngine;

public class DefaultPanelSelect : MonoBehaviour {
	public Transform defaultPanel;

	protected virtual void OnEnable() {
		if(!defaultPanel.gameObject.activeSelf) {
			Transform parent = transform;
			// Every child except the default is turned off, so only the default panel remains
			// visible.
			for(int n=0; n<parent.childCount; n++) {
				Transform obj = parent.GetChild(n);
				if(obj != defaultPanel) {
					obj.gameObject.SetActive(false);
				}
			}
			defaultPanel.gameObject.SetActive(true);
		}
	}
}

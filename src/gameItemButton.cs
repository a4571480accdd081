/*
 * An item button that is grey while held. On release it passes its item to the begin-level panel;
 * subclasses can override the press handling.
 */
using UnityEngine;

public class gameItemButton : MonoBehaviour {
	public ItemType item;
	public UISprite mySprite;
	public UILabel countLabel;

	void Awake () {
	
	}
	
	protected virtual void OnPress (bool pressed) {
		if(pressed) {
			mySprite.color = Color.grey;
		}
		else {
			mySprite.color = Color.white;
			BeginLevelPanel.instance.chooseItem(item);
		}
	}
}

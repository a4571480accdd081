/*
 * A shop variant of the item button that sends its item to the shop panel on release. select and
 * deselect switch a yellow highlight from code.
 */
using UnityEngine;

public class shopItemButton : gameItemButton {
	protected override void OnPress (bool pressed) {
		if(pressed) {
			mySprite.color = Color.grey;
		}
		else {
			mySprite.color = Color.white;
			ItemShopPanel.instance.select(item);
		}
	}

	public void select() {
		mySprite.color = Color.yellow;
	}

	public void deselect() {
		mySprite.color = Color.white;
	}
}

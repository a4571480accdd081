/*
 * A level-select button that shows a sub-level's name, energy cost and earned stars from level
 * JSON. A short tap starts that level.
 */
using UnityEngine;

public class SubLevelSelectButton : MonoBehaviour {
	public UISprite mySprite;
	public UILabel nameLabel;
	public UILabel energyLabel;
	public UISprite[] starSprites = new UISprite[3];

	string levelID;

	float timer;
	bool ispressing;

	void OnPress(bool pressed) {
		if(pressed) {
			timer = Time.time;
			ispressing = true;
		}
		else {
			// The tap counts only if the release comes within 0.15 s of the press and no drag
			// happened in between; OnDrag clears ispressing.
			if(Time.time - timer <= 0.15f && ispressing) {
				PlayerData.instance.currentQuiz = levelID;
				transform.parent.GetComponent<MenuSubLevelPanel>().proceedToBegin(levelID);
			}
			ispressing = false;
		}
	}

	void OnDrag() {
		ispressing = false;
	}

	public void updateButtonLabel(string lvlID) {
		SimpleJSON.JSONClass lvlJSON = LevelDataController.instance.lvlJSON;
		// Side quests read from the extra level table; all other quest types use the main one.
		if(MenuLevelPanel.currentQuestType == QuestType.sidequest) {
			lvlJSON = LevelDataController.instance.extralvlJSON;
		}
		levelID = lvlID;
		nameLabel.text = TextLocalization.Language.text((string)lvlJSON [lvlID] ["subLvlName"]);
		energyLabel.text = TextLocalization.Language.text("erg") + ':' + lvlJSON [lvlID] ["energy"];

		int starEarned = lvlJSON[lvlID]["starEarned"].AsInt;
		for(int n=0; n<3; n++) {
			// A sprite is filled when its index is below the earned count. With 2 stars, the first
			// two get "img_stage1" and the third gets "img_stage2".
			starSprites[n].spriteName = (starEarned > n)?"img_stage1":"img_stage2";
		}
	}
}

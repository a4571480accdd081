/*
 * Shows one sublevel's details before play and lets the player pick boost items for it. setup
 * fills the labels from the level data and stores the energy cost in a field and in the static
 * levelEnergy. It also sets the static instance that BeginQuizButton calls back into. chooseItem
 * and refreshItemCount keep one chosen item per group in PlayerData.chosenItems and redraw that
 * group's buttons. Update unlocks the start button once energy refills, and beginQuiz spends the
 * energy and items and loads the quiz scene.
 */
using UnityEngine;

public class BeginLevelPanel : MonoBehaviour {
	public UISprite[] starSprites = new UISprite[3];
	public UILabel levelLabel;
	public UILabel subLevelLabel;
	public UILabel energyLabel;
	public UILabel passLabel;
	public UILabel myScoreLabel;
	public UILabel hiScoreLabel;
	public UILabel timeLimitLabel;
	public MenuSubLevelPanel subLevelPanel;
	/// <summary>
	/// Each of the five groups has three buttons, and its items fill three consecutive itemCount
	/// slots: time 0–2, score 3–5, coin 6–8, xp 9–11, combo 12–14.
	/// </summary>
	public gameItemButton[] itemTime = new gameItemButton[3];
	public gameItemButton[] itemScore = new gameItemButton[3];
	public gameItemButton[] itemCoin = new gameItemButton[3];
	public gameItemButton[] itemXp = new gameItemButton[3];
	public gameItemButton[] itemCombo = new gameItemButton[3];
	public BeginQuizButton button;
	public static BeginLevelPanel instance;
	
	public Camera myCam;
	public Transform textPlaceholder;
	
	private int energy;
	
	/// <summary>
	/// Redraws all fifteen item buttons. chosenItems[g] holds group g's selection. That button gets
	/// txt_bg17 and the others txt_bg6, and its count shows one less because that copy is set aside
	/// for the run. Example: itemCount[4] is 5 and chosenItems[1] is item 4, so itemScore[1] reads
	/// x4 and is highlighted.
	/// </summary>
	private void refreshItemCount()
	{
		for (int i = 0; i < 3; i++) {
			itemTime[i].countLabel.text = "x"+((int)PlayerData.instance.itemCount[i] - (PlayerData.instance.chosenItems[0]==(ItemType)i?1:0)).ToString();
			itemTime[i].mySprite.spriteName = (i==(int)PlayerData.instance.chosenItems[0])?"txt_bg17":"txt_bg6";
		}
		
		for (int i = 0; i < 3; i++) {
			itemScore[i].countLabel.text = "x"+((int)PlayerData.instance.itemCount[i+3] - (PlayerData.instance.chosenItems[1]==(ItemType)i+3?1:0)).ToString();
			itemScore[i].mySprite.spriteName = (i==(int)PlayerData.instance.chosenItems[1]-3)?"txt_bg17":"txt_bg6";
		}
		
		for (int i = 0; i < 3; i++) {
			itemCoin[i].countLabel.text = "x"+((int)PlayerData.instance.itemCount[i+6] - (PlayerData.instance.chosenItems[2]==(ItemType)i+6?1:0)).ToString();
			itemCoin[i].mySprite.spriteName = (i==(int)PlayerData.instance.chosenItems[2]-6)?"txt_bg17":"txt_bg6";
		}
		
		for (int i = 0; i < 3; i++) {
			itemXp[i].countLabel.text = "x"+((int)PlayerData.instance.itemCount[i+9] - (PlayerData.instance.chosenItems[3]==(ItemType)i+9?1:0)).ToString();
			itemXp[i].mySprite.spriteName = (i==(int)PlayerData.instance.chosenItems[3]-9)?"txt_bg17":"txt_bg6";
		}
		
		for (int i = 0; i < 3; i++) {
			itemCombo[i].countLabel.text = "x"+((int)PlayerData.instance.itemCount[i+12] - (PlayerData.instance.chosenItems[4]==(ItemType)i+12?1:0)).ToString();
			itemCombo[i].mySprite.spriteName = (i==(int)PlayerData.instance.chosenItems[4]-12)?"txt_bg17":"txt_bg6";
		}
	}
	
	/// <summary>
	/// Static copy of the cost so BeginQuizButton can compare it with energyMax without holding a
	/// panel reference.
	/// </summary>
	public static int levelEnergy;
	
	/// <summary>
	/// Must run before the panel is used, since it sets instance, which BeginQuizButton.OnPress
	/// needs to reach beginQuiz.
	/// </summary>
	public void setup(string subLevel) {
		MainMenuController.GoToQuizPanel = false;
		MenuLevelPanel.ToggleButtons(false);
		DungeonCamera.goToWaypoint("open");
		instance = this;
		
		// The side-quest flag picks which level set is read, here and again for myScore below.
		LevelData level = LevelDataController.getLevel(subLevel,MenuLevelPanel.currentQuestType==QuestType.sidequest);
		
		levelLabel.text = TextLocalization.Language.text(level.levelName);
		
		subLevelLabel.text = TextLocalization.Language.text(level.subLvlName);
		energyLabel.text = TextLocalization.Language.text("erg")+":"+level.energy.ToString();
		energy = level.energy;
		levelEnergy = energy;
		// starEarned 2 gives img_stage1 on stars 0 and 1 and img_stage2 on star 2.
		for(int i=0; i<3; i++) {
			starSprites[i].spriteName = (level.starEarned>i)?"img_stage1":"img_stage2";
		}
		
		passLabel.text = level.star1.ToString();
		if (MenuLevelPanel.currentQuestType==QuestType.sidequest)
			myScoreLabel.text = LevelDataController.instance.extralvlJSON[subLevel]["myScore"];
		else
			myScoreLabel.text = LevelDataController.instance.lvlJSON[subLevel]["myScore"];
		
		int hiScore = ElbeTix.PlayerProfile.stageHiScore(subLevel);
		// A stored high score of 0 is shown as a placeholder, not a number.
		hiScoreLabel.text = (hiScore==0)?"- -":hiScore.ToString();
		timeLimitLabel.text = ((int)level.timeLimit).ToString()+"s";
		refreshItemCount();
		
		// Locked when current energy is below the cost; Update unlocks it if energy refills while
		// the panel is open.
		button.activated = ((int)PlayerData.instance.energyCurrent >= energy);
		button.mySprite.color = button.activated?Color.white:Color.gray;
		button.myLabel.text = TextLocalization.Language.text(button.activated?"startGame":"lowEnergy");
		
		this.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Polls only while locked; nothing here locks the button again.
	/// </summary>
	void Update() 	{
		if (button.activated) return;
		
		if ((int)PlayerData.instance.energyCurrent >= energy) {
			button.activated = true;
			button.mySprite.color = Color.white;
			button.myLabel.text = TextLocalization.Language.text("startGame");
		}
	}
	
	public void returnToSubLevelSelect() {
		MasterAudio.PlaySoundAndForget("Click");
		
		this.gameObject.SetActive(false);
		subLevelPanel.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// The trophy check reads energy after the spend, so it fires when this run used the last of
	/// it.
	/// </summary>
	public void beginQuiz() {
		MasterAudio.PlaySoundAndForget("Click");
		PlayerData.consumeEnergy(energy);
		PlayerData.consumeItems();
		MainMenuController.instance.stopEnergyCountDown();
		if((int)PlayerData.instance.energyCurrent == 0)
			TrophyClass.unlock(TrophyEnum.achievement_044);
		SceneController.ChangeScene((int)Scene.Quiz,false);
	}

	/// <summary>
	/// Items the player has none of are ignored. The group is found by comparing against each
	/// group's last value, so this relies on ItemType listing time, score, coin, xp and combo items
	/// in that order, three each.
	/// </summary>
	public void chooseItem(ItemType item)
	{
		MasterAudio.PlaySoundAndForget("Click");
		if ((int)PlayerData.instance.itemCount[(int)item] < 1)  return;

		if (item<=ItemType.time3) {
			// Picking the already chosen item toggles it off, storing none for the group.
			if (PlayerData.instance.chosenItems[0] == item) {
				item = ItemType.none;
			}
			PlayerData.instance.chosenItems[0] = item;
			
			for (int i = 0; i < 3; i++) {
				// The chosen button is matched by subtracting the group's base index; only it is
				// highlighted and shows its count minus one.
				itemTime[i].mySprite.spriteName = (i==(int)item)?"txt_bg17":"txt_bg6";
				itemTime[i].countLabel.text = "x"+((i==(int)item) ? (int)PlayerData.instance.itemCount[i]-1 : (int)PlayerData.instance.itemCount[i]).ToString();
			}
		}
		else if (item<=ItemType.score3) {
			if (PlayerData.instance.chosenItems[1] == item) {
				item = ItemType.none;
			}
			PlayerData.instance.chosenItems[1] = item;
			
			for (int i = 0; i < 3; i++) {
				itemScore[i].mySprite.spriteName = (i==(int)item-3)?"txt_bg17":"txt_bg6";
				itemScore[i].countLabel.text = "x"+((i==(int)item-3) ? (int)PlayerData.instance.itemCount[i+3]-1 : (int)PlayerData.instance.itemCount[i+3]).ToString();
			}
		}
		else if (item<=ItemType.coin3) {
			if (PlayerData.instance.chosenItems[2] == item) {
				item = ItemType.none;
			}
			PlayerData.instance.chosenItems[2] = item;
			
			for (int i = 0; i < 3; i++) {
				itemCoin[i].mySprite.spriteName = (i==(int)item-6)?"txt_bg17":"txt_bg6";
				itemCoin[i].countLabel.text = "x"+((i==(int)item-6) ? (int)PlayerData.instance.itemCount[i+6]-1 : (int)PlayerData.instance.itemCount[i+6]).ToString();
			}
		}
		else if (item<=ItemType.xp3) {
			if (PlayerData.instance.chosenItems[3] == item) {
				item = ItemType.none;
			}
			PlayerData.instance.chosenItems[3] = item;
			
			for (int i = 0; i < 3; i++) {
				itemXp[i].mySprite.spriteName = (i==(int)item-9)?"txt_bg17":"txt_bg6";
				itemXp[i].countLabel.text = "x"+((i==(int)item-9) ? (int)PlayerData.instance.itemCount[i+9]-1 : (int)PlayerData.instance.itemCount[i+9]).ToString();
			}
		}
		else if (item<=ItemType.combo3) {
			if (PlayerData.instance.chosenItems[4] == item) {
				item = ItemType.none;
			}
			PlayerData.instance.chosenItems[4] = item;
			
			for (int i = 0; i < 3; i++) {
				itemCombo[i].mySprite.spriteName = (i==(int)item-12)?"txt_bg17":"txt_bg6";
				itemCombo[i].countLabel.text = "x"+((i==(int)item-12) ? (int)PlayerData.instance.itemCount[i+12]-1 : (int)PlayerData.instance.itemCount[i+12]).ToString();
			}
		}
		
		// A localized description keyed item:<name> pops up at the placeholder's screen position,
		// and the previous popup is disabled first so only one shows.
		if (item != ItemType.none) {
			if (itemDescription!=null) {
				itemDescription.enabled = false;
			}
			itemDescription = TextEffect.Play(TextLocalization.Language.text("item:"+item.ToString()), 120, myCam.WorldToScreenPoint(textPlaceholder.position), new TextEffectPackage(
				new TextColorTween(new Color(1,1,1,0),new Color(1,0.2f,0.2f,1), 3.8f),
				new TextScaleTween(0.3f,1,3.8f),
				new TextPositionTween(new Vector3(0,50f),Vector3.zero,3.8f)),0.7f,
				new TextEffectPackage(new TextColorTween(new Color(1,0.2f,0.2f,1),new Color(1,0.5f,0.5f,0f), 3f)));
		}
	}
	
	private UILabel itemDescription;
}

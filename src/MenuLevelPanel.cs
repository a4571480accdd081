/*
 * Builds the level-select list for the current quest type. OnEnable picks the side-quest or
 * main-quest levels from LevelDataController and trims main quests to end at the first level with
 * an unearned quiz. It then reuses, clones or destroys buttons so there is one per level, stacked
 * buttonHeight apart. Each button gets its name, sprite, timer and a completed/total count.
 * Selecting a level hides this panel and hands off to MenuSubLevelPanel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public enum QuestType{
	mainquest = 0,
	sidequest = 1
}

public struct Constants{
	/// <summary>
	/// Seconds needed to regain one energy point, used by MainMenuController for both the refill
	/// arithmetic and the countdown.
	/// </summary>
	public static float EnergySeconds = 300;
}

public class MainMenuTabButton : MonoBehaviour{
	public MenuTab tab;
	/// <summary>
	/// Acts on release, when pressed is false, not on the initial press.
	/// </summary>
	void OnPress(bool pressed){
		if(pressed) return;
		MainMenuController.instance.switchTab(tab);
	}
}

public class MenuLevelPanel : MonoBehaviour{
	public static QuestType currentQuestType = QuestType.mainquest;
	public GameObject buttonTemplate;
	public LevelSelectButton[] buttons;
	public MenuSubLevelPanel subLevelPanel;
	private static MenuLevelPanel instance;
	private float buttonHeight = 200;
	public QuestSwitchButton[] switchButton = new QuestSwitchButton[2];
	void Awake(){
		instance = this;
	}
	
	public static void ToggleButtons(bool on){
		instance.switchButton[0].gameObject.SetActive(on);
		instance.switchButton[1].gameObject.SetActive(on);
	}
	
	/// <summary>
	/// When the type changes, the clipped panel's scroll offset is folded back into its position
	/// and reset, returning the list to its unscrolled origin. OnEnable is then called directly to
	/// rebuild the buttons.
	/// </summary>
	public void SwitchQuestType(QuestType type){
		if(currentQuestType!=type){
			UIPanel panel = GetComponent<UIPanel>();
			panel.cachedTransform.localPosition += new Vector3(panel.clipOffset.x,panel.clipOffset.y,0);
			panel.clipOffset = Vector2.zero;
		}
		currentQuestType = type;
		switchButton[0].mySprite.color = currentQuestType == QuestType.mainquest? Color.white:Color.grey;
		switchButton[1].mySprite.color = currentQuestType == QuestType.sidequest? Color.white:Color.grey;
		OnEnable();
	}
	
	void OnEnable () {
		ToggleButtons(true);
		switchButton[0].mySprite.color = currentQuestType == QuestType.mainquest? Color.white:Color.grey;
		switchButton[1].mySprite.color = currentQuestType == QuestType.sidequest? Color.white:Color.grey;
		
		string[] levelList;
		JSONClass levelJson;
		if(currentQuestType == QuestType.sidequest){
			levelList = LevelDataController.instance.extralvlList;
			levelJson = LevelDataController.instance.extralvlJSON;
		}else{
			levelList = LevelDataController.instance.lvlList;
			levelJson = LevelDataController.instance.lvlJSON;
			string currentLevel = string.Empty;
			// Stops at the first quiz with starEarned 0, so currentLevel becomes that quiz's
			// level, or the last entry's level when every quiz is earned. Example: quizzes A1, A2
			// and B1 earned, B2 not: currentLevel is B.
			for(int i=0;i<levelJson.Count;i++){
				currentLevel = levelJson[i]["levelName"].ToString().Replace("\"",string.Empty);
				if(levelJson[i]["starEarned"].AsInt==0) break;
			}
			List<string> showLevels = new List<string>();
			// Keeps levels in lvlList order up to and including currentLevel, so in that example A
			// and B are shown.
			for(int j=0;j<levelList.Length;j++){
				showLevels.Add(levelList[j]);
				if(levelList[j]==currentLevel) break;
			}
			levelList = showLevels.ToArray();
		}
		LevelSelectButton[] newbuttons = new LevelSelectButton[levelList.Length];
		
		buttonTemplate.GetComponent<FadeIn>().resetPos();
		// Slot 0 is always the template, so the list needs at least one level. The other slots
		// reuse earlier buttons where they exist and clone the template otherwise.
		newbuttons[0] = buttonTemplate.GetComponent<LevelSelectButton>();
		Vector3 initPos = buttonTemplate.transform.localPosition;
		Transform parent = this.transform;
		for(int i=1;i<newbuttons.Length;i++){
			if(buttons.Length <= i) newbuttons[i] = ((GameObject)Instantiate(buttonTemplate)).GetComponent<LevelSelectButton>();
			else newbuttons[i] = buttons[i];

			Transform t = newbuttons[i].transform;
			t.parent = parent;
			t.localPosition = initPos;
			t.localScale = Vector3.one;
			// Each button sits buttonHeight lower than the one before it, so i = 2 lands 400 units
			// below the template.
			t.localPosition += new Vector3(0,-buttonHeight*i,0);
			
			t.GetComponent<FadeIn>().initialize();
		}
		// Buttons left over from a longer previous list are destroyed.
		for(int i=newbuttons.Length;i<buttons.Length;i++) Destroy(buttons[i].gameObject);
		
		buttons = newbuttons;
		
		for(int i=0;i<buttons.Length;i++){
			buttons[i].nameLabel.text = TextLocalization.Language.text(levelList[i]);
			buttons[i].levelName = levelList[i];
			int totLevel = 0;
			int compLevel = 0;
			if(currentQuestType == QuestType.sidequest){
				buttons[i].mySprite.spriteName = "2btn_d4";
			}else{
				// Sprites are chosen by list position: indexes 0 to 2, 3 to 8, 9 to 14, and the
				// rest.
				if(i<=2) buttons[i].mySprite.spriteName = "2btn_d2";
				else if(i<=8) buttons[i].mySprite.spriteName = "2btn_d1"; 
				else if(i<=14) buttons[i].mySprite.spriteName = "2btn_d3"; 
				else if(i<=18) buttons[i].mySprite.spriteName = "2btn_d4";
				else buttons[i].mySprite.spriteName = "2btn_d4";
			}
			
			if(currentQuestType == QuestType.sidequest){
				// extralvlTimeLimit is indexed by button position, so it must line up with
				// extralvlList.
				if(LevelDataController.instance.extralvlTimeLimit[i]>0){
					buttons[i].timeLeftLabel.enabled = true;
					buttons[i].timerLabel.enabled = true;
					buttons[i].CountDownFrom(i);
				}else{
					buttons[i].timeLeftLabel.enabled = false;
					buttons[i].timerLabel.enabled = false;
				}
			}else{
				buttons[i].timeLeftLabel.enabled = false;
				buttons[i].timerLabel.enabled = false;
			}
			
			// Counts every quiz whose levelName matches and, of those, the ones with at least one
			// star, e.g. 3/5.
			for(int j=0;j<levelJson.Count;j++){
				if(levelJson[j]["levelName"].ToString().Replace("\"",string.Empty) == levelList[i]){
					totLevel++;
					if(levelJson[j]["starEarned"].AsInt>0) compLevel++;
				}
			}
			buttons[i].completionLabel.text = compLevel+"/"+totLevel;
		}
		
		// Reuses the sprite of the button for the current quiz's level. If no button matches, the
		// sprite name stays empty.
		if(MainMenuController.GoToQuizPanel && PlayerData.instance.currentQuiz!=null && PlayerData.instance.currentQuiz!=string.Empty){
			gameObject.SetActive(false);
			string levelName = LevelDataController.getLevel(PlayerData.instance.currentQuiz).levelName;
			string spriteName = string.Empty;
			for(int i=0;i<buttons.Length;i++){
				if(buttons[i].levelName == levelName) spriteName = buttons[i].mySprite.spriteName;
			}
			subLevelPanel.setup(levelName,spriteName);
		}
	}
	
	public void selectLevel(string levelName,string spriteName){
		MasterAudio.PlaySoundAndForget("Click");
		gameObject.SetActive(false);
		subLevelPanel.setup(levelName,spriteName);
	}
}

public class OpenGemConvert : MonoBehaviour{
	void OnPress(bool pressed){
		if(pressed) return;
		MasterAudio.PlaySoundAndForget("Click");
		MainMenuController.ShowGemConvert();
	}
}

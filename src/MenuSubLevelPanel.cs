/*
 * Lists the quizzes of one level. setup collects the quiz keys whose levelName matches, reuses,
 * clones or destroys buttons to get one per quiz, and passes each key to its button. OnEnable
 * resets the scroll and moves the camera. When a jump to the current quiz is pending, it forwards
 * straight to BeginLevelPanel. The back and proceed methods hide this panel and show the level
 * panel or the begin panel.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class MenuSubLevelPanel : MonoBehaviour{
	public GameObject buttonTemplate;
	public SubLevelSelectButton[] buttons;
	public MenuLevelPanel levelPanel;
	public BeginLevelPanel beginPanel;
	public UILabel backLabel;
	
	private float buttonHeight = 200;
	void OnEnable () {
		UIPanel panel = GetComponent<UIPanel>();
		panel.cachedTransform.localPosition += new Vector3(panel.clipOffset.x,panel.clipOffset.y,0);
		panel.clipOffset = Vector2.zero;
		DungeonCamera.goToWaypoint("sublevelSelect");
		DungeonCamera.closeGate();
		if(MainMenuController.GoToQuizPanel && PlayerData.instance.currentQuiz!=null && PlayerData.instance.currentQuiz!=string.Empty){
			gameObject.SetActive(false);
			beginPanel.setup(PlayerData.instance.currentQuiz);
		}
	}
	
	public void setup(string levelName,string spriteName){
		MenuLevelPanel.ToggleButtons(false);
		// Activating the panel runs OnEnable before the list is built, which resets the scroll and
		// may already forward to the begin panel.
		gameObject.SetActive(true);
		backLabel.text = TextLocalization.Language.text(levelName);
		JSONClass levelJson;
		List<string> quizID = new List<string>();
		if(MenuLevelPanel.currentQuestType == QuestType.sidequest){
			levelJson = LevelDataController.instance.extralvlJSON;
			for(int i=0;i<levelJson.Count;i++){
				if(levelJson[i]["levelName"].ToString().Replace("\"",string.Empty) == levelName) quizID.Add(levelJson.getKeyAt(i));
			}
		}else{
			levelJson = LevelDataController.instance.lvlJSON;
			// Main quests include the first unearned quiz of the level and then stop, so later
			// quizzes stay hidden. Side quests list every match.
			for(int i=0;i<levelJson.Count;i++){
				if(levelJson[i]["levelName"].ToString().Replace("\"",string.Empty) == levelName){
					quizID.Add(levelJson.getKeyAt(i));
					if(levelJson[i]["starEarned"].AsInt==0) break;
				}
			}
		}
		
		SubLevelSelectButton[] newbuttons = new SubLevelSelectButton[quizID.Count];
		
		buttonTemplate.GetComponent<FadeIn>().resetPos();
		// As in the level panel, slot 0 is the template, so quizID needs at least one entry.
		newbuttons[0] = buttonTemplate.GetComponent<SubLevelSelectButton>();
		Vector3 initPos = buttonTemplate.transform.localPosition;
		Transform parent = this.transform;
		for(int i=1;i<newbuttons.Length;i++){
			if(buttons.Length <= i) newbuttons[i] = ((GameObject)Instantiate(buttonTemplate)).GetComponent<SubLevelSelectButton>();
			else newbuttons[i] = buttons[i];

			Transform t = newbuttons[i].transform;
			t.parent = parent;
			t.localPosition = initPos;
			t.localScale = Vector3.one;
			t.localPosition += new Vector3(0,-buttonHeight*i,0);
			
			t.GetComponent<FadeIn>().initialize();
		}
		for(int i=newbuttons.Length;i<buttons.Length;i++) Destroy(buttons[i].gameObject);
		
		buttons = newbuttons;
		
		for(int i=0;i<buttons.Length;i++){
			buttons[i].mySprite.spriteName = spriteName;
			buttons[i].gameObject.SetActive(true);
			// Each button receives its quiz key, which it uses to fill its own label.
			buttons[i].updateButtonLabel(quizID[i]);
		}
	}
	
	public void returnToLevelSelect(){
		MasterAudio.PlaySoundAndForget("Click");
		gameObject.SetActive(false);
		levelPanel.gameObject.SetActive(true);
	}
	
	public void proceedToBegin(string quizID){
		MasterAudio.PlaySoundAndForget("Click");
		gameObject.SetActive(false);
		beginPanel.setup(quizID);
	}
}

public class QuestSwitchButton : MonoBehaviour{
	public QuestType type;
	public MenuLevelPanel controller;
	public UISprite mySprite;
	/// <summary>
	/// Greys the sprite while held. On release, SwitchQuestType recolours both switch buttons,
	/// replacing the grey.
	/// </summary>
	void OnPress(bool ispressed){
		if(ispressed){
			mySprite.color = Color.grey;
		}else{
			MasterAudio.PlaySoundAndForget("Click");
			controller.SwitchQuestType(type);
		}
	}
}

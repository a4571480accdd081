/*
 * Level tile that selects its level on a short tap and can show a countdown by subscribing to one
 * entry of the level timers.
 */
using UnityEngine;
public class LevelSelectButton : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel completionLabel;
    public UISprite mySprite;
    public string levelName;
    public UILabel timeLeftLabel;
    public UILabel timerLabel;
    private float timer;
    private bool ispressing;
    private int levelIdx;
    private bool countingDown;
	/// <summary>
	/// A tap counts only if released within 0.15 seconds of the press with no drag between them, so
	/// holds and list scrolling never select a level.
	/// </summary>
	void OnPress (bool pressed) {
        if(pressed){
            timer=Time.time;
            ispressing=true;
        }
        else if(Time.time-timer<=0.15f && ispressing){
            transform.parent.GetComponent<MenuLevelPanel>().selectLevel(levelName,mySprite.spriteName);
        }
        if(!pressed)ispressing=false;
	}
    void OnDrag(){
        ispressing=false;
    }
    public void CountDownFrom(int lvlIdx){
        levelIdx=lvlIdx;
        countingDown=true;
        // Subscribes countdown to the timer's increment event, then draws the current value once
        // so the label is right at once.
        LevelDataController.instance.extralvlTimer[lvlIdx].timeIncrement+=countdown;
        countdown((float)LevelDataController.instance.extralvlTimer[levelIdx]);
    }
    void countdown(float second){
        // Negative values show as zero; 3725 seconds gives hour 1, min 2 and sec 5, shown as
        // 01:02:05.
        if(second<0)second=0f;
        float hour=Mathf.Floor(second/3600f);
        float min=Mathf.Floor((second-hour*3600f)/60f);
        float sec=second-hour*3600f-min*60f;
        timerLabel.text=string.Format("{0:00}",hour)+':'+string.Format("{0:00}",min)+':'+string.Format("{0:00}",sec);
    }
    void OnDisable(){
        // Unsubscribes on disable so a hidden tile no longer gets timer updates.
        if(countingDown)LevelDataController.instance.extralvlTimer[levelIdx].timeIncrement-=countdown;
        countingDown=false;
    }
}

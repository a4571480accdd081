/*
 * One of a set of tab buttons that pick the leaderboard score key; pressing one tints it brown,
 * resets its neighbours to white and asks the controller to show that key with the current board
 * type.
 */
using UnityEngine;
public class LeaderBoardKeyButton : MonoBehaviour
{
    public UISprite mySprite;
    public LeaderBoardController boardController;
    public string key;
    public bool defaultButton;
    /// <summary>
    /// Every entry must be assigned, since select calls deselect on each one.
    /// </summary>
    public LeaderBoardKeyButton[] neigbor=new LeaderBoardKeyButton[2];

    private static Color brown = new Color(225f/255f,200f/255f,150f/255f);
	void Start () {
        if(defaultButton){
            mySprite.color=brown;
        }
	}
    /// <summary>
    /// Acts on press down, not on release.
    /// </summary>
    private void OnPress(bool pressed){
        if(pressed){
            MasterAudio.PlaySoundAndForget("Click");
            select();
        }
    }
    public void deselect(){
        mySprite.color=Color.white;
    }
    public void select(){
        mySprite.color=brown;
        for(int i=0;i<neigbor.Length;i=i+1){
            neigbor[i].deselect();
        }
        boardController.showBoard(key);
    }
}

/*
 * One of a set of tab buttons that pick the leaderboard type; pressing one tints it brown, resets
 * its neighbours to white and asks the controller to show that type.
 */
using UnityEngine;
public class LeaderBoardBoardButton : MonoBehaviour
{
    public UISprite mySprite;
    public LeaderBoardController boardController;
    public leaderboardType type;
    public bool defaultButton;
    /// <summary>
    /// Every entry must be assigned, since select calls deselect on each one.
    /// </summary>
    public LeaderBoardBoardButton[] neigbor=new LeaderBoardBoardButton[2];

    private static Color brown = new Color(225f/255f,200f/255f,150f/255f);
	void Start () {
        // Only the default tab starts tinted; the controller keeps its own default type.
        if(defaultButton){
            mySprite.color=brown;
        }
	}
    private void OnPress(bool pressed){
        if(pressed){
            // Acts on press down, not on release.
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
        boardController.showBoard(type);
    }
}

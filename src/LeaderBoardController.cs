/*
 * Builds a leaderboard text view. The two one-argument showBoard overloads update the stored score
 * key or board type and redraw with both; the two-argument version fills the title, the player's
 * own score and rank, and a padded ranking list read from the player profile. Each redraw resets
 * the scroll panel and, for the me and friend boards, scrolls toward the player's row when it lies
 * far down. Key and type persist between enables, so the board reopens on the last selection.
 */
using UnityEngine;
using ElbeTix;
using System.Text;
public class LeaderBoardController : MonoBehaviour
{
    public UILabel boardName;
    public UILabel myRank;
    public UILabel myScore;
    public UILabel boardBody;
    public UIPanel scrollView;
    /// <summary>
    /// On first enable the board shows player level in the own-ranking view.
    /// </summary>
    private string scoreKey = "playerLvl";
    private leaderboardType boardType=leaderboardType.me;
    void OnEnable(){
        DungeonCamera.goToWaypoint("leader");
        showBoard(scoreKey,boardType);
    }
    public void showBoard(string key){
        scoreKey=key;
        showBoard(scoreKey,boardType);
    }
    public void showBoard(leaderboardType type){
        boardType=type;
        showBoard(scoreKey,boardType);
    }
    public void showBoard(string key,leaderboardType type){
        // The title is the localized key name followed by the localized "ldrboard" text.
        boardName.text = TextLocalization.Language.text(key)+TextLocalization.Language.text("ldrboard");
        Ranking[] rank;
        int me= ElbeTix.PlayerProfile.readMyScore(key);
        // A score of 0 shows as "- -"; level scores get an "Lv" prefix, e.g. 12 becomes "Lv12".
        if(me==0){
            myScore.text="- -";
        }
        else{
            if(key=="playerLvl"){
                myScore.text="Lv"+me;
            }
            else{
                myScore.text=me.ToString();
            }
        }
        int myrank= ElbeTix.PlayerProfile.readMyRank(key);
        // Rank 0 also shows "- -"; any other rank shows as "No." and the number.
        myRank.text = myrank == 0? "- -" : "No."+myrank.ToString();
        // Columns are padded with the full-width space U+3000: "No.rank name" to 10 characters,
        // and the score right-aligned to 7.
        int space=10;
        int space2=7;
        switch(type){
            case leaderboardType.me:
                rank= ElbeTix.PlayerProfile.readLeaderboard(key);
                if(rank!=null&&rank.Length>0){
                    int sccolor=0;
                    StringBuilder sb=new StringBuilder();
                    for(int i=0;i<rank.Length;i=i+1){
                        StringBuilder sb2=new StringBuilder("No.");
                        // Rank and name are joined first so the padding measures the whole left
                        // part; text already longer than 10 characters stays unpadded.
                        sb2.Append(rank[i].rank).Append('\u3000').Append(rank[i].nick).Append('\u3000');
                        if(rank[i].isMe){
                            // Holds the row index of the player's entry; if no row matches it
                            // stays 0 and no scroll happens.
                            sccolor=i;
                            // The player's row is wrapped in an FF0000 colour tag closed by "[-]",
                            // so it shows in red.
                            sb.Append("[FF0000]").Append(sb2.ToString().PadRight(space,'\u3000'));
                            sb.Append(rank[i].score.ToString().PadLeft(space2,'\u3000')).Append("[-]").Append('\n');
                        }
                        else{
                            sb.Append(sb2.ToString().PadRight(space,'\u3000'));
                            sb.Append(rank[i].score.ToString().PadLeft(space2,'\u3000')).Append('\n');
                        }
                    }
                    // Drops the trailing newline so no empty last line shows; only reached with at
                    // least one row.
                    sb.Remove(sb.Length-1,1);
                    // The label height ends up as one font size per row, e.g. 30 rows at font size
                    // 40 gives 1200.
                    boardBody.height=40 * rank.Length;
                    boardBody.text=sb.ToString();
                    float fontsize=boardBody.fontSize;
                    boardBody.height=boardBody.fontSize * rank.Length;
                    // Adding the clip offset back to the position and zeroing it undoes any
                    // earlier scrolling, returning the panel to its start.
                    scrollView.cachedTransform.localPosition+=new Vector3(scrollView.clipOffset.x,scrollView.clipOffset.y,0f);
                    scrollView.clipOffset=Vector2.zero;
                    // Past row index 11 the view moves by fontSize * 0.9 per row beyond the
                    // second, e.g. row 15 at size 40 moves it 40 * 0.9 * 13 = 468; the position
                    // goes up by the same amount the clip offset goes down.
                    if(sccolor>11){
                        scrollView.cachedTransform.localPosition+=new Vector3(0f, fontsize * 0.9f * (sccolor-2), 0f);
                        scrollView.clipOffset=new Vector2(0f, -fontsize * 0.9f * (sccolor-2));
                    }
                }
                else{
                    // A missing or empty list shows a single space on a label 40 high and still
                    // resets the scroll.
                    boardBody.text=" ";
                    boardBody.height=40;
                    scrollView.cachedTransform.localPosition += new Vector3(scrollView.clipOffset.x,scrollView.clipOffset.y,0f);
                    scrollView.clipOffset=Vector2.zero;
                }
                break;
            case leaderboardType.friend:
                // Same layout and scrolling as the me board, using the friends list.
                rank= ElbeTix.PlayerProfile.readLeaderboardFriends(key);
                if(rank!=null&&rank.Length>0){
                    int sccolor=0;
                    StringBuilder sb=new StringBuilder();
                    for(int i=0;i<rank.Length;i=i+1){
                        StringBuilder sb2=new StringBuilder("No.");
                        sb2.Append(rank[i].rank).Append('\u3000').Append(rank[i].nick).Append('\u3000');
                        if(rank[i].isMe){
                            sccolor=i;
                            sb.Append("[FF0000]").Append(sb2.ToString().PadRight(space,'\u3000'));
                            sb.Append(rank[i].score.ToString().PadLeft(space2,'\u3000')).Append("[-]").Append('\n');
                        }
                        else{
                            sb.Append(sb2.ToString().PadRight(space,'\u3000'));
                            sb.Append(rank[i].score.ToString().PadLeft(space2,'\u3000')).Append('\n');
                        }
                    }
                    sb.Remove(sb.Length-1,1);
                    boardBody.height=40 * rank.Length;
                    boardBody.text=sb.ToString();
                    float fontsize=boardBody.fontSize;
                    boardBody.height=boardBody.fontSize * rank.Length;
                    scrollView.cachedTransform.localPosition+=new Vector3(scrollView.clipOffset.x,scrollView.clipOffset.y,0f);
                    scrollView.clipOffset=Vector2.zero;
                    if(sccolor>11){
                        scrollView.cachedTransform.localPosition+=new Vector3(0f, fontsize * 0.9f * (sccolor-2), 0f);
                        scrollView.clipOffset=new Vector2(0f, -fontsize * 0.9f * (sccolor-2));
                    }
                }
                else{
                    boardBody.text=" ";
                    boardBody.height=40;
                    scrollView.cachedTransform.localPosition += new Vector3(scrollView.clipOffset.x,scrollView.clipOffset.y,0f);
                    scrollView.clipOffset=Vector2.zero;
                }
                break;
            // The top board uses the same layout but highlights no row and never scrolls by
            // itself.
            case leaderboardType.top:
                StringBuilder sbb;
                rank= ElbeTix.PlayerProfile.readLeaderboardTop(key);
                if(rank!=null&&rank.Length>0){
                    sbb=new StringBuilder();
                    for(int i=0;i<rank.Length;i=i+1){
                        StringBuilder sb2=new StringBuilder("No.");
                        sb2.Append(rank[i].rank).Append('\u3000').Append(rank[i].nick).Append('\u3000');
                        sbb.Append(sb2.ToString().PadRight(space,'\u3000'));
                        sbb.Append(rank[i].score.ToString().PadLeft(space2,'\u3000')).Append('\n');
                    }
                    sbb.Remove(sbb.Length-1,1);
                    boardBody.height=40 * rank.Length;
                    boardBody.text=sbb.ToString();
                    boardBody.height=boardBody.fontSize * rank.Length;
                    scrollView.cachedTransform.localPosition+=new Vector3(scrollView.clipOffset.x,scrollView.clipOffset.y,0f);
                    scrollView.clipOffset=Vector2.zero;
                }
                else{
                    boardBody.text=" ";
                    boardBody.height=40;
                    scrollView.cachedTransform.localPosition += new Vector3(scrollView.clipOffset.x,scrollView.clipOffset.y,0f);
                    scrollView.clipOffset=Vector2.zero;
                }
                break;
        }
    }
	// Use this for initialization
	void Start () {
	}
}

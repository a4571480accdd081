/*
 * Runs the support chat: on enable it clears the list and hides the input, loads the
 * question-and-answer history, and shows the input only if that load succeeds. The first
 * successful send after each enable adds an automatic reply line.
 */
using ElbeTix;
using UnityEngine;

public class BugReportController : MonoBehaviour
{
	public UITextList textList;
	public BugReportInput myInput;
	
	void OnEnable ()
	{
		DungeonCamera.goToWaypoint("bugreport");
		myInput.setActive(false);
		textList.Clear();
		PlayerProfile.getQnA(OnQnALoaded);
		firstEnq = true;
	}
	
	private void OnQnALoaded(string error, string message)
	{
		if (error == null)
		{
			textList.Add("[FF0000]"+TextLocalization.Language.text("bugreportGreet")+"[-]");
			// Messages are listed from the last index to the first.
			for (int i = PlayerProfile.QnA.Length - 1; i >= 0; --i)
				textList.Add((PlayerProfile.QnA[i].isQuery?PlayerData.instance.playerName:TextLocalization.Language.text("customerService"))+": "+PlayerProfile.QnA[i].message);
			myInput.setActive(true);
		}
	}
	
	private bool firstEnq;
	
	public void sendQnA(string msg)
	{
		PlayerProfile.sendQnA(msg, OnQnASent);
	}
		
	private void OnQnASent(string error, string message)
	{
		if (error == null && firstEnq)
		{
			textList.Add("[FF0000]" + TextLocalization.Language.text("bugreportAutoReply") + "[-]");
			firstEnq = false;
		}
	}
}

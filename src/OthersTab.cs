/*
 * Shows one child sub-panel at a time, normally defaultPanel, while openMail makes the mail panel
 * the one shown for a single opening.
 */
using UnityEngine;

public class OthersTab : DefaultPanelSelect{
	public Transform mailPanel;
	private Transform origDefault;
	/// <summary>
	/// If the tab is already active, the children are switched here and defaultPanel is restored at
	/// once. Otherwise activation runs OnEnable with mailPanel as default, and OnEnable restores
	/// origDefault.
	/// </summary>
	public void openMail(){
		origDefault = defaultPanel;
		defaultPanel = mailPanel;
		if(this.gameObject.activeSelf){
			Transform parent = this.transform;
			for(int i=0;i<parent.childCount;i++){
				Transform child = parent.GetChild(i);
				if(child != defaultPanel) child.gameObject.SetActive(false);
			}
			defaultPanel.gameObject.SetActive(true);
			defaultPanel = origDefault;
		}else this.gameObject.SetActive(true);
	}
	
	protected override void OnEnable(){
		Transform parent = this.transform;
		for(int i=0;i<parent.childCount;i++){
			Transform child = parent.GetChild(i);
			if(child != defaultPanel) child.gameObject.SetActive(false);
		}
		defaultPanel.gameObject.SetActive(true);
		if(origDefault!=null){
			defaultPanel = origDefault;
		}
	}
}

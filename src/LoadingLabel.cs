using UnityEngine;

public class LoadingLabel : MonoBehaviour {
	
	UILabel myLabel;
	public float speed = 2;
	int count = 0;
	float timer = 0;
	// Use this for initialization
	void Start () {
		this.myLabel = this.GetComponent<UILabel>();
		updateLabel();
	}
	
	// Update is called once per frame
	void Update () {
		// With speed 2 one dot step takes half a second, so a full cycle through four states takes
		// two seconds.
		this.timer += Time.deltaTime*this.speed;
		
		//if timer reaches...
		if(this.timer >= 1){
			
			this.timer = 0;
			if(++this.count > 3)
				this.count = 0;
			
			updateLabel();
		}
	}
	
	void updateLabel () {
		// "Loading" is 7 characters, so padding to 7+count adds count dots: 0 to 3 of them.
		this.myLabel.text = "Loading".PadRight(7+this.count,'.');
	}
}

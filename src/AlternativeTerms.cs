/*
 * Sets the UILabel on this object to the Chinese or English text according to the device's system
 * language; for any other language the label keeps its existing text.
 */
using UnityEngine;

public class AlternativeTerms : MonoBehaviour
{
	public string Chinese;
	public string English;

	void Start ()
	{
		if (Application.systemLanguage == SystemLanguage.Chinese) {
			GetComponent<UILabel> ().text = Chinese;
		} else if (Application.systemLanguage == SystemLanguage.English) {
			GetComponent<UILabel> ().text = English;
		}
	}
}

/*
 * Sets its UILabel to the translation of Text when enabled and when it starts. It sets it again
 * whenever an UpdateLocalized message is broadcast, as the settings panel does after a language
 * change.
 */
using UnityEngine;

namespace TextLocalization {
	public class LocalizedLabel : MonoBehaviour {
		public string Text;

		// Use this for initialization
		void OnEnable () {
			GetComponent<UILabel>().text = Language.text(Text);
		}

		void Start() {
			GetComponent<UILabel>().text = Language.text(Text);
		}

		void UpdateLocalized() {
			GetComponent<UILabel>().text = Language.text(Text);	
		}
	}
}

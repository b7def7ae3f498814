/*
 * At start, fills the GUIText with the raw text and its ArabicFixer.Fix output, both options off,
 * so the two can be compared.
 */
using UnityEngine;
using ArabicSupport;

public class SetArabicTextExample : MonoBehaviour {

	public string text;

	void Start() {
		gameObject.GetComponent<GUIText>().text = "This sentence (wrong display):\n" + text + "\n\nWill appear correctly as:\n" + ArabicFixer.Fix(text, false, false);
	}

	void Update() {
	}
}

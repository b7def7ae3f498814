/*
 * Relays avatar-editor buttons as static events. Each of the nine private Button methods raises
 * one event, but only if it has subscribers. The methods are private and nothing in this class
 * calls them, so they are reached only by name through Unity messaging, and renaming one breaks
 * that wiring.
 */
using UnityEngine;

/// <summary>
/// Pulsanti dell'editor avatar: ogni pulsante (tk2dUIItem, per nome) lancia il suo evento,
/// gestito da ANIMAL_AvatarCharacterSetup.
/// </summary>
public class ANIMAL_AvatarSetup : MonoBehaviour {

	public delegate void DelegateCapelli();
	public delegate void DelegateColor();
	public delegate void DelegateCorpo();
	public delegate void DelegateSave();
	public delegate void DelegateFemmina();
	public delegate void DelegateGambe();
	public delegate void DelegateMaschio();
	public delegate void DelegateVolto();
	public delegate void DelegateButtonSave();

	/// <summary>
	/// These events are static, so their subscribers outlive any instance of this class. Listeners
	/// must unsubscribe themselves, or a destroyed listener may still be invoked.
	/// </summary>
	public static event DelegateCapelli OnButtonCapelli;
	public static event DelegateColor OnButtonColore;
	public static event DelegateCorpo OnButtonCorpo;
	public static event DelegateSave OnButtonExtra;
	public static event DelegateFemmina OnButtonFemmina;
	public static event DelegateGambe OnButtonGambe;
	public static event DelegateMaschio OnButtonMaschio;
	public static event DelegateVolto OnButtonVolto;
	public static event DelegateButtonSave OnButtonSave;

	/// <summary>
	/// Each handler tests for null first, because raising an event with no subscribers would throw.
	/// </summary>
	void ButtonCapelli() {
		if (OnButtonCapelli != null) OnButtonCapelli();
	}

	void ButtonColore() {
		if (OnButtonColore != null) OnButtonColore();
	}

	void ButtonCorpo() {
		if (OnButtonCorpo != null) OnButtonCorpo();
	}

	void ButtonExtra() {
		if (OnButtonExtra != null) OnButtonExtra();
	}

	void ButtonFemmina() {
		if (OnButtonFemmina != null) OnButtonFemmina();
	}

	void ButtonGambe() {
		if (OnButtonGambe != null) OnButtonGambe();
	}

	void ButtonMaschio() {
		if (OnButtonMaschio != null) OnButtonMaschio();
	}

	void ButtonVolto() {
		if (OnButtonVolto != null) OnButtonVolto();
	}

	void ButtonSave() {
		if (OnButtonSave != null) OnButtonSave();
	}
}

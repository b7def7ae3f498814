/*
 * Shows the player's hall profile and reports exit and account erase to listeners through its two
 * events. On enable it fills the name, power and match labels from the game data when that exists,
 * and subscribes to the avatar's save error, which is removed again on disable. A save error turns
 * off every button's collider and opens a message box; its OK turns them back on. Exit raises
 * OnExit and then destroys the profile.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Profilo del giocatore nella hall: il suo avatar (modificabile con ANIMAL_AvatarCharacterSetup),
/// nome, potenza e partite. Esci (OnExit) o cancella l'account (OnErase).
/// </summary>
public class ANIMAL_AvatarProfile : MonoBehaviour
{
	/// <summary>
	/// One parameterless delegate type serves both OnExit and OnErase.
	/// </summary>
	public delegate void DelegateOnExit();

	//----------------------------------------------------------------------
	//---- PUBLIC PROPERTIES -----------------------------------------------
	//----------------------------------------------------------------------
	public event DelegateOnExit OnExit;
	public event DelegateOnExit OnErase;
	//----------------------------------------------------------------------
	//---- PUBLIC VARIABLES ------------------------------------------------
	//----------------------------------------------------------------------
	public GameObject _prefabsDialogMessageBox;
	public tk2dTextMesh _name;
	public tk2dTextMesh _expGiocatore;
	public tk2dTextMesh _partiteTotali;
	public tk2dTextMesh _partiteVinte;
	public tk2dTextMesh _partitePerse;
	public tk2dTextMesh _partitePareggiate;
	public ANIMAL_AvatarCharacterSetup _avatar;
	/// <summary>
	/// Each entry needs a BoxCollider; Enable and Disable switch those colliders.
	/// </summary>
	public List<GameObject> _buttons;
	//----------------------------------------------------------------------
	//---- PRIVATE VARIABLES -----------------------------------------------
	//----------------------------------------------------------------------
	private GameObject _messageBox;

	//----------------------------------------------------------------------
	//---- PUBLIC METHODS --------------------------------------------------
	//----------------------------------------------------------------------
	public void UpdateAll(int grender, int hair, int head, int body, int legs, int gadget, int color)
	{
		// Passes the avatar parts on unchanged.
		_avatar.UpdateAll(grender, hair, head, body, legs, gadget, color);
	}

	//----------------------------------------------------------------------
	//---- PRIVATE METHODS -------------------------------------------------
	//----------------------------------------------------------------------
	void OnEnable()
	{
		// Without the game data the labels keep their text, but the save error is still
		// subscribed.
		if (ANIMAL_GameData.Instance != null)
		{
			ANIMAL_ServerProtocol.AVATAR avatar = ANIMAL_GameData.Instance.Player.Properties._avatar;

			_name.text = ANIMAL_GameData.Instance.Player.GetName();
			// A negative power value is shown as "-".
			if (ANIMAL_GameData.Instance.Player.Deck.ExpFromCardsPower() < 0)
				_expGiocatore.text = "-";
			else
				_expGiocatore.text = ANIMAL_GameData.Instance.Player.Deck.ExpFromCardsPower().ToString();
			_partiteVinte.text = avatar._challenge_win.ToString();
			_partitePerse.text = avatar._challenge_lose.ToString();
			_partitePareggiate.text = avatar._challenge_draw.ToString();
			// Total is the sum of the three counts, e.g. 5 wins, 3 losses and 2 draws give "10".
			_partiteTotali.text = (avatar._challenge_win + avatar._challenge_lose + avatar._challenge_draw).ToString();
		}

		// Paired with the removal in OnDisable, so enabling again does not subscribe twice.
		_avatar.OnSaveError += HandleAvatarSetup_OnSaveError;
	}

	void OnDisable()
	{
		_avatar.OnSaveError -= HandleAvatarSetup_OnSaveError;
	}

	void Enable()
	{
		foreach (GameObject button in _buttons)
		{
			button.GetComponent<BoxCollider>().enabled = true;
		}
	}

	void Disable()
	{
		foreach (GameObject button in _buttons)
		{
			button.GetComponent<BoxCollider>().enabled = false;
		}
	}

	void Handle_OnExit()
	{
		if (this.OnExit != null)
			this.OnExit();

		// Listeners run before the object goes.
		Destroy(this.gameObject);
	}

	void Handle_OnErase()
	{
		// Erase only raises the event; the profile stays open.
		if (this.OnErase != null)
			this.OnErase();
	}

	void HandleAvatarSetup_OnSaveError(string error)
	{
		// Buttons go off first so nothing behind the box can be pressed; the box shows the error
		// with an empty caption.
		Disable();
		_messageBox = (GameObject)Instantiate(_prefabsDialogMessageBox);
		_messageBox.GetComponent<ANIMAL_FormMessageBox>().setText(error);
		_messageBox.GetComponent<ANIMAL_FormMessageBox>().setCaption(string.Empty);
		_messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK += HandleMessageBox_OnOK;
		_messageBox.SetActive(true);
	}

	void HandleMessageBox_OnOK()
	{
		// The handler is detached and the reference cleared; the box is not destroyed here.
		_messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK -= HandleMessageBox_OnOK;
		_messageBox = null;
		Enable();
	}
}

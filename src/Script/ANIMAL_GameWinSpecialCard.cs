/*
 * Runs the prize reveal after a match. OnEnable subscribes to the server callbacks and only then
 * asks for a special card, with State at kWaiting. On success the card string goes to the deck and
 * is parsed again into _properties for display. The handler then spawns the card face down under
 * the child "Card" and plays a sound. Finally __statesGame turns the card and reaches kDone five
 * seconds after the reply. On error State goes straight to kDone, and callers poll IsDone in both
 * cases.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Popup "carta speciale vinta" di fine partita (_prefabsWinSpecialCard di ANIMAL_GameArcade).
/// Chiede al server una carta speciale (Game_GetSpecialCard), la aggiunge al mazzo e la mostra girandola.
/// </summary>
public class ANIMAL_GameWinSpecialCard : MonoBehaviour
{
	[Header("Prefabs Special card win")]
	public GameObject _prefabsTemplateCard;

	private enum State
	{
		kWaiting,
		kTurnCard,
		kDone
	}

	/// <summary>
	/// Created once and refilled from the server string on each reply.
	/// </summary>
	private ANIMAL_CardProperties _properties = new ANIMAL_CardProperties();
	private GameObject _templateCard;
	private State _state;

	public bool IsDone
	{
		get { return _state == State.kDone; }
	}

	/// <summary>
	/// Timing: 2 s with the card shown on its cover, then the turn, then 3 s more before kDone.
	/// </summary>
	private IEnumerator __statesGame()
	{
		yield return new WaitForSeconds(2f);
		_state = State.kTurnCard;

		_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().Turn(Quaternion.identity);
		yield return new WaitForSeconds(3f);

		_state = State.kDone;
	}

	private void HandleServer_OnGameGetSpecialCard(string args)
	{
		ANIMAL_GameData.Instance.Player.Deck.AddCardFromString(args);
		_properties.InitFromString(args);

		// A child named "Card" must exist; otherwise FindChild gives null and the .transform
		// access throws.
		_templateCard = Instantiate(_prefabsTemplateCard) as GameObject;
		_templateCard.transform.parent = transform.FindChild("Card").transform;
		_templateCard.transform.localPosition = Vector3.zero;
		_templateCard.SetActive(true);
		_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().Create(_properties, true);
		_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().TurnToCover(Quaternion.identity);
		_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().SetPriority(100);

		Util_AudioManager.Play("VinciCartaSpeciale");

		StartCoroutine(__statesGame());
	}

	/// <summary>
	/// No card is spawned, so IsDone becomes true at once.
	/// </summary>
	private void HandleServer_OnGameGetSpecialCardError(string error)
	{
		// l'errore lo mostra ANIMAL_GameArcade
		_state = State.kDone;
	}

	void OnEnable()
	{
		_state = State.kWaiting;

		ANIMAL_ServerCallback.OnGameGetSpecialCard += HandleServer_OnGameGetSpecialCard;
		ANIMAL_ServerCallback.OnGameGetSpecialCardError += HandleServer_OnGameGetSpecialCardError;

		// Sent after subscribing, so a reply that arrives at once is not missed.
		ANIMAL_ServerControl.Instance.Game_GetSpecialCard(ANIMAL_GameData.Instance.Player.GetID().ToString());
	}

	void OnDisable()
	{
		ANIMAL_ServerCallback.OnGameGetSpecialCard -= HandleServer_OnGameGetSpecialCard;
		ANIMAL_ServerCallback.OnGameGetSpecialCardError -= HandleServer_OnGameGetSpecialCardError;
	}
}

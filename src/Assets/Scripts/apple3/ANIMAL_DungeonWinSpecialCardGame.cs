/*
 * Shows the dungeon prize: Start draws the prize kind from ANIMAL_DungeonGameData and then takes
 * one of two paths. The two card kinds ask the server for a card; the four experience kinds are
 * applied locally at once. Every path ends in __finish, which waits _timeToShow seconds, reports
 * the kind to ANIMAL_DungeonMain and destroys the dialog. OnEnable runs before Start, so the
 * server callbacks are subscribed before the request goes out.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Dialogo del premio vinto nel dungeon (prefab ANIMAL_DungeonMain._prefabsWinSpecialCard): estrae il premio
/// (ANIMAL_DungeonGameData.GetSpecialGiftCard), lo assegna (carta speciale o animale dal server, esperienza alle
/// carte maschio o femmina del mazzo), lo mostra e poi lo passa a ANIMAL_DungeonMain.OnSpecialCardWon (nella stanza;
/// nel menu e' il premio della missione completata).
/// </summary>
public class ANIMAL_DungeonWinSpecialCardGame : MonoBehaviour {

	[Header ("Premio dentro uno scrigno")]
	public bool _isScrigno = false;

	[Header ("Testo del premio")]
	public tk2dTextMesh _text;

	[Header ("Tempo di visualizzazione")]
	public float _timeToShow = 3.0f;

	private SpecialCardInsideTreasure _kind;

	/// <summary>
	/// Adds experience to every deck card whose Grender matches, then saves the deck once after the
	/// loop. The label shows the full amount, but each card gets a tenth of it.
	/// </summary>
	private void AddExp(ANIMAL_CardProperties.AAcard_Grender grender, int exp) {
		ANIMAL_Deck deck = ANIMAL_GameData.Instance.Player.Deck;
		for (int i = 0; i < deck.Cards().Count; i++) {
			if (deck.Cards()[i].Grender == grender) {
				// Worked number: kExpM_500 gives 500 / 10 = 50.0f per male card, while the label
				// reads "+500 EXP".
				deck.Cards()[i].AddExperience((float) exp / 10f, true, false, true);
			}
		}
		deck.Save();
		_text.text = "+" + exp + " EXP";
		StartCoroutine(__finish());
	}

	/// <summary>
	/// Handles success for both the special-card and the animal-card requests. The deck parses the
	/// server string and adds the card, and the dialog shows that card's name.
	/// </summary>
	private void HandleServer_OnGameGetCard(string args) {
		ANIMAL_CardProperties card = ANIMAL_GameData.Instance.Player.Deck.AddCardFromString(args);
		_text.text = card._name;
		StartCoroutine(__finish());
	}

	/// <summary>
	/// The error text takes the place of the card name, but the dialog still closes and still
	/// reports _kind as won.
	/// </summary>
	private void HandleServer_OnGameGetCardError(string error) {
		_text.text = error;
		StartCoroutine(__finish());
	}

	/// <summary>
	/// Without an ANIMAL_DungeonMain instance the report is skipped, but the dialog is destroyed
	/// either way.
	/// </summary>
	private IEnumerator __finish() {
		yield return new WaitForSeconds(_timeToShow);
		if (ANIMAL_DungeonMain.Instance != null) {
			ANIMAL_DungeonMain.Instance.OnSpecialCardWon(_kind);
		}
		Destroy(gameObject);
	}

	void Start() {
		Util_AudioManager.Play("Vittoria", 0f);
		_kind = (SpecialCardInsideTreasure) ANIMAL_DungeonGameData.GetInstance().GetSpecialGiftCard();
		string player = ANIMAL_GameData.Instance.Player.GetID().ToString();

		switch (_kind) {
		case SpecialCardInsideTreasure.kSpecialCard:
			ANIMAL_ServerControl.Instance.Game_GetSpecialCard(player);
			break;
		case SpecialCardInsideTreasure.kAnimal:
			// The animal request also sends the difficulty of the last mission played.
			ANIMAL_ServerControl.Instance.Game_GetAnimalCard(player, ANIMAL_DungeonMenu._lastMissionDifficulty);
			break;
		case SpecialCardInsideTreasure.kExpM_250:	AddExp(ANIMAL_CardProperties.AAcard_Grender.kMale, 250);	break;
		case SpecialCardInsideTreasure.kExpM_500:	AddExp(ANIMAL_CardProperties.AAcard_Grender.kMale, 500);	break;
		case SpecialCardInsideTreasure.kExpM_1000:	AddExp(ANIMAL_CardProperties.AAcard_Grender.kMale, 1000);	break;
		case SpecialCardInsideTreasure.kExpF_250:	AddExp(ANIMAL_CardProperties.AAcard_Grender.kFemale, 250);	break;
		case SpecialCardInsideTreasure.kExpF_500:	AddExp(ANIMAL_CardProperties.AAcard_Grender.kFemale, 500);	break;
		case SpecialCardInsideTreasure.kExpF_1000:	AddExp(ANIMAL_CardProperties.AAcard_Grender.kFemale, 1000);	break;
		}
	}

	/// <summary>
	/// The handlers are attached to static events. OnDisable detaches them, and it runs when
	/// Destroy removes the dialog, so an old dialog never reacts to a later reply.
	/// </summary>
	void OnEnable() {
		ANIMAL_ServerCallback.OnGameGetSpecialCard += HandleServer_OnGameGetCard;
		ANIMAL_ServerCallback.OnGameGetSpecialCardError += HandleServer_OnGameGetCardError;
		ANIMAL_ServerCallback.OnGameGetAnimalCard += HandleServer_OnGameGetCard;
		ANIMAL_ServerCallback.OnGameGetAnimalCardError += HandleServer_OnGameGetCardError;
	}

	void OnDisable() {
		ANIMAL_ServerCallback.OnGameGetSpecialCard -= HandleServer_OnGameGetCard;
		ANIMAL_ServerCallback.OnGameGetSpecialCardError -= HandleServer_OnGameGetCardError;
		ANIMAL_ServerCallback.OnGameGetAnimalCard -= HandleServer_OnGameGetCard;
		ANIMAL_ServerCallback.OnGameGetAnimalCardError -= HandleServer_OnGameGetCardError;
	}
}

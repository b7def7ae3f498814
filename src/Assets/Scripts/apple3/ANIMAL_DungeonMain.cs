/*
 * Runs one dungeon room scene. On Start it takes the mission chosen in the dungeon menu and either
 * loads that mission's saved map or generates a new one. It then instantiates the current room's
 * background, places avatars, the chest and the doors, and plays the door-opening intro. Player
 * input arrives through static events from avatars, chests, doors and the purchaser, and every
 * handler first checks Enable, the single switch for all buttons, colliders and scrolling; each
 * dialog or tutorial turns it off while shown and back on when dismissed. Walking through a door
 * saves the new current room, keeps the previous room's coordinates in static fields and reloads
 * the scene, so the next Start rebuilds everything from the saved map and scrolls toward the door
 * used. Finishing the mission bumps a PlayerPrefs counter, marks the dungeon finished and shows a
 * closing tutorial.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

using tk2dRuntime;
using tk2dRuntime.TileMap;

public class ANIMAL_DungeonMain : MonoBehaviour {
	
	/// <summary>
	/// Set in Start to the running controller, so it is replaced on every scene load.
	/// </summary>
	public static ANIMAL_DungeonMain Instance;

	/// <summary>
	/// For each find-object type, the resource paths of its sprites; OnInfo indexes it first by the
	/// mission's _findObjectName1 and then by _findObjectsIndex.
	/// </summary>
	[Space(1)]
	[Header ("List of find objects")]
	public List<ObjectGfx> _objectsGfx;

	/// <summary>
	/// Its text is handed unchanged to the ANIMAL_DungeonMap constructor in both CreateDungeon and
	/// LoadDungeon.
	/// </summary>
	[Space(1)]
	[Header ("Cards Avatars")]
	[Tooltip ("Carte che useranno gli avatar dentro i dungeon")]
	public TextAsset _cards;

	/// <summary>
	/// Inspector default only. UpdateAvatars also sets it to true when the "forceAllTotem"
	/// game-data parameter is on, and nothing in this class sets it back to false.
	/// </summary>
	[Header ("Tutti Totem")]
	[Space(1)]
	[Tooltip ("Forza che siano tutti totem")]
	public bool _forceAllTotem;

	[Space(1)]
	[Header ("Prefabs della classe Avatar")]
	[Tooltip ("Classe avatar usata per visualizzare i character nelle stanze")]
	public GameObject _prefabsAvatar;

	/// <summary>
	/// UpdateAvatars appends each locator it places an avatar on; this class only adds entries and
	/// never removes them.
	/// </summary>
	[Space(1)]
	[Tooltip ("Locators dove appariranno gli avatars")]
	[Header ("Locators Avatar")]
	public List<GameObject> _locatorsAvatar;

	/// <summary>
	/// Its ANIMAL_Scroll component is switched on and off by Enable, together with the buttons and
	/// avatar colliders.
	/// </summary>
	[Tooltip ("Camera dove avviene il click, usata per calcolare il raycast")]
	[Space(1)]
	[Header ("Camera da usare")]
	public Camera _camera;

	[Space(2)]
	[Header ("Door closed")]
	[Tooltip ("Porte chiuse che si devono aprire dopo aver caricato i dati")]
	public ANIMAL_LoadingClosing _loadingClose;

	/// <summary>
	/// Activated by ExitAccept; activating it runs the transition back to the dungeon menu.
	/// </summary>
	[Tooltip ("Porte aperte per quando si deve tornare al Menu Dungeon")]
	[Space(2)]
	[Header ("Door opened to Hall")]
	public ANIMAL_LoadingOpening _loadingOpenedToDungeon;

	/// <summary>
	/// Activated by HandleAvatarSkin_OnChallenge once the player accepts a fight.
	/// </summary>
	[Space(2)]
	[Header ("Door opened to Game")]
	[Tooltip ("Porte aperte per quando si deve tornare al gioco")]
	public ANIMAL_LoadingOpening _loadingOpenedToGame;

	/// <summary>
	/// Activated by HandleRooms_OnOpenRoom, which must store the target room in
	/// _nextRoomX/_nextRoomY before this object is switched on.
	/// </summary>
	[Tooltip ("Porte aperte per quando si deve andare in un altra stanza")]
	[Space(2)]
	[Header ("Door opened to Next Room")]
	public ANIMAL_LoadingOpening _loadingOpenedToNextRoom;

	/// <summary>
	/// Besides being the exit dialog template, its parent is the container that every message box
	/// in this class is attached to, including the penguin, info and chest boxes.
	/// </summary>
	[Space(1)]
	[Tooltip ("Prefabs per il message box")]
	[Header ("Prefabs Message box Exit")]
	public GameObject _prefabsMessageBox;

	[Space(1)]
	public GameObject _prefabsMessageBoxPinguin;

	[Header ("Prefabs Message box Info")]
	[Tooltip ("Prefabs per il message box per l'info")]
	[Space(1)]
	public GameObject _prefabsMessageBoxInfo;

	[Header ("Prefabs Message box tesoro")]
	[Tooltip ("Prefabs per il message box per quando non troviamo niente dentro il tesoro")]
	[Space(1)]
	public GameObject _prefabsMessageBoxTesoro;

	/// <summary>
	/// A copy is made per avatar press; HandleAvatar_OnAvatarPressed wires its challenge and exit
	/// events.
	/// </summary>
	[Tooltip ("Prefabs che mostra le statistiche (fake) dell'avatar selezionato")]
	[Header ("Prefabs Avatar Skin")]
	[Space(1)]
	public GameObject _prefabsAvatarSkin;

	[Header ("Prefabs Tesoro")]
	[Space(1)]
	[Tooltip ("Scrigno Bonus")]
	public GameObject _prefabsTesoro;

	[Space(1)]
	[Header ("Prefabs win special cards")]
	[Tooltip ("Vinci una carta speciale di gioco o EXP")]
	public GameObject _prefabsWinSpecialCard;

	[Header ("Prefabs object found")]
	[Space(1)]
	[Tooltip ("Oggetto trovato dentro lo scrigno")]
	public GameObject _prefabsObjectFound;

	/// <summary>
	/// Separate from _camera: OnStart forces this camera toward the entry door and then loads its
	/// saved scroll.
	/// </summary>
	[Space(1)]
	[Header ("Camera")]
	[Tooltip ("Camera di gioco dove si applica lo scroll")]
	public Camera _cameraGame;

	[Header ("Title")]
	[Space(1)]
	[Tooltip ("Titolo che appare la prima volta che entriamo nel dungoen")]
	public GameObject _title;

	/// <summary>
	/// Template for all tutorial popups. Copies go under the template's parent and are reset to
	/// world origin.
	/// </summary>
	[Tooltip ("Tutorial per spiegare che succede")]
	[Space(1)]
	[Header ("Tutorial")]
	public GameObject _prefabsTutorialLeft;

	[Header ("Pulsante uscita")]
	[Tooltip ("Pulsante di uscita!")]
	public tk2dUIItem _buttonExit;

	[Header ("Pulsante info")]
	[Tooltip ("Pulsante di informazione missione corretnte!")]
	public tk2dUIItem _buttonInfo;

	/// <summary>
	/// Extra colliders that Enable toggles together with the two UI buttons.
	/// </summary>
	public BoxCollider[] _buttons;

	/// <summary>
	/// Its IsDone and IsFull flags decide in ContinueWithEnableInteraction whether a black card is
	/// presented; __presentBlackCard drives its Value from 1 down to 0.
	/// </summary>
	[Tooltip ("Black Card progress bar")]
	[Header ("Progress bar")]
	public GameObject _prefabsBlackCardProgressBar;

	[Tooltip ("Dialog black card win")]
	[Header ("Black card win")]
	public GameObject _blackCardsWin;

	/// <summary>
	/// Single slot shared by every message box (exit, info, new challenge, empty chest).
	/// OnMessageNewChallenge refuses to open while it is set, and __presentBlackCard waits until it
	/// is gone.
	/// </summary>
	private GameObject _messageBox;
	/// <summary>
	/// The enemy profile dialog currently shown; HandleAvatarSkin_OnExit destroys it.
	/// </summary>
	private GameObject _avatarSkin;

	/// <summary>
	/// Static, so they survive the scene reload done when moving between rooms.
	/// HandleRooms_OnOpenRoom stores the room being left, and OnStart compares it with the current
	/// room to pick the entry door; -1 means no previous room.
	/// </summary>
	public static int _lastRoomX = -1;
	public static int _lastRoomY = -1;
	/// <summary>
	/// Cleared the first time __openDoor shows the dungeon title, so later room loads in the same
	/// run skip the title.
	/// </summary>
	public static bool _showOnceTitle = true;

	/// <summary>
	/// Map built in OnStart; most other code reaches the same map through
	/// ANIMAL_DungeonMap.GetInstance().
	/// </summary>
	private ANIMAL_DungeonMap _map;
	/// <summary>
	/// Mission read from the dungeon menu in OnStart. Its mode, type, file name and find-object
	/// fields steer most decisions in this class.
	/// </summary>
	private ANIMAL_DungeonMenu.Mission _currentMission;
	/// <summary>
	/// Instantiated background of the current room. Its ANIMAL_DungeonRoom component supplies the
	/// locators and the four doors.
	/// </summary>
	private GameObject _currentRoom;
	/// <summary>
	/// The chest instance. KillAllPlayer destroys it before UpdateForzieri creates a new one, so
	/// the room does not end up with two.
	/// </summary>
	private GameObject _tesoro;

	/// <summary>
	/// Avatars the player can still challenge; UpdateAvatars keeps defeated ones out. Its Count
	/// drives the chest and door rules, and Enable toggles each entry's collider.
	/// </summary>
	private List<GameObject> _avatars = new List<GameObject>();

	public List<GameObject> Avatars {
		get {
			return _avatars;
		}
	}

	/// <summary>
	/// Filled by UpdateAvatars and shown in the info dialog; KillAllPlayer overwrites both
	/// counters.
	/// </summary>
	private int _avatarDefeated = 0;
	private int _avatarAlive = 0;

	private bool _enable = false;
	
	/// <summary>
	/// Target room stored when a door is used and applied by OnOpenCloseToNextRoom after the door
	/// animation.
	/// </summary>
	private int _nextRoomX = -1;
	private int _nextRoomY = -1;

	/// <summary>
	/// Single slot for whichever tutorial popup is showing; opening a new one overwrites the
	/// reference.
	/// </summary>
	private GameObject _tutorial;
	
	/// <summary>
	/// Set once a balloon has been shown, so ShowBaloon produces at most one balloon per scene
	/// load.
	/// </summary>
	private bool _avatarBaloonShow = false;

	/// <summary>
	/// Counts a completed mission and ends the dungeon. When game data exists the counter key is
	/// prefixed with the player ID, so a player with ID 42 uses "42dungeonMissioniCompletate";
	/// without game data the bare key is used. The closing tutorial's finish handler then locks
	/// input and opens the way back to the menu, and DUNGEONCHALLENGEWON is raised.
	/// </summary>
	private void MissionKillAllCompletated() {
		if (ANIMAL_GameData.Instance != null) {
			// Reads the counter, increments it and writes it back. PlayerPrefs.Save writes to disk
			// at once, so the count is kept even if the app stops before the scene changes.
			int missioniCompletate = PlayerPrefs.GetInt (ANIMAL_GameData.Instance.Player.GetID().ToString()+"dungeonMissioniCompletate",0);
			missioniCompletate ++;
			PlayerPrefs.SetInt(ANIMAL_GameData.Instance.Player.GetID().ToString()+"dungeonMissioniCompletate", missioniCompletate);
			PlayerPrefs.Save();
		} else {
			int missioniCompletate = PlayerPrefs.GetInt ("dungeonMissioniCompletate",0);
			missioniCompletate ++;
			PlayerPrefs.SetInt("dungeonMissioniCompletate", missioniCompletate);
			PlayerPrefs.Save();
		}

		ANIMAL_DungeonGameData.GetInstance().IsDungeonFinished = true;
		
		// lancio tutorial finale
		_tutorial = (GameObject) Instantiate (_prefabsTutorialLeft);
		// Setting localPosition and then position leaves the popup at world origin; the parent
		// assignment in between keeps it in the template's UI hierarchy.
		_tutorial.SetActive (true);
		_tutorial.GetComponent<ANIMAL_Tutorial> ().AddTexts (new int[] {3137, 3138});
		_tutorial.GetComponent<ANIMAL_Tutorial> ().OnTutorialFinished += HandleTutorial_OnTutorial_MissionFinished;
		_tutorial.transform.parent = _prefabsTutorialLeft.transform.parent;
		_tutorial.transform.localPosition = Vector3.zero;
		_tutorial.transform.position = Vector3.zero;

		ANIMAL_GameData.DUNGEONCHALLENGEWON = true;
	}

	/// <summary>
	/// Same bookkeeping as MissionKillAllCompletated, except that the closing tutorial has a single
	/// text page.
	/// </summary>
	private void MissionFindObjectCompletated() {
		if (ANIMAL_GameData.Instance != null) {
			int missioniCompletate = PlayerPrefs.GetInt (ANIMAL_GameData.Instance.Player.GetID().ToString()+"dungeonMissioniCompletate",0);
			missioniCompletate++;
			PlayerPrefs.SetInt(ANIMAL_GameData.Instance.Player.GetID().ToString()+"dungeonMissioniCompletate", missioniCompletate);
			PlayerPrefs.Save();
		} else {
			int missioniCompletate = PlayerPrefs.GetInt ("dungeonMissioniCompletate",0);
			missioniCompletate ++;
			PlayerPrefs.SetInt("dungeonMissioniCompletate", missioniCompletate);
			PlayerPrefs.Save();
		}

		ANIMAL_DungeonGameData.GetInstance().IsDungeonFinished = true;
		
		// lancio tutorial finale
		_tutorial = (GameObject) Instantiate (_prefabsTutorialLeft);
		_tutorial.SetActive (true);
		_tutorial.GetComponent<ANIMAL_Tutorial> ().AddTexts (new int[] {3123});
		_tutorial.GetComponent<ANIMAL_Tutorial> ().OnTutorialFinished += HandleTutorial_OnTutorial_MissionFinished;
		_tutorial.transform.parent = _prefabsTutorialLeft.transform.parent;
		_tutorial.transform.localPosition = Vector3.zero;
		_tutorial.transform.position = Vector3.zero;

		ANIMAL_GameData.DUNGEONCHALLENGEWON = true;
	}

	/// <summary>
	/// Builds a fresh map for the given file name. Compared with LoadDungeon, only the room count
	/// and the last constructor flag differ, and both call Update right after construction. With
	/// dump set, the whole map is written to the log.
	/// </summary>
	void CreateDungeon(string name, int rooms = 6, bool dump = false) {
		
		_map = new ANIMAL_DungeonMap (name, _cards.text, rooms, 10, 10, true);
		_map.Update ();
		
		if (dump) {
			Debug.Log (_map.ToString());
		}
	}
	
	/// <summary>
	/// Uses a fixed room count and the flag false. OnStart catches Util_FileExceptionReadOverBuffer
	/// from this path and generates the dungeon again instead.
	/// </summary>
	void LoadDungeon(string name) {
		_map = new ANIMAL_DungeonMap (name, _cards.text, 10, 10, 10, false);
		_map.Update ();
		Debug.Log (_map.ToString());
	}

	/// <summary>
	/// Picks the Italian or the default menu scene from the ANIMAL_ITALIAN flag, the same choice
	/// made everywhere this class loads a scene.
	/// </summary>
	public void OnLoadMenuDungeon() {
		if (ANIMAL_ITALIAN.IsItalian) {
			SceneManager.LoadScene ("FakeDungeonMenu.IT");
		} else {
			SceneManager.LoadScene ("FakeDungeonMenu");
		}
	}

	public void OnLoadGame() {
		SceneManager.LoadScene ("FakeMainMenuDeck");
	}

	/// <summary>
	/// Called when a special reward is won. Input comes back and the map is saved so the used chest
	/// persists. The first time the reward is not kSpecialCard, a one-off PlayerPrefs flag is set
	/// and a tutorial is shown, with input locked until it ends.
	/// </summary>
	public void OnSpecialCardWon(SpecialCardInsideTreasure typeCard) {
		Enable = true;

		ANIMAL_DungeonMap.GetInstance ().Save ();

		int tutorialspecialcardexp = PlayerPrefs.GetInt("_tutorialspecialcardexp", 0);
		if (tutorialspecialcardexp == 0 && typeCard != SpecialCardInsideTreasure.kSpecialCard) {
			tutorialspecialcardexp = 1;
			PlayerPrefs.SetInt(
				"_tutorialspecialcardexp"
				, tutorialspecialcardexp);
			PlayerPrefs.Save();

			// lancio tutorial clicca su avatar per dare exp a catasta che verrà vinta
			_tutorial = (GameObject) Instantiate (_prefabsTutorialLeft);
			_tutorial.SetActive (true);
			_tutorial.GetComponent<ANIMAL_Tutorial> ().AddTexts (new int[] {3118, 3119});
			_tutorial.GetComponent<ANIMAL_Tutorial> ().OnTutorialFinished += HandleTutorial_OnTutorial_SpecialCard;
			_tutorial.transform.parent = _prefabsTutorialLeft.transform.parent;
			_tutorial.transform.localPosition = Vector3.zero;
			_tutorial.transform.position = Vector3.zero;
			Enable = false;
		}
	}

	private void HandleTutorial_OnTutorial_SpecialCard() {
		Destroy (_tutorial);
		_tutorial = null;
		Enable = true;
	}

	/// <summary>
	/// The handler is removed before the box is destroyed, and _messageBox is nulled so
	/// OnMessageNewChallenge can open another box later.
	/// </summary>
	private void HandleMessageBox_InfoNewChallenge() {
		if (_messageBox != null) {
			_messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK -= HandleMessageBox_InfoNewChallenge;
			Destroy (_messageBox);
			_messageBox = null;
		}
		Enable = true;
	}

	/// <summary>
	/// Ignored while a box is already open or input is off, so repeated taps cannot stack dialogs.
	/// </summary>
	public void OnMessageNewChallenge() {
		if (_messageBox != null) {
			return;
		}

		if (!_enable) {
			return;
		}

		Enable = false;

		_messageBox = (GameObject) Instantiate (_prefabsMessageBoxPinguin);
		// Parented under the shared message box container rather than under the penguin template's
		// own parent.
		_messageBox.transform.parent = _prefabsMessageBox.transform.parent;
		_messageBox.transform.localPosition = Vector3.zero;
		
		ANIMAL_FormMessageBox form = _messageBox.GetComponent<ANIMAL_FormMessageBox>();
		form.OnOK += HandleMessageBox_InfoNewChallenge;
		form.setCaption (string.Empty);
		form.setText (Util_Texts.getText (20018));
		form.gameObject.SetActive(true);
	}

	/// <summary>
	/// Opens the mission info dialog; a prefab without ANIMAL_FormMessageBoxDungeon is discarded
	/// and input restored. While objects remain to be found, the first child sprite shows the
	/// object and its text shows the remaining count, so 3 left gives "x3"; otherwise that sprite
	/// is hidden. Find-object missions replace the alive/defeated summary with the object's type
	/// and name.
	/// </summary>
	private void OnInfo() {
		_messageBox = (GameObject) Instantiate (_prefabsMessageBoxInfo);
		_messageBox.transform.parent = _prefabsMessageBox.transform.parent;
		_messageBox.transform.localPosition = Vector3.zero;
		
		ANIMAL_FormMessageBoxDungeon form = _messageBox.GetComponent<ANIMAL_FormMessageBoxDungeon>();
		if (!form) {
			Destroy (_messageBox);
			Enable = true;
			return ;
		}
		Enable = false;
		form.OnOK += InfoOK;
		form.setCaption (_currentMission._name);
		if (_currentMission._findObjectsCount > 0) {
			SpriteRenderer sprite = _messageBox.transform.GetChild(0).GetComponent<SpriteRenderer>();
			tk2dTextMesh text = sprite.transform.GetChild(0).GetComponent<tk2dTextMesh>();
			// _findObjectName1 selects the object type in _objectsGfx and _findObjectsIndex
			// selects a path inside it, which Resources.Load turns into a Sprite.
			sprite.sprite = Resources.Load<Sprite>(_objectsGfx[_currentMission._findObjectName1]._files[_currentMission._findObjectsIndex]);
			sprite.gameObject.SetActive(true);
			text.text = ("x"+_currentMission._findObjectsCount.ToString());
		} else {
			SpriteRenderer sprite = _messageBox.transform.GetChild(0).GetComponent<SpriteRenderer>();
			// Sprite no present
			sprite.gameObject.SetActive (false);
		}
		// Quelli che trovi = 0
		string text1 = Util_Texts.getText (20037)+"\n"+Util_Texts.getText (20038)+"\n\n"+Util_Texts.getText (20039)+" "+_avatarAlive+Util_Texts.getText (20006)+_avatarDefeated;
		if (_currentMission._mode == DungeonMissionMode.kFindObjects) {
			string part1 = Util_Texts.getText (ANIMAL_DungeonMissionObjects.Type[_currentMission._findObjectName1]);
			string part2 = ANIMAL_DungeonMissionObjects.Name[_currentMission._findObjectName2];
		
			text1 = Util_Texts.getText (20040)+"\n<color=grey>"+part1+" "+part2+"</color>";
		}
		
		form.setText (text1);
		form.gameObject.SetActive(true);
		Util_CameraBlur.getInstance().FadeIn(fadeInDuration : 0.5f);
	}
	
	/// <summary>
	/// Mirror of OnInfo: unsubscribe, hide and destroy the box, restore input and fade the blur
	/// out.
	/// </summary>
	private void InfoOK() {
		_messageBox.GetComponent<ANIMAL_FormMessageBoxDungeon>().OnOK -= InfoOK;
		_messageBox.SetActive (false);
		Destroy (_messageBox);
		Enable = true;
		
		Util_CameraBlur.getInstance().FadeOut(fadeOutDuration : 0.5f);
	}
	
	/// <summary>
	/// Asks for confirmation before leaving; OK goes to ExitAccept and NO to ExitDecline. Each of
	/// the two removes both handlers, because either one can close the dialog.
	/// </summary>
	private void OnExit() {
		_messageBox = (GameObject) Instantiate (_prefabsMessageBox);
		_messageBox.transform.parent = _prefabsMessageBox.transform.parent;
		_messageBox.transform.localPosition = Vector3.zero;
		
		ANIMAL_FormMessageBoxDungeon form = _messageBox.GetComponent<ANIMAL_FormMessageBoxDungeon>();
		if (!form) {
			Destroy (_messageBox);
			return ;
		}
		Enable = false;
		form.OnOK += ExitAccept;
		form.OnNO += ExitDecline;
		form.setCaption (string.Empty);
		form.setText (Util_Texts.getText (20041)+"\n"+Util_Texts.getText (20042));
		form.gameObject.SetActive(true);
		Util_CameraBlur.getInstance().FadeIn(fadeInDuration : 0.5f);
	}
	
	/// <summary>
	/// Input stays off here. Activating the opened doors starts the transition to the dungeon menu.
	/// </summary>
	private void ExitAccept() {
		_messageBox.GetComponent<ANIMAL_FormMessageBoxDungeon>().OnOK -= ExitAccept;
		_messageBox.GetComponent<ANIMAL_FormMessageBoxDungeon>().OnNO -= ExitDecline;
		_messageBox.SetActive (false);
		Destroy (_messageBox);
		_loadingOpenedToDungeon.gameObject.SetActive(true);
	}

	private void ExitDecline() {
		Util_CameraBlur.getInstance().FadeOut(fadeOutDuration : 0.5f);
		_messageBox.GetComponent<ANIMAL_FormMessageBoxDungeon>().OnOK -= ExitAccept;
		_messageBox.GetComponent<ANIMAL_FormMessageBoxDungeon>().OnNO -= ExitDecline;
		_messageBox.SetActive (false);
		Destroy (_messageBox);
		Enable = true;
	}
	
	/// <summary>
	/// One switch for all player input: the exit and info buttons, the extra colliders, scrolling
	/// on _camera and the collider of each avatar in _avatars. Handlers check the getter and drop
	/// events while it is false, so each popup sets it to false on open and to true on close.
	/// Avatars created after an assignment are not affected until the next one.
	/// </summary>
	public bool Enable {
		set {
			_enable = value;

			_buttonExit.enabled = value;
			_buttonInfo.enabled = value;

			for(int i = 0; i < _buttons.Length; i ++) {
				_buttons[i].enabled = value;
			}

			_camera.GetComponent<ANIMAL_Scroll>().enabled = value;
			
			foreach(GameObject avatar in _avatars) {
				avatar.GetComponent<BoxCollider2D>().enabled = value;
			}
		}
		get {
			return _enable;
		}
	}
	
	/// <summary>
	/// Recreates the avatars of the current map node. Records that are totems or have a
	/// _dungeonGfxID of 0 or more take the first branch; the rest take the second. A defeated
	/// record is normally dropped, except the one whose ID matches DungeonCurrentEnemyID: that
	/// enemy is shown once with a scale tween and the ID is reset to 0. Defeated totems stay
	/// visible at their locator, and only undefeated avatars enter _avatars.
	/// </summary>
	private void UpdateAvatars() {
		foreach (GameObject avatar in _avatars) {
			Destroy (avatar);
		}
		
		ANIMAL_DungeonMapNode node = _map.GetCurrentRoom ();
		
		if (node == null) {
			return ;
		}
		
		// The game-data switch can only turn forcing on, and it overrides a false inspector value
		// for the rest of this controller's life.
		ANIMAL_DungeonGameData.Paramaters.Data data = ANIMAL_DungeonGameData.GetInstance().GetParameters().Values["forceAllTotem"];
		if (data._bool) {
			_forceAllTotem = true;
		}
		
		foreach (ANIMAL_DungeonMapNode.Avatar avatar in node._avatar) {
			
			// devo forzare l'avatar come totem?
			if (_forceAllTotem) {
				avatar._isTotem = true;
				
				// Weights are added in TotemType order from kNone to kPrehistoric, because the
				// returned index is cast straight back to TotemType. The cast therefore relies on
				// each list position matching the TotemType value with that number.
				List<float> valuesList = new List<float>();
				valuesList.Add ((float) _map.DungeonGameData.GetTotemFrequencyByType(ANIMAL_DungeonMapNode.TotemType.kNone));
				valuesList.Add ((float) _map.DungeonGameData.GetTotemFrequencyByType(ANIMAL_DungeonMapNode.TotemType.kLand));
				valuesList.Add ((float) _map.DungeonGameData.GetTotemFrequencyByType(ANIMAL_DungeonMapNode.TotemType.kAmphibia));
				valuesList.Add ((float) _map.DungeonGameData.GetTotemFrequencyByType(ANIMAL_DungeonMapNode.TotemType.kWater));
				valuesList.Add ((float) _map.DungeonGameData.GetTotemFrequencyByType(ANIMAL_DungeonMapNode.TotemType.kFlying));
				valuesList.Add ((float) _map.DungeonGameData.GetTotemFrequencyByType(ANIMAL_DungeonMapNode.TotemType.kInsects));
				valuesList.Add ((float) _map.DungeonGameData.GetTotemFrequencyByType(ANIMAL_DungeonMapNode.TotemType.kPrehistoric));
				
				int res = RandomFromDistribution.RandomChoiceFollowingDistribution (valuesList);
				
				ANIMAL_DungeonMapNode.TotemType kind = (ANIMAL_DungeonMapNode.TotemType) res;
				
				// A kNone draw is turned into kLand, so a forced totem always carries a real type.
				switch(kind) {
				case ANIMAL_DungeonMapNode.TotemType.kNone:
					avatar._totemType = ANIMAL_DungeonMapNode.TotemType.kLand;
					break;
					
				default:
					avatar._totemType = kind;
					break;
				}
			}
			
			// controllo avatar normali e totem
			if (avatar._isTotem || avatar._dungeonGfxID >= 0) {
				GameObject locator = null;
				
				// totem
				GameObject t = (GameObject) Instantiate (_prefabsAvatar);
				avatar._data._dungeon = true;
				t.SetActive (true);
				t.GetComponent<ANIMAL_Avatar> ().SetData (avatar._data);
				t.GetComponent<ANIMAL_Avatar> ().SetDataDungeon (avatar);

				// Counted before the defeated-enemy filter below, so a defeated avatar that is
				// then destroyed still adds to _avatarDefeated; the second branch updates neither
				// counter.
				if (avatar._defeat) {
					_avatarDefeated ++;
				} else {
					_avatarAlive ++;
				}

				// Defeated totems keep their stored locator and are placed without entering
				// _avatars. They stay on screen, and HandleAvatar_OnAvatarPressed ignores them
				// because they are defeated.
				if (avatar._defeat && avatar._isTotem) {
					locator = _currentRoom.GetComponent<ANIMAL_DungeonRoom>().GetLocatorByName(avatar._locator);
					_locatorsAvatar.Add (locator);
					avatar._locator = locator.name;
					t.transform.parent = locator.transform;
					t.transform.position = Vector3.zero;
					t.transform.localPosition = new Vector3 (0, 0.78f, 0);
					t.transform.localScale = Vector3.one;
				} else {
					uint id = ANIMAL_GameData.DungeonCurrentEnemyID;

					// An enemy defeated in the match just played is recognised by its ID. It
					// appears once with the scale tween and the static ID is cleared, so the next
					// load drops it like the others.
					if (avatar._defeat) {
						if (id == avatar.ID) {
							ANIMAL_GameData.DungeonCurrentEnemyID = 0;
							t.GetComponent<Util_iTweenScale>().enabled = true;
							Util_AudioManager.Play("Avatar_Appear", 2.0F);
						} else {
							Destroy (t);
							continue ;
						}
					}

					// se la stanza non ha un locator specificato lo genero casualmente
					if (string.IsNullOrEmpty (avatar._locator)) {
						// The chosen locator name is written back into the record, so after the
						// map is saved the avatar reappears on the same spot.
						locator = _currentRoom.GetComponent<ANIMAL_DungeonRoom>().GetRandomLocator();
					} else {
						locator = _currentRoom.GetComponent<ANIMAL_DungeonRoom>().GetLocatorByName(avatar._locator);
					}
					
					_locatorsAvatar.Add (locator);
					avatar._locator = locator.name;
					t.transform.parent = locator.transform;
					t.transform.position = Vector3.zero;
					t.transform.localPosition = new Vector3 (0, 0.78f, 0);
					t.transform.localScale = Vector3.one;

					if (avatar._defeat && avatar._isTotem == false) {
						// non fare nulla e basta
					} else {
						_avatars.Add(t);
					}
				}
			} else {
				// avatar normali
				GameObject locator = null;
				
				GameObject a = (GameObject) Instantiate (_prefabsAvatar);
				a.SetActive (true);
				a.GetComponent<ANIMAL_Avatar> ().SetDataDungeon (avatar);
				if (avatar._defeat) {
					if (ANIMAL_GameData.DungeonCurrentEnemyID == avatar.ID) {
						ANIMAL_GameData.DungeonCurrentEnemyID = 0;
						a.GetComponent<Util_iTweenScale>().enabled = true;
					} else {
						Destroy (a);
						continue ;
					}
				}
				avatar._data._dungeon = true;
				a.GetComponent<ANIMAL_Avatar> ().SetData (avatar._data);

				// se la stanza non ha un locator specificato lo genero casualmente
				if (string.IsNullOrEmpty (avatar._locator)) {
					locator = _currentRoom.GetComponent<ANIMAL_DungeonRoom>().GetRandomLocator();
				} else {
					locator = _currentRoom.GetComponent<ANIMAL_DungeonRoom>().GetLocatorByName(avatar._locator);
				}
				
				_locatorsAvatar.Add (locator);
				avatar._locator = locator.name;
				a.transform.parent = locator.transform;
				a.transform.position = Vector3.zero;
				a.transform.localPosition = new Vector3 (0, 0.78f, 0);
				a.transform.localScale = Vector3.one;

				if (!avatar._defeat) {
					_avatars.Add (a);
				}
				// Integer Random.Range excludes the upper bound and gives 0 to 99. Values 51 to 99
				// flip the avatar, so 49 in 100 avatars face the other way.
				if (Random.Range (0, 100) > 50) {
					a.GetComponent<ANIMAL_AvatarSkins>().Flip ();
				}
			}
		}
	}

	/// <summary>
	/// Places the current room's chest. kBonus and kBonusNo look the same here; the difference
	/// matters only when the chest is pressed. A random locator is picked once and stored in
	/// BonusLocator so the chest keeps its spot. The opening state follows, in order, the
	/// "openAllTreasure" parameter, whether the chest was already opened, and whether any avatar is
	/// alive: a fresh room with two avatars shows it closed, and once _avatars is empty and the
	/// bonus unused it opens with animation and is marked opened.
	/// </summary>
	private void UpdateForzieri() {
		ANIMAL_DungeonMapNode node = _map.GetCurrentRoom ();
		if (node._bonus != ANIMAL_TypeBonus.kNone) {
			switch(node._bonus) {
			case ANIMAL_TypeBonus.kBonus:
			case ANIMAL_TypeBonus.kBonusNo:
				// lo scrigno non e' stato ancora aperto
				_tesoro = (GameObject) Instantiate (_prefabsTesoro);
				_tesoro.GetComponent<ANIMAL_Forziere>().SetMapNode(node);
				_tesoro.SetActive (true);
				GameObject locator = null;

				// se la stanza non ha un locator specificato lo genero casualmente
				if (node.BonusLocator != string.Empty) {
					locator = _currentRoom.GetComponent<ANIMAL_DungeonRoom>().GetLocatorByName(node.BonusLocator);
				} else {
					locator = _currentRoom.GetComponent<ANIMAL_DungeonRoom>().GetRandomLocator();
					node.BonusLocator = locator.name;
				}

				if (locator) {
					_tesoro.transform.parent = locator.transform;
					_tesoro.transform.position = Vector3.zero;
					_tesoro.transform.localPosition = Vector3.zero;

					try {
						if (ANIMAL_DungeonGameData.GetInstance().GetParameters().Values["openAllTreasure"]._bool) {
							_tesoro.GetComponent<ANIMAL_Forziere> ().OpenNow ();
							// break leaves the switch and skips the other opening checks. A
							// missing parameter only logs, and the code falls through to those
							// checks.
							break ;
						}
					} catch (KeyNotFoundException ex) {
						Debug.Log ("**** openAllTreasure not found: "+ex.Message);
					}

					if (node.IsBonusOpened) {
						_tesoro.GetComponent<ANIMAL_Forziere>().OpenNow();
					} else if (!node.IsBonusUsed && _avatars.Count == 0) {
						_tesoro.GetComponent<ANIMAL_Forziere>().OpenWithAnimation();
						node.BonusOpened();
					} else if (_avatars.Count == 0) {
						_tesoro.GetComponent<ANIMAL_Forziere>().OpenNow();
					} else {
						_tesoro.GetComponent<ANIMAL_Forziere>().CloseNow();
					}
				}
				break ;
			case ANIMAL_TypeBonus.kUsed:
				// lo scrigno e' gia' stato aperto e svuotato
				node.BonusUsed();
				// An emptied chest: it is marked used again and placed on a random locator, which
				// is not stored.
				_tesoro = (GameObject) Instantiate (_prefabsTesoro);
				_tesoro.GetComponent<ANIMAL_Forziere>().Used();
				locator = _currentRoom.GetComponent<ANIMAL_DungeonRoom>().GetRandomLocator();
				
				if (locator) {
					_tesoro.transform.parent = locator.transform;
					_tesoro.transform.position = Vector3.zero;
					_tesoro.transform.localPosition = Vector3.zero;
				}
				break ;
			}
		}
	}

	/**
	 * Door of the loading.
	 */
	private IEnumerator __openDoor() {
		// emmettiamo un ritardo
		yield return new WaitForSeconds (1.0F);

		// Runs one second after the room is built: enables the closed-doors loader and fades the
		// blur out over 1.5 seconds.
		_loadingClose.Enable ();
		Util_CameraBlur.getInstance().FadeOut(1.5F);
		if (_showOnceTitle) {
			_showOnceTitle = false;
			if (ANIMAL_DungeonMap.GetInstance () != null) {
				// The saved file name becomes the title, so "Dark_Cave.bin" turns into "Dark
				// Cave". The same text also goes to the child text mesh.
				string name = ANIMAL_DungeonMap.GetInstance()._nameDungeon;
				name = name.Replace ("_", " ");
				name = name.Replace (".bin", string.Empty);
				_title.GetComponent<tk2dTextMesh> ().text = name;
				_title.transform.GetChild(0).GetComponent<tk2dTextMesh> ().text = name;
				_title.SetActive (true);
			}
		}
		ANIMAL_MusicManager.Dungeon();
		yield return new WaitForSeconds (1.0F);
	}
	
	/**
	 * Reset Black Card Counter.
	 */
	private IEnumerator __resetBlackCounter() {
		
		// Posts the player ID and game version to the black-card counter reset URL. An error is
		// logged and passed to ANIMAL_ServerCallback; on success the response is only logged.
		string url = ANIMAL_Urls.kBlackCardCounterReset;
		
		yield return new WaitForEndOfFrame();
		
		WWWForm form = new WWWForm();
		form.AddField ("user_id", ANIMAL_GameData.Instance.Player.GetID());
		form.AddField ("version", ANIMAL_GameVersion.Version.ToString());
		
		Debug.Log ("*** WWW:__resetBlackCounter");
		WWW www = new WWW(url, form);
		
		float t = Time.time;
		
		// Yielding the WWW suspends the coroutine until the request finishes or fails.
		yield return www;
		
		if (!string.IsNullOrEmpty(www.error)) {
			DebugConsole.LogError (www.error);
			ANIMAL_ServerCallback.CallGameGetAnimalCardError (www.error);
		} else {
			Debug.Log (www.text);
		}
	}

	/// <summary>
	/// Ends the first black-card tutorial and continues with the normal re-enable path.
	/// </summary>
	private void HandleTutorial_OnTutorial_GetFirstBlackCard() {
		_tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished -= HandleTutorial_OnTutorial_GetFirstBlackCard;
		Destroy (_tutorial);
		ContinueWithEnableInteraction2 ();
	}

	/// <summary>
	/// Starts the server reset without waiting for it, then shows the black-card win dialog. A
	/// fresh UnityEvent replaces the old one, so only this listener runs when the dialog finishes.
	/// </summary>
	public IEnumerator __getBlackCard() {
		StartCoroutine (__resetBlackCounter());
		
		_blackCardsWin.GetComponent<ANIMAL_WinBlackCard>()._finishedEvent = new UnityEvent();
		_blackCardsWin.GetComponent<ANIMAL_WinBlackCard>()._finishedEvent.AddListener(() => {
			// The first black card ever shows a one-off tutorial with input locked. Later cards go
			// straight to ContinueWithEnableInteraction2.
			int tutorialGetFirstBlackCard = PlayerPrefs.GetInt("__tutorialGetFirstBlackCard", 0);
			if (tutorialGetFirstBlackCard == 0) {
				PlayerPrefs.SetInt("__tutorialGetFirstBlackCard", 1);
				PlayerPrefs.Save();

				// in questo caso lancio primo tutorial intro che spiega come funzionano le carte nere e come usale vicino alla profilo della catasta
				_tutorial = (GameObject) Instantiate (_prefabsTutorialLeft);
				_tutorial.SetActive (true);
				_tutorial.GetComponent<ANIMAL_Tutorial> ().AddTexts (new int[] {3141, 3142});
				_tutorial.GetComponent<ANIMAL_Tutorial> ().OnTutorialFinished += HandleTutorial_OnTutorial_GetFirstBlackCard;
				_tutorial.transform.parent = _prefabsTutorialLeft.transform.parent;
				_tutorial.transform.localPosition = Vector3.zero;
				_tutorial.transform.position = Vector3.zero;
				Enable = false;
			} else {
				ContinueWithEnableInteraction2 ();
			}
		});
		
		_blackCardsWin.SetActive (true);
		yield return null;
	}

	/**
	 * Present Black Card
	 */
	private IEnumerator __presentBlackCard() {
		// Waits until any open message box closes, because a destroyed GameObject tests as false.
		// It then plays the win sound and drains the progress bar from 1 to 0 over about one
		// second of frame time, clamped at 0, before showing the card. At 60 frames per second
		// that is about 60 steps of 0.0167.
		float _timer = 1;

		yield return new WaitForEndOfFrame();

		while (_messageBox) {
			yield return new WaitForEndOfFrame();
		}

		Util_AudioManager.Play("CartaNeraGuadagnata", 0);

		while (_timer > 0) {
			yield return new WaitForEndOfFrame();
			_timer -= Time.deltaTime;
			if (_timer < 0) {
				_timer = 0;
			}

			_prefabsBlackCardProgressBar.GetComponent<ANIMAL_CardBlackProgressBar>().Value = _timer;
		}

		StartCoroutine (__getBlackCard());
	}
	
	/**
	 * Riabilito l'interazione.
	 */
	private void ContinueWithEnableInteraction2() {
		// riabilito le interazioni
		this.Enable = true;
		// Called after input has been restored. Clears the won-challenge flag and the current
		// enemy left over from the last match.
		ANIMAL_GameData.DUNGEONCHALLENGEWON = false;
		ANIMAL_GameData.DungeonCurrentEnemy = null;
		
		// verifico se posso segnare la stanza come vuota completamente
		// in modo da non vedere piu' questo personaggio => controllo che non ci siano avatar
		// effettivamente presenti
		int inside = 0;
		// Counts avatars still in the room: every non-totem counts, and a totem counts only while
		// undefeated. When nothing is counted the node is marked RoomEmpty and saved; for example,
		// a list holding only one defeated totem gives 0.
		foreach (GameObject avatar in _avatars) {
			ANIMAL_Avatar a = avatar.GetComponent<ANIMAL_Avatar>();
			if (a.DataDungeon._isTotem && !a.DataDungeon._defeat) {
				inside ++;
			}
			if (!a.DataDungeon._isTotem) {
				inside ++;
			}
		}
		
		if (inside == 0) {
			ANIMAL_DungeonMapNode currentMapNode = ANIMAL_DungeonMap.GetInstance().GetCurrentRoom();
			currentMapNode.RoomEmpty = true;
			ANIMAL_DungeonMap.GetInstance().Save();
		}
	}
	
	/**
	 * Riabilito l'interazione.
	 */
	private void ContinueWithEnableInteraction() {

		// devo considerare la possibilita' di vincere per caso la carta nera
		if (_prefabsBlackCardProgressBar.GetComponent<ANIMAL_CardBlackProgressBar>().IsDone) {
			// A black card is presented only when the progress bar reports both done and full.
			// Input stays off until the card flow ends; otherwise the room simply becomes
			// interactive.
			if (_prefabsBlackCardProgressBar.GetComponent<ANIMAL_CardBlackProgressBar>().IsFull) {
				Enable = false;
				StartCoroutine (__presentBlackCard());
			} else {
				ContinueWithEnableInteraction2 ();
			}
		} else {
			ContinueWithEnableInteraction2 ();
		}
	}

	/**
	 * Riabilito l'interazione.
	 */
	private void HandleTutorial_OnTutorial_FindObject() {
		// Shared finish handler of the mission-start tutorials: removes the blur and continues the
		// re-enable path.
		Util_CameraBlur.getInstance().FadeOut(fadeOutDuration : 0.5f);

		ContinueWithEnableInteraction ();
	}

	/**
	 * Kill All Avatars
	 */
	private void KillAllPlayer() {
		// kill player
		_avatarDefeated = _avatars.Count;
		// Marks every avatar of the room as defeated, both in the map records and in each live
		// avatar's data, then destroys the live avatars. _avatarDefeated becomes the live count
		// before the wipe, so 3 alive gives 3 defeated and 0 alive. With _avatars empty and
		// RoomEmpty set, the chest is rebuilt and every linked door opens directly. The map is
		// saved last so all these changes persist.
		_avatarAlive = 0;
		
		ANIMAL_DungeonMapNode node = _map.GetCurrentRoom();
		
		foreach (ANIMAL_DungeonMapNode.Avatar avatar in node._avatar) {
			avatar._defeat = true;
		}
		
		foreach (GameObject avatar in _avatars) {
			avatar.GetComponent<ANIMAL_Avatar>()._dataDungeon._defeat = true;
			
			DestroyObject (avatar);
		}
		
		_avatars.Clear ();
		node.RoomEmpty = true;
		
		// The old chest is removed first; otherwise UpdateForzieri would place a second one.
		DestroyObject (_tesoro);
		
		UpdateForzieri ();
		CheckRoomDoors (true, false);
		
		// aggiorno su disco il dungoen corrente
		_map.Save();
	}
	
	private void OnCloseAndWindDungeon() {
		// Completes the mission for the two handled modes and locks input; any other mode does
		// nothing.
		int t = (int) _currentMission._mode;
		switch(t) {
		case (int) DungeonMissionMode.kKillAvatar:		// VINCE ED ELIMINA TUTTI
			// update missioni completate each users
			MissionKillAllCompletated ();
			Enable = false;
			break;
		case (int) DungeonMissionMode.kFindObjects:
			MissionFindObjectCompletated ();
			Enable = false;
			break;
		}
	}

	private void EnableInteraction() {
		// ENABLE INTERACTION
		int t = (int)_currentMission._mode;
		// Decides what happens once the room is ready. Kill missions end when the map reports it
		// is finished; otherwise they show a one-time tutorial. Find missions end at a count of 0,
		// and show a one-time tutorial for a count of exactly 1 or above 1, each tracked by its
		// own PlayerPrefs key. Every other path goes through ContinueWithEnableInteraction.
		switch(t) {
		case (int) DungeonMissionMode.kKillAvatar:		// VINCE ED ELIMINA TUTTI			
			if (ANIMAL_DungeonMap.GetInstance().IsFinished()) {
				// update missioni completate each users
				MissionKillAllCompletated ();
				Enable = false;
			} else {
				int tutorialDone = PlayerPrefs.GetInt ("_tutorialkillobject", 0);
				if (tutorialDone == 0) {
					tutorialDone = 1;
					PlayerPrefs.SetInt("_tutorialkillobject", tutorialDone);
					PlayerPrefs.Save();

					_tutorial = (GameObject) Instantiate (_prefabsTutorialLeft);
					_tutorial.SetActive (true);
					_tutorial.GetComponent<ANIMAL_Tutorial> ().AddTexts (new int[] {3131, 3132, 3133, 3136});
					_tutorial.GetComponent<ANIMAL_Tutorial> ().OnTutorialFinished += HandleTutorial_OnTutorial_FindObject;
					_tutorial.transform.parent = _prefabsTutorialLeft.transform.parent;
					_tutorial.transform.localPosition = Vector3.zero;
					_tutorial.transform.position = Vector3.zero;
					Util_CameraBlur.getInstance().FadeIn(fadeInDuration : 0.5f);
					Enable = false;
				} else {
					ContinueWithEnableInteraction ();
				}
			}
			break;
		case (int) DungeonMissionMode.kFindObjects:		// TROVA OGGETTI
			// sono gli unici che non faccio uscire
			if (_currentMission._findObjectsCount == 0) {
				MissionFindObjectCompletated ();
				Enable = false;
			} else {
				if (_currentMission._findObjectsCount == 1) {
					// lancio tutorial finale
					int tutorialDone = PlayerPrefs.GetInt ("_tutorialfindobject1", 0);
					if (tutorialDone == 0) {
						tutorialDone = 1;
						PlayerPrefs.SetInt("_tutorialfindobject1", tutorialDone);
						PlayerPrefs.Save();

						_tutorial = (GameObject) Instantiate (_prefabsTutorialLeft);
						_tutorial.SetActive (true);
						_tutorial.GetComponent<ANIMAL_Tutorial> ().AddTexts (new int[] {3131, 3132, 3133, 3134});
						_tutorial.GetComponent<ANIMAL_Tutorial> ().OnTutorialFinished += HandleTutorial_OnTutorial_FindObject;
						_tutorial.transform.parent = _prefabsTutorialLeft.transform.parent;
						_tutorial.transform.localPosition = Vector3.zero;
						_tutorial.transform.position = Vector3.zero;
						Util_CameraBlur.getInstance().FadeIn(fadeInDuration : 0.5f);
						Enable = false;
					} else {
						ContinueWithEnableInteraction ();
					}
				} else {
					if (_currentMission._findObjectsCount > 1) {
						// lancio tutorial finale
						int tutorialDone = PlayerPrefs.GetInt ("_tutorialfindobject2", 0);
						if (tutorialDone == 0) {
							tutorialDone = 1;
							PlayerPrefs.SetInt("_tutorialfindobject2", tutorialDone);
							PlayerPrefs.Save();
							
							_tutorial = (GameObject) Instantiate (_prefabsTutorialLeft);
							_tutorial.SetActive (true);
							_tutorial.GetComponent<ANIMAL_Tutorial> ().AddTexts (new int[] {3131, 3132, 3133, 3135});
							_tutorial.GetComponent<ANIMAL_Tutorial> ().OnTutorialFinished += HandleTutorial_OnTutorial_FindObject;
							_tutorial.transform.parent = _prefabsTutorialLeft.transform.parent;
							_tutorial.transform.localPosition = Vector3.zero;
							_tutorial.transform.position = Vector3.zero;
							Util_CameraBlur.getInstance().FadeIn(fadeInDuration : 0.5f);
							Enable = false;
						} else {
							ContinueWithEnableInteraction ();
						}
					} else {
						ContinueWithEnableInteraction ();
					}
				}
			}
			break;
		default:
			ContinueWithEnableInteraction ();
			break;
		}
	}

	/**
	 * Dopo il tutorial riabilito l'interazione.
	 */
	private void HandleTutorial_OnTutorialFinished_TutorialDungeon() {
		EnableInteraction ();
	}

	/**
	 * Riabilito l'interazione.
	 */
	public void ActivateGameAndInteraction () {
		// Public entry point to the same decision that EnableInteraction makes.
		EnableInteraction ();
	}

	/**
	 * La porta si e' aperta con animazione, devo emettere un rumore di apertura porta!
	 */
	private void HandleRoom_OnRoomUnLockedWithAnimation () {
		// Both unlock events play the same door sound.
		Util_AudioManager.Play ("DoorOpen", 0.0F);
	}

	/**
	 * la porta si e' aperta in automatico, devo emettere un rumore di apertura porta!
	 */
	private void HandleRoom_OnRoomUnLocked () {
		Util_AudioManager.Play ("DoorOpen", 0.0F);
	}

	/**
	 * Aggiorna le informazioni delle porte.
	 * true = abilita l'apertura delle porte se il dungeon e' completato.
	 * true = abilita l'apertura delle porte in automatico alla corretta visualizzazione o con animazione
	 */
	private void CheckRoomDoors(
		bool checkAndOpened = false,
		bool openWithAnimation = false)
	{
		// Wires the room's four doors to their neighbour rooms. Slot index i of _doors is cast to
		// Door, so the array order must follow Door's numeric values; a null slot leaves that door
		// untouched. Each linked door gets its target room, is activated, and is set open or
		// closed by the rules below, after which the "openAllDoors" parameter can force it open.
		ANIMAL_DungeonMapNode currentNode = ANIMAL_DungeonMap.GetInstance ().GetCurrentRoom ();
		
		// Hands the map node to the room component; HandleAvatar_OnAvatarPressed later reads it
		// through GetMapNode.
		_currentRoom.GetComponent<ANIMAL_DungeonRoom>().MapNode = currentNode;
		
		for (int door = 0; door < 4; door ++) {
			ANIMAL_DungeonMapNode.DOOR doorNode = currentNode._doors[door];
			Door kind = (Door) door;

			if (doorNode != null) {
				ANIMAL_DungeonMapNode node = ANIMAL_DungeonMap.GetInstance().GetRoom (doorNode._x, doorNode._y);

				switch (kind) {
				case Door.kLeft:
					_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorLeft._room = node;
					_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorLeft.gameObject.SetActive(true);
					// Examples: unvisited neighbour and two avatars alive gives closed; visited
					// neighbour with avatars alive gives open; no avatars and the room not yet
					// marked empty gives closed, then an animated open; RoomEmpty gives open with
					// no animation.
					if (node.Visited || _avatars.Count == 0) {
						if (currentNode.RoomEmpty) {
							_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorLeft.Open();
						} else {
							if (_avatars.Count == 0) {
								_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorLeft.Close();
								_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorLeft.OpenWithAnimation();
							} else {
								_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorLeft.Open();
							}
						}
					} else {
						_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorLeft.Close();
					}
					
					if (ANIMAL_DungeonGameData.GetInstance().GetParameters().Values["openAllDoors"]._bool) {
						_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorLeft.Open();
					}
					
					break ;
					
				// The right, up and down doors repeat the left door's rules on their own door
				// objects.
				case Door.kRight:
					_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorRight._room = node;
					_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorRight.gameObject.SetActive(true);
					if (node.Visited || _avatars.Count == 0) {
						if (currentNode.RoomEmpty) {
							_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorRight.Open();
						} else {
							if (_avatars.Count == 0) {
								_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorRight.Close();
								_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorRight.OpenWithAnimation();
							} else {
								_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorRight.Open();
							}
						}
					} else {
						_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorRight.Close();
					}
					
					if (ANIMAL_DungeonGameData.GetInstance().GetParameters().Values["openAllDoors"]._bool) {
						_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorRight.Open();
					}
					
					break ;
					
				case Door.kUp:
					_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorUp._room = node;
					_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorUp.gameObject.SetActive(true);
					if (node.Visited || _avatars.Count == 0) {
						if (currentNode.RoomEmpty) {
							_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorUp.Open();
						} else {
							if (_avatars.Count == 0) {
								_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorUp.Close();
								_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorUp.OpenWithAnimation();
							} else {
								_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorUp.Open();
							}
						}
					} else {
						_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorUp.Close();
					}
					
					if (ANIMAL_DungeonGameData.GetInstance().GetParameters().Values["openAllDoors"]._bool) {
						_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorUp.Open();
					}
					
					break ;
					
				case Door.kDown:
					_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorDown._room = node;
					_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorDown.gameObject.SetActive(true);
					if (node.Visited || _avatars.Count == 0) {
						if (currentNode.RoomEmpty) {
							_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorDown.Open();
						} else {
							if (_avatars.Count == 0) {
								_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorDown.Close();
								_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorDown.OpenWithAnimation();
							} else {
								_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorDown.Open();
							}
						}
					} else {
						_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorDown.Close();
					}
					
					if (ANIMAL_DungeonGameData.GetInstance().GetParameters().Values["openAllDoors"]._bool) {
						_currentRoom.GetComponent<ANIMAL_DungeonRoom>()._doorDown.Open();
					}
					
					break ;
				}
			}
		}
	}
	
	/// <summary>
	/// Opens the enemy profile for a pressed avatar. Presses while input is off, or on defeated
	/// avatars, are ignored. The enemy and its ID are stored in static game data, so after the
	/// match UpdateAvatars can show it once more and ContinueWithEnableInteraction2 can clear it.
	/// </summary>
	private void HandleAvatar_OnAvatarPressed(ANIMAL_Avatar avatar) {
		if (!Enable) {
			return ;
		}
		
		if (avatar.DataDungeon._defeat) {
			return ;
		}
		
		Enable = false;
		
		ANIMAL_GameData.DungeonCurrentEnemy = avatar;
		ANIMAL_GameData.DungeonCurrentEnemyID = avatar.DataDungeon.ID;
		
		DebugConsole.Log ("*** pressed "+avatar.name);

		// Looks up the avatar's map record through the room's node. Without a record the profile
		// cannot show strength and match statistics, so input is restored and the press is
		// abandoned.
		ANIMAL_DungeonMapNode.Avatar node = _currentRoom.GetComponent<ANIMAL_DungeonRoom>().GetMapNode().GetAvatarByData(avatar.Data);
		
		_avatarSkin = (GameObject) Instantiate (_prefabsAvatarSkin);
		
		char[] space = { ' ' };
		// The last word of the mission name is appended to the title text; for example, "Forest
		// Mission 3" gives "3".
		string[] parts = _currentMission._name.Split (space, System.StringSplitOptions.RemoveEmptyEntries);
		string nameMission = parts [parts.Length - 1];
		if (avatar._dataDungeon._isTotem) {
			_avatarSkin.GetComponent<ANIMAL_AvatarEnemyProfileDungeon>().Name = Util_Texts.getText(31028)+" "+nameMission;
		} else {
			_avatarSkin.GetComponent<ANIMAL_AvatarEnemyProfileDungeon>().Name = Util_Texts.getText(31027)+" "+nameMission;
		}

		if (node != null) {
			_avatarSkin.GetComponent<ANIMAL_AvatarEnemyProfileDungeon>().SetData(avatar.Data, node._forza, node._partiteVinte, node._partitePareggiate, node._partitePerse);
			// When the avatar's own skin object is hidden, the profile is filled again from the
			// dungeon data, replacing the first SetData.
			if (!avatar._avatarSkin.activeSelf) {
				_avatarSkin.GetComponent<ANIMAL_AvatarEnemyProfileDungeon>().SetData(avatar.DataDungeon, node._forza, node._partiteVinte, node._partitePareggiate, node._partitePerse);
			}
		} else {
			Enable = true;
			DebugConsole.LogError ("*** Errore reperimento dati avatar");
			return ;
		}

		if (_avatarSkin != null) {
			_avatarSkin.GetComponent<ANIMAL_AvatarEnemyProfileDungeon>().OnChallenge += HandleAvatarSkin_OnChallenge;
			_avatarSkin.GetComponent<ANIMAL_AvatarEnemyProfileDungeon>().OnExit += HandleAvatarSkin_OnExit;
			_avatarSkin.transform.parent = _prefabsAvatarSkin.transform.parent;
			_avatarSkin.transform.localPosition = Vector3.zero;
			_avatarSkin.SetActive (true);
			Util_CameraBlur.getInstance().FadeIn(fadeInDuration : 0.5f);
		}
	}
	
	private void HandleAvatarSkin_OnExit() {
		Util_CameraBlur.getInstance().FadeOut(fadeOutDuration : 0.5f);
		_avatarSkin.GetComponent<ANIMAL_AvatarEnemyProfileDungeon>().OnChallenge -= HandleAvatarSkin_OnChallenge;
		_avatarSkin.GetComponent<ANIMAL_AvatarEnemyProfileDungeon>().OnExit -= HandleAvatarSkin_OnExit;
		Destroy (_avatarSkin);
		Enable = true;
	}
	
	/// <summary>
	/// Input stays off while the doors open toward the game; the chosen enemy is already in the
	/// static game data.
	/// </summary>
	private void HandleAvatarSkin_OnChallenge(ANIMAL_ServerProtocol.AVATAR data) {
		Enable = false;
		_loadingOpenedToGame.gameObject.SetActive (true);
	}
	
	/// <summary>
	/// Invoked every five seconds, starting five seconds after OnStart, and shows one balloon per
	/// scene load on a random avatar. Integer Random.Range excludes its maximum, so the text ID is
	/// 300 to 310 in dungeon mode and 200 to 208 otherwise.
	/// </summary>
	private void ShowBaloon() {
		if (_avatarBaloonShow) {
			return ;
		}

		if (_avatars.Count == 0) {
			return ;
		}

		// Integer Random.Range returns 0 to Count - 1, so the index is always inside the list.
		int id = Random.Range (0, _avatars.Count);
		GameObject avatar = _avatars [id];

		if (avatar != null) {
			if (ANIMAL_GameData.DUNGEONMODE) {
				avatar.GetComponent<ANIMAL_Avatar>().ShowBaloon (Util_Texts.getText (Random.Range (300, 311)));
			} else {
				avatar.GetComponent<ANIMAL_Avatar>().ShowBaloon (Util_Texts.getText (Random.Range (200, 209)));
			}
			_avatarBaloonShow = true;
		}
	}
	
	/// <summary>
	/// Deletes the mission's saved dungeon file and returns to the menu scene for the current
	/// language.
	/// </summary>
	private void HandleMessageBox_ErrorLoadDungeon () {
		Util_File.RemoveFile (_currentMission._file+".dat", true);
		if (ANIMAL_ITALIAN.IsItalian) {
			SceneManager.LoadScene ("FakeDungeonMenu.IT");
		} else {
			SceneManager.LoadScene ("FakeDungeonMenu");
		}
	}

	private void OnStart() {
		// Logs every saved file name to help with debugging.
		List<string> files = Util_File.DumpFiles ();
		Debug.Log (" ---- FILES in PlayerPrefs ---- ");
		foreach (string file in files) {
			Debug.Log (file);
		}
		Debug.Log (" ---- ");

		_currentMission = ANIMAL_DungeonMenu.CurrentMission;

		// A saved map is loaded. If reading runs past the buffer, the file is deleted and a new
		// dungeon is generated, and LoadScene takes effect only at the next frame, so the rest of
		// OnStart still runs on the regenerated map.
		if (_currentMission != null &&
		    Util_File.Exists (_currentMission._file+".dat", true)) {

			try {
				LoadDungeon (_currentMission._file);
			} catch(Util_FileExceptionReadOverBuffer ex) {
				Debug.LogWarning (ex.Message);
				Debug.LogWarning ("**** ERRORE labirinto ****");

				Util_File.RemoveFile (_currentMission._file+".dat", true);

				// Room counts by difficulty: easy gives 3 or 4, normal 6 or 7, hard 10 to 13,
				// because integer Random.Range excludes its maximum.
				int res = Random.Range (3, 5);
				switch (_currentMission._type) {
				case DungeonMissionType.kEasy:
				case DungeonMissionType.kEasyFilterCard:
					break ;
				case DungeonMissionType.kNormal:
				case DungeonMissionType.kNormalFilterCard:
					res = Random.Range (6, 8);
					break ;
				case DungeonMissionType.kHard:
				case DungeonMissionType.kHardFilterCard:
					res = Random.Range (10, 14);
					break ;
				}
				CreateDungeon (_currentMission._file, res);

				if (ANIMAL_ITALIAN.IsItalian) {
					SceneManager.LoadScene ("FakeDungeonGame.IT");
				} else {
					SceneManager.LoadScene ("FakeDungeonGame");
				}
			}
		} else {
			// NON CI DOVREBBE ESSERE MA CONTROLLO ANCORA UNA VOLTA
			Util_File.RemoveFile ("dungeoncamera.bin", true);
			
			// Without a saved map, the stored camera scroll file is deleted and a dungeon is
			// generated with the same sizes by difficulty. Without any mission, only the door
			// intro plays and no room is built.
			int res = Random.Range (3, 5);
			if (_currentMission == null) {
				StartCoroutine (__openDoor());
				return ;
			}
			switch (_currentMission._type) {
			case DungeonMissionType.kEasy:
			case DungeonMissionType.kEasyFilterCard:
				break ;
			case DungeonMissionType.kNormal:
			case DungeonMissionType.kNormalFilterCard:
				res = Random.Range (6, 8);
				break ;
			case DungeonMissionType.kHard:
			case DungeonMissionType.kHardFilterCard:
				res = Random.Range (10, 14);
				break ;
			}
			CreateDungeon (_currentMission._file, res);
		}

		// Registers the find mission in the map's game data, passing _findObjectName2,
		// _findObjectName1 and the count in that order.
		if (_currentMission._mode == DungeonMissionMode.kFindObjects) {
			ANIMAL_DungeonMap.GetInstance().DungeonGameData.SetMission("find",
				_currentMission._findObjectName2,
				_currentMission._findObjectName1,
				_currentMission._findObjectsCount);
		}
		
		// in base all stanza corrente imposto lo sfondo della stanza corrente
		ANIMAL_DungeonMapNode node = ANIMAL_DungeonMap.GetInstance().GetCurrentRoom ();
		
		// A newly generated map is on disk before the room is built; OnStart saves it again at the
		// end.
		ANIMAL_DungeonMap.GetInstance().Save ();
		
		// The node's graphic index picks a background name, and the name picks the prefab.
		string name = _map.DungeonGameData.GetBackgroundNameByIndex(node._indexGfxRoom);
		GameObject prefabsRoom = _map.DungeonGameData.GetBackgroundByName (name);
		_currentRoom = (GameObject) Instantiate (prefabsRoom);
		_currentRoom.SetActive (true);

		// Order matters: UpdateAvatars fills _avatars first, because CheckRoomDoors and
		// UpdateForzieri both decide from its Count. Input stays off here and returns through
		// EnableInteraction or a later handler.
		Enable = false;
		UpdateAvatars ();
		CheckRoomDoors ();
		UpdateForzieri ();

		StartCoroutine (__openDoor());

		// These static events outlive the scene, so OnDisable removes each subscription again.
		ANIMAL_Avatar.OnAvatarPressed += HandleAvatar_OnAvatarPressed;
		InvokeRepeating ("ShowBaloon", 5.0F, 5.0F);

		ANIMAL_DungeonDoor.OnOpenRoom += HandleRooms_OnOpenRoom;
		ANIMAL_DungeonDoor.OnClosedRoom += HandleRooms_OnClosedRoom;

		// The camera starts at the door the player came through. A previous room with a smaller x
		// picks Left and a larger x picks Right; the same x with a smaller y picks Up and a larger
		// y picks Down. For example, last room (2,3) and current room (3,3) picks Left. Both
		// stored values must be above 0, so the first room of a run, where they are -1, is
		// skipped, and Util_CameraSaveScroll.Load runs afterwards in every case.
		int x1 = ANIMAL_DungeonMap.GetInstance().GetCurrentRoom()._x;
		int y1 = ANIMAL_DungeonMap.GetInstance().GetCurrentRoom()._y;
		// cerco la stanza dove sono entrato ed imposto la camera su di essa
		GameObject roomScroll = null;
		if (_lastRoomX > 0 && _lastRoomY > 0) {
			if (_lastRoomX < x1 && y1 == _lastRoomY) {
				roomScroll = _currentRoom.GetComponent<ANIMAL_DungeonRoom>().Left ();
			} else if (_lastRoomX > x1 && y1 == _lastRoomY) {
				roomScroll = _currentRoom.GetComponent<ANIMAL_DungeonRoom>().Right ();
			} else if (_lastRoomX == x1 && y1 > _lastRoomY) {
				roomScroll = _currentRoom.GetComponent<ANIMAL_DungeonRoom>().Up ();
			} else if (_lastRoomX == x1 && y1 < _lastRoomY) {
				roomScroll = _currentRoom.GetComponent<ANIMAL_DungeonRoom>().Down ();
			}
			if (roomScroll != null) {
				_cameraGame.GetComponent<ANIMAL_Scroll>().ForseCameraToThisPosition(roomScroll.transform.position.x, roomScroll.transform.position.y);
			}
		}
		_cameraGame.GetComponent<Util_CameraSaveScroll>().Load();

		ANIMAL_DungeonMapNode.OnRoomUnLocked += HandleRoom_OnRoomUnLocked;
		ANIMAL_DungeonMapNode.OnRoomUnLockedWithAnimation += HandleRoom_OnRoomUnLockedWithAnimation;
		
		ANIMAL_Forziere.OnEventPressed += HandleForziere_OnEventPressed;
		ANIMAL_Forziere.OnEventClosedPressed += HandleForziere_OnEventClosedPressed;
		
		// aggiorno su disco il dungoen corrente
		_map.Save();
		
		// controllo numero di oggetti per trovarli
		if (_currentMission._mode == DungeonMissionMode.kFindObjects) {
			// A map that cannot hold the required number of objects is only logged, and the
			// mission continues.
			bool valid = _map.ValidateDungeon(_currentMission._findObjectsCount);
			if (!valid) {
				Debug.LogError ("**** IL dungeon corrente non puo' tornare il numero di oggetti pari a : "+_currentMission._findObjectsCount);
			}
		}
	}

	/// <summary>
	/// Pressing a closed chest shows a one-page tutorial and locks input until it is dismissed.
	/// </summary>
	private void HandleForziere_OnEventClosedPressed(ANIMAL_DungeonMapNode mapNode) {
		if (!Enable) {
			return ;
		}
		
		_tutorial = (GameObject) Instantiate (_prefabsTutorialLeft);
		_tutorial.SetActive (true);
		_tutorial.GetComponent<ANIMAL_Tutorial> ().AddTexts (new int[] {3129});
		_tutorial.GetComponent<ANIMAL_Tutorial> ().OnTutorialFinished += HandleTutorial_OnTutorial_ForziereClosed;
		_tutorial.transform.parent = _prefabsTutorialLeft.transform.parent;
		_tutorial.transform.localPosition = Vector3.zero;
		_tutorial.transform.position = Vector3.zero;
		
		Enable = false;
	}

	private void HandleTutorial_OnTutorial_ForziereClosed() {
		_tutorial.GetComponent<ANIMAL_Tutorial> ().OnTutorialFinished -= HandleTutorial_OnTutorial_ForziereClosed;
		Destroy (_tutorial);
		_tutorial = null;
		Enable = true;
	}
	
	/// <summary>
	/// Handles a press on an open chest. kBonusNo shows the empty-chest message. For kBonus in a
	/// find mission, the remaining count is lowered (never below 0), copied to the map data and
	/// saved, and the found object is shown; its finish calls Handle_ObjectFoundTook. Other
	/// missions show the special card dialog instead. In both cases the bonus is marked used, and
	/// other bonus values are ignored.
	/// </summary>
	private void HandleForziere_OnEventPressed(ANIMAL_DungeonMapNode mapNode) {
		// il tesoro puo' essere aperto solo se riabilitato
		if (!Enable) {
			return ;
		}
		
		switch (mapNode._bonus) {
		case ANIMAL_TypeBonus.kBonusNo:
			// controllo se non ho bonus per la missione => scrigno vuoto
			// continuo la missione come se niente fosse
			_messageBox = (GameObject) Instantiate (_prefabsMessageBoxTesoro);
			_messageBox.SetActive (true);
			_messageBox.transform.parent = _prefabsMessageBox.transform.parent;
			_messageBox.transform.localPosition = Vector3.zero;
			
			ANIMAL_FormMessageBoxDungeon form = _messageBox.GetComponent<ANIMAL_FormMessageBoxDungeon>();
			if (!form) {
				Destroy (_messageBox);
				Enable = true;
				return ;
			}
			Enable = false;
			form.OnOK += HandleNoBonusMessage_OnOK;
			form.setCaption (string.Empty);
			form.setText (Util_Texts.getText (20043)+"\n"+Util_Texts.getText(20044));
			form.gameObject.SetActive(true);
			Util_CameraBlur.getInstance().FadeIn(fadeInDuration : 0.5f);

			mapNode.BonusUsed();

			break ;
		case ANIMAL_TypeBonus.kBonus:
			// lo scrigno ha qualcosa, devo mostrarlo sopra visibile a tutti
			Enable = false;
			GameObject t = null;
			if (ANIMAL_DungeonMenu.CurrentMission._mode == DungeonMissionMode.kFindObjects) {
				// standard dungeon
				ANIMAL_DungeonMenu.CurrentMission._findObjectsCount --;
				// Example: with 1 object left the count becomes 0, and Handle_ObjectFoundTook then
				// completes the mission.
				if (ANIMAL_DungeonMenu.CurrentMission._findObjectsCount <= 0) {
					ANIMAL_DungeonMenu.CurrentMission._findObjectsCount = 0;
				}
				ANIMAL_DungeonMap.GetInstance()._data._findObjectsCount = ANIMAL_DungeonMenu.CurrentMission._findObjectsCount;
				ANIMAL_DungeonMap.GetInstance().Save();
				
				t = (GameObject) Instantiate (_prefabsObjectFound);
				t.GetComponent<ANIMAL_DungeonMissionObject>()._finishedEvent = new UnityEvent();
				t.GetComponent<ANIMAL_DungeonMissionObject>()._finishedEvent.AddListener(() => {
					Handle_ObjectFoundTook ();
				});
				t.GetComponent<ANIMAL_DungeonMissionObject> ().Load (
					ANIMAL_DungeonMenu.CurrentMission._findObjectName1,
					ANIMAL_DungeonMenu.CurrentMission._findObjectsIndex);
				t.SetActive(true);
				Util_CameraBlur.getInstance().FadeIn(fadeInDuration : 0.5f);
			} else {
				// leggendo le prefs vedo se posso premiare l'utente con un premio generico!
				// apro il dialog
				t = (GameObject) Instantiate (_prefabsWinSpecialCard);
				// Flags the special card dialog as opened from a chest.
				t.GetComponent<ANIMAL_DungeonWinSpecialCardGame>()._isScrigno = true;
			}
			t.SetActive(true);

			mapNode.BonusUsed();
			
			break ;
		}
	}
	
	/// <summary>
	/// Runs when the found-object dialog ends. Input returns, unless nothing is left to find; then
	/// the mission completes and input is locked again.
	/// </summary>
	public void Handle_ObjectFoundTook() {
		Enable = true;
		if (ANIMAL_DungeonMenu.CurrentMission._findObjectsCount <= 0) {
			MissionFindObjectCompletated ();
			
			Enable = false;
		} else {
			// carico la camera
			Util_CameraBlur.getInstance().FadeOut(fadeOutDuration : 0.5f);
		}
	}
	
	/**
	 * Con la missione completata il giocatore non puo' fare nient'altro. Aprira' la porta automaticamente
	 * lui un giorno nnon tanto lontano.
	 */
	private void HandleTutorial_OnTutorial_MissionFinished() {
		// impedisco interazione con qualsiasi cosa!!!
		Enable = false;
		
		// salvo e rendo disponibile dungeon per nuova partita
		ANIMAL_DungeonGameData.GetInstance().IsDungeonFinished = true;
		
		// apro la porta
		_loadingOpenedToDungeon.gameObject.SetActive(true);
	}
	
	/**
	 * Messaggio che informa: "Nessun premio nello scrigno", nessun premio extra per il datti.
	 **/
	private void HandleNoBonusMessage_OnOK () {
		// Same teardown as the other message boxes, plus nulling the shared slot.
		_messageBox.GetComponent<ANIMAL_FormMessageBoxDungeon>().OnOK -= HandleNoBonusMessage_OnOK;
		Destroy (_messageBox);
		_messageBox = null;
		Enable = true;

		Util_CameraBlur.getInstance().FadeOut(fadeOutDuration : 0.5f);
	}
	
	/// <summary>
	/// Trying a closed door shows a one-page tutorial; the event is ignored while input is off.
	/// </summary>
	private void HandleRooms_OnClosedRoom (ANIMAL_DungeonDoor target,
	                                       int x,
	                                       int y)
	{
		if (!Enable) {
			return ;
		}
		
		// Porta chiusa!
		_tutorial = (GameObject) Instantiate (_prefabsTutorialLeft);
		_tutorial.SetActive (true);
		_tutorial.GetComponent<ANIMAL_Tutorial> ().AddTexts (new int[] {3130});
		_tutorial.GetComponent<ANIMAL_Tutorial> ().OnTutorialFinished += HandleTutorial_OnTutorial_DoorClosed;
		_tutorial.transform.parent = _prefabsTutorialLeft.transform.parent;
		_tutorial.transform.localPosition = Vector3.zero;
		_tutorial.transform.position = Vector3.zero;
		
		Enable = false;
	}
	
	private void HandleTutorial_OnTutorial_DoorClosed() {
		_tutorial.GetComponent<ANIMAL_Tutorial> ().OnTutorialFinished -= HandleTutorial_OnTutorial_DoorClosed;
		Destroy (_tutorial);
		_tutorial = null;
		Enable = true;
	}
	
	/// <summary>
	/// Stores the room being left in the statics and the target in _nextRoomX/_nextRoomY, then
	/// locks input and plays the door transition.
	/// </summary>
	private void HandleRooms_OnOpenRoom (ANIMAL_DungeonDoor target,
	                                     int x,
	                                     int y)
	{
		if (!Enable) {
			return ;
		}
		
		_lastRoomX = ANIMAL_DungeonMap.GetInstance().GetCurrentRoom()._x;
		_lastRoomY = ANIMAL_DungeonMap.GetInstance().GetCurrentRoom()._y;
		
		_nextRoomX = x;
		_nextRoomY = y;
		
		Enable = false;
		_loadingOpenedToNextRoom.gameObject.SetActive(true);
	}

	/**
	 * Utilizzato dalla classe ANIMAL_LoadingOpening richiamata al termine dell'animazione di apertura porte
	 * Inserito nell'ultimo frame dell'animazione e chiamato con il nome OnOpenCloseToNextRoom
	 */
	public void OnOpenCloseToNextRoom() {
		// salvo stanza corrente
		
		ANIMAL_DungeonMap.GetInstance().SetCurrentRoom (_nextRoomX, _nextRoomY);
		// Saved before the reload, because the reloaded scene rebuilds the room from the saved
		// map.
		ANIMAL_DungeonMap.GetInstance().Save ();
		
		if (ANIMAL_ITALIAN.IsItalian) {
			SceneManager.LoadScene ("FakeDungeonGame.IT");
		} else {
			SceneManager.LoadScene ("FakeDungeonGame");
		}
		
		// The scene switch happens at the next frame, so this still acts on the current scene's
		// camera.
		_cameraGame.GetComponent<Util_CameraSaveScroll>().Load();
	}

	/// <summary>
	/// Pings the server while the player is logged in. Frame time is added up, and once it passes 7
	/// seconds it resets to 0 and the player ID and version are posted. Because the reset happens
	/// before the request, the request's own waiting time does not count toward the next interval.
	/// The loop ends once Logon turns false.
	/// </summary>
	private IEnumerator __avatarPing() {
		float t = 0;
		
		while (ANIMAL_GameData.Logon) {
			t += Time.deltaTime;
			if (t > 7.0F) {
				t = 0;
				
				string url = ANIMAL_Urls.kAvatarPing;
				
				yield return new WaitForEndOfFrame();
				
				WWWForm form = new WWWForm ();
				form.AddField ("user_id", ANIMAL_GameData.Instance.Player.GetID().ToString());
				form.AddField ("version", ANIMAL_GameVersion.Version.ToString());
				
				Debug.Log ("*** WWW:__avatarPing");
				WWW www = new WWW (url, form);
				
				yield return www;
				
				// Log error
				if (!string.IsNullOrEmpty (www.error)) {
					Debug.LogWarning (www.error);
					DebugConsole.LogError (www.error);
				} else {
					Debug.Log ("*** WWW:__avatarPing DONE");
					DebugConsole.LogError ("Ping done");
				}
			}
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Paired with OnDisable: the purchaser window locks input while it is open and restores it on
	/// close.
	/// </summary>
	private void OnEnable() {
		ANIMAL_Purchaser.OnClose += ANIMAL_Purchaser_OnClose;
		ANIMAL_Purchaser.OnOpen += ANIMAL_Purchaser_OnOpen;
	}
	
	private void ANIMAL_Purchaser_OnOpen() {
		Enable = false;
	}
	
	private void ANIMAL_Purchaser_OnClose() {
		Enable = true;
	}
	
	/// <summary>
	/// Instance and Enable are set before OnStart, so handlers see a locked scene while the room is
	/// being built.
	/// </summary>
	private void Start() {
		Instance = this;
		Enable = false;
		OnStart();

		StartCoroutine (__avatarPing());
		_prefabsBlackCardProgressBar.SetActive (true);
	}
	
	/// <summary>
	/// Cancels the repeating balloon and removes every static event subscription. Otherwise the
	/// static events would keep calling this destroyed controller after a scene reload.
	/// </summary>
	private void OnDisable() {
		CancelInvoke ();
		ANIMAL_Purchaser.OnClose -= ANIMAL_Purchaser_OnClose;
		ANIMAL_Purchaser.OnOpen -= ANIMAL_Purchaser_OnOpen;
		ANIMAL_Forziere.OnEventPressed -= HandleForziere_OnEventPressed;
		ANIMAL_Forziere.OnEventClosedPressed -= HandleForziere_OnEventClosedPressed;
		ANIMAL_Avatar.OnAvatarPressed -= HandleAvatar_OnAvatarPressed;
		ANIMAL_DungeonDoor.OnOpenRoom -= HandleRooms_OnOpenRoom;
		ANIMAL_DungeonDoor.OnClosedRoom -= HandleRooms_OnClosedRoom;
		ANIMAL_DungeonMapNode.OnRoomUnLocked -= HandleRoom_OnRoomUnLocked;
		ANIMAL_DungeonMapNode.OnRoomUnLockedWithAnimation -= HandleRoom_OnRoomUnLockedWithAnimation;
	}
	
	private void Update() {
	}

	/// <summary>
	/// One entry per object type in _objectsGfx.
	/// </summary>
	[System.Serializable]
	public class ObjectGfx {
		public List<string> _files;
	}

}

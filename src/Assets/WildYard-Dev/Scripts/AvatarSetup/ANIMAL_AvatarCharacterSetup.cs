/*
 * Lets a layered 2D avatar be restyled one part at a time and then saved to a server. Button
 * events on ANIMAL_AvatarSetup are hooked in OnEnable and unhooked in OnDisable or RemoveCallback.
 * Each part button advances that part's index with wraparound and redraws only that part. The
 * gender buttons swap the sprite collection and redraw every part. Start or the public UpdateAll
 * overload seeds the indexes, and the Update methods read the shared path and indexes, so path
 * must be set before they run; saving copies the indexes into the player's game data, posts them
 * as one delimited string and reports failures through OnSaveError.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Xml.Linq;

public class ANIMAL_AvatarCharacterSetup : MonoBehaviour {

	/// <summary>
	/// Main layer sprites. Hide and Show use all seven without null checks, so every one must be
	/// assigned.
	/// </summary>
	public tk2dSprite _character;
	public tk2dSprite _braccio;
	public tk2dSprite _capelli;
	public tk2dSprite _volto;
	public tk2dSprite _corpo;
	public tk2dSprite _gambe;
	public tk2dSprite _extra;

	/// <summary>
	/// Optional shadow copies of each layer. Every use is guarded, and each copy gets the same
	/// collection and sprite name as its main layer.
	/// </summary>
	public tk2dSprite _characterDark;
	public tk2dSprite _braccioDark;
	public tk2dSprite _capelliDark;
	public tk2dSprite _voltoDark;
	public tk2dSprite _corpoDark;
	public tk2dSprite _gambeDark;
	public tk2dSprite _extraDark;
	
	public tk2dSpriteCollectionData collectionMale;
	public tk2dSpriteCollectionData collectionFemale;
	
	/// <summary>
	/// Holds pathMale or pathFemale once UpdatePath has run. The Update methods compare it with
	/// pathMale by value, so any other value, null included, picks collectionFemale.
	/// </summary>
	private string path;
	
	/// <summary>
	/// -1 means no choice yet. Most Update methods skip a part at -1, and Start fills only the
	/// indexes still at -1, so values set earlier through UpdateAll are kept.
	/// </summary>
	private int _indexCapelli = -1;
	private int _indexVolto = -1;
	private int _indexCorpo = -1;
	private int _indexGambe = -1;
	private int _indexCharacter = -1;
	private int _indexExtra = -1;
	
	/// <summary>
	/// Wrap limit for face, body and legs, and the bound for Start's random picks. Hair, extra and
	/// colour use their own limits of 13, 5 and 3.
	/// </summary>
	private int _maxItems = 10;
	private int _grender = 1; // 1 = MALE, 2 = femina
	
	private string pathMale = "tk2d.avatar.male";
	private string pathFemale = "tk2d.avatar.female";
	
	public delegate void DelegateSaveError(string error);
	/// <summary>
	/// Raised by the save coroutine with either the transport error text or a fixed message. It is
	/// skipped when no listener is attached.
	/// </summary>
	public event DelegateSaveError OnSaveError;
	
	/// <summary>
	/// The removals in OnDisable and RemoveCallback build new delegates for the same methods on
	/// this instance. These compare equal to the added ones, so each handler is really detached.
	/// </summary>
	void OnEnable() {
		
		ANIMAL_AvatarSetup.OnButtonCapelli +=			new ANIMAL_AvatarSetup.DelegateCapelli(HandleOnButtonCapelli);
		ANIMAL_AvatarSetup.OnButtonColore +=			new ANIMAL_AvatarSetup.DelegateColor(HandleOnButtonColore);
		ANIMAL_AvatarSetup.OnButtonCorpo +=				new ANIMAL_AvatarSetup.DelegateCorpo(HandleOnButtonCorpo);
		ANIMAL_AvatarSetup.OnButtonExtra +=				new ANIMAL_AvatarSetup.DelegateSave(HandleOnButtonExtra);
		ANIMAL_AvatarSetup.OnButtonFemmina +=			new ANIMAL_AvatarSetup.DelegateFemmina(HandleOnButtonFemmina);
		ANIMAL_AvatarSetup.OnButtonGambe +=				new ANIMAL_AvatarSetup.DelegateGambe(HandleOnButtonGambe);
		ANIMAL_AvatarSetup.OnButtonMaschio +=			new ANIMAL_AvatarSetup.DelegateMaschio(HandleOnButtonMaschio);
		ANIMAL_AvatarSetup.OnButtonVolto +=				new ANIMAL_AvatarSetup.DelegateVolto(HandleOnButtonVolto);
		ANIMAL_AvatarSetup.OnButtonSave +=				new ANIMAL_AvatarSetup.DelegateButtonSave(HandleOnButtonSave);
	}
	void OnDisable() {
		ANIMAL_AvatarSetup.OnButtonCapelli -=			new ANIMAL_AvatarSetup.DelegateCapelli(HandleOnButtonCapelli);
		ANIMAL_AvatarSetup.OnButtonColore -=			new ANIMAL_AvatarSetup.DelegateColor(HandleOnButtonColore);
		ANIMAL_AvatarSetup.OnButtonCorpo -=				new ANIMAL_AvatarSetup.DelegateCorpo(HandleOnButtonCorpo);
		ANIMAL_AvatarSetup.OnButtonExtra -=				new ANIMAL_AvatarSetup.DelegateSave(HandleOnButtonExtra);
		ANIMAL_AvatarSetup.OnButtonFemmina -=			new ANIMAL_AvatarSetup.DelegateFemmina(HandleOnButtonFemmina);
		ANIMAL_AvatarSetup.OnButtonGambe -=				new ANIMAL_AvatarSetup.DelegateGambe(HandleOnButtonGambe);
		ANIMAL_AvatarSetup.OnButtonMaschio -=			new ANIMAL_AvatarSetup.DelegateMaschio(HandleOnButtonMaschio);
		ANIMAL_AvatarSetup.OnButtonVolto -=				new ANIMAL_AvatarSetup.DelegateVolto(HandleOnButtonVolto);
		ANIMAL_AvatarSetup.OnButtonSave -=				new ANIMAL_AvatarSetup.DelegateButtonSave(HandleOnButtonSave);
	}
	
	/// <summary>
	/// Detaches from the button events without disabling the object. Calling OnDisable afterwards
	/// is harmless, because removing a handler that is absent does nothing.
	/// </summary>
	public void RemoveCallback() {
		ANIMAL_AvatarSetup.OnButtonCapelli -=			new ANIMAL_AvatarSetup.DelegateCapelli(HandleOnButtonCapelli);
		ANIMAL_AvatarSetup.OnButtonColore -=			new ANIMAL_AvatarSetup.DelegateColor(HandleOnButtonColore);
		ANIMAL_AvatarSetup.OnButtonCorpo -=				new ANIMAL_AvatarSetup.DelegateCorpo(HandleOnButtonCorpo);
		ANIMAL_AvatarSetup.OnButtonExtra -=				new ANIMAL_AvatarSetup.DelegateSave(HandleOnButtonExtra);
		ANIMAL_AvatarSetup.OnButtonFemmina -=			new ANIMAL_AvatarSetup.DelegateFemmina(HandleOnButtonFemmina);
		ANIMAL_AvatarSetup.OnButtonGambe -=				new ANIMAL_AvatarSetup.DelegateGambe(HandleOnButtonGambe);
		ANIMAL_AvatarSetup.OnButtonMaschio -=			new ANIMAL_AvatarSetup.DelegateMaschio(HandleOnButtonMaschio);
		ANIMAL_AvatarSetup.OnButtonVolto -=				new ANIMAL_AvatarSetup.DelegateVolto(HandleOnButtonVolto);
		ANIMAL_AvatarSetup.OnButtonSave -=				new ANIMAL_AvatarSetup.DelegateButtonSave(HandleOnButtonSave);
	}
	
	/// <summary>
	/// Gender is written straight into the player's game data, not only at save. UpdatePath must
	/// run before UpdateAll so every part reads the new collection.
	/// </summary>
	void HandleOnButtonMaschio () {
		_grender = 1;
		ANIMAL_GameData.Instance.Player.Properties._avatar._grender = _grender;
		UpdatePath();
		UpdateAll();
	}
	void HandleOnButtonFemmina () {
		_grender = 2;
		ANIMAL_GameData.Instance.Player.Properties._avatar._grender = _grender;
		UpdatePath();
		UpdateAll();
	}

	/// <summary>
	/// Started by HandleOnButtonSave. It sends the player ID, then hair, face, body, legs, extra, a
	/// gender letter and the colour index.
	/// </summary>
	IEnumerator __save() {
		
		string parameters = string.Empty;
		string url = ANIMAL_Urls.kAvatarUpdate;
		yield return new WaitForEndOfFrame();
		
		WWWForm form = new WWWForm();
		
		// Example: ID 42, hair 3, face 0, body 5, legs 2, extra 1, female and colour 2 give
		// 42;@3@0@5@2@1@F@2. A part that was never set is sent as -1.
		parameters += ANIMAL_GameData.Instance.Player.GetID() + ";";
			
		parameters += "@" + _indexCapelli;
		parameters += "@" + _indexVolto;
		parameters += "@" + _indexCorpo;
		parameters += "@" + _indexGambe;
		parameters += "@" + _indexExtra;
		// Any gender value other than 2 is sent as M, just as UpdatePath treats it as male.
		if (_grender == 2) {
			parameters += "@F";
		} else {
			parameters += "@M";
		}
		parameters += "@" + _indexCharacter;
		
		// Game data is updated before the request is sent, so it keeps the new look even if the
		// server call fails.
		ANIMAL_GameData.Instance.Player.Properties._avatar._grender = _grender;
		ANIMAL_GameData.Instance.Player.Properties._avatar._index_body = _indexCorpo;
		ANIMAL_GameData.Instance.Player.Properties._avatar._index_color = _indexCharacter;
		ANIMAL_GameData.Instance.Player.Properties._avatar._index_gadget = _indexExtra;
		ANIMAL_GameData.Instance.Player.Properties._avatar._index_hair = _indexCapelli;
		ANIMAL_GameData.Instance.Player.Properties._avatar._index_head = _indexVolto;
		ANIMAL_GameData.Instance.Player.Properties._avatar._index_legs = _indexGambe;
		
		form.AddField("params", parameters);
		Debug.Log("*** WWW:__save");
		WWW www = new WWW(url, form);

		float time = Time.time;

		// Resumes once the request finishes; the elapsed time is only logged.
		yield return www;
		
		Debug.LogWarning("*** query time: " + (Time.time - time) + "sec");
		
		// A transport error notifies listeners and ends the coroutine, so the reply body is never
		// parsed.
		if (!string.IsNullOrEmpty(www.error)) {
			if (OnSaveError != null) {
				OnSaveError(www.error);
			}
			DebugConsole.LogError(www.error);
			yield break;
		}
		
		Debug.Log(www.text);
		
		XDocument xml = XDocument.Parse(www.text);
		
		if (xml == null) {
			DebugConsole.LogError("Error in xml: " + www.text);
			if (OnSaveError != null) {
				OnSaveError("Save error!");
			}
			yield break;
		}
		
		// Element on the document matches only the root, so the reply's root must be named result,
		// or the coroutine ends without any event.
		XElement nodesResult = xml.Element("result");
		
		if (nodesResult == null) {
			yield break;
		}
		
		XElement nodeResult = nodesResult;
		
		if (nodeResult != null) {
			XElement messageNode = nodeResult.Element("message");
			if (messageNode != null) {
			}
			
			// Only an error element whose id attribute parses to a negative integer raises
			// OnSaveError.
			XElement errorNode = nodeResult.Element("error");
			if (errorNode != null) {
				if (OnSaveError != null && int.Parse(errorNode.Attribute("id").Value) < 0) {
					OnSaveError("Errore salvataggio Avatar");
				}
			}
		}
	}
	
	void HandleOnButtonSave () {
		StartCoroutine(__save());
	}
	/// <summary>
	/// Each part button adds one to its index and wraps, and from -1 the first press gives 0. Face,
	/// legs and body wrap at _maxItems, so 9 becomes 0.
	/// </summary>
	void HandleOnButtonVolto () {
		_indexVolto++;
		if (_indexVolto >= _maxItems) {
			_indexVolto = 0;
		}
		UpdateVolto();
	}
	void HandleOnButtonGambe () {
		_indexGambe++;
		if (_indexGambe >= _maxItems) {
			_indexGambe = 0;
		}
		UpdateGambe();
	}
	/// <summary>
	/// Extra wraps at 5, giving values 0 to 4.
	/// </summary>
	void HandleOnButtonExtra () {
		_indexExtra++;
		if (_indexExtra >= 5) {
			_indexExtra = 0;
		}
		UpdateExtra();
	}
	void HandleOnButtonCorpo () {
		
		_indexCorpo++;
		if (_indexCorpo >= _maxItems) {
			_indexCorpo = 0;
		}
		UpdateCorpo();
	}
	/// <summary>
	/// Hair wraps at 13, so 12 becomes 0 and the names cycle from capelli1 to capelli13.
	/// </summary>
	void HandleOnButtonCapelli () {
		_indexCapelli++;
		if (_indexCapelli >= 13) {
			_indexCapelli = 0;
		}
		UpdateCapelli();
	}
	/// <summary>
	/// Colour wraps at 3, giving 0 to 2, and UpdateCharacter redraws both the body layer and the
	/// arm layer.
	/// </summary>
	void HandleOnButtonColore () {
		_indexCharacter++;
		if (_indexCharacter >= 3) {
			_indexCharacter = 0;
		}
		
		UpdateCharacter();
	}
	
	void UpdatePath() {
		if (_grender == 2) {
			path = pathFemale;
		} else {
			path = pathMale;
		}
	}
	
	/// <summary>
	/// Each part updater skips an unset index, gives the gender's collection to the main and shadow
	/// sprites, then looks up the sprite by name.
	/// </summary>
	void UpdateCapelli() {
		if (_indexCapelli < 0) return;
	
		// Names are one-based: index 0 selects capelli1 and index 12 selects capelli13.
		string character = "capelli" + (_indexCapelli + 1);
		
		if (path == pathMale) {
			_capelli.Collection = collectionMale;
			if (_capelliDark) {
				_capelliDark.Collection = collectionMale;
			}
		} else {
			_capelli.Collection = collectionFemale;
			if (_capelliDark) {
				_capelliDark.Collection = collectionFemale;
			}
		}
		
		// The shadow's sprite id is looked up on the main sprite. This works because both sprites
		// were just given the same collection.
		_capelli.SetSprite(_capelli.GetSpriteIdByName(character));
		if (_capelliDark) {
			_capelliDark.SetSprite(_capelli.GetSpriteIdByName(character));
		}
	}
	
	void UpdateVolto() {
		if (_indexVolto < 0) return;
		
		string character = "volto" + (_indexVolto + 1);
		
		if (path == pathMale) {
			_volto.Collection = collectionMale;
			if (_voltoDark) {
				_voltoDark.Collection = collectionMale;
			}
		} else {
			_volto.Collection = collectionFemale;
			if (_voltoDark) {
				_voltoDark.Collection = collectionFemale;
			}
		}
		
		_volto.SetSprite(_volto.GetSpriteIdByName(character));
		if (_voltoDark) {
			_voltoDark.SetSprite(_volto.GetSpriteIdByName(character));
		}
	}
	
	void UpdateCorpo() {
		if (_indexCorpo < 0) return;
		
		string character = "corpo" + (_indexCorpo + 1);
		
		if (path == pathMale) {
			_corpo.Collection = collectionMale;
			if (_corpoDark) {
				_corpoDark.Collection = collectionMale;
			}
		} else {
			_corpo.Collection = collectionFemale;
			if (_corpoDark) {
				_corpoDark.Collection = collectionFemale;
			}
		}
		
		_corpo.SetSprite(_corpo.GetSpriteIdByName(character));
		if (_corpoDark) {
			_corpoDark.SetSprite(_corpo.GetSpriteIdByName(character));
		}
	}
	
	void UpdateGambe() {
		if (_indexGambe < 0) return;
		
		string character = "gambe" + (_indexGambe + 1);
		
		if (path == pathMale) {
			_gambe.Collection = collectionMale;
			if (_gambeDark) {
				_gambeDark.Collection = collectionMale;
			}
		} else {
			_gambe.Collection = collectionFemale;
			if (_gambeDark) {
				_gambeDark.Collection = collectionFemale;
			}
		}
		
		_gambe.SetSprite(_gambe.GetSpriteIdByName(character));
		if (_gambeDark) {
			_gambeDark.SetSprite(_gambe.GetSpriteIdByName(character));
		}
	}
	
	/// <summary>
	/// Colour drives two layers at once: index 1 sets character2 on the body and braccio2 on the
	/// arm. Each shadow looks up its name on its own sprite.
	/// </summary>
	void UpdateCharacter() {
		if (_indexCharacter < 0) return;

		string character = "character" + (_indexCharacter + 1);
		string braccio = "braccio" + (_indexCharacter + 1);
		
		if (path == pathMale) {
			_character.Collection = collectionMale;
			_braccio.Collection = collectionMale;

			if (_characterDark) {
				_characterDark.Collection = collectionMale;
			}
			if (_braccioDark) {
				_braccioDark.Collection = collectionMale;
			}
		} else {
			_character.Collection = collectionFemale;
			_braccio.Collection = collectionFemale;

			if (_characterDark) {
				_characterDark.Collection = collectionFemale;
			}
			if (_braccioDark) {
				_braccioDark.Collection = collectionFemale;
			}
		}
		_character.SetSprite(_character.GetSpriteIdByName(character));
		_braccio.SetSprite(_braccio.GetSpriteIdByName(braccio));

		if (_characterDark) {
			_characterDark.SetSprite(_characterDark.GetSpriteIdByName(character));
		}
		if (_braccioDark) {
			_braccioDark.SetSprite(_braccioDark.GetSpriteIdByName(braccio));
		}
	}
	
	/// <summary>
	/// Unlike the other updaters, this one guards on _extra being unassigned rather than on the
	/// index.
	/// </summary>
	void UpdateExtra() {
		if (_extra == null) return;
		
		string character = "extra" + (_indexExtra + 1);
		if (path == pathMale) {
			_extra.Collection = collectionMale;
			if (_extraDark) {
				_extraDark.Collection = collectionMale;
			}
		} else {
			_extra.Collection = collectionFemale;
			if (_extraDark) {
				_extraDark.Collection = collectionFemale;
			}
		}
		
		_extra.SetSprite(_extra.GetSpriteIdByName(character));
		
		if (_extraDark) {
			_extraDark.SetSprite(_extraDark.GetSpriteIdByName(character));
		}
	}
	/// <summary>
	/// Redraws every layer from the current indexes; callers set path first.
	/// </summary>
	void UpdateAll() {
		UpdateCapelli();
		UpdateVolto();
		UpdateCorpo();
		UpdateGambe();
		UpdateCharacter();
		UpdateExtra();
	}
	
	/// <summary>
	/// Replaces the gender and every index from outside, then redraws; indexGadget feeds extra and
	/// indexColor feeds colour. If called before Start's wait ends, Start keeps these values and
	/// fills only indexes passed as -1.
	/// </summary>
	public void UpdateAll(int grender, int indexCapelli, int indexVolto, int indexCorpo, int indexGambe, int indexGadget, int indexColor) {
		_grender = grender;
		_indexCapelli = indexCapelli;
		_indexVolto = indexVolto;
		_indexCorpo = indexCorpo;
		_indexGambe = indexGambe;
		_indexExtra = indexGadget;
		_indexCharacter = indexColor;
		UpdatePath();
		UpdateAll();
	}

	/// <summary>
	/// Toggles renderers only, so indexes and sprites stay as they are for Show. Shadows are
	/// touched only when assigned.
	/// </summary>
	public void Hide() {
		_character.GetComponent<Renderer>().enabled = false;
		_braccio.GetComponent<Renderer>().enabled = false;
		_capelli.GetComponent<Renderer>().enabled = false;
		_volto.GetComponent<Renderer>().enabled = false;
		_corpo.GetComponent<Renderer>().enabled = false;
		_gambe.GetComponent<Renderer>().enabled = false;
		_extra.GetComponent<Renderer>().enabled = false;


		if (_characterDark) {
			_characterDark.GetComponent<Renderer>().enabled = false;
		}
		if (_braccioDark) {
			_braccioDark.GetComponent<Renderer>().enabled = false;
		}
		if (_capelliDark) {
			_capelliDark.GetComponent<Renderer>().enabled = false;
		}
		if (_voltoDark) {
			_voltoDark.GetComponent<Renderer>().enabled = false;
		}
		if (_corpoDark) {
			_corpoDark.GetComponent<Renderer>().enabled = false;
		}
		if (_gambeDark) {
			_gambeDark.GetComponent<Renderer>().enabled = false;
		}
		if (_extraDark) {
			_extraDark.GetComponent<Renderer>().enabled = false;
		}
	}

	public void Show() {
		_character.GetComponent<Renderer>().enabled = true;
		_braccio.GetComponent<Renderer>().enabled = true;
		_capelli.GetComponent<Renderer>().enabled = true;
		_volto.GetComponent<Renderer>().enabled = true;
		_corpo.GetComponent<Renderer>().enabled = true;
		_gambe.GetComponent<Renderer>().enabled = true;
		_extra.GetComponent<Renderer>().enabled = true;


		if (_characterDark) {
			_characterDark.GetComponent<Renderer>().enabled = true;
		}
		if (_braccioDark) {
			_braccioDark.GetComponent<Renderer>().enabled = true;
		}
		if (_capelliDark) {
			_capelliDark.GetComponent<Renderer>().enabled = true;
		}
		if (_voltoDark) {
			_voltoDark.GetComponent<Renderer>().enabled = true;
		}
		if (_corpoDark) {
			_corpoDark.GetComponent<Renderer>().enabled = true;
		}
		if (_gambeDark) {
			_gambeDark.GetComponent<Renderer>().enabled = true;
		}
		if (_extraDark) {
			_extraDark.GetComponent<Renderer>().enabled = true;
		}
	}
	
	IEnumerator Start () {

		// Waiting one frame lets other code call UpdateAll first, and indexes set in that time are
		// kept.
		yield return new WaitForEndOfFrame();
		
		// Without game data, unset parts get random picks. Random.Range with int arguments
		// excludes the maximum, so parts get 0 to 8 and colour gets 0 or 1.
		if (ANIMAL_GameData.Instance == null) {
			if (_indexCapelli < 0) _indexCapelli = UnityEngine.Random.Range(0, _maxItems - 1);
			if (_indexVolto < 0) _indexVolto = UnityEngine.Random.Range(0, _maxItems - 1);
			if (_indexCorpo < 0) _indexCorpo = UnityEngine.Random.Range(0, _maxItems - 1);
			if (_indexGambe < 0) _indexGambe = UnityEngine.Random.Range(0, _maxItems - 1);
			if (_indexExtra < 0) _indexExtra = UnityEngine.Random.Range(0, _maxItems - 1);
			if (_indexCharacter < 0) _indexCharacter = UnityEngine.Random.Range(0, 2);
		}
		else {
			// Otherwise unset parts come from the player's stored avatar. Gender is not read here,
			// so _grender stays 1 (male) unless UpdateAll or a gender button sets it.
			if (_indexCapelli < 0) _indexCapelli = ANIMAL_GameData.Instance.Player.Properties._avatar._index_hair;
			if (_indexVolto < 0) _indexVolto = ANIMAL_GameData.Instance.Player.Properties._avatar._index_head;
			if (_indexCorpo < 0) _indexCorpo = ANIMAL_GameData.Instance.Player.Properties._avatar._index_body;
			if (_indexGambe < 0) _indexGambe = ANIMAL_GameData.Instance.Player.Properties._avatar._index_legs;
			if (_indexExtra < 0) _indexExtra = ANIMAL_GameData.Instance.Player.Properties._avatar._index_gadget;
			if (_indexCharacter < 0) _indexCharacter = ANIMAL_GameData.Instance.Player.Properties._avatar._index_color;
		}
		UpdatePath();
		UpdateAll();
	}
	
	void Update () {
	
	}
}

/*
 * Builds and animates one card on screen. Create looks up the child objects under "skin" and fills
 * them from an ANIMAL_CardProperties; if the skin has an ANIMAL_CardLoadAsync, it waits for that
 * loader first. SetProperties refills a card that is already built. Move, scale, turn, attack and
 * animal-fade coroutines share a counter through __beginAction/__endAction, so IsAction stays true
 * while any of them is running. The card subscribes to its properties' experience and level events
 * and drops those subscriptions when it is rebound or destroyed; the destroy and feeding buttons
 * raise static events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Carta animale (maschio/femmina) e base delle carte speciali, nere e bustine.
/// Skin creata da ANIMAL_CardLoadAsync, valori attacco/difesa/potenza, copertina e giro,
/// movimenti della battaglia, risultati, barra esperienza, bottoni distruggi e feeding.
/// </summary>
public class ANIMAL_CardEntity : MonoBehaviour
{
	public enum Result
	{
		kNone = 0,
		kSuccessed,
		kFailed,
		kEqual,
		kKnow
	}

	public enum CardOwner
	{
		kPlayer = 0,
		kCPU
	}

	public delegate void DelegateDestroyCard(ANIMAL_CardProperties data);
	/// <summary>
	/// Static event: a single subscriber hears the destroy button of every card, and receives that
	/// card's properties.
	/// </summary>
	public static event DelegateDestroyCard OnDestroyCard;

	public delegate void DelegateFeedingInAction();
	/// <summary>
	/// Raised on every feeding click before the feeding checks run, so it fires even when the
	/// feeding is then refused.
	/// </summary>
	public static event DelegateFeedingInAction OnFeedinInAction;

	/// <summary>
	/// Background and animal sprites are picked by matching sprite.name against the properties'
	/// file names; the first match wins.
	/// </summary>
	[Header("Sfondi carta (per nome file)")]
	public Sprite[] _backgrounds;
	[Header("Animali (per nome file)")]
	public Sprite[] _spritesAnimal;

	/// <summary>
	/// __createCard reads _turned, and the stored cover, button, feeding and progress-bar flags, so
	/// values set before Create take effect once the card is built.
	/// </summary>
	public bool _turned;
	public bool _isBlack;
	public bool _isCerbero;
	public CardOwner _owner = CardOwner.kPlayer;

	protected ANIMAL_CardProperties _properties;

	/// <summary>
	/// Children of "skin", filled by __findObjects; most stay null until Create or SetProperties
	/// has run, which is why many methods test them first.
	/// </summary>
	protected GameObject _objectSkin;
	protected GameObject _objectAnimal;
	protected GameObject _objectBackground;
	protected GameObject _objectCover;
	protected GameObject _objectNew;
	protected tk2dSprite _objectShadow;
	protected tk2dTextMesh _objectPowerValue;
	protected tk2dTextMesh _objectPowerLabel;
	protected GameObject _powerSkin;
	protected GameObject _buttonDestroy;
	protected GameObject _locatorShadownZoomOut;
	protected GameObject _locatorShadownZoomIn;

	protected int _priority = 1;
	/// <summary>
	/// Current attack and defence start from the properties' values. They are lowered by an
	/// attacking card and replaced on level-up or feeding; the additional values are bonuses added
	/// only to the labels and to Power.
	/// </summary>
	protected int _currentAttack;
	protected int _currentDefence;
	protected float _rotate;
	protected Vector3 _originalScale = Vector3.one;
	protected bool _inAction;
	protected bool _coverShowed;
	protected bool _enableShowInfoButton;
	protected bool _enableDestroyButton;
	protected System.Action _onAnimalLoaded;

	private tk2dTextMesh _attackLabel;
	private tk2dTextMesh _defenceLabel;
	private tk2dTextMesh _nameLabel;
	private GameObject _objectM;
	private GameObject _objectF;
	private GameObject _objectExp;
	private GameObject _objectFeeding;
	private GameObject _objectSuccessed;
	private GameObject _objectFailed;

	private int _additionalAttack;
	private int _additionalDefence;
	private int _originalPriority;
	private Vector3 _originalPosition;
	private Result _result = Result.kNone;
	private bool _enableFeeding;
	private bool _showProgressBar = true;
	/// <summary>
	/// Count of running action coroutines; _inAction stays true while it is above zero.
	/// </summary>
	private int _actions;

	/// <summary>
	/// Seconds per move, scale, turn and attack leg; the animal fade spends half of this on each of
	/// its two halves.
	/// </summary>
	private const float kTimeAction = 0.5f;

	#region properties

	public ANIMAL_CardProperties Properties
	{
		get { return _properties; }
	}

	public GameObject ObjectSkin
	{
		get { return _objectSkin; }
	}

	public GameObject ObjectNew
	{
		get { return _objectNew; }
	}

	public SpriteRenderer Animal
	{
		get
		{
			// Looked up lazily, so this works before __findObjects, but _objectSkin must already
			// be set, which Create does first.
			if (_objectAnimal == null)
				_objectAnimal = _objectSkin.transform.FindChild("animal").gameObject;
			return _objectAnimal.GetComponent<SpriteRenderer>();
		}
	}

	public ANIMAL_CardProperties.AAcard_Type Type
	{
		get { return _properties.Type; }
	}

	public int Attack
	{
		get { return _currentAttack; }
		set { _currentAttack = value; }
	}

	public int Defence
	{
		get { return _currentDefence; }
		set { _currentDefence = value; }
	}

	public int AdditionalAttack
	{
		set { _additionalAttack = value; }
	}

	public int AdditionalDefence
	{
		set { _additionalDefence = value; }
	}

	// potenza = media di attacco e difesa, bonus compresi
	public int Power
	{
		// Bonuses included; the cast truncates toward zero. Example: attack 7+1 and defence 4+1
		// give 13 × 0.5 = 6.5 → 6, and a sum of −3 after attacks gives −1.5 → −1.
		get { return (int)((_currentAttack + _additionalAttack + _currentDefence + _additionalDefence) * 0.5f); }
	}

	public Result result
	{
		get { return _result; }
	}

	public int OriginalPriority
	{
		get { return _originalPriority; }
		set { _originalPriority = value; }
	}

	public Vector3 OriginalScale
	{
		get { return _originalScale; }
		set { _originalScale = value; }
	}

	public Vector3 OriginalPosition
	{
		get { return _originalPosition; }
	}

	public virtual bool IsAction
	{
		get { return _inAction; }
	}

	#endregion

	#region create

	private void __findObjects()
	{
		// Every child name here except Value and Pot must exist, otherwise FindChild returns null
		// and the following .gameObject or GetComponent throws. The shadow is tinted
		// half-transparent black and starts at the zoom-in locator.
		_objectSkin = transform.FindChild("skin").gameObject;
		Transform skin = _objectSkin.transform;

		_objectAnimal = skin.FindChild("animal").gameObject;
		_objectBackground = skin.FindChild("background").gameObject;
		_objectCover = skin.FindChild("cover").gameObject;
		_objectShadow = skin.FindChild("shadow").GetComponent<tk2dSprite>();
		_objectShadow.color = new Color(0f, 0f, 0f, 0.5f);

		_powerSkin = skin.FindChild("power").gameObject;
		if (_powerSkin.transform.FindChild("Value") != null)
			_objectPowerValue = _powerSkin.transform.FindChild("Value").GetComponent<tk2dTextMesh>();
		if (_powerSkin.transform.FindChild("Pot") != null)
			_objectPowerLabel = _powerSkin.transform.FindChild("Pot").GetComponent<tk2dTextMesh>();

		_attackLabel = skin.FindChild("attack").GetComponent<tk2dTextMesh>();
		_defenceLabel = skin.FindChild("defence").GetComponent<tk2dTextMesh>();
		_nameLabel = skin.FindChild("name").GetComponent<tk2dTextMesh>();
		_objectM = skin.FindChild("M").gameObject;
		_objectF = skin.FindChild("F").gameObject;
		_objectExp = skin.FindChild("exp").gameObject;
		_objectFeeding = skin.FindChild("Feeding").gameObject;
		_objectSuccessed = skin.FindChild("Successed").gameObject;
		_objectFailed = skin.FindChild("Failed").gameObject;
		_buttonDestroy = skin.FindChild("destroy").gameObject;

		_locatorShadownZoomOut = skin.FindChild("ShadowLocatorZoomOut").gameObject;
		_locatorShadownZoomIn = skin.FindChild("ShadowLocatorZoomIn").gameObject;
		_objectShadow.transform.localPosition = _locatorShadownZoomIn.transform.localPosition;
	}

	private void __showProperties()
	{
		// _name holds a text index that is parsed with int.Parse for Util_Texts, so non-numeric
		// text throws. At most one of M/F is shown; any other gender value shows neither.
		if (_properties._name != null)
			_nameLabel.text = Util_Texts.getText(int.Parse(_properties._name));
		else
			_nameLabel.text = string.Empty;

		_objectM.SetActive(_properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kMale);
		_objectF.SetActive(_properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kFemale);

		__updateLabels();
		__updateProgressBar();
	}

	private void __createCard(ANIMAL_CardProperties properties, bool loadAnimal = true)
	{
		// Objects must be found before the properties are copied, because the labels and bar read
		// both. For the cover, _coverShowed forces it on; otherwise only an unturned card hides
		// it, so a turned card keeps its cover on.
		__findObjects();

		_properties = properties;
		_currentAttack = _properties.Attack;
		_currentDefence = _properties.Defence;

		if (loadAnimal)
			SetAnimal(_properties);

		SetBackground(_properties);
		__showProperties();

		_objectSuccessed.SetActive(false);
		_objectFailed.SetActive(false);

		if (_turned)
		{
			_rotate = 180f;
			transform.localRotation = Quaternion.AngleAxis(_rotate, new Vector3(0, 1, 0));
			_objectCover.GetComponent<Renderer>().enabled = true;
		}
		else
		{
			_rotate = 0f;
			transform.localRotation = Quaternion.AngleAxis(_rotate, new Vector3(0, 1, 0));
			_objectCover.GetComponent<Renderer>().enabled = false;
		}

		SetPriority(_priority);
		_originalScale = transform.localScale;

		if (_enableDestroyButton)
			ShowDestroyButton();
		else
			HideDestroyButton();

		if (_enableFeeding)
			EnableFeeding();
		else
			DisableFeeding();

		ShowProgressBar(_showProgressBar);

		if (_coverShowed)
			ShowCover();
		else if (!_turned)
			HideCover();

		_buttonDestroy.GetComponent<tk2dUIItem>().OnClick += CallDestroyCard;
		_objectFeeding.GetComponent<tk2dUIItem>().OnClick += CallFeeding;

		AddDelegateFromProperties();
	}

	private IEnumerator __createAnimal(ANIMAL_CardProperties properties, bool loadAnimal)
	{
		ANIMAL_CardLoadAsync asyc = _objectSkin.GetComponent<ANIMAL_CardLoadAsync>();

		// Polls at the end of each frame until the loader reports IsLoaded, then builds the card
		// in that frame.
		while (!asyc.IsLoaded)
		{
			yield return new WaitForEndOfFrame();
		}

		__createCard(properties, loadAnimal);

		if (transform.GetChild(0).name == "CardLoading")
			transform.GetChild(0).gameObject.SetActive(false);
	}

	public virtual void Create(ANIMAL_CardProperties properties, bool loadAnimal = true)
	{
		_properties = properties;

		// The first child is shown at once; if it is the "CardLoading" placeholder, it is hidden
		// again after the build. With a loader, the build happens in a later frame, so the labels
		// are not filled yet when Create returns.
		transform.GetChild(0).gameObject.SetActive(true);

		// prendo l'oggetto
		_objectSkin = transform.FindChild("skin").gameObject;

		_objectNew = null;
		// Scans only the direct children of skin; _objectNew stays null when none is named "New".
		for (int i = 0; i < _objectSkin.transform.childCount; i++)
		{
			Transform child = _objectSkin.transform.GetChild(i);
			if (child.name == "New")
			{
				_objectNew = child.gameObject;
				break;
			}
		}

		ANIMAL_CardLoadAsync asyc = _objectSkin.GetComponent<ANIMAL_CardLoadAsync>();
		if (asyc != null)
		{
			asyc.Load();
			StartCoroutine(__createAnimal(properties, loadAnimal));
		}
		else
		{
			__createCard(properties, loadAnimal);
			if (transform.GetChild(0).name == "CardLoading")
				transform.GetChild(0).gameObject.SetActive(false);
		}
	}

	public virtual void SetProperties(ANIMAL_CardProperties properties)
	{
		// Old handlers are removed before _properties changes, because removing them afterwards
		// would target the new object. The animal, background, rotation, cover and buttons are
		// left as they were.
		RemoveDelegateFromProperties();

		__findObjects();

		_properties = properties;
		_currentAttack = _properties.Attack;
		_currentDefence = _properties.Defence;

		__showProperties();

		SetPriority(_priority);
		_originalScale = transform.localScale;

		AddDelegateFromProperties();
	}

	public void OnStart()
	{
		_originalScale = transform.localScale;
		_originalPosition = transform.position;
	}

	/// <summary>
	/// Does nothing until the card is built. While the properties report experience being added, it
	/// advances and redraws their bar; it always refreshes the labels, so Attack/Defence changes
	/// made by other cards become visible.
	/// </summary>
	public virtual void OnUpdate()
	{
		if (_properties == null || _objectExp == null)
			return;

		if (_properties.IsAddExperience())
		{
			_properties.UpdateProgressBar();
			__updateProgressBar();
		}

		__updateLabels();
	}

	#endregion

	#region graphics

	public virtual void SetPriority(int priority)
	{
		// Layers are spread around the base. Example: priority 10 gives shadow 9, skin 10,
		// background 11, animal and destroy text 12, labels 15, power value 16, cover 17. Bases at
		// least 9 apart therefore keep two cards' layers from interleaving.
		_priority = priority;

		if (_objectSkin)
			_objectSkin.GetComponent<tk2dSprite>().SortingOrder = priority;

		// L'ombra e' un piano sotto
		if (_objectShadow)
			_objectShadow.SortingOrder = priority - 1;

		if (_objectBackground)
			_objectBackground.GetComponent<SpriteRenderer>().sortingOrder = priority + 1;
		if (_objectAnimal)
			_objectAnimal.GetComponent<SpriteRenderer>().sortingOrder = priority + 2;

		if (_attackLabel)
			_attackLabel.SortingOrder = priority + 5;
		if (_defenceLabel)
			_defenceLabel.SortingOrder = priority + 5;
		if (_nameLabel)
			_nameLabel.SortingOrder = priority + 5;
		if (_objectPowerLabel)
			_objectPowerLabel.SortingOrder = priority + 5;
		if (_objectPowerValue)
			_objectPowerValue.SortingOrder = priority + 6;

		if (_objectCover)
			_objectCover.GetComponent<tk2dSprite>().SortingOrder = priority + 7;
		if (_buttonDestroy)
			_buttonDestroy.transform.GetChild(0).GetComponent<MeshRenderer>().sortingOrder = priority + 2;
	}

	public int GetPriority()
	{
		return _priority;
	}

	private Sprite __findSpriteAnimal(ANIMAL_CardProperties properties)
	{
		// Built-in sprites are matched first; otherwise a PNG named after _fileAnimal is loaded
		// from a file.
		foreach (Sprite sprite in _spritesAnimal)
		{
			if (sprite.name == properties._fileAnimal)
				return sprite;
		}

		// immagine scaricata dal server (ANIMAL_ServerDownloadCards)
		return Util_Texture2D.CreateSpriteFromFile(properties._fileAnimal + ".png");
	}

	private IEnumerator __setAnimalAnimated(Sprite sprite)
	{
		// Alpha goes 1→0 over kTimeAction/2 (0.25 s), then the sprite is swapped, then alpha goes
		// 0→1 over the same time. t can pass 1 on the last frame, which Mathf.Lerp clamps.
		__beginAction();

		SpriteRenderer animal = _objectAnimal.GetComponent<SpriteRenderer>();
		Color c = animal.color;
		float t = 0f;
		while (t < 1f)
		{
			yield return new WaitForEndOfFrame();
			t += Time.deltaTime / (kTimeAction * 0.5f);
			c.a = Mathf.Lerp(1f, 0f, t);
			animal.color = c;
		}

		animal.sprite = sprite;

		t = 0f;
		while (t < 1f)
		{
			yield return new WaitForEndOfFrame();
			t += Time.deltaTime / (kTimeAction * 0.5f);
			c.a = Mathf.Lerp(0f, 1f, t);
			animal.color = c;
		}

		__endAction();
	}

	// properties == null: libera lo sprite dell'animale (carta fuori dalla lista)
	public virtual void SetAnimal(ANIMAL_CardProperties properties, bool animated = false)
	{
		if (_objectAnimal == null)
			_objectAnimal = _objectSkin.transform.FindChild("animal").gameObject;

		SpriteRenderer animal = _objectAnimal.GetComponent<SpriteRenderer>();

		if (properties == null)
		{
			animal.sprite = null;
			return;
		}

		// Not animated, the swap is immediate; animated, it happens when the fade reaches full
		// transparency.
		Sprite sprite = __findSpriteAnimal(properties);
		if (animated)
			StartCoroutine(__setAnimalAnimated(sprite));
		else
			animal.sprite = sprite;
	}

	// una carta la cui skin carica ancora le sue parti ha l'animale dal suo Create, a parti caricate
	public void RestoreAnimal()
	{
		if (_properties != null && _objectAnimal != null)
			SetAnimal(_properties, false);
	}

	public virtual void SetBackground(ANIMAL_CardProperties properties)
	{
		// When nothing matches, the previous background stays and only an error is logged.
		foreach (Sprite sprite in _backgrounds)
		{
			if (sprite.name == properties._fileBackground)
			{
				_objectBackground.GetComponent<SpriteRenderer>().sprite = sprite;
				return;
			}
		}
		DebugConsole.LogError("+ Error create sprite " + properties._fileBackground);
	}

	private void __updateLabels()
	{
		if (_attackLabel)
			_attackLabel.text = (_currentAttack + _additionalAttack).ToString();
		if (_defenceLabel)
			_defenceLabel.text = (_currentDefence + _additionalDefence).ToString();
		if (_objectPowerValue)
			_objectPowerValue.text = Power.ToString();
	}

	private void __updateProgressBar()
	{
		// Fill = ExpProgress / points per level, clamped to 0..1, with 10 when no game properties
		// exist. Example: 4 of 10 → 0.4, and 15 of 10 → 1.
		float max = 10f;
		if (ANIMAL_GameProperties.Instance)
			max = ANIMAL_GameProperties.Instance._MAX_POINTS_FOR_LEVEL;

		_objectExp.GetComponent<tk2dUIProgressBar>().Value = Mathf.Clamp01(_properties.ExpProgress / max);
	}

	public Vector3 GetSize()
	{
		return _objectSkin.GetComponent<Renderer>().bounds.size;
	}

	public Vector3 GetPositionPower()
	{
		return _objectSkin.transform.FindChild("power").position;
	}

	public void SetPosition(Vector3 position)
	{
		transform.position = position;
	}

	public void SetRotation(Quaternion rotation)
	{
		transform.localRotation = rotation;
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	#endregion

	#region cover and turn

	public virtual void ShowCover()
	{
		// The flag is kept even while the cover object is missing, and __createCard applies it
		// later.
		_coverShowed = true;

		if (_objectCover != null)
			_objectCover.GetComponent<Renderer>().enabled = true;
	}

	public virtual void HideCover()
	{
		_coverShowed = false;

		if (_objectCover != null)
			_objectCover.GetComponent<Renderer>().enabled = false;
	}

	protected virtual void OnShowElementsAfterTurn()
	{
	}

	protected virtual void OnHideElementsAfterTurn()
	{
	}

	// carta coperta (girata di 180 sull'asse Y)
	public virtual void TurnToCover(Quaternion toMult)
	{
		// toMult is a base rotation placed in front of the 180° Y flip, so the flip happens in
		// that rotated frame. Unlike Turn, this is instant.
		_turned = true;
		_rotate = 180f;
		transform.localRotation = toMult * Quaternion.AngleAxis(_rotate, new Vector3(0, 1, 0));

		if (_objectCover != null)
			_objectCover.GetComponent<Renderer>().enabled = true;

		OnHideElementsAfterTurn();
	}

	// carta scoperta
	public virtual void TurnToAnimal(Quaternion toMult)
	{
		_turned = false;
		_rotate = 0f;
		transform.localRotation = toMult * Quaternion.AngleAxis(_rotate, new Vector3(0, 1, 0));

		// The cover reappears face-up only if ShowCover asked for it.
		if (_objectCover != null)
			_objectCover.GetComponent<Renderer>().enabled = _coverShowed;

		OnShowElementsAfterTurn();
	}

	private IEnumerator __turn(Quaternion toMult, bool toAnimal)
	{
		__beginAction();

		// Y goes 180→0 toward the animal or 0→180 toward the cover. At t = 0.5, when the card is
		// edge-on, cover visibility is switched; toward the animal it is disabled, and
		// TurnToAnimal re-enables it if _coverShowed is set. _turned changes only in the final
		// TurnTo call.
		float from = toAnimal ? 180f : 0f;
		float to = toAnimal ? 0f : 180f;
		bool swapped = false;
		float t = 0f;

		while (t < 1f)
		{
			yield return new WaitForEndOfFrame();
			t += Time.deltaTime / kTimeAction;
			if (t > 1f)
				t = 1f;

			_rotate = Mathf.Lerp(from, to, t);
			transform.localRotation = toMult * Quaternion.AngleAxis(_rotate, new Vector3(0, 1, 0));

			// a meta' giro cambia la faccia visibile
			if (!swapped && t >= 0.5f)
			{
				swapped = true;
				if (_objectCover != null)
					_objectCover.GetComponent<Renderer>().enabled = !toAnimal;
			}
		}

		if (toAnimal)
			TurnToAnimal(toMult);
		else
			TurnToCover(toMult);

		__endAction();
	}

	// gira la carta sull'altra faccia
	public void Turn(Quaternion toMult)
	{
		// _turned is passed as the direction: a covered card turns to the animal, an uncovered one
		// to the cover. A second call during a turn still reads the old _turned.
		StartCoroutine(__turn(toMult, _turned));
	}

	private IEnumerator __animateRotate(Quaternion rotation)
	{
		// Not counted as an action, so IsAction does not report it.
		Quaternion start = transform.localRotation;
		float t = 0f;

		while (t < 1f)
		{
			yield return new WaitForEndOfFrame();
			t += Time.deltaTime / kTimeAction;
			if (t > 1f)
				t = 1f;

			transform.localRotation = Quaternion.Lerp(start, rotation, t);
		}
	}

	public void AnimateRotate(Quaternion rotation)
	{
		StartCoroutine(__animateRotate(rotation));
	}

	#endregion

	#region actions

	private void __beginAction()
	{
		// Overlapping actions nest: two moves running together give a count of 2, and _inAction
		// clears only when both have ended. The count is floored at 0.
		_actions++;
		_inAction = true;
	}

	private void __endAction()
	{
		_actions--;
		if (_actions <= 0)
		{
			_actions = 0;
			_inAction = false;
		}
	}

	private IEnumerator __move(Vector3 start, Vector3 end, Vector3 scale)
	{
		__beginAction();

		Vector3 startScale = transform.localScale;
		float t = 0f;

		while (t < 1f)
		{
			// t is clamped, so the last frame lands exactly on end and scale.
			yield return new WaitForEndOfFrame();
			t += Time.deltaTime / kTimeAction;
			if (t > 1f)
				t = 1f;

			transform.position = Vector3.Lerp(start, end, t);
			transform.localScale = Vector3.Lerp(startScale, scale, t);
		}

		__endAction();
	}

	private IEnumerator __scale(Vector3 scale)
	{
		__beginAction();

		Vector3 startScale = transform.localScale;
		float t = 0f;

		while (t < 1f)
		{
			yield return new WaitForEndOfFrame();
			t += Time.deltaTime / kTimeAction;
			if (t > 1f)
				t = 1f;

			transform.localScale = Vector3.Lerp(startScale, scale, t);
		}

		__endAction();
	}

	// la carta esce dal mazzo verso il punto d'azione
	public void BeginAction(Vector3 start, Vector3 end)
	{
		// The start becomes the home position that EndAction returns to.
		_originalPosition = start;
		StartCoroutine(__move(start, end, _originalScale));
	}

	// la carta torna al suo posto nel mazzo
	public void EndAction()
	{
		StartCoroutine(__move(transform.position, _originalPosition, _originalScale));
	}

	public void ToReducedSize()
	{
		StartCoroutine(__scale(_originalScale * 0.8f));
	}

	public void ToNormalSize()
	{
		StartCoroutine(__scale(_originalScale));
	}

	public void ResetAndMoveToCenter()
	{
		// Position and priority are saved for MoveToOriginalPosition. Priority 500 lifts the card
		// over the others, and the card moves to x = 0, y = 0, keeping its z, at 1.5× scale.
		HideResults();
		transform.localRotation = Quaternion.identity;
		_originalPosition = transform.position;
		_originalPriority = _priority;
		SetPriority(500);
		ShowProgressBar(true);

		Vector3 center = new Vector3(0f, 0f, transform.position.z);
		StartCoroutine(__move(transform.position, center, _originalScale * 1.5f));
	}

	public void MoveToOriginalPosition()
	{
		SetPriority(_originalPriority);
		StartCoroutine(__move(transform.position, _originalPosition, _originalScale));
	}

	private IEnumerator __attackCard(GameObject target, int priority, int power)
	{
		__beginAction();

		// Raises the card's priority for the flight out and back (2 × kTimeAction in total), then
		// restores it. The target must carry an ANIMAL_CardEntity. Example: target 8/6 hit with
		// power 3 becomes 5/3; its labels change on its next __updateLabels.
		int oldPriority = _priority;
		SetPriority(priority);

		Vector3 start = transform.position;
		Vector3 end = target.transform.position;
		float t = 0f;

		while (t < 1f)
		{
			yield return new WaitForEndOfFrame();
			t += Time.deltaTime / kTimeAction;
			if (t > 1f)
				t = 1f;

			transform.position = Vector3.Lerp(start, end, t);
		}

		// colpo: la carta bersaglio perde potenza
		ANIMAL_CardEntity card = target.GetComponent<ANIMAL_CardEntity>();
		card.Attack = card.Attack - power;
		card.Defence = card.Defence - power;

		t = 0f;
		while (t < 1f)
		{
			yield return new WaitForEndOfFrame();
			t += Time.deltaTime / kTimeAction;
			if (t > 1f)
				t = 1f;

			transform.position = Vector3.Lerp(end, start, t);
		}

		SetPriority(oldPriority);

		__endAction();
	}

	// attacca la carta target; power < 0: attacco della carta aiutante (_HELPER_CARD_ATTACK)
	public void AttackCard(GameObject target, int priority, int power)
	{
		// Power 0 is used as given; only negative values take the helper value.
		if (power < 0)
			power = ANIMAL_GameProperties.Instance._HELPER_CARD_ATTACK;

		StartCoroutine(__attackCard(target, priority, power));
	}

	// scontro con la carta avversaria: mostra i valori con cui combatte
	public void Hit(ANIMAL_CardEntity card)
	{
		// Refreshes only this card's labels; the other card is not changed.
		__updateLabels();
	}

	// involuzione: la carta perde i punti guadagnati con l'esperienza
	public void Involved()
	{
		// Reads the properties' _attack/_defence fields; the additional bonuses are left in place.
		_currentAttack = _properties._attack;
		_currentDefence = _properties._defence;
		__updateLabels();
	}

	#endregion

	#region results

	public void ResultSuccessed()
	{
		_result = Result.kSuccessed;
		_objectSuccessed.SetActive(true);
		_objectFailed.SetActive(false);
	}

	public void ResultFailed()
	{
		_result = Result.kFailed;
		_objectSuccessed.SetActive(false);
		_objectFailed.SetActive(true);
	}

	public void ResultEqual()
	{
		_result = Result.kEqual;
		HideResults();
	}

	public void HideResults()
	{
		// Unlike the other result methods, this checks for null, so it is the only one safe to
		// call before the card is built.
		if (_objectSuccessed != null)
			_objectSuccessed.SetActive(false);
		if (_objectFailed != null)
			_objectFailed.SetActive(false);
	}

	#endregion

	#region experience

	public void AddExperience(float exp)
	{
		_properties.AddExperience(exp);
	}

	public bool IsAddExperience()
	{
		return _properties.IsAddExperience();
	}

	public void ExpShowProgressBar()
	{
		ShowProgressBar(true);
		if (_objectExp != null)
			__updateProgressBar();
	}

	public void ShowProgressBar(bool show)
	{
		// The flag is stored, so __createCard applies it to a card built later.
		_showProgressBar = show;
		if (_objectExp != null)
			_objectExp.SetActive(show);
	}

	private void HandleProperties_OnAddedExp(int point)
	{
		__updateProgressBar();
	}

	private void HandleProperties_OnNextLevelAttack()
	{
		// After a level-up, the current value is overwritten with the new level's value, which
		// discards any damage taken.
		_currentAttack = _properties.Attack;
	}

	private void HandleProperties_OnNextLevelDefence()
	{
		_currentDefence = _properties.Defence;
	}

	// punti esperienza aggiunti: salva la carta sul server
	private void HandleProperties_OnEndAddedExpPoints()
	{
		ANIMAL_ServerControl.Instance.Deck_SaveCard(_properties.ToString());
	}

	public void AddDelegateFromProperties()
	{
		if (_properties == null)
			return;

		// Removes the handlers first, so repeated calls leave each handler subscribed once.
		RemoveDelegateFromProperties();
		_properties.OnAddedExp += HandleProperties_OnAddedExp;
		_properties.OnNextLevelAttack += HandleProperties_OnNextLevelAttack;
		_properties.OnNextLevelDefence += HandleProperties_OnNextLevelDefence;
		_properties.OnEndAddedExpPoints += HandleProperties_OnEndAddedExpPoints;
	}

	// la carta distrutta (cambio scena) non ascolta piu' le proprieta', che vivono nel deck del giocatore
	private void OnDestroy()
	{
		RemoveDelegateFromProperties();
	}

	public void RemoveDelegateFromProperties()
	{
		if (_properties == null)
			return;

		_properties.OnAddedExp -= HandleProperties_OnAddedExp;
		_properties.OnNextLevelAttack -= HandleProperties_OnNextLevelAttack;
		_properties.OnNextLevelDefence -= HandleProperties_OnNextLevelDefence;
		_properties.OnEndAddedExpPoints -= HandleProperties_OnEndAddedExpPoints;
	}

	#endregion

	#region buttons

	public void ShowDestroyButton()
	{
		__destroyButton(true);
	}

	public void HideDestroyButton()
	{
		__destroyButton(false);
	}

	private void __destroyButton(bool show)
	{
		// Finds skin and destroy again on each call, so this works before __findObjects; the flag
		// is kept for __createCard.
		_enableDestroyButton = show;

		_objectSkin = transform.FindChild("skin").gameObject;
		if (_objectSkin.transform.FindChild("destroy") != null)
		{
			_buttonDestroy = _objectSkin.transform.FindChild("destroy").gameObject;
			if (_buttonDestroy)
				_buttonDestroy.SetActive(show);
		}
	}

	public void EnableFeeding()
	{
		_enableFeeding = true;
		if (_objectFeeding != null)
			_objectFeeding.SetActive(true);
	}

	public void DisableFeeding()
	{
		_enableFeeding = false;
		if (_objectFeeding != null)
			_objectFeeding.SetActive(false);
	}

	private void CallDestroyCard()
	{
		if (OnDestroyCard != null)
			OnDestroyCard(_properties);
	}

	// dare da mangiare e da bere: spende pane e acqua del giocatore (i timer di alimentazione pieni), la carta prende
	// esperienza e resta ferma FEEDING_TIMER_TO_ENABLE_CARD secondi; al massimo FEEDING_COUNT volte
	private void CallFeeding()
	{
		if (OnFeedinInAction != null)
			OnFeedinInAction();

		ANIMAL_GameProperties gp = ANIMAL_GameProperties.Instance;
		// Both food timers must be full (ratio 1), otherwise nothing is spent.
		if (ANIMAL_PlayerTimerToAlimentationMangiare._rapTimerToAlimentation < 1f || ANIMAL_PlayerTimerToAlimentationBere._rapTimerToAlimentation < 1f)
			return;
		// Refused once the bread count reaches FEEDING_COUNT, or while ANIMAL_Feeding holds a
		// non-negative bread value for this card id.
		if (_properties._feeding_count_bread >= gp._FEEDING_COUNT || ANIMAL_Feeding.Instance.GetBread(_properties.ID) >= 0f)
			return;

		// From here on, the feeding is committed: timers are reset, bread and water are recorded
		// for the card id, and both counts go up.
		ANIMAL_PlayerTimerToAlimentationMangiare.ResetTimers();
		ANIMAL_PlayerTimerToAlimentationBere.ResetTimers();
		ANIMAL_Feeding.Instance.AddBread(_properties.ID);
		ANIMAL_Feeding.Instance.AddWater(_properties.ID);
		_properties._feeding_count_bread++;
		_properties._feeding_count_water++;
		// Bread and water gains are added as one experience amount; the new level values are then
		// copied into the labels and bar.
		_properties.AddExperience(gp._FEEDING_GAIN_BREAD + gp._FEEDING_GAIN_WATER, true);
		_currentAttack = _properties.Attack;
		_currentDefence = _properties.Defence;
		__updateLabels();
		__updateProgressBar();
		// The card is saved through ToString of its properties, as in
		// HandleProperties_OnEndAddedExpPoints.
		ANIMAL_ServerControl.Instance.Deck_SaveCard(_properties.ToString());
	}

	#endregion
}

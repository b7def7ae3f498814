/*
 * Drives a special card whose visuals are child objects found by name under its "skin" child.
 * Create either builds the card at once or, when the skin carries an ANIMAL_CardBustinaLoadAsync
 * component, waits for that loader to finish, builds the card, then waits for the background and
 * animal sprites before hiding the loading child. Building fills the title, the usage counter and
 * the info texts from the card properties. It also starts coroutines that pick the animal sprite
 * and load the background from Resources, and reapplies the stored cover and button flags.
 * SetPriority keeps every part layered around the skin, and the effect and hide coroutines hold
 * _inAction, which IsAction reports, while they run.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;


public class ANIMAL_CardBustinaEntity : ANIMAL_CardEntity
{
	////////////////////
	// INFO BUSTINA
	public delegate void DelegateInfoSpecialCard(ANIMAL_CardProperties.AAcard_Type type);
	/// <summary>
	/// Static, so one subscriber hears the info click of every card of this type; it receives only
	/// the card type.
	/// </summary>
	public static event DelegateInfoSpecialCard OnInfoSpecialCard;

	/// <summary>
	/// Optional FX objects looked up under _powerSkin; their renderers are hidden while the cover
	/// shows and enabled again when it is removed.
	/// </summary>
	private GameObject _fx1 = null;
	private GameObject _fx2 = null;
	private tk2dTextMesh _title = null;
	private tk2dTextMesh _utilizzata = null;//26.06.2017 aggiunta scritta 
	private tk2dTextMesh _counter = null;
	/// <summary>
	/// Card passed to StartCardEffectToGameCard and handed back through OnEffectDone when the popup
	/// reaches its destination.
	/// </summary>
	private GameObject _cardToEffect = null;
	private GameObject _buttonInfo = null;
	/// <summary>
	/// The "InfoBustina" child and its "Count" and "Desc" texts; they are set only when such a
	/// child exists, so every use checks for null.
	/// </summary>
	private GameObject _infoBustine = null;
	private GameObject _infoBustineTextCount = null;
	private GameObject _infoBustineTextDesc = null;
	////////////////////

    public float _fxSpeed = 2.0f;

	/// <summary>
	/// The tk2dSprite on the skin object; _objectSkin must already have been found by Create,
	/// SetProperties or one of the button methods.
	/// </summary>
	public tk2dSprite Skin
	{
		get
		{
			return _objectSkin.GetComponent<tk2dSprite>();
		}
	}

    /// <summary>
    /// Layers every part relative to priority so the cover is on top and the shadow below. With
    /// priority 1 the shadow gets 0, the skin 1, the background 2, the info panel, title, FX1 and
    /// button labels 3, FX2 4, the power label 6, the power value, animal, used text and counter 7,
    /// and the cover 8. Each part is skipped when it was not found.
    /// </summary>
    public override void SetPriority(int priority)
    {
        _priority = priority;
		if (_objectSkin)
			if( _objectSkin.GetComponent<tk2dSprite>() != null )
	            _objectSkin.GetComponent<tk2dSprite>().SortingOrder = priority;
        if (_objectShadow) _objectShadow.SortingOrder = priority - 1;
		if (_objectBackground != null)
		{
			SpriteRenderer ren = _objectBackground.GetComponent<SpriteRenderer>();
			if (ren != null)
				ren.sortingOrder = (priority + 1);
		}
		// 13.06.2017 - inserimeto card per info
		if( _infoBustine != null)
		{
			tk2dSprite spri = _infoBustine.GetComponent<tk2dSprite>();
			if (spri != null)
				spri.SortingOrder = (priority + 2);
		}
		if( _infoBustineTextCount != null )
		{
			tk2dTextMesh mesh = _infoBustineTextCount.GetComponent<tk2dTextMesh>();
			if( mesh != null )
				mesh.SortingOrder =  (priority + 2);
		}
		if( _infoBustineTextDesc != null )
		{
			tk2dTextMesh mesh = _infoBustineTextDesc.GetComponent<tk2dTextMesh>();
			if( mesh != null )
				mesh.SortingOrder =  (priority + 2);
		}
		// FINE 13.06.2017
		////////////////////
		// INFO BUSTINA
		if (_title) _title.GetComponent<tk2dTextMesh>().SortingOrder = priority + 2;
		if (_fx1) _fx1.GetComponent<tk2dSprite>().SortingOrder = priority + 2;
		if (_fx2) _fx2.GetComponent<SpriteRenderer>().sortingOrder = priority + 3;
		////////////////////
		if (_objectPowerLabel) _objectPowerLabel.GetComponent<tk2dTextMesh>().SortingOrder = priority + 5;
		if (_objectPowerValue) _objectPowerValue.GetComponent<tk2dTextMesh>().SortingOrder = priority + 6;
		if (_objectAnimal) _objectAnimal.GetComponent<SpriteRenderer>().sortingOrder = priority + 6;
		if (_utilizzata) _utilizzata.GetComponent<tk2dTextMesh>().SortingOrder = priority + 6;
		// AGGIUNTA COUNTER 26.06.2017
		if (_counter) _counter.GetComponent<tk2dTextMesh>().SortingOrder = priority + 6;
		// FINE AGGIUNTA
		if (_objectCover) _objectCover.GetComponent<tk2dSprite>().SortingOrder = priority + 7;
        if (_buttonInfo)
        {
            // The sorting order goes to the first child's MeshRenderer, so the button's label must
            // be child 0 of the button.
            _buttonInfo.transform.GetChild(0).GetComponent<MeshRenderer>().sortingOrder = priority + 2;
        }
        if (_buttonDestroy)
        {
            _buttonDestroy.transform.GetChild(0).GetComponent<MeshRenderer>().sortingOrder = priority + 2;
        }
    }

	//+++
	IEnumerator _loadanimal( string url, System.Action< Texture2D > texture )
    {
        // Downloads the image at url, passes the texture to the callback first, then wraps it in a
        // sprite covering the full texture, pivoted at its centre at 40 pixels per unit, and shows
        // it on the animal object. On a download error it logs and stops without calling the
        // callback.
        WWW www = new WWW(url);

        float t = Time.time;

        yield return www;

        Debug.LogWarning(string.Format("*** _loadanimal {0}", new object[1] { url }));
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);

            yield break;
        }

        DebugConsole.Log("* Downloaded " + url);
        texture(www.texture);
        // MODIFICATO 14.04.2016
        Sprite s = Sprite.Create(
                    www.texture, 
                    new Rect(0, 0, www.texture.width, www.texture.height), 
                    new Vector2(0.5f, 0.5f), 
                    40.0f);

        _objectAnimal.GetComponent<SpriteRenderer>().sprite = s;
    }
    //---

	//+++
	IEnumerator _createAnimal( ANIMAL_CardProperties properties )
	{
		// Scans _spritesAnimal for a sprite named exactly _fileAnimal, waiting for the end of a
		// frame before each comparison, so the n-th entry is reached after n frames. A copy of the
		// match is shown with the animal's scale reset to 1, and _onAnimalLoaded is invoked after
		// the scan whether or not a match was found.
		foreach (Sprite sprite in _spritesAnimal)
        {
			yield return new WaitForEndOfFrame();
			if (sprite.name == properties._fileAnimal)
			{
				Sprite s = GameObject.Instantiate(sprite) as Sprite;
				_objectAnimal.GetComponent<SpriteRenderer>().sprite = s;
				_objectAnimal.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				break;
			}
		}

		if( _onAnimalLoaded != null )
		{
			_onAnimalLoaded();
		}
	}
    /// <summary>
    /// Starts the animal lookup; it does nothing when properties is null or no animal object can be
    /// found. The animated flag is not read.
    /// </summary>
    public override void SetAnimal(ANIMAL_CardProperties properties, bool animated = false)
    {
        if (properties == null) return;

        if (_objectAnimal == null) _objectAnimal = _objectSkin.transform.FindChild("animal").gameObject;

        if (!_objectAnimal)
        { 
			return;
		}
		
		StartCoroutine(_createAnimal(properties));
    }
	//---

	//+++
	IEnumerator _loadbackground(string url, System.Action<Texture2D> texture)
    {
        // Same download path as _loadanimal, but the resulting sprite goes to the background
        // object.
        WWW www = new WWW(url);

        float t = Time.time;

        yield return www;

        Debug.LogWarning(string.Format("*** _setbackground {0}", new object[1] { url }));
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);

            yield break;
        }

        DebugConsole.Log("* Downloaded " + url);
        texture(www.texture);
        // MODIFICATO 14.04.2016
        Sprite s = Sprite.Create(
                    www.texture, 
                    new Rect(0, 0, www.texture.width, www.texture.height), 
                    new Vector2(0.5f, 0.5f), 
                    40.0f);

        _objectBackground.GetComponent<SpriteRenderer>().sprite = s;
    }
    //---

	//+++
	IEnumerator _setbackground(ANIMAL_CardProperties properties)
	{
		string url = ANIMAL_Urls.kUrlBazardGfx + properties._fileBackground + ".png";

		Texture2D	cache	= null;

		// Loads the texture named by _fileBackground through Resources.LoadAsync, so the name is a
		// path under a Resources folder without extension; the sprite is built only after the
		// request completes, one or more frames later.
		ResourceRequest request = Resources.LoadAsync<Texture2D>(properties._fileBackground);
		yield return request;
		cache = (Texture2D)request.asset;

		// Same full-texture, centre-pivot, 40 pixels per unit sprite as the download path, so both
		// sources give the same on-screen size for the same texture.
		Sprite s = Sprite.Create(cache, new Rect(0, 0, cache.width, cache.height), new Vector2(0.5f, 0.5f), 
			40.0f);
		_objectBackground.GetComponent<SpriteRenderer>().sprite = s;
	}
    /// <summary>
    /// Returns at once; the background sprite stays unset until the coroutine finishes, which
    /// __createAsync waits for.
    /// </summary>
    public override void SetBackground(ANIMAL_CardProperties properties)
    {
		StartCoroutine( _setbackground(properties) );
	}
    //---


	public void ShowInfoButton()
	{
		
		// The flag is stored first so that __createCard, which reapplies it after a rebuild, shows
		// the button even if it is called before the card is built.
		_enableShowInfoButton = true;
		_objectSkin = transform.FindChild("skin").gameObject;
		if (_objectSkin.transform.FindChild("info") != null)
		{
			_buttonInfo = _objectSkin.transform.FindChild("info").gameObject;
			if (_buttonInfo)
				_buttonInfo.SetActive(true);
        }
    }
	public void HideInfoButton()
	{
		// Cleared first for the same reason as in ShowInfoButton, so a later rebuild keeps the
		// button hidden.
		_enableShowInfoButton = false;
		_objectSkin = transform.FindChild("skin").gameObject;
		if (_objectSkin.transform.FindChild("info") != null)
		{
			_buttonInfo = _objectSkin.transform.FindChild("info").gameObject;
			if (_buttonInfo)
				_buttonInfo.SetActive(false);
		}
	}
	/// <summary>
	/// Synchronous build that fills the same texts and references as __createCard but loads neither
	/// animal nor background, leaves rotation, cover and stored button flags alone, and subscribes
	/// no click handlers. Unlike __createCard it looks for FX under the "icon" child and adds the
	/// power suffix for only two black types.
	/// </summary>
	public override void SetProperties(ANIMAL_CardProperties properties)
    {
        _properties = properties;

        _objectSkin = transform.FindChild("skin").gameObject;
        _objectAnimal = _objectSkin.transform.FindChild("animal").gameObject;
		if (_objectSkin.transform.FindChild("power"))
		{
			_objectPowerValue = _objectSkin.transform.FindChild("power").FindChild("Value").GetComponent<tk2dTextMesh>();
			_objectPowerLabel = _objectSkin.transform.FindChild("power").FindChild("Pot").GetComponent<tk2dTextMesh>();
		}
		_buttonInfo = _objectSkin.transform.FindChild("info").gameObject;
		if (_buttonInfo)
			_buttonInfo.SetActive(false);
		////////////////////
		// INFO BUSTINA
		for( int i = 0; i < _objectSkin.transform.childCount; i++)
		{
			if( _objectSkin.transform.GetChild( i ).name == "InfoBustina" )
			{ 
				_infoBustine = _objectSkin.transform.GetChild( i ).gameObject;
				if( _infoBustine != null )
				{
					_infoBustineTextCount =  _infoBustine.transform.FindChild("Count").gameObject;
					// Attack and Defence are reused here: Attack is shown as the count, and
					// Defence is a text id passed to Util_Texts.getText.
					_infoBustineTextCount.GetComponent<tk2dTextMesh>().text = properties.Attack.ToString();

					_infoBustineTextDesc = _infoBustine.transform.FindChild("Desc").gameObject;
					_infoBustineTextDesc.GetComponent<tk2dTextMesh>().text = Util_Texts.getText( properties.Defence );
					break;
				}
			}
		}
		// FINE 
		_buttonDestroy = _objectSkin.transform.FindChild("destroy").gameObject;
		if (_buttonDestroy)
			_buttonDestroy.SetActive(false);

		////////////////////
		// INFO BUSTINA
		_powerSkin = _objectSkin.transform.FindChild("icon").gameObject;
		if( _powerSkin.transform.FindChild("FX1") != null )
			_fx1 = _powerSkin.transform.FindChild("FX1").gameObject;// animation power
		if( _powerSkin.transform.FindChild("FX2") != null )
			_fx2 = _powerSkin.transform.FindChild("FX2").gameObject; // rotazione animale
		//-------------------------------
		// Title
		_title = _objectSkin.transform.FindChild("title").GetComponent<tk2dTextMesh>();
		// _name must hold an integer text id; int.Parse throws for a non-numeric or null name.
		_title.text = Util_Texts.getText( int.Parse( properties._name ) );
		if (properties._type == ANIMAL_CardProperties.AAcard_Type.kBlack_Forza ||
             properties._type == ANIMAL_CardProperties.AAcard_Type.kBlack_Veleno)
        {
            // Power 3 gives "(+3)", -2 gives "(-2)" and 0 gives "(0)", since only values above
            // zero get a plus sign.
            if (properties.Power > 0)
                _title.text += "(+" + properties.Power.ToString() + ")";
            else
                _title.text += "(" + properties.Power.ToString() + ")";
        }
		//-------------------------------
		// Usata il
		_utilizzata = _objectSkin.transform.FindChild("utilizzata").GetComponent<tk2dTextMesh>();
		if( _utilizzata != null )
			_utilizzata.text = Util_Texts.getText( int.Parse( _properties._name ) );
		//-------------------------------
		// Utilizzi
		_counter = _objectSkin.transform.FindChild("counter").GetComponent<tk2dTextMesh>();
		if( _counter != null )
			_counter.text = (_properties._total_usage - _properties._counter_usage).ToString() + "/" + _properties._total_usage.ToString();
		////////////////////

        _objectBackground = _objectSkin.transform.FindChild("background").gameObject;

        _objectCover = _objectSkin.transform.FindChild("cover").gameObject;
        _objectShadow = _objectSkin.transform.FindChild("shadow").GetComponent<tk2dSprite>();
        _objectShadow.color = new Color(0.0f, 0.0f, 0.0f, 0.5f);
        _locatorShadownZoomOut = _objectSkin.transform.FindChild("ShadowLocatorZoomOut").gameObject;
        _locatorShadownZoomIn = _objectSkin.transform.FindChild("ShadowLocatorZoomIn").gameObject;
        // The shadow starts at the zoomed-in locator position.
        _objectShadow.transform.localPosition = _locatorShadownZoomIn.transform.localPosition;

        _properties = properties;

        // The current values start as copies of the property values.
        _currentAttack = _properties.Attack;
        _currentDefence = _properties.Defence;

        SetPriority(1);// zona carte inpot a priori
        // The original scale is captured after the properties are applied, from the transform as
        // it is at that moment.
        _originalScale = transform.localScale;
    }

	//+++ 26.06.2017 -> In caso di sola visualizzazione
	public void HideCounter()
    {
		// The used text is hidden only together with the counter, so a card without a counter
		// keeps its used text.
		if (_counter)
		{
			_counter.gameObject.SetActive(false);
			_utilizzata.gameObject.SetActive(false);
		}
    }
	//---
	//+++
	void __createCard( ANIMAL_CardProperties properties, bool loadAnimal = true)
    {
        // Builds the card from child objects of _objectSkin, which the caller must already have
        // found. After filling the texts it starts the animal and background coroutines, sets
        // rotation and cover from _turned, applies layering, reapplies the stored button and cover
        // flags and subscribes the click handlers. The loadAnimal flag is not read.
        _objectCover = _objectSkin.transform.FindChild("cover").gameObject;
		////////////////////
		_counter = _objectSkin.transform.FindChild("counter").GetComponent<tk2dTextMesh>();
		if( _counter != null )
			_counter.text = (properties._total_usage - properties._counter_usage).ToString() + "/" + properties._total_usage.ToString();
        _objectAnimal = _objectSkin.transform.FindChild("animal").gameObject;
		
		if( _objectSkin.transform.FindChild("power") != null )
		{
			_objectPowerValue = _objectSkin.transform.FindChild("power").FindChild("Value").GetComponent<tk2dTextMesh>();
			_objectPowerLabel = _objectSkin.transform.FindChild("power").FindChild("Pot").GetComponent<tk2dTextMesh>();
		}
		if (_objectSkin.transform.FindChild("info"))
		{
			_buttonInfo = _objectSkin.transform.FindChild("info").gameObject;
			if (_buttonInfo)
				_buttonInfo.SetActive(false);
		}
		////////////////////
		// ITEM BUSTINA
		for( int i = 0; i < _objectSkin.transform.childCount; i++)
		{
			if( _objectSkin.transform.GetChild( i ).name == "InfoBustina" )
			{ 
				_infoBustine = _objectSkin.transform.GetChild( i ).gameObject;
				if( _infoBustine != null )
				{
					_infoBustineTextCount =  _infoBustine.transform.FindChild("Count").gameObject;
					_infoBustineTextCount.GetComponent<tk2dTextMesh>().text = properties.Attack.ToString();

					_infoBustineTextDesc = _infoBustine.transform.FindChild("Desc").gameObject;
					_infoBustineTextDesc.GetComponent<tk2dTextMesh>().text = Util_Texts.getText( properties.Defence );
					break;
				}
			}
		}
		// FINE 
		if (_objectSkin.transform.FindChild("destroy"))
		{
			_buttonDestroy = _objectSkin.transform.FindChild("destroy").gameObject;
			if (_buttonDestroy)
				_buttonDestroy.SetActive(false);
		}

		////////////////////
		// INFO BUSTINA
		_powerSkin = _objectSkin.transform.FindChild("animal").gameObject;
		if( _powerSkin.transform.FindChild("FX1") != null )
			_fx1 = _powerSkin.transform.FindChild("FX1").gameObject;// animation power
		if( _powerSkin.transform.FindChild("FX2") != null )
			_fx2 = _powerSkin.transform.FindChild("FX2").gameObject; // rotazione animale
		//-------------------------------
		// Title
		_title = _objectSkin.transform.FindChild("title").GetComponent<tk2dTextMesh>();
		// A null name gives an empty title instead of a parse error; a non-numeric name still
		// throws.
		if( properties._name != null )  
			_title.text = Util_Texts.getText( int.Parse( properties._name ) );
		else
			_title.text = "";
		// Four black types get the signed power suffix here, with the same sign rule as in
		// SetProperties.
		if (properties._type == ANIMAL_CardProperties.AAcard_Type.kBlack_Forza ||
             properties._type == ANIMAL_CardProperties.AAcard_Type.kBlack_Veleno ||
             properties._type == ANIMAL_CardProperties.AAcard_Type.kBlack_Zombie ||
             properties._type == ANIMAL_CardProperties.AAcard_Type.kBlack_Duplice)
        {
            if (properties.Power > 0)
                _title.text += "(+" + properties.Power.ToString() + ")";
            else
                _title.text += "(" + properties.Power.ToString() + ")";
        }
        //-------------------------------

        _objectBackground = _objectSkin.transform.FindChild("background").gameObject;

        _objectShadow = _objectSkin.transform.FindChild("shadow").GetComponent<tk2dSprite>();
        _objectShadow.color = new Color(0.0f, 0.0f, 0.0f, 0.5f);
        _locatorShadownZoomOut = _objectSkin.transform.FindChild("ShadowLocatorZoomOut").gameObject;
        _locatorShadownZoomIn = _objectSkin.transform.FindChild("ShadowLocatorZoomIn").gameObject;
        _objectShadow.transform.localPosition = _locatorShadownZoomIn.transform.localPosition;


		////////////////////
		// INFO BUSTINA
		_properties = properties;
		////////////////////
		// Usata il
		_utilizzata = _objectSkin.transform.FindChild("utilizzata").GetComponent<tk2dTextMesh>();
		if( _utilizzata != null && _properties._name != null )
			_utilizzata.text = Util_Texts.getText( int.Parse( _properties._name ) );
		////////////////////

        SetAnimal(_properties);//SC

		////////////////////
		// INFO BUSTINA
		SetBackground(_properties);//SC - INFO BUSTINA
		_currentAttack = _properties.Attack;
        _currentDefence = _properties.Defence;
		////////////////////

        if (_turned)
        {
            _rotate = 180.0f;
            transform.localRotation = Quaternion.AngleAxis(_rotate, new Vector3(0f, 1f, 0f));
            _objectCover.GetComponent<Renderer>().enabled = true;
        }
        else
        {
            _rotate = 0.0f;
            transform.localRotation = Quaternion.AngleAxis(_rotate, new Vector3(0f, 1f, 0f));
            _objectCover.GetComponent<Renderer>().enabled = false;
        }

        SetPriority(1);// zona carte inpot a priori
        _originalScale = transform.localScale;

        // The show and hide methods can run before the build, so their last setting is reapplied
        // to the freshly found buttons.
        if (_enableShowInfoButton)
            ShowInfoButton();
        else
            HideInfoButton();

        if (_enableDestroyButton)
            ShowDestroyButton();
        else
            HideDestroyButton();

		// A turned card keeps the cover enabled by the rotation branch even when _coverShowed is
		// false, because HideCover runs only for an unturned card.
		if (_coverShowed)
			ShowCover();
		else if (!_turned)
			HideCover();
        // Clicks are routed to CallDestroyCard and CallInfoCard, which raise the static events.
        _buttonDestroy.GetComponent<tk2dUIItem>().OnClick += CallDestroyCard;
        if (_buttonInfo!=null)
            _buttonInfo.GetComponent<tk2dUIItem>().OnClick += CallInfoCard;
    }
    IEnumerator __createAsync(ANIMAL_CardProperties properties, bool loadAnimal = true)
    {
        // Child 0 is the loading indicator. The coroutine waits a frame at a time until the skin's
        // loader reports IsLoaded before building, then waits for both coroutines to assign their
        // sprites, and finally hides child 0 only if it is named "CardLoading".
        GameObject loading = transform.GetChild(0).gameObject;
        loading.SetActive(true);
        _objectSkin = transform.FindChild("skin").gameObject;
        var asyc = _objectSkin.GetComponent<ANIMAL_CardBustinaLoadAsync>();

        while (!asyc.IsLoaded)
        {
            yield return new WaitForEndOfFrame();
        }
        __createCard(properties, loadAnimal);

		while (_objectBackground.GetComponent<SpriteRenderer>().sprite == null)
        {
            yield return new WaitForEndOfFrame();
        }

        while (_objectAnimal.GetComponent<SpriteRenderer>().sprite == null)
        {
            yield return new WaitForEndOfFrame();
        }

        if (transform.GetChild(0).name == "CardLoading")
        {
            transform.GetChild(0).gameObject.SetActive(false);
        }
    }
    public override void Create(ANIMAL_CardProperties properties, bool loadAnimal = true)
    {
        // Load is called before the coroutine starts, so the loader is already working when the
        // coroutine begins polling IsLoaded.
        _properties = properties;
        transform.GetChild(0).gameObject.SetActive(true);
        _objectSkin = transform.FindChild("skin").gameObject;
        var asyc = _objectSkin.GetComponent<ANIMAL_CardBustinaLoadAsync>();
        if (asyc != null)
        {
            asyc.Load();
            StartCoroutine(__createAsync(properties, loadAnimal));
        }
        else
        {
            __createCard(properties, loadAnimal);
        }
    }
    //---
	
    //+++
    public override bool IsAction { get { return _inAction; } }

    /// <summary>
    /// The flag is recorded even when the cover object is not yet found, so a later __createCard
    /// applies it; the renderers are switched only when the cover exists, hiding the FX and animal
    /// beneath it.
    /// </summary>
    public override void ShowCover()
    {
		_coverShowed = true;

		if (_objectCover != null)
        {
            _objectCover.GetComponent<Renderer>().enabled = true;
			if (_fx1 != null)
			_fx1.GetComponent<Renderer>().enabled = false;
			if (_fx2 != null)
			_fx2.GetComponent<Renderer>().enabled = false;
			if (_objectAnimal != null)
			_objectAnimal.GetComponent<Renderer>().enabled = false;
        }
    }

    /// <summary>
    /// Mirror of ShowCover: the flag is recorded, and the FX and animal renderers are enabled again
    /// once the cover exists.
    /// </summary>
    public override void HideCover()
    {
		_coverShowed = false;

		if (_objectCover != null)
        {
            _objectCover.GetComponent<Renderer>().enabled = false;
			if (_fx1 != null)
			_fx1.GetComponent<Renderer>().enabled = true;
			if (_fx2 != null)
			_fx2.GetComponent<Renderer>().enabled = true;
			if (_objectAnimal != null)
			_objectAnimal.GetComponent<Renderer>().enabled = true;
        }
    }

    /// <summary>
    /// Both turn methods only defer to the base class; the FX handling for turns lives in the two
    /// hooks below.
    /// </summary>
    public override void TurnToCover(Quaternion toMult)
    {
		base.TurnToCover( toMult );
    }

    public override void TurnToAnimal(Quaternion toMult)
    {
		base.TurnToAnimal( toMult );
    }
    //---

	//+++
	protected override void OnShowElementsAfterTurn()
    {
		// Only the FX renderers are toggled here; the animal and cover are left untouched.
		if (_fx1 != null)
			_fx1.GetComponent<Renderer>().enabled = true;
        if (_fx2 != null)
            _fx2.GetComponent<Renderer>().enabled = true;
    }

	protected override void OnHideElementsAfterTurn()
    {
		if (_fx1 != null)
			_fx1.GetComponent<Renderer>().enabled = false;
		if (_fx2 != null)
			_fx2.GetComponent<Renderer>().enabled = false;
    }
	//---

	//+++
	public delegate void DelegateEffectDone( GameObject card, int power );
    /// <summary>
    /// Raised once per effect, as the popup's travel phase passes t = 1, with the card given to
    /// StartCardEffectToGameCard and the current Power.
    /// </summary>
    public event DelegateEffectDone OnEffectDone;
    /// <summary>
    /// Animates a copy of the power value text from this card to destination in two phases. First
    /// the copy travels while growing from 0.2 to 0.35 scale, and OnEffectDone fires as t passes 1.
    /// Then, twice as fast, it grows to 1.3 times this card's x and y scale while fading from
    /// opaque black to transparent white; _inAction is cleared as that phase ends and the copy is
    /// destroyed.
    /// </summary>
    IEnumerator __startCardEffectToGameCard(Vector3 destination)
    {
        Vector3 start = transform.position;
        Vector3 end = destination;
		float t = 0.0f;

		tk2dTextMesh popup = GameObject.Instantiate< tk2dTextMesh >( _objectPowerValue );
		popup.GetComponent<Renderer>().enabled = true;

		popup.transform.localScale = new Vector3( 0.35f, 0.35f, 0.35f );
		
		// Positive power shows white with a plus sign; zero or negative shows red, so -2 reads
		// "-2" and 0 reads "0".
		if( Power > 0 )
		{
			popup.color = Color.white;
			popup.text = "+" + Power.ToString();
		}
		else
		{
			popup.color = Color.red;
			popup.text = Power.ToString();
		}

		// Overrides the 0.35 scale set above; the loop sets the scale again on its first frame.
		popup.transform.localScale = transform.localScale;
		Util_AudioManager.Play( "CartaSpeciale", 0.0f );
		// Raises this card and all its parts far above cards left at the build-time priority of 1
		// while the effect plays.
		SetPriority( 200 );

		while( t < 1.0f )
		{
            // With _fxSpeed 2 at 60 frames per second, t grows by about 0.033 per frame, so the
            // travel takes about 30 frames.
            t += Time.deltaTime * _fxSpeed;

            if (t > 1.0f)
            {
                t = 1.0f;

                if (OnEffectDone != null) OnEffectDone( _cardToEffect, Power );
            }

			Vector3 p = Vector3.Lerp( start, end, t );
			popup.transform.position = p;

			float s = Mathf.Lerp( 0.2f, 0.35f, t );
			popup.transform.localScale = new Vector3( s, s, s );

			yield return new WaitForEndOfFrame();
		}
		
		t = 0.0f;
		// This is the card's scale, not the popup's, so the fade phase starts from the card's
		// size.
		Vector3 currentScale = transform.localScale;

		while( t < 1.0f )
		{
            t += Time.deltaTime * 2.0f * _fxSpeed;

            if (t > 1.0f)
            {
                t = 1.0f;
                _inAction = false;
            }

			Vector3 scale = Vector3.Lerp( currentScale, 
			                             new Vector3( 1.3f * currentScale.x, 1.3f * currentScale.y, currentScale.z ), t );

			Color c = Color.Lerp( new Color( 0.0f, 0.0f, 0.0f, 1.0f ), new Color( 1.0f, 1.0f, 1.0f, 0.0f ), t );

			popup.transform.localScale = scale;
			popup.color = c;
			
			yield return new WaitForEndOfFrame();
		}
		
        Destroy(popup.gameObject);
    }
    /// <summary>
    /// The coroutine clears _inAction only in its fade phase, which starts frames later, so setting
    /// it after StartCoroutine still leaves it true until that phase ends.
    /// </summary>
    public void StartCardEffectToGameCard(GameObject card, Vector3 destination)
    {
        _cardToEffect = card;

        StartCoroutine(__startCardEffectToGameCard(destination));
        _inAction = true;
    }
	//---

	//+++
	IEnumerator __hide()
	{
		// Collected once at the start, so parts activated or added during the fade are not faded.
		tk2dSprite[] sprites = gameObject.GetComponentsInChildren< tk2dSprite >();
		tk2dTextMesh[] texts = gameObject.GetComponentsInChildren< tk2dTextMesh >();

		float a = 1.0f;
		bool go = true;
		_inAction = true;
		// Only the x scale is read, so a card with unequal axes becomes uniformly scaled from the
		// first frame.
		float scale = gameObject.transform.localScale.x;

		while( go == true )
		{
			yield return new WaitForEndOfFrame();
			// Alpha falls by one per second, so the fade takes about one second; the scale grows
			// by only 0.01 per second.
			a -= Time.deltaTime;
			
			if( a < 0.0f )
			{
				a = 0.0f;
				// After alpha reaches 0 the coroutine waits 0.1 s and clears _inAction, then
				// applies the zero alpha once more before the loop ends; the object stays active
				// where it is.
				yield return new WaitForSeconds( 0.1f );
				go = false;
				_inAction = false;
			}

			foreach( tk2dSprite s in sprites )
			{
				Color c = s.color;
				c.a = a;
				s.color = c;
			}

			foreach( tk2dTextMesh t in texts )
			{
				Color c = t.color;
				c.a = a;
				t.color = c;
			}

			scale += Time.deltaTime * 0.01f;
			gameObject.transform.localScale = new Vector3( scale, scale, scale );
		}
	}

	/// <summary>
	/// IsAction reports true from this call until the fade has finished.
	/// </summary>
	public void Hide()
	{
		StartCoroutine( __hide() );
	}
	//---

    //+++ SC
    public delegate void DelegateDestroySpecialCard(ANIMAL_CardProperties data);
    /// <summary>
    /// Static like OnInfoSpecialCard, but it passes the whole properties object, so listeners can
    /// tell which card's destroy button was clicked.
    /// </summary>
    public static event DelegateDestroySpecialCard OnDestroySpecialCard;
    /// <summary>
    /// Subscribed to the buttons in __createCard; each handler does nothing when no listener is
    /// attached.
    /// </summary>
    private void CallInfoCard()
    {
        if (OnInfoSpecialCard != null) OnInfoSpecialCard((_properties as ANIMAL_CardProperties).Type);
    }

    private void CallDestroyCard()
    {
        if (OnDestroySpecialCard != null) OnDestroySpecialCard((_properties as ANIMAL_CardProperties));
    }


	// NOTA: anche le carte hanno bisogno dell'update, per forzare la conversione delle dimensioni
	// da file originali, alle dimensioni nuove!
	public override void OnUpdate()
	{
		if( _objectAnimal != null )
		{
			// Any scale applied to the animal child by other code lasts at most until the next
			// OnUpdate.
			_objectAnimal.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
		}
	}
}

/*
 * Drives a special "black" card in the game: it finds its parts under the "skin" child, fills in
 * the title, power suffix and usage counter from ANIMAL_CardProperties, and stacks every part by
 * sorting order relative to one base priority. Create builds the card at once through
 * __createCard, or, when the skin carries ANIMAL_CardBlackLoadAsync, starts that load and waits in
 * a coroutine, showing the first child meanwhile. The card can also send a power popup to a target
 * position, raising OnEffectDone on arrival, or fade itself out; both mark _inAction while
 * running, which IsAction reports. The info and destroy buttons raise static events carrying the
 * card's type or properties.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ANIMAL_CardBlackEntity : ANIMAL_CardEntity
{
    /// <summary>
    /// Children "FX1" and "FX2" of the icon object, looked up during setup; either may stay null,
    /// so every use checks them first. _fx1 is drawn as a tk2dSprite and _fx2 through a
    /// SpriteRenderer.
    /// </summary>
    private GameObject _fx1;
    private GameObject _fx2;
    private tk2dTextMesh _title;
    private tk2dTextMesh _utilizzata;
    private tk2dTextMesh _counter;

    /// <summary>
    /// Target card given to StartCardEffectToGameCard; it is only handed back through OnEffectDone
    /// when the popup arrives.
    /// </summary>
    private GameObject _cardToEffect;
    private GameObject _buttonInfo;

    /// <summary>
    /// Raised once per effect, in the frame the popup reaches its destination, with the target card
    /// and this card's Power.
    /// </summary>
    public delegate void DelegateEffectDone(GameObject card, int power);
    public event DelegateEffectDone OnEffectDone;

    /// <summary>
    /// Multiplier on progress per second: at 2 the travel phase of the effect lasts about 0.5 s and
    /// the fade phase, which runs at double rate, about 0.25 s.
    /// </summary>
    public float _fxSpeed = 2f;

    public delegate void DelegateInfoSpecialCard(ANIMAL_CardProperties.AAcard_Type type);
    /// <summary>
    /// Static, so one subscriber hears info and destroy clicks from every black card at once.
    /// </summary>
    public static event DelegateInfoSpecialCard OnInfoSpecialCard;

    public delegate void DelegateDestroySpecialCard(ANIMAL_CardProperties data);
    public static event DelegateDestroySpecialCard OnDestroySpecialCard;

    public tk2dSprite Skin
    {
        get
        {
            return _objectSkin.GetComponent<tk2dSprite>();
        }
    }

    /// <summary>
    /// Layers relative to the base: shadow -1, skin 0, background +1, title, fx1 and both buttons
    /// +2, fx2 +3, power label +5, power value, icon, utilizzata and counter +6, cover +7, so the
    /// cover draws over everything. With priority 1 the shadow gets 0 and the cover 8.
    /// </summary>
    public override void SetPriority(int priority)
    {

        this._priority = priority;

		// Cambio il settaggio delle priorita'.					
		
		
		if (_objectSkin)
			_objectSkin.GetComponent<tk2dSprite>().SortingOrder = priority;
	
		// L'ombra h+ un piano sotto						
		if (_objectShadow)	
			_objectShadow.SortingOrder = (priority - 1);

		// The background is a plain Unity SpriteRenderer, unlike the tk2d parts, so it is set
		// through sortingOrder.
		if (_objectBackground != null)
        {
            var renderer = _objectBackground.GetComponent<SpriteRenderer>();
            if (renderer != null)
            {
                renderer.sortingOrder = priority + 1;
            }
            
        }


        if (_title)
			_title.GetComponent<tk2dTextMesh>().SortingOrder = priority + 2;
	
		// Il fx1 ha un piano sotto al titolo e uno sprite
		if (_fx1)
			_fx1.GetComponent<tk2dSprite>().SortingOrder = priority + 2;

		// Il fx1 ha un piano sotto al fx2
		if (_fx2)
			_fx2.GetComponent<SpriteRenderer>().sortingOrder = priority + 3;

		
		if (_objectPowerLabel)
			_objectPowerLabel.GetComponent<tk2dTextMesh>().SortingOrder = priority + 5;
		if (_objectPowerValue)
			_objectPowerValue.GetComponent<tk2dTextMesh>().SortingOrder = priority + 6;
		if (_objectAnimal)
			_objectAnimal.GetComponent<tk2dSprite>().SortingOrder = priority + 6;

		if (_utilizzata)
			_utilizzata.GetComponent<tk2dTextMesh>().SortingOrder = priority + 6;
		if (_counter)
			_counter.GetComponent<tk2dTextMesh>().SortingOrder = priority + 6;
		
		if (_objectCover)
			_objectCover.GetComponent<tk2dSprite>().SortingOrder = priority + 7;
        // Buttons draw through the MeshRenderer of their first child, not their own component.
        if (_buttonInfo)
            _buttonInfo.transform.GetChild(0).GetComponent<MeshRenderer>().sortingOrder = priority + 2;
        if (_buttonDestroy)
            _buttonDestroy.transform.GetChild(0).GetComponent<MeshRenderer>().sortingOrder = priority + 2;
    }

    /// <summary>
    /// Picks the icon sprite by card type; a type not listed in the switch leaves the current
    /// sprite in place.
    /// </summary>
    public override void SetAnimal(ANIMAL_CardProperties properties, bool animated = false)
    {

        if (properties == null)
            return;

        try
        {
            // Falls back to the skin's "icon" child when SetProperties or __createCard has not
            // stored it yet.
            if (_objectAnimal == null)
            {
                _objectAnimal = _objectSkin.transform.FindChild("icon").gameObject;
            }


            if (!_objectAnimal)
                return;

            tk2dSprite s = _objectAnimal.GetComponent<tk2dSprite>();

            switch (properties._type)
            {
                case ANIMAL_CardProperties.AAcard_Type.kBlack_Caos:
                    s.SetSprite("cardblack_caos");
                    break;
                case ANIMAL_CardProperties.AAcard_Type.kBlack_Double:
                    s.SetSprite("cardblack_double");
                    break;
                case ANIMAL_CardProperties.AAcard_Type.kBlack_Duplice:
                    s.SetSprite("cardblack_duplice");
                    break;
                case ANIMAL_CardProperties.AAcard_Type.kBlack_Forza:
                    s.SetSprite("cardblack_forza");
                    break;
                case ANIMAL_CardProperties.AAcard_Type.kBlack_Involuzione:
                    s.SetSprite("cardblack_involuzione");
                    break;
                case ANIMAL_CardProperties.AAcard_Type.kBlack_Veleno:
                    s.SetSprite("cardblack_veleno");
                    break;
                case ANIMAL_CardProperties.AAcard_Type.kBlack_Zombie:
                    s.SetSprite("cardblack_zombie");
                    break;
            }
		}
		catch (MissingReferenceException e)
        {
            Debug.LogWarning(e.Message);
        }
	}

	/// <summary>
	/// Takes the first sprite in _backgrounds whose name equals _fileBackground exactly; with no
	/// match the background keeps its sprite and an error is logged.
	/// </summary>
	public override void SetBackground (ANIMAL_CardProperties properties)
	{
		foreach (Sprite sprite in _backgrounds) 
		{
			string name = sprite.name;
			if (name == properties._fileBackground) 
			{
                    _objectBackground.GetComponent<SpriteRenderer>().sprite = sprite;
				return;
			}
		}
		DebugConsole.LogError("+ Error create sprite " + properties._fileBackground);
	}

    /// <summary>
    /// Stores the choice in _enableShowInfoButton so a later __createCard shows the button again,
    /// and looks up "skin" itself so it works before Create has run.
    /// </summary>
    public void ShowInfoButton()
    {
        _enableShowInfoButton = true;

        _objectSkin = transform.FindChild("skin").gameObject;

        if (_objectSkin.transform.FindChild("info") != null)
        {
            _buttonInfo = _objectSkin.transform.FindChild("info").gameObject;

            if (_buttonInfo)
            {
                _buttonInfo.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Mirror of ShowInfoButton: clears the flag and deactivates the button if the "info" child
    /// exists.
    /// </summary>
    public void HideInfoButton()
    {
        _enableShowInfoButton = false;

        _objectSkin = transform.FindChild("skin").gameObject;

        if (_objectSkin.transform.FindChild("info") != null)
        {
            _buttonInfo = _objectSkin.transform.FindChild("info").gameObject;

            if (_buttonInfo)
            {
                _buttonInfo.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Synchronous setup that, unlike __createCard, does not set the icon sprite or background and
    /// leaves rotation and cover untouched; it hides both buttons and ends by layering at priority
    /// 1 and saving the scale.
    /// </summary>
    public override void SetProperties (ANIMAL_CardProperties properties)
	{
		_properties = properties;

		_objectSkin = transform.FindChild("skin").gameObject;

        _objectAnimal = _objectSkin.transform.FindChild("icon").gameObject;
        if (_objectSkin.transform.FindChild("power"))
        {
            _objectPowerValue = _objectSkin.transform.FindChild("power").FindChild("Value").GetComponent<tk2dTextMesh>();
            _objectPowerLabel = _objectSkin.transform.FindChild("power").FindChild("Pot").GetComponent<tk2dTextMesh>();
        }
            

        _buttonInfo = _objectSkin.transform.FindChild("info").gameObject;
        if (_buttonInfo)
        {
            _buttonInfo.SetActive(false);
        }

        _buttonDestroy = _objectSkin.transform.FindChild("destroy").gameObject;
        if (_buttonDestroy)
        {
            _buttonDestroy.SetActive(false);
        }
            

        _powerSkin = _objectSkin.transform.FindChild("icon").gameObject;
		if (_powerSkin.transform.FindChild("FX1") != null)
			_fx1 = _powerSkin.transform.FindChild("FX1").gameObject;
		if (_powerSkin.transform.FindChild("FX2") != null)
			_fx2 = _powerSkin.transform.FindChild("FX2").gameObject;
		
		_title = _objectSkin.transform.FindChild("title").GetComponent<tk2dTextMesh>();
		// _name holds a numeric text id, so int.Parse needs digits here.
		_title.text = Util_Texts.getText (int.Parse (properties._name));

		// Only Forza and Veleno get a power suffix in this path; __createCard also adds it for
		// Zombie and Duplice.
		if (properties._type == ANIMAL_CardProperties.AAcard_Type.kBlack_Forza || properties._type == ANIMAL_CardProperties.AAcard_Type.kBlack_Veleno) {
			// Power 3 gives "(+3)", -2 gives "(-2)" and 0 gives "(0)", since only positive values
			// get the plus sign.
			if (properties.Power > 0)
            {
                _title.text += "(+"+properties.Power.ToString() + ")";
			}
            else
            {
                _title.text += "(" + properties.Power.ToString() + ")";
            }
        }

        // utilizzata
        _utilizzata = _objectSkin.transform.FindChild("utilizzata").GetComponent<tk2dTextMesh>();
        if (_utilizzata != null)
            _utilizzata.text = Util_Texts.getText(int.Parse(_properties._name));

        _counter = _objectSkin.transform.FindChild("counter").GetComponent<tk2dTextMesh>();
        if (_counter != null)
            _counter.text = (properties._total_usage - properties._counter_usage) + "/" + properties._total_usage;

        // recupero oggetti 
        _objectBackground = _objectSkin.transform.FindChild("background").gameObject;
	    _objectCover = _objectSkin.transform.FindChild("cover").gameObject;
        _objectShadow = _objectSkin.transform.FindChild("shadow").GetComponent<tk2dSprite>();
		_objectShadow.color = new Color (0, 0, 0, 0.5f);

        _locatorShadownZoomOut = _objectSkin.transform.FindChild("ShadowLocatorZoomOut").gameObject;
        _locatorShadownZoomIn = _objectSkin.transform.FindChild("ShadowLocatorZoomIn").gameObject;
        // The shadow starts at the zoom-in locator; the zoom-out locator is only stored here.
        _objectShadow.transform.localPosition = _locatorShadownZoomIn.transform.localPosition;
		
		_properties = properties;
		
		_currentAttack = _properties.Attack;
		_currentDefence = _properties.Defence;


		SetPriority (1);

		// Scale saved only after setup, so it reflects the card as placed.
		_originalScale = transform.localScale;

	}

    /// <summary>
    /// Hides utilizzata together with the counter, but only when the counter was found.
    /// </summary>
    public void HideCounter() {

        if (_counter)
        {
            _counter.gameObject.SetActive( false );
            _utilizzata.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Main build step, run either directly by Create or after the async load. It finds every part,
    /// writes title, counter and utilizzata, sets icon and background, then reapplies the flags
    /// _turned, _coverShowed, _enableShowInfoButton and _enableDestroyButton, so state set before
    /// loading finished survives the rebuild.
    /// </summary>
    private void __createCard(ANIMAL_CardProperties properties, bool loadAnimal = true)
    {
        _objectCover = _objectSkin.transform.FindChild("cover").gameObject;

        _counter = _objectSkin.transform.FindChild("counter").GetComponent<tk2dTextMesh>();
        if (_counter != null)
            _counter.text = (properties._total_usage - properties._counter_usage) + "/" + properties._total_usage;

        // recupero oggetti 
        _objectAnimal = _objectSkin.transform.FindChild("icon").gameObject;
        if (_objectSkin.transform.FindChild("power") != null)
        {
            _objectPowerValue = _objectSkin.transform.FindChild("power").FindChild("Value").GetComponent<tk2dTextMesh>();
            _objectPowerLabel = _objectSkin.transform.FindChild("power").FindChild("Pot").GetComponent<tk2dTextMesh>();
        }

        if (_objectSkin.transform.FindChild("info"))
        {
            _buttonInfo = _objectSkin.transform.FindChild("info").gameObject;

            if (_buttonInfo)
            {
                _buttonInfo.SetActive(false);
            }
        }

        if (_objectSkin.transform.FindChild("destroy"))
        {
            _buttonDestroy = _objectSkin.transform.FindChild("destroy").gameObject;

            if (_buttonDestroy)
            {
                _buttonDestroy.SetActive(false);
            }
        }

        _powerSkin = _objectSkin.transform.FindChild("icon").gameObject;
        if (_powerSkin.transform.FindChild("FX1") != null)
            _fx1 = _powerSkin.transform.FindChild("FX1").gameObject;
        if (_powerSkin.transform.FindChild("FX2") != null)
            _fx2 = _powerSkin.transform.FindChild("FX2").gameObject;

        _title = _objectSkin.transform.FindChild("title").GetComponent<tk2dTextMesh>();
        // A null _name gives an empty title instead of reaching int.Parse.
        if (properties._name != null)
        {
            _title.text = Util_Texts.getText(int.Parse(properties._name));
        }
        else
        {
            _title.text = string.Empty;
        }


        if (properties._type == ANIMAL_CardProperties.AAcard_Type.kBlack_Forza ||
            properties._type == ANIMAL_CardProperties.AAcard_Type.kBlack_Veleno ||
            properties._type == ANIMAL_CardProperties.AAcard_Type.kBlack_Zombie ||
            properties._type == ANIMAL_CardProperties.AAcard_Type.kBlack_Duplice)
        {
            if (properties.Power > 0)
            {
                _title.text += "(+" + properties.Power.ToString() + ")";
            }
            else
            {
                _title.text += "(" + properties.Power.ToString() + ")";
            }
        }

        _objectBackground = _objectSkin.transform.FindChild("background").gameObject;
        _objectShadow = _objectSkin.transform.FindChild("shadow").GetComponent<tk2dSprite>();
        _objectShadow.color = new Color(0, 0, 0, 0.5f);

        _locatorShadownZoomOut = _objectSkin.transform.FindChild("ShadowLocatorZoomOut").gameObject;
        _locatorShadownZoomIn = _objectSkin.transform.FindChild("ShadowLocatorZoomIn").gameObject;
        _objectShadow.transform.localPosition = _locatorShadownZoomIn.transform.localPosition;

        _properties = properties;

        _utilizzata = _objectSkin.transform.FindChild("utilizzata").GetComponent<tk2dTextMesh>();
        if (_utilizzata != null && _properties._name != null)
            _utilizzata.text = Util_Texts.getText(int.Parse(_properties._name));

        // Icon and background are set before the cover logic below, because ShowCover and
        // HideCover switch the icon's renderer.
        SetAnimal(_properties, false);
        SetBackground(_properties);

        _currentAttack = _properties.Attack;
        _currentDefence = _properties.Defence;

        // A turned card is rotated 180 degrees around Y with the cover drawn; otherwise rotation
        // is reset to 0 and the cover hidden.
        if (_turned)
        {
            _rotate = 180;
            transform.localRotation = Quaternion.AngleAxis(_rotate, new Vector3(0, 1, 0));
            _objectCover.GetComponent<Renderer>().enabled = true;
        }
        else
        {
            _rotate = 0;
            transform.localRotation = Quaternion.AngleAxis(_rotate, new Vector3(0, 1, 0));
            _objectCover.GetComponent<Renderer>().enabled = false;
        }


        SetPriority(1);

        _originalScale = transform.localScale;

        if (_enableShowInfoButton)
            ShowInfoButton();
        else
            HideInfoButton();

        if (_enableDestroyButton)
            ShowDestroyButton();
        else
            HideDestroyButton();

        // _coverShowed wins; a card neither covered nor turned gets HideCover, which re-enables fx
        // and icon; a turned card without the flag keeps the cover enabled above.
        if (_coverShowed)
        {
            ShowCover();
        }
        else if (!_turned)
        {
            HideCover();
        }

        // Button clicks go to CallDestroyCard and CallInfoCard, which forward them to the static
        // events.
        _buttonDestroy.GetComponent<tk2dUIItem>().OnClick += CallDestroyCard;
        _buttonInfo.GetComponent<tk2dUIItem>().OnClick += CallInfoCard;
    }

    /// <summary>
    /// Shows the first child as a loading indicator, polls IsLoaded once per frame end, then builds
    /// the card; the indicator is hidden afterwards only if that child is named "CardLoading".
    /// </summary>
    private IEnumerator __crateBlack(ANIMAL_CardProperties properties, bool loadAnimal = true)
    {
        GameObject loading = transform.GetChild(0).gameObject;
        loading.SetActive(true);

        // prendo l'oggetto
        _objectSkin = transform.FindChild("skin").gameObject;
        ANIMAL_CardBlackLoadAsync asyc = _objectSkin.GetComponent<ANIMAL_CardBlackLoadAsync>();

        while (!asyc.IsLoaded)
        {
            yield return new WaitForEndOfFrame();
        }

        __createCard(properties, loadAnimal);

        if (transform.GetChild(0).name == "CardLoading")
            transform.GetChild(0).gameObject.SetActive(false);
    }

	/// <summary>
	/// Shows the first child at once, stores the properties, and records the "New" child, matched
	/// by exact name, or null when there is none.
	/// </summary>
	public override void Create (ANIMAL_CardProperties properties, bool loadAnimal = true)
	{
        _properties = properties;

        transform.GetChild(0).gameObject.SetActive(true);

        // prendo l'oggetto
        _objectSkin = transform.FindChild("skin").gameObject;



        _objectNew = null;
        if (_objectSkin != null)
        {
            for(int i=0;i< _objectSkin.transform.childCount; i++)
            {
                var child = _objectSkin.transform.GetChild(i);
                if(child.name== "New")
                {
                    _objectNew = child.gameObject;
                    break;
                }
            }
            
        }
        

        // With the async loader present the build waits for it; without it the card is built in
        // this same call.
        ANIMAL_CardBlackLoadAsync asyc = _objectSkin.GetComponent<ANIMAL_CardBlackLoadAsync>();
        if(asyc!=null)
        {
            asyc.Load();
            StartCoroutine(__crateBlack(properties, loadAnimal));

        } else
        {
            __createCard(properties, loadAnimal);
        }
        
	}

    public override bool IsAction
    {
        get
        {
            return _inAction;
        }
    }

    /// <summary>
    /// The flag is set even before the cover object exists, so __createCard can apply it later; the
    /// fx and icon renderers are turned off only when the cover is found.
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
    /// Inverse of ShowCover: clears the flag and re-enables fx and icon, but only once the cover
    /// object is found.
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

    public override void TurnToCover(Quaternion toMult)
    {
        base.TurnToCover(toMult);
    }

    public override void TurnToAnimal(Quaternion toMult)
    {

        base.TurnToAnimal(toMult);
    }

    /// <summary>
    /// Hooks used around turning: only the fx renderers are toggled, the icon is left as it is.
    /// </summary>
    protected override void OnShowElementsAfterTurn()
    {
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

	/// <summary>
	/// Runs in two phases. First t grows by deltaTime times _fxSpeed while the popup moves from
	/// this card to the destination and grows from 0.2 to 0.35; OnEffectDone fires when t reaches
	/// 1. Then t restarts at double rate while the popup scales to 1.3 times in x and y and fades
	/// from opaque black to transparent white, clearing _inAction at the end before the popup is
	/// destroyed.
	/// </summary>
	private IEnumerator __startCardEffectToGameCard(Vector3 destination)
	{

		Vector3 start = transform.position;
		Vector3 end = destination;
		float t = 0;


        // istanzio la power
        tk2dTextMesh popup = UnityEngine.Object.Instantiate(_objectPowerValue);
        popup.GetComponent<Renderer>().enabled = true;
		popup.transform.localScale = new Vector3 (0.35f, 0.35f, 0.35f);

		// Positive power shows white with a plus sign; zero or negative shows red.
		if (Power > 0) {
			popup.color = Color.white;
			popup.text = "+" + Power.ToString ();
		} else {
			popup.color = Color.red;
			popup.text = Power.ToString ();
		}
		popup.transform.localScale = transform.localScale;


        // effetto di movimento
        Util_AudioManager.Play("CartaSpeciale", 0);

        // Lifts the card to priority 200 so the effect draws above other cards; the priority is
        // not lowered again here.
        SetPriority(200);
		while (t < 1) 
		{		
			t += Time.deltaTime * _fxSpeed;
			
			if (t >= 1) 
			{
				t = 1;

				if (OnEffectDone != null)
					OnEffectDone(_cardToEffect, Power);
			}

			
			Vector3 nextPos = Vector3.Lerp(start, end, t);
			popup.transform.position =nextPos;
			float scale = Mathf.Lerp (0.2f, 0.35f, t);
			popup.transform.localScale = new Vector3 (scale, scale, scale);
			
			yield return new WaitForEndOfFrame();
			
		}
		
		
		t = 0;	
		Vector3 currentScale = transform.localScale;	
		while (t < 1) 
		{		
			t += Time.deltaTime * 2 * _fxSpeed;
			
			// In this phase _inAction is cleared only when t goes past 1.
			if (t > 1) 
			{
				t = 1;
				
				_inAction = false;
			}
			
			Vector3 newScale = Vector3.Lerp (currentScale, new Vector3 (1.3f * currentScale.x, 1.3f * currentScale.y, currentScale.z), t);					
			
			
			Color c = Color.Lerp (new Color (0, 0, 0, 1), new Color (1, 1, 1, 0), t);
			
			
			popup.transform.localScale = newScale;
			popup.color = c;
			
			yield return new WaitForEndOfFrame ();
			
		}

        UnityEngine.Object.Destroy(popup.gameObject);
    }

    /// <summary>
    /// _inAction is set after StartCoroutine; the coroutine's first step does not read it, and only
    /// the last frame of the fade clears it.
    /// </summary>
    public void StartCardEffectToGameCard(GameObject card, Vector3 destination)
    {
        _cardToEffect = card;
        StartCoroutine(__startCardEffectToGameCard(destination));
        _inAction = true;
    }

    /// <summary>
    /// Fades every tk2dSprite and tk2dTextMesh found under the card at start, lowering alpha by
    /// deltaTime so the fade takes about one second, while the scale grows by 0.01 per second from
    /// the x scale on all axes. When alpha drops below 0 it is held at 0, the coroutine waits 0.1
    /// s, clears _inAction and applies the final transparent frame before leaving the loop.
    /// </summary>
    private IEnumerator __hide()
    {
        float a = 1;
        
        bool active = true;
        tk2dSprite[] sprites = this.gameObject.GetComponentsInChildren<tk2dSprite>();
        tk2dTextMesh[] texts = this.gameObject.GetComponentsInChildren<tk2dTextMesh>();
        _inAction = true;

        float scale = this.gameObject.transform.localScale.x;

        while (active)
        {
            yield return new WaitForEndOfFrame();
            a -= Time.deltaTime;

            if (a < 0)
            {
                a = 0;
                yield return new WaitForSeconds(0.1f);
                active = false;
                _inAction = false;
            }

            foreach (tk2dSprite s in sprites)
            {
                Color c = s.color;
                c.a = a;
                s.color = c;

            }

            foreach (tk2dTextMesh s in texts)
            {
                Color c = s.color;
                c.a = a;
                s.color = c;
            }

            scale += Time.deltaTime * 0.01f;
            this.gameObject.transform.localScale = new Vector3(scale, scale, scale);


        }
    }

    public void Hide()
    {
        StartCoroutine(__hide());
    }

    /// <summary>
    /// Sends only the card type, so listeners get no reference to this card.
    /// </summary>
    private void CallInfoCard()
    {
        if(OnInfoSpecialCard!=null)
            OnInfoSpecialCard(_properties.Type);
    }

    /// <summary>
    /// Sends the whole properties object to the static destroy listeners.
    /// </summary>
    private void CallDestroyCard()
    {
        if (OnDestroySpecialCard != null)
            OnDestroySpecialCard(_properties);
    }

    /// <summary>
    /// Black cards do no per-frame work.
    /// </summary>
    public override void OnUpdate()
    {
        
    }
}

/*
 * Sets up and drives a special card: it finds the card's child objects under "skin", stacks their
 * sorting orders, and plays an effect that flies a copy of the card's power number to another
 * card. Create has two paths. If the skin has an ANIMAL_CardSpecialLoadAsync, it starts loading
 * and lets the __crateSpecial coroutine finish once the load completes; otherwise it does the same
 * setup at once. Both paths set the title, background, attack and defence, rotation, cover and
 * buttons, then hook the info and destroy buttons to static events. OnUpdate rewrites the power
 * text from the current attack and defence whenever it is called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Animal card component class.
/// </summary>
public class ANIMAL_CardSpecialEntity : ANIMAL_CardEntity
{
    #region privates
    /// <summary>
    /// Optional "FX1" and "FX2" objects under the "power" child; they are hidden while the cover
    /// shows and shown again when it is hidden or after a turn.
    /// </summary>
    private GameObject _fx1;
    private GameObject _fx2;
    private tk2dTextMesh _title;
    /// <summary>
    /// The card passed to StartCardEffectToGameCard, handed back unchanged through OnEffectDone
    /// when the flight ends.
    /// </summary>
    private GameObject _cardToEffect;
    private GameObject _buttonInfo;
    #endregion

    /// <summary>
    /// Multiplies Time.deltaTime in the effect; at 2 the flight takes about 0.5 seconds and the
    /// fade about 0.25 seconds.
    /// </summary>
    public float _fxSpeed = 2f;

    #region effect
    /// <summary>
    /// Receives the target card stored in _cardToEffect and this card's Power.
    /// </summary>
    public delegate void DelegateEffectDone(GameObject card, int power);

    public delegate void DelegateInfoSpecialCard(ANIMAL_CardProperties.AAcard_Type type);

    public delegate void DelegateDestroySpecialCard(ANIMAL_CardProperties data);

    /// <summary>
    /// Instance event, so only listeners on this particular card hear that its effect has landed.
    /// </summary>
    public event DelegateEffectDone OnEffectDone;

    /// <summary>
    /// Static, so one subscriber hears info requests from every special card instance.
    /// </summary>
    public static event DelegateInfoSpecialCard OnInfoSpecialCard;

    /// <summary>
    /// Static as well; it carries the full properties of the card whose destroy button was clicked.
    /// </summary>
    public static event DelegateDestroySpecialCard OnDestroySpecialCard;

    #endregion

    //****************************************************************************
    public override void SetPriority(int priority)
    {
        // Layers the card parts from this base value: shadow -1, skin 0, background +1, title, FX1
        // and buttons +2, FX2 +3, power +4, label +5, value +6, cover +7. With priority 1 the
        // shadow gets 0 and the cover 8, so the cover hides everything when enabled.
        this._priority = priority;

        if (_objectSkin)
        {
            // The skin may carry either a tk2dSprite or a plain SpriteRenderer, and the matching
            // sorting property is set.
            if (this._objectSkin.GetComponent<tk2dSprite>() == null)
            {
                SpriteRenderer skin = this._objectSkin.GetComponent<SpriteRenderer>();
                skin.sortingOrder = priority;
            }
            else
            {
                this._objectSkin.GetComponent<tk2dSprite>().SortingOrder = priority;
            }
        }
        if (_objectShadow) this._objectShadow.SortingOrder = priority - 1;
        else
        {
            // When no tk2dSprite shadow was stored, the "shadow" child's SpriteRenderer is used;
            // this matches the case in Create where the shadow has no tk2dSprite.
            SpriteRenderer shadow = this._objectSkin.transform.FindChild("shadow").GetComponent<SpriteRenderer>();
            shadow.sortingOrder = priority - 1;
        }
        if (_objectBackground) this._objectBackground.GetComponent<SpriteRenderer>().sortingOrder = priority + 1;

        if (null != _title) this._title.GetComponent<tk2dTextMesh>().SortingOrder = priority + 2;

        if (_fx1) _fx1.GetComponent<SpriteRenderer>().sortingOrder = priority + 2;
        if (_fx2) _fx2.GetComponent<SpriteRenderer>().sortingOrder = priority + 3;

        if (_powerSkin)
        {
            if(_powerSkin.GetComponent<tk2dSprite>() != null)
                _powerSkin.GetComponent<tk2dSprite>().SortingOrder = priority + 4;
            else
                _powerSkin.GetComponent<SpriteRenderer>().sortingOrder = priority + 4;
        }

        if (_objectPowerLabel) this._objectPowerLabel.GetComponent<tk2dTextMesh>().SortingOrder = priority + 5;
        if (_objectPowerValue) this._objectPowerValue.GetComponent<tk2dTextMesh>().SortingOrder = priority + 6;

        if (_objectCover)
        {
            if (this._objectCover.GetComponent<tk2dSprite>() != null)
                _objectCover.GetComponent<tk2dSprite>().SortingOrder = priority + 7;
            else
                _objectCover.GetComponent<SpriteRenderer>().sortingOrder = priority + 7;
        }

        if (_buttonInfo)
        {
            // Only the first child's MeshRenderer of each button is reordered, placed at the
            // title's level.
            this._buttonInfo.transform.GetChild(0).GetComponent<MeshRenderer>().sortingOrder = priority + 2;
        }
        if (_buttonDestroy)
        {
            _buttonDestroy.transform.GetChild(0).GetComponent<MeshRenderer>().sortingOrder = priority + 2;
        }

    }

    /// <summary>
    /// Empty for special cards, so the loadAnimal flag passed to Create has no visible effect
    /// through this class.
    /// </summary>
    public override void SetAnimal(ANIMAL_CardProperties properties, bool animated = false)
    {
    }

    /// <summary>
    /// Linear search by sprite name against _fileBackground; the first match is applied and the
    /// method returns, and no match only logs an error and leaves the background as it was.
    /// </summary>
    public override void SetBackground(ANIMAL_CardProperties properties)
    {
        foreach (Sprite sprite in _backgrounds)
        {
            string sprt = sprite.name;
            if (sprt == properties._fileBackground)
            {
                this._objectBackground.GetComponent<SpriteRenderer>().sprite = sprite;
                return;
            }

        }

        DebugConsole.LogError("+ Error create sprite " + properties._fileBackground);
    }

    /// <summary>
    /// Records the wish in _enableShowInfoButton so a later Create applies it. The skin and "info"
    /// child are looked up again here, so this works even before Create has stored them.
    /// </summary>
    public void ShowInfoButton()
    {
        _enableShowInfoButton = true;
        _objectSkin = this.transform.FindChild("skin").gameObject;
        if (_objectSkin.transform.FindChild("info") != null)
        {
            _buttonInfo = _objectSkin.transform.FindChild("info").gameObject;
            if (_buttonInfo)
                _buttonInfo.SetActive(true);
        }
    }

    /// <summary>
    /// Mirror of ShowInfoButton; the flag is cleared so a later Create keeps the button hidden.
    /// </summary>
    public void HideInfoButton()
    {
        _enableShowInfoButton = false;
        _objectSkin = this.transform.FindChild("skin").gameObject;
        if (_objectSkin.transform.FindChild("info") != null)
        {
            this._buttonInfo = _objectSkin.transform.FindChild("info").gameObject;
            if (_buttonInfo)
                _buttonInfo.SetActive(false);
        }
    }

    /// <summary>
    /// Synchronous setup. It expects "info", "destroy", "title", "background", "cover", "shadow"
    /// with a tk2dSprite, and both shadow locators to exist under skin, unlike Create, which checks
    /// for info and destroy.
    /// </summary>
    public override void SetProperties(ANIMAL_CardProperties properties)
    {
        _objectSkin = this.transform.FindChild("skin").gameObject;
        _objectPowerValue = _objectSkin.transform.FindChild("power").FindChild("Value").GetComponent<tk2dTextMesh>();
        _objectPowerLabel = _objectSkin.transform.FindChild("power").FindChild("Pot").GetComponent<tk2dTextMesh>();

        _buttonInfo = _objectSkin.transform.FindChild("info").gameObject;
        if (_buttonInfo)
            _buttonInfo.SetActive(false);

        _buttonDestroy = _objectSkin.transform.FindChild("destroy").gameObject;
        if (_buttonDestroy)
            _buttonDestroy.SetActive(false);

        _powerSkin = _objectSkin.transform.FindChild("power").gameObject;
        if (_powerSkin.transform.FindChild("FX1") != null)
        {
            _fx1 = _powerSkin.transform.FindChild("FX1").gameObject;
        }
        if (_powerSkin.transform.FindChild("FX2") != null)
        {
            _fx2 = _powerSkin.transform.FindChild("FX2").gameObject;
        }

        this._title = _objectSkin.transform.FindChild("title").GetComponent<tk2dTextMesh>();
        // _name is parsed as an integer text id; int.Parse throws on a non-numeric name, and this
        // path does not check for null.
        this._title.text = Util_Texts.getText(int.Parse(properties._name));

        this._objectBackground = _objectSkin.transform.FindChild("background").gameObject;
        _objectCover = _objectSkin.transform.FindChild("cover").gameObject;

        _objectShadow = _objectSkin.transform.FindChild("shadow").GetComponent<tk2dSprite>();
        _objectShadow.color = new Color(0f, 0f, 0f, 0.5f);

        _locatorShadownZoomOut = _objectSkin.transform.FindChild("ShadowLocatorZoomOut").gameObject;
        _locatorShadownZoomIn = _objectSkin.transform.FindChild("ShadowLocatorZoomIn").gameObject;

        // The shadow starts at the zoom-in locator position; the zoom-out locator is only stored.
        _objectShadow.transform.localPosition = _locatorShadownZoomIn.transform.localPosition;

        _properties = properties;
        // The current values start from the properties, and OnUpdate derives the power text from
        // them.
        _currentAttack = _properties.Attack;
        _currentDefence = _properties.Defence;

        // _originalScale is captured after layout, from whatever scale the transform has at that
        // moment.
        this.SetPriority(1);
        _originalScale = transform.localScale;
    }
    /// <summary>
    /// Coroutine behind the async path of Create. It shows child 0, waits one end of frame at a
    /// time until the loader reports IsLoaded, and only then looks up the skin's children, because
    /// they may not exist before loading ends.
    /// </summary>
    IEnumerator __crateSpecial(ANIMAL_CardProperties properties, bool loadAnimal)
    {
        transform.GetChild(0).gameObject.SetActive(true);
        _objectSkin = transform.FindChild("skin").gameObject;
        ANIMAL_CardSpecialLoadAsync asyc = _objectSkin.GetComponent<ANIMAL_CardSpecialLoadAsync>();

        // Stored before the wait so _properties is already set while the load is still running.
        this._properties = properties;

        while (asyc.IsLoaded == false)
        {
            yield return new WaitForEndOfFrame();
        }
        // Looked up again after loading, since the skin object may have changed during the load.
        _objectSkin = transform.FindChild("skin").gameObject;
        _objectCover = _objectSkin.transform.FindChild("cover").gameObject;
        _objectPowerValue = _objectSkin.transform.FindChild("power").FindChild("Value").GetComponent<tk2dTextMesh>();
        _objectPowerLabel = _objectSkin.transform.FindChild("power").FindChild("Pot").GetComponent<tk2dTextMesh>();

        if (_objectSkin.transform.FindChild("info"))
        {
            _buttonInfo = _objectSkin.transform.FindChild("info").gameObject;
            if (_buttonInfo)
                _buttonInfo.SetActive(false);
        }

        if (_objectSkin.transform.FindChild("destroy"))
        {
            _buttonDestroy = _objectSkin.transform.FindChild("destroy").gameObject;
            if (_buttonDestroy)
                _buttonDestroy.SetActive(false);
        }

        _powerSkin = _objectSkin.transform.FindChild("power").gameObject;
        if (_powerSkin.transform.FindChild("FX1") != null)
        {
            _fx1 = _powerSkin.transform.FindChild("FX1").gameObject;
        }
        if (_powerSkin.transform.FindChild("FX2") != null)
        {
            _fx2 = _powerSkin.transform.FindChild("FX2").gameObject;
        }

        _title = _objectSkin.transform.FindChild("title").GetComponent<tk2dTextMesh>();
        // A null name gives an empty title instead of a parse attempt.
        if (properties._name != null)
        {
            this._title.text = Util_Texts.getText(int.Parse(properties._name));
        }
        else
        {
            this._title.text = string.Empty;
        }

        _objectBackground = _objectSkin.transform.FindChild("background").gameObject;

        _objectShadow = _objectSkin.transform.FindChild("shadow").GetComponent<tk2dSprite>();
        _objectShadow.color = new Color(0f, 0f, 0f, 0.5f);

        _locatorShadownZoomOut = _objectSkin.transform.FindChild("ShadowLocatorZoomOut").gameObject;
        _locatorShadownZoomIn = _objectSkin.transform.FindChild("ShadowLocatorZoomIn").gameObject;
        _objectShadow.transform.localPosition = _locatorShadownZoomIn.transform.localPosition;

        this._properties = properties;

        if (loadAnimal)
            this.SetAnimal(this._properties);

        this.SetBackground(this._properties);
        this._currentAttack = this._properties.Attack;
        this._currentDefence = this._properties.Defence;

        // A turned card is rotated 180° about Y and its cover renderer is enabled; otherwise the
        // rotation is reset and the cover is disabled.
        if (this._turned)
        {
            _rotate = 180f;
            transform.localRotation = Quaternion.AngleAxis(this._rotate, new Vector3(0f, 1f, 0f));
            _objectCover.GetComponent<Renderer>().enabled = true;
        }
        else
        {
            _rotate = 0f;
            transform.localRotation = Quaternion.AngleAxis(this._rotate, new Vector3(0f, 1f, 0f));
            _objectCover.GetComponent<Renderer>().enabled = false;
        }

        this.SetPriority(1);
        _originalScale = transform.localScale;

        // Applies button and cover states that may have been requested before loading finished.
        if (_enableShowInfoButton)
            this.ShowInfoButton();
        else
            this.HideInfoButton();

        if (_enableDestroyButton)
            this.ShowDestroyButton();
        else
            this.HideDestroyButton();

        // _coverShowed takes precedence. A turned card with _coverShowed false keeps the cover
        // enabled by the rotation step above, because HideCover is skipped for it.
        if (_coverShowed)
            this.ShowCover();
        else if (!_turned)
            this.HideCover();

        // Handlers are added with +=, so every completed Create adds one more subscription to the
        // same button.
        if (_buttonInfo)
            _buttonInfo.GetComponent<tk2dUIItem>().OnClick += this.CallInfoCard;
        if (_buttonDestroy)
            _buttonDestroy.GetComponent<tk2dUIItem>().OnClick += this.CallDestroyCard;

        // Child 0 is hidden only if it is named "CardLoading"; any other first child stays active.
        if (transform.GetChild(0).name == "CardLoading")
        {
            transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    #region interface methods and properties
    /// <summary>
    /// Create the specified properties and loadAnimal.
    /// 
    /// 生成カード
    /// 
    /// </summary>
    /// <param name="properties">一部のパレメター. <see cref="ANIMAL_CardProperties"/>.</param>
    /// <param name="loadAnimal">一部のパレメター説明.</param>
    public override void Create(ANIMAL_CardProperties properties, bool loadAnimal = true)
    {
        // Child 0 is activated first; the async path hides it again when loading ends if it is
        // "CardLoading".
        transform.GetChild(0).gameObject.SetActive(true);
        this._objectSkin = this.transform.FindChild("skin").gameObject;
        _objectNew = null;
        // Stores the first skin child named "New", or leaves _objectNew null if none exists.
        if (_objectSkin != null)
        {
            for (int i = 0; i < _objectSkin.transform.childCount; i++)
            {
                Transform child = _objectSkin.transform.GetChild(i);
                if (child.name == "New")
                {
                    _objectNew = child.gameObject;
                    break;
                }
            }
        }
        // With a loader present, Create returns right after starting the load, and the card stays
        // unpopulated until the coroutine resumes after IsLoaded.
        ANIMAL_CardSpecialLoadAsync asyc = _objectSkin.GetComponent<ANIMAL_CardSpecialLoadAsync>();
        if (asyc != null)
        {
            asyc.Load();
            StartCoroutine(__crateSpecial(properties, loadAnimal));
        }
        else
        {
            transform.GetChild(0).gameObject.SetActive(true);
            this._objectSkin = this.transform.FindChild("skin").gameObject;

            this._properties = properties;

            _objectSkin = transform.FindChild("skin").gameObject;
            _objectCover = _objectSkin.transform.FindChild("cover").gameObject;
            _objectPowerValue = _objectSkin.transform.FindChild("power").FindChild("Value").GetComponent<tk2dTextMesh>();
            _objectPowerLabel = _objectSkin.transform.FindChild("power").FindChild("Pot").GetComponent<tk2dTextMesh>();

            if (_objectSkin.transform.FindChild("info"))
            {
                _buttonInfo = _objectSkin.transform.FindChild("info").gameObject;
                if (_buttonInfo)
                    _buttonInfo.SetActive(false);
            }

            if (_objectSkin.transform.FindChild("destroy"))
            {
                _buttonDestroy = _objectSkin.transform.FindChild("destroy").gameObject;
                if (_buttonDestroy)
                    _buttonDestroy.SetActive(false);
            }

            _powerSkin = _objectSkin.transform.FindChild("power").gameObject;
            if (_powerSkin.transform.FindChild("FX1") != null)
            {
                _fx1 = _powerSkin.transform.FindChild("FX1").gameObject;
            }
            if (_powerSkin.transform.FindChild("FX2") != null)
            {
                _fx2 = _powerSkin.transform.FindChild("FX2").gameObject;
            }

            _title = _objectSkin.transform.FindChild("title").GetComponent<tk2dTextMesh>();
            if (properties._name != null)
            {
                this._title.text = Util_Texts.getText(int.Parse(properties._name));
            }
            else
            {
                this._title.text = string.Empty;
            }

            _objectBackground = _objectSkin.transform.FindChild("background").gameObject;
            _locatorShadownZoomOut = _objectSkin.transform.FindChild("ShadowLocatorZoomOut").gameObject;
            _locatorShadownZoomIn = _objectSkin.transform.FindChild("ShadowLocatorZoomIn").gameObject;
            _objectShadow = _objectSkin.transform.FindChild("shadow").GetComponent<tk2dSprite>();
            // A shadow without a tk2dSprite is tinted and positioned through its SpriteRenderer.
            // _objectShadow stays null in that case, which sends SetPriority to its child lookup.
            if (_objectShadow == null)
            {
                SpriteRenderer shadow = _objectSkin.transform.FindChild("shadow").GetComponent<SpriteRenderer>();
                shadow.color = new Color(0f, 0f, 0f, 0.5f);
                shadow.transform.localPosition = _locatorShadownZoomIn.transform.localPosition;
            }
            else
            {
                _objectShadow.color = new Color(0f, 0f, 0f, 0.5f);
                _objectShadow.transform.localPosition = _locatorShadownZoomIn.transform.localPosition;
            }
            this._properties = properties;

            if (loadAnimal)
                this.SetAnimal(this._properties);

            this.SetBackground(this._properties);
            this._currentAttack = this._properties.Attack;
            this._currentDefence = this._properties.Defence;

            if (this._turned)
            {
                _rotate = 180f;
                transform.localRotation = Quaternion.AngleAxis(this._rotate, new Vector3(0f, 1f, 0f));
                _objectCover.GetComponent<Renderer>().enabled = true;
            }
            else
            {
                _rotate = 0f;
                transform.localRotation = Quaternion.AngleAxis(this._rotate, new Vector3(0f, 1f, 0f));
                _objectCover.GetComponent<Renderer>().enabled = false;
            }

            this.SetPriority(1);
            _originalScale = transform.localScale;

            if (_enableShowInfoButton)
                this.ShowInfoButton();
            else
                this.HideInfoButton();

            if (_enableDestroyButton)
                this.ShowDestroyButton();
            else
                this.HideDestroyButton();

            if (_coverShowed)
                this.ShowCover();
            else if (!_turned)
                this.HideCover();

            if (_buttonInfo)
                _buttonInfo.GetComponent<tk2dUIItem>().OnClick += this.CallInfoCard;

            if (_buttonDestroy)
                _buttonDestroy.GetComponent<tk2dUIItem>().OnClick += this.CallDestroyCard;
        }
    }

    /// <summary>
    /// True from StartCardEffectToGameCard until t passes 1 in the fade phase of the effect.
    /// </summary>
    public override bool IsAction { get { return this._inAction; } }
    #endregion

    #region override methods

    /// <summary>
    /// Showing the cover also hides both FX objects; HideCover below does the reverse. _coverShowed
    /// is read again by Create.
    /// </summary>
    public override void ShowCover()
    {
        this._coverShowed = true;

        if (null != _objectCover)
            this._objectCover.GetComponent<Renderer>().enabled = true;

        if (null != _fx1)
            this._fx1.GetComponent<Renderer>().enabled = false;

        if (null != _fx2)
            this._fx2.GetComponent<Renderer>().enabled = false;
    }

    public override void HideCover()
    {
        this._coverShowed = false;

        if (null != _objectCover)
            this._objectCover.GetComponent<Renderer>().enabled = false;

        if (null != _fx1)
            this._fx1.GetComponent<Renderer>().enabled = true;

        if (null != _fx2)
            this._fx2.GetComponent<Renderer>().enabled = true;
    }

    /// <summary>
    /// Both turn methods defer to the base class; the FX visibility is adjusted by the two hooks
    /// below.
    /// </summary>
    public override void TurnToCover(Quaternion toMult)
    {
        base.TurnToCover(toMult);
    }

    public override void TurnToAnimal(Quaternion toMult)
    {
        base.TurnToAnimal(toMult);
    }

    /// <summary>
    /// FX objects are re-enabled after a turn and disabled by the matching hide hook, mirroring
    /// HideCover and ShowCover.
    /// </summary>
    protected override void OnShowElementsAfterTurn()
    {
        if (null != _fx1)
            this._fx1.GetComponent<Renderer>().enabled = true;

        if (null != _fx2)
            this._fx2.GetComponent<Renderer>().enabled = true;
    }

    protected override void OnHideElementsAfterTurn()
    {
        if (null != _fx1)
            this._fx1.GetComponent<Renderer>().enabled = false;

        if (null != _fx2)
            this._fx2.GetComponent<Renderer>().enabled = false;
    }

    #endregion

    #region effects

    /// <summary>
    /// Two phases. First a clone of the power text moves in a straight line from the card to the
    /// destination. Then it grows to 1.3 times its x and y scale while fading from opaque black to
    /// transparent white, and is destroyed at the end.
    /// </summary>
    IEnumerator __startCardEffectToGameCard(Vector3 destination)
    {
        Vector3 start = this.transform.position;
        Vector3 end = destination;
        float t = 0f;

        // The clone copies the power value's text and takes the card's scale, so it starts looking
        // like the card's own number.
        tk2dTextMesh popup = tk2dTextMesh.Instantiate(_objectPowerValue) as tk2dTextMesh;
        popup.text = _objectPowerValue.text;
        popup.transform.localScale = this.transform.localScale;

        Util_AudioManager.Play("CartaSpeciale", 0f);

        // Lifts the card to sorting order 200 so it draws above the other cards during the effect.
        this.SetPriority(200);

        while (t < 1f)
        {
            // With _fxSpeed 2 at 60 fps, t grows by about 0.033 per frame and reaches 1 after
            // about 30 frames.
            t += Time.deltaTime * this._fxSpeed;

            // OnEffectDone fires once, on the frame t reaches 1, just before the clone is placed
            // at the destination.
            if (t >= 1f)
            {
                t = 1f;

                if (OnEffectDone != null)
                    OnEffectDone(this._cardToEffect, Power);
            }

            Vector3 p = Vector3.Lerp(start, end, t);
            popup.transform.position = p;

            yield return new WaitForEndOfFrame();
        }

        t = 0f;
        Vector3 currentScale = this.transform.localScale;

        while (t < 1f)
        {
            // The step is doubled, so at the same speed the fade takes about half as many frames
            // as the flight.
            t += Time.deltaTime * 2f * this._fxSpeed;

            if (t > 1f)
            {
                t = 1f;
                // Clearing _inAction here releases IsAction before the popup is destroyed.
                this._inAction = false;
            }

            Vector3 scale = Vector3.Lerp(currentScale, new Vector3(1.3f * currentScale.x, 1.3f * currentScale.y, currentScale.z), t);
            Color c = Color.Lerp(new Color(0f, 0f, 0f, 1f), new Color(1f, 1f, 1f, 0f), t);

            popup.transform.localScale = scale;
            popup.color = c;

            yield return new WaitForEndOfFrame();
        }

        Destroy(popup.gameObject);
    }

    /// <summary>
    /// Starts the card effect to game card.
    /// </summary>
    /// <param name="card">Card.</param>
    /// <param name="destination">Destination.</param>
    public void StartCardEffectToGameCard(GameObject card, Vector3 destination)
    {
        // The target is stored before the coroutine starts, because OnEffectDone reads it when the
        // flight ends. The coroutine runs up to its first yield inside StartCoroutine, and
        // _inAction is set right after, before any later frame.
        _cardToEffect = card;
        StartCoroutine(__startCardEffectToGameCard(destination));
        _inAction = true;
    }
    #endregion

    #region button action
    /// <summary>
    /// Raises the static info event with the card type only; nothing happens if there are no
    /// subscribers.
    /// </summary>
    void CallInfoCard()
    {
        if (OnInfoSpecialCard != null)
        {
            OnInfoSpecialCard(this._properties.Type);
        }

    }

    /// <summary>
    /// Sends the whole properties object, so listeners know exactly which card asked to be
    /// destroyed.
    /// </summary>
    void CallDestroyCard()
    {
        if (OnDestroySpecialCard != null)
        {
            OnDestroySpecialCard(this._properties);
        }

    }
    #endregion

    public override void OnUpdate()
    {
        if (_objectPowerValue)
        {
            // The cast truncates toward zero. Attack 3 and defence 4 give 3.5, which becomes 3 and
            // shows "+3"; attack -3 and defence 0 give -1.5, which becomes -1 and shows "-1".
            int number = (int)((this._currentAttack + this._currentDefence) * 0.5f);
            if (number > 0)
            {
                this._objectPowerValue.text = "+" + number.ToString();
            }
            else
            {
                // Zero and negative values both take this branch, so a zero power shows as "-0".
                this._objectPowerValue.text = "-" + Mathf.Abs(number).ToString();
            }
        }
    }
    //*****************************************************************************
}

/*
 * Drives an in-app store panel: it registers four consumable coin bags with Unity IAP, fills title
 * and price labels once the store is ready, and passes purchase results to UnityEvents set in the
 * inspector. A static listener relays store callbacks; Start subscribes this instance to its
 * events and OnDestroy unsubscribes. The store controller and extension provider are static, so a
 * later instance skips store setup and rebuilds its labels from the controller it already has.
 * Disable and Enable show or hide a busy overlay and switch child BoxColliders around each
 * purchase, restore or ad request. A video-ad cooldown counts down in Update and is saved with a
 * timestamp, so real time that passed while the panel was closed is subtracted when it opens
 * again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Purchasing;
using UnityEngine.Events;

using UnityEngine.Advertisements;

using System;

public class ANIMAL_Purchaser : MonoBehaviour
{
    /// <summary>
    /// Raised by __close after the panel has been hidden, just before it is destroyed.
    /// </summary>
    public delegate void DelegateClose();
    public static event DelegateClose OnClose;

    /// <summary>
    /// Raised from OnEnable each time the panel becomes active.
    /// </summary>
    public delegate void DelegateOpen();
    public static event DelegateOpen OnOpen;

    /// <summary>
    /// Shared by every instance and passed to UnityPurchasing.Initialize; the store calls it, and
    /// it forwards each callback through its events to whichever instances subscribed in Start.
    /// </summary>
    public static ANIMAL_PurchaserListener _listener = new ANIMAL_PurchaserListener();



    [Serializable]
    public class OnStartPurchaseEvent : UnityEvent<string> { }
    /// <summary>
    /// Invoked with the product id at the very start of BuyProductID, before any check is made.
    /// </summary>
    public OnStartPurchaseEvent _OnStartPurchase;
    /// <summary>
    /// Invoked with one of the error strings below, or with the initialization failure reason.
    /// </summary>
    public OnStartPurchaseEvent _OnErrorPurchase;

    public UnityEvent _OnRestorePurchaseStart;
    public UnityEvent _OnRestorePurchaseCompleted;
    public UnityEvent _OnRestorePurchaseError;

    /// <summary>
    /// Each of these four is invoked by ProcessPurchase when the purchased id matches the
    /// corresponding kProductID constant.
    /// </summary>
    public UnityEvent _PurchasedBagSmall;
    public UnityEvent _PurchasedBagMedium;
    public UnityEvent _PurchasedBagBig;
    public UnityEvent _PurchasedBagHeavy;

    /// <summary>
    /// Invoked for an unrecognised product id in ProcessPurchase and for any non-cancel purchase
    /// failure.
    /// </summary>
    public UnityEvent _PurchasedFailed;

    /// <summary>
    /// Invoked by __showVideo once the ad has stopped showing.
    /// </summary>
    public UnityEvent _onVideRewardShowed;


    public GameObject _prefabsMessageBox;
    private GameObject _messageBox;

    /// <summary>
    /// Exactly one of these two is shown: On when the cooldown has run out, Off with a countdown
    /// while it is running.
    /// </summary>
    public GameObject _buttonVideoOn;
    public GameObject _buttonVideoOff;

    private bool _waitingTimerCountDown = false;

    /// <summary>
    /// Static, so the store connection outlives this component; IsInitialized requires both to be
    /// set.
    /// </summary>
    private static IStoreController _StoreController;
    private static IExtensionProvider _StoreExtensionProvider;

    private string _ErrorNotInitialized = "BuyProductID FAIL. Not initialized.";
    private string _ErrorPurchaseIdNotFound = "BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase";
    private string _ErrorRestorePurchases = "RestorePurchases FAIL. Not initialized.";

    private tk2dTextMesh _timerButtonVideo;

    public class IAPProduct
    {
        public string _id;
        public string _prize;
        public string _title;
        public string _description;
        public string _currency;
    }

    /// <summary>
    /// Filled in the order of controller.products.all, the same index used for the label arrays.
    /// </summary>
    private IAPProduct[] _products;

    public IAPProduct[] Products
    {
        get
        {
            return _products;
        }
    }

    /// <summary>
    /// Written by index: _descriptions and _prices need at least as many entries as the store
    /// returns products, and _coins needs at least four.
    /// </summary>
    public tk2dTextMesh[] _descriptions;
    public tk2dTextMesh[] _prices;
    public tk2dTextMesh[] _coins;

    /// <summary>
    /// Static snapshot of the label texts, taken at the end of __onInitialized.
    /// </summary>
    public static string[] _descriptionsCached;
    public static string[] _pricesCached;
    public static string[] _coinsCached;

    public GameObject _skinWorking;

    /// <summary>
    /// Seconds left before the video button is offered again; zero or less means it is available.
    /// </summary>
    private float _timerToEnableVideo = 0;

    private BoxCollider boxBolliderButtonVideoOn;
    private tk2dSprite spriteButtonVideoOn;


    /// <summary>
    /// Subscribes before InitializePurchasing so that callbacks from that initialization reach this
    /// instance.
    /// </summary>
    void Start()
    {
        _listener.Event_OnInitialized += OnInitialized;
        _listener.Event_OnInitializeFailed += OnInitializeFailed;
        _listener.Event_OnPurchaseFailed += OnPurchaseFailed;
        _listener.Event_ProcessPurchase += ProcessPurchase;

        InitializePurchasing();
    }

    /// <summary>
    /// The static listener holds delegates to this component, so they must be removed here or it
    /// would keep calling a destroyed object.
    /// </summary>
    void OnDestroy()
    {
        _listener.Event_OnInitialized -= OnInitialized;
        _listener.Event_OnInitializeFailed -= OnInitializeFailed;
        _listener.Event_OnPurchaseFailed -= OnPurchaseFailed;
        _listener.Event_ProcessPurchase -= ProcessPurchase;

        // The remaining seconds and the current wall-clock time are saved together; OnEnable uses
        // the pair to work out how much time has passed.
        PlayerPrefs.SetFloat("ADs_TimeToEnableVideo", _timerToEnableVideo);
         
        PlayerPrefs.SetString("ADs_TimeToEnableVideoTimeNow", DateTime.Now.ToString());
        PlayerPrefs.Save();
    }

    private void HandleMessageBox_OnOK()
    {
        DestroyObject(_messageBox);
        Enable();
    }

    /// <summary>
    /// Shows a message box with the given text, parented under the panel, whose OK handler destroys
    /// it and calls Enable.
    /// </summary>
    private void MessageBox(string error)
    {
        _messageBox = Instantiate(_prefabsMessageBox) as GameObject;
        _messageBox.SetActive(true);
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK += new ANIMAL_FormMessageBox.DelegateButtonOK(this.HandleMessageBox_OnOK);
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().setCaption("ANIMAL ACTION");
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().setText(error);
        _messageBox.transform.parent = this.transform;

        Disable();
    }

    /// <summary>
    /// Hides the panel first, then raises OnClose, then destroys it 0.1 s later.
    /// </summary>
    IEnumerator __close()
    {
        gameObject.SetActive(false);

        if (OnClose != null) OnClose();

        DestroyObject(gameObject, 0.1f);

        yield break;
    }

    public void Close()
    {
        StartCoroutine(__close());
    }

    /// <summary>
    /// If a previous instance already initialized the store, rebuilds products and labels right
    /// away and calls Enable; otherwise it registers the products and starts asynchronous
    /// initialization, leaving the panel disabled until __onInitialized calls Enable.
    /// </summary>
    public void InitializePurchasing()
    {
        Disable();

        if (IsInitialized())
        {
            int index = 0;

            _products = new IAPProduct[_StoreController.products.all.Length];
            foreach (Product i in _StoreController.products.all)
            {
                _products[index] = new IAPProduct();
                _products[index]._description = i.metadata.localizedDescription;
                _products[index]._prize = i.metadata.localizedPriceString;
                _products[index]._title = i.metadata.localizedTitle;
                _products[index]._currency = i.metadata.isoCurrencyCode;
                _products[index]._id = i.definition.id;

                // The label shows the title only up to the first '(' so "Coins (Game)" becomes
                // "Coins "; a title with no '(' is kept whole.
                char[] delim = { '(' };
                string[] title = i.metadata.localizedTitle.Split(delim);
                _descriptions[index].text = title[0];
                _prices[index].text = i.metadata.localizedPriceString;

                index++;
            }

            _coins[0].text = ANIMAL_GameProperties.Instance._IAP_BAG_1.ToString();
            _coins[1].text = ANIMAL_GameProperties.Instance._IAP_BAG_2.ToString();
            _coins[2].text = ANIMAL_GameProperties.Instance._IAP_BAG_3.ToString();
            _coins[3].text = ANIMAL_GameProperties.Instance._IAP_BAG_4.ToString();

            Enable();
            return;
        }

        // Each AddProduct maps a generic id to store-specific ids; ProcessPurchase and
        // BuyProductID work only with the generic ids.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(ANIMAL_PurchaserItems.kProductIDBagCoinsSmall, ProductType.Consumable, new IDs() {
            { ANIMAL_PurchaserItems._bagCoins500_ios, "AppleAppStore" },
            { ANIMAL_PurchaserItems._bagCoins500_android, "GooglePlay" },
        });

        builder.AddProduct(ANIMAL_PurchaserItems.kProductIDBagCoinsMedium, ProductType.Consumable, new IDs() {
            { ANIMAL_PurchaserItems._bagCoins1500_ios, "AppleAppStore" },
            { ANIMAL_PurchaserItems._bagCoins1500_android, "GooglePlay" },
        });

        builder.AddProduct(ANIMAL_PurchaserItems.kProductIDBagCoinsBig, ProductType.Consumable, new IDs() {
            { ANIMAL_PurchaserItems._bagCoins3000_ios, "AppleAppStore" },
            { ANIMAL_PurchaserItems._bagCoins3000_android, "GooglePlay" },
        });

        builder.AddProduct(ANIMAL_PurchaserItems.kProductIDBagCoinsHeavy, ProductType.Consumable, new IDs() {
            { ANIMAL_PurchaserItems._bagCoins10000_ios, "AppleAppStore" },
            { ANIMAL_PurchaserItems._bagCoins10000_android, "GooglePlay" },
        });

        // The result comes later, through OnInitialized or OnInitializeFailed on the listener.
        UnityPurchasing.Initialize(_listener, builder);
    }

    /// <summary>
    /// Stores the controller, then waits frame by frame until ANIMAL_GameProperties.Instance
    /// exists, because the coin labels read from it. It then fills products and labels, copies the
    /// label texts into the static caches and calls Enable.
    /// </summary>
    IEnumerator __onInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        _StoreController = controller;
        _StoreExtensionProvider = extensions;

        _products = new IAPProduct[controller.products.all.Length];

        int index = 0;

        // Gameproperties loaded ?
        while (ANIMAL_GameProperties.Instance == null)
        {
            yield return new WaitForEndOfFrame();
        }


        foreach (Product i in controller.products.all)
        {
            _products[index] = new IAPProduct();
            _products[index]._description = i.metadata.localizedDescription;
            _products[index]._prize = i.metadata.localizedPriceString;
            _products[index]._title = i.metadata.localizedTitle;
            _products[index]._currency = i.metadata.isoCurrencyCode;
            _products[index]._id = i.definition.id;

            char[] delim = { '(' };
            string[] title = i.metadata.localizedTitle.Split(delim);
            _descriptions[index].text = title[0];
            _prices[index].text = i.metadata.localizedPriceString;

            index++;
        }
        
        _coins[0].text = ANIMAL_GameProperties.Instance._IAP_BAG_1.ToString();
        _coins[1].text = ANIMAL_GameProperties.Instance._IAP_BAG_2.ToString();
        _coins[2].text = ANIMAL_GameProperties.Instance._IAP_BAG_3.ToString();
        _coins[3].text = ANIMAL_GameProperties.Instance._IAP_BAG_4.ToString();

        index = 0;
        // The caches are sized from the label arrays, not from the product count.
        _descriptionsCached = new string[_descriptions.Length];
        _pricesCached = new string[_prices.Length];
        _coinsCached = new string[_coins.Length];

        foreach (tk2dTextMesh tk2ditem in _descriptions)
        {
            _descriptionsCached[index++] = tk2ditem.text;
        }

        index = 0;
        foreach (tk2dTextMesh tk2ditem in _prices)
        {
            _pricesCached[index++] = tk2ditem.text;
        }

        index = 0;
        foreach (tk2dTextMesh tk2ditem in _coins)
        {
            _coinsCached[index++] = tk2ditem.text;
        }

        Enable();
    }

    /// <summary>
    /// Runs as a coroutine so that the wait for game properties does not block the store callback.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        StartCoroutine(__onInitialized(controller, extensions));
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        DebugConsole.LogError(error.ToString());

        if (_OnErrorPurchase != null)
            _OnErrorPurchase.Invoke(error.ToString());
    }

    private bool IsInitialized()
    {
        return (_StoreController != null && _StoreExtensionProvider != null);
    }

    /// <summary>
    /// Raises the start event, then starts the purchase only if the store is initialized and the
    /// product exists and can be bought; otherwise it reports the error text through
    /// _OnErrorPurchase. A successful start finishes later in ProcessPurchase or OnPurchaseFailed.
    /// If an exception is thrown, it is logged and the panel is re-enabled.
    /// </summary>
    private void BuyProductID(string productId)
    {
        if (_OnStartPurchase != null) _OnStartPurchase.Invoke(productId);

        try
        {
            if (IsInitialized())
            {
                Product product = _StoreController.products.WithID(productId);
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                    _StoreController.InitiatePurchase(product);
                }
                else
                {
                    Debug.Log(_ErrorPurchaseIdNotFound);
                    DebugConsole.LogError(_ErrorPurchaseIdNotFound);
                    if (_OnErrorPurchase != null) _OnErrorPurchase.Invoke(_ErrorPurchaseIdNotFound);
                }
            }
            else
            {
                Debug.Log(_ErrorNotInitialized);
                DebugConsole.LogError(_ErrorNotInitialized);
                if (_OnErrorPurchase != null) _OnErrorPurchase.Invoke(_ErrorNotInitialized);
            }
        }
        catch (Exception e)
        {
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);

            Enable();
        }
    }

    /// <summary>
    /// All four Buy methods block input before asking the store for their generic product id.
    /// </summary>
    public void BuyBagSmall()
    {
        Disable();
        BuyProductID(ANIMAL_PurchaserItems.kProductIDBagCoinsSmall);
    }

    public void BuyBagMedium()
    {
        Disable();
        BuyProductID(ANIMAL_PurchaserItems.kProductIDBagCoinsMedium);
    }

    public void BuyBagBig()
    {
        Disable();
        BuyProductID(ANIMAL_PurchaserItems.kProductIDBagCoinsBig);
    }

    public void BuyBagHeavy()
    {
        Disable();
        BuyProductID(ANIMAL_PurchaserItems.kProductIDBagCoinsHeavy);
    }

    /// <summary>
    /// CALL BACK
    /// </summary>
    public void GotReward()
    {
        Enable();
    }

    /// <summary>
    /// Starts the cooldown from a game property given in seconds; Update then counts it down.
    /// </summary>
    public void GotRewardVideo()
    {
        _timerToEnableVideo = ANIMAL_GameProperties.Instance._IAP_VIDEO_TIME;

        Enable();
    }

    /// <summary>
    /// Compares the purchased id ordinally with the four generic ids and fires the matching event.
    /// Returning Complete tells Unity IAP that the consumable has been delivered and the
    /// transaction is finished.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Disable();

        if (String.Equals(args.purchasedProduct.definition.id, ANIMAL_PurchaserItems.kProductIDBagCoinsSmall, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            if (_PurchasedBagSmall != null) _PurchasedBagSmall.Invoke();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, ANIMAL_PurchaserItems.kProductIDBagCoinsMedium, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            if (_PurchasedBagMedium != null) _PurchasedBagMedium.Invoke();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, ANIMAL_PurchaserItems.kProductIDBagCoinsBig, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            if (_PurchasedBagBig != null) _PurchasedBagBig.Invoke();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, ANIMAL_PurchaserItems.kProductIDBagCoinsHeavy, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            if (_PurchasedBagHeavy != null) _PurchasedBagHeavy.Invoke();
        }
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));

            if (_PurchasedFailed != null) _PurchasedFailed.Invoke();
        }

        return PurchaseProcessingResult.Complete;
    }


    /// <summary>
    /// A user cancel just re-enables the panel. Any other reason fires _PurchasedFailed and shows a
    /// message box; the panel stays blocked until that box's OK calls Enable.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Disable();

        if (failureReason == PurchaseFailureReason.UserCancelled)
        {
            Enable();

            return;
        }

        if (_PurchasedFailed != null) _PurchasedFailed.Invoke();
        MessageBox(Util_Texts.getText(60));
    }

    /// <summary>
    /// Fires the error event and returns if the store is not initialized. Only iPhone and OSX
    /// players call RestoreTransactions, whose bool result chooses between the completed and error
    /// events. Other platforms only log after the start event.
    /// </summary>
    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            if (_OnRestorePurchaseError != null) _OnRestorePurchaseError.Invoke();

            Debug.Log(_ErrorRestorePurchases);
            DebugConsole.Log(_ErrorRestorePurchases);

            return;
        }

        if (_OnRestorePurchaseStart != null) _OnRestorePurchaseStart.Invoke();

        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            DebugConsole.Log("RestorePurchases started ...");

            var apple = _StoreExtensionProvider.GetExtension<IAppleExtensions>();

            apple.RestoreTransactions((result) => {

                if (_OnRestorePurchaseCompleted != null && result) _OnRestorePurchaseCompleted.Invoke();
                if (_OnRestorePurchaseError != null && !result) _OnRestorePurchaseError.Invoke();


                DebugConsole.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            DebugConsole.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    /// <summary>
    /// GetComponentsInChildren skips inactive objects, so colliders under inactive children are
    /// left as they are.
    /// </summary>
    private void Disable()
    {
        _skinWorking.SetActive(true);
        BoxCollider[] boxs = GetComponentsInChildren<BoxCollider>();
        foreach (var b in boxs)
            b.enabled = false;
    }

    private void Enable()
    {
        _skinWorking.SetActive(false);
        BoxCollider[] boxs = GetComponentsInChildren<BoxCollider>();
        foreach (var b in boxs)
            b.enabled = true;
    }

    /// <summary>
    /// Waits one frame, then polls for a ready ad for up to 5 seconds of frame time. On timeout it
    /// restores the On button and re-enables the panel. Otherwise it shows the ad, waits until it
    /// is no longer showing and then fires _onVideRewardShowed.
    /// </summary>
    IEnumerator __showVideo()
    {
        float timer = 0;

        yield return new WaitForEndOfFrame();

        while (!Advertisement.IsReady())
        {
            timer += Time.deltaTime;

            if (timer > 5f)
            {
                _buttonVideoOn.SetActive(true);
                _buttonVideoOff.SetActive(false);
                Enable();

                yield break;
            }

            yield return null;
        }

        Advertisement.Show();

        while (Advertisement.isShowing)
        {
            yield return new WaitForEndOfFrame();
        }

        if (_onVideRewardShowed != null) _onVideRewardShowed.Invoke();
    }

    private void ShowVideo()
    {
        Disable();

        StartCoroutine(__showVideo());
    }

    /// <summary>
    /// Caches the On button's collider and sprite, raises OnOpen and restores the saved cooldown
    /// minus the real time elapsed. Example: 300 s saved and reopened 120 s later leaves 180 s;
    /// reopened 400 s later gives -100, which is clamped to 0 and shows the On button. The
    /// timestamp is parsed only when the saved value is above zero.
    /// </summary>
    void OnEnable()
    {
        boxBolliderButtonVideoOn = _buttonVideoOn.GetComponentInChildren<BoxCollider>();
        spriteButtonVideoOn = _buttonVideoOn.GetComponentInChildren<tk2dSprite>();

        if (OnOpen != null) OnOpen();

        _timerButtonVideo = _buttonVideoOff.GetComponentInChildren<tk2dTextMesh>();
        _timerButtonVideo.text = "-";

        _timerToEnableVideo = PlayerPrefs.GetFloat("ADs_TimeToEnableVideo");

        if (_timerToEnableVideo > 0 )
        {
            string d = PlayerPrefs.GetString("ADs_TimeToEnableVideoTimeNow");
            // Parses the string written by DateTime.Now.ToString, so both use the current
            // culture's format.
            DateTime oldDate = DateTime.Parse(d);
            TimeSpan different = DateTime.Now - oldDate;

            _timerToEnableVideo -= (float)different.TotalSeconds;

            if (_timerToEnableVideo < 0)
            {
                _timerToEnableVideo = 0;

                _buttonVideoOn.SetActive(true);
                _buttonVideoOff.SetActive(false);
            }
            else
            {
                _buttonVideoOn.SetActive(false);
                _buttonVideoOff.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Saves the same pair as OnDestroy so the cooldown survives the panel being hidden.
    /// </summary>
    void OnDisable()
    {
         
        PlayerPrefs.SetFloat("ADs_TimeToEnableVideo", _timerToEnableVideo);

        PlayerPrefs.SetString("ADs_TimeToEnableVideoTimeNow", DateTime.Now.ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Counts the cooldown down by frame time and formats it, e.g. 3725 s shows "01h:02m:05s"; the
    /// hours part is TimeSpan.Hours, so only 0 to 23 appear. The unsupported-ads check runs
    /// afterwards and hides both buttons, overriding the choice made above. Once the timer is done,
    /// the On button is greyed out and its collider turned off until ads are initialized and ready.
    /// </summary>
    void Update()
    {

        if (_timerToEnableVideo > 0)
        {
            _timerToEnableVideo -= Time.deltaTime;

            TimeSpan s = TimeSpan.FromSeconds(_timerToEnableVideo);
            string tmp = string.Format("{0:D2}h:{1:D2}m:{2:D2}s",
                        s.Hours,
                        s.Minutes,
                        s.Seconds);

            _buttonVideoOn.SetActive(false);
            _buttonVideoOff.SetActive(true);

            _timerButtonVideo.text = tmp;
        }
        else
        {
            _buttonVideoOn.SetActive(true);
            _buttonVideoOff.SetActive(false);
        }

        if (!Advertisement.isSupported)
        {
            _buttonVideoOn.SetActive(false);
            _buttonVideoOff.SetActive(false);

            return;
        }

        if (_timerToEnableVideo <= 0)
        {
            if (!Advertisement.isInitialized ||
                !Advertisement.IsReady())
            {
                boxBolliderButtonVideoOn.enabled = false;
                spriteButtonVideoOn.color = new Color(0.5f, 0.5f,0.5f);

                return;
            }
            else
            {
                boxBolliderButtonVideoOn.enabled = true;
                spriteButtonVideoOn.color = new Color(1f, 1f, 1f);
            }
        }
    }
}

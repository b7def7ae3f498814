/*
 * Wraps the Facebook Unity SDK. On enable it initialises the SDK, or activates the app if it is
 * already initialised, and records itself as the instance returned by getInstance. Login asks for
 * publish permission and Feed posts a share with a fixed link. Their callbacks sort each result
 * into error, cancel, success or empty and report it through static events. Status and
 * LastResponse only hold text for logging.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;


public class ANIMAL_Facebook : MonoBehaviour
{
	private const int DpiScalingFactor = 160;
	
	private static ANIMAL_Facebook _instance	= null;
	
	public delegate void DelegateFacebookLogon();
	
	public static event DelegateFacebookLogon	OnLogon;
	
	public delegate void DelegateFacebookLogut();
	
	public static event DelegateFacebookLogon	OnLogut;

	public delegate void DelegateFacebookError();
	
	public static event DelegateFacebookLogon	OnError;
	
	public delegate void DelegateFacebookFeedOK();
	
	public static event DelegateFacebookFeedOK	OnFeedOK;
	
	public delegate void DelegateFacebookFeedCancel();
	
	public static event DelegateFacebookFeedCancel	OnFeedCancel;

	public delegate void DelegateFacebookFeedError();
	
	public static event DelegateFacebookFeedError	OnFeedError;
	
	private string status = "Ready";
	private string lastResponse = string.Empty;
	
	private static Stack<string> menuStack = new Stack<string>();
	
	protected static Stack<string> MenuStack
	{
		get { return menuStack; }

		set { menuStack = value; }
	}
	
	protected string Status
	{
		get { return status; }

		set { status = value; }
	}

	protected Texture2D LastResponseTexture
	{
		get;

		set;
	}

	protected string LastResponse
	{
		get { return lastResponse; }

		set { lastResponse = value; }
	}
	
	public static ANIMAL_Facebook getInstance()
	{
		return _instance;	
	}
	
	/// <summary>
	/// FB.Init completes asynchronously: OnInitComplete runs when it finishes, and OnHideUnity runs
	/// when the SDK hides or shows the game.
	/// </summary>
	void Init()
	{
		if (!FB.IsInitialized)
		{
			FB.Init(OnInitComplete, OnHideUnity);
		}
		else
		{
			FB.ActivateApp();
		}
	}
	
	void OnInitComplete()
	{
		if (FB.IsInitialized)
		{
			FB.ActivateApp();
			Status = "Success - Check logk for details";
			LastResponse = "Success Response: OnInitComplete Called\n";
			DebugConsole.Log("OnInitComplete Called");
		}
		else
		{
			Debug.Log("Failed to Initialize the Facebook SDK");
		}
	}
	
	void OnHideUnity(bool isGameShown)
	{
		Status = "Success - Check logk for details";
		LastResponse = string.Format("Success Response: OnHideUnity Called {0}\n", isGameShown);
		DebugConsole.Log("Is game shown: " + isGameShown);
	}
	
	/// <summary>
	/// The outcome arrives in HandleResult, which raises OnLogon on success and OnError on an error
	/// or a cancel.
	/// </summary>
	public void Login()
	{
		var perms = new List<string>(){"publish_actions"};
		FB.LogInWithPublishPermissions(perms,HandleResult);
	}
	
	/// <summary>
	/// OnLogut is raised straight after FB.LogOut, without waiting for any SDK callback.
	/// </summary>
	public void Logout()
	{		
		FB.LogOut();
		if(OnLogut != null)
			OnLogut();
	}
	
	/// <summary>
	/// Reads the SDK's login state directly on each access rather than caching it.
	/// </summary>
	public bool IsLogon
	{
		get { return FB.IsLoggedIn; }
	}
	
	/// <summary>
	/// The message becomes the share's description and urlimage its picture. If urlimage is not a
	/// valid absolute URI, the Uri constructor throws before FeedShare is called.
	/// </summary>
	public void Feed(string message, string urlimage)
	{
		Uri uriurl = new Uri("https://play.google.com/store/apps/details?id=com.mirolio.animalaction");
		DebugConsole.Log (uriurl.ToString());
		FB.FeedShare(
			string.Empty,
			uriurl,
			"Animal Action",
			string.Empty,
			message,
			new Uri(urlimage),
			string.Empty,
			HandleResultShare);
	}
	
	/// <summary>
	/// Results are checked in order: a non-empty error raises OnFeedError, a cancel raises
	/// OnFeedCancel, and a non-empty raw result raises OnFeedOK. An empty result raises no event,
	/// and a null result is only logged.
	/// </summary>
	protected void HandleResultShare(IResult result)
	{
		if (result == null)
		{
			LastResponse = "Null Response\n";
			DebugConsole.Log(LastResponse);
			return;
		}
		
		LastResponseTexture = null;
		
		// Some platforms return the empty string instead of null.
		if (!string.IsNullOrEmpty(result.Error))
		{
			Status = "Error - Check log for details";
			LastResponse = "Error Response:\n" + result.Error;
			DebugConsole.Log(result.Error);
			if(OnFeedError != null)
				OnFeedError();
		}
		else if (result.Cancelled)
		{
			Status = "Cancelled - Check log for details";
			LastResponse = "Cancelled Response:\n" + result.RawResult;
			DebugConsole.Log(result.RawResult);
			
			if(OnFeedCancel != null)
				OnFeedCancel();
		}
		else if (!string.IsNullOrEmpty(result.RawResult))
		{
			Status = "Success - Check log for details";
			LastResponse = "Success Response:\n" + result.RawResult;
			DebugConsole.Log(result.RawResult);
			
			
			
			if(OnFeedOK != null)
				OnFeedOK();
		}
		else
		{
			LastResponse = "Empty Response\n";
			DebugConsole.Log(LastResponse);
		}
		
		
	}
	
	/// <summary>
	/// Uses the same order as HandleResultShare, except that an error or a cancel raises OnError
	/// and a success raises OnLogon.
	/// </summary>
	protected void HandleResult(IResult result)
	{
		if (result == null)
		{
			LastResponse = "Null Response\n";
			DebugConsole.Log(LastResponse);
			return;
		}
		
		LastResponseTexture = null;
		
		// Some platforms return the empty string instead of null.
		if (!string.IsNullOrEmpty(result.Error))
		{
			Status = "Error - Check log for details";
			LastResponse = "Error Response:\n" + result.Error;
			DebugConsole.Log(result.Error);
			if(OnError != null)
				OnError();
		}
		else if (result.Cancelled)
		{
			Status = "Cancelled - Check log for details";
			LastResponse = "Cancelled Response:\n" + result.RawResult;
			DebugConsole.Log(result.RawResult);
			
			if(OnError != null)
				OnError();
		}
		else if (!string.IsNullOrEmpty(result.RawResult))
		{
			Status = "Success - Check log for details";
			LastResponse = "Success Response:\n" + result.RawResult;
			DebugConsole.Log(result.RawResult);
			if(OnLogon != null)
				OnLogon();
		}
		else
		{
			LastResponse = "Empty Response\n";
			DebugConsole.Log(LastResponse);
		}
	}
	
	// Use this for initialization
	void OnEnable () 
	{
		// Init runs on every enable, so re-enabling the object after initialisation just calls
		// FB.ActivateApp again.
		Init();
		_instance = this;
	}

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}

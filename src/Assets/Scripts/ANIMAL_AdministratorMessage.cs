/*
 * Loads an administrator notice once, when the object wakes, from an assigned text asset or else
 * by downloading a text file whose name depends on the Italian flag. It then picks a line for the
 * device language and exposes that line with a flag telling callers whether to block play. The
 * object is kept across scene loads, and its last instance is reachable through getInstance.
 * Message stays empty until the coroutine has finished, and callers clear it with ResetMessage.
 */
using UnityEngine;
using System.Collections;

public class ANIMAL_AdministratorMessage : MonoBehaviour
{
	public  TextAsset	_localMessage	= null;
	
	private static ANIMAL_AdministratorMessage _instance = null;
	
	private bool		_blockGame		= false;
	private string		_currentMessage	= string.Empty;
	public 	string Message
	{
		get { return _currentMessage; }
	}
	public 	bool BlockGame
	{
		get { return _blockGame; }
	}
	
	public void ResetMessage()
	{
		_currentMessage = string.Empty;
	}
	
	public static ANIMAL_AdministratorMessage getInstance()
	{
		return _instance;	
	}
	
	
	private void ParseMessage(string message)
	{
		if(string.IsNullOrEmpty(message))
			return ;
		
		string[] split = message.Split(new char[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
		string match = "@en@";
		SystemLanguage language = Application.systemLanguage;
		switch(language)
		{
		case SystemLanguage.Italian:
		match = "@it@";
		break;
		}
		
		foreach(string message2 in split)
		{
			if(message2.Contains(match))
			{ 
				string[] split2 = message2.Split('@');
				if(!string.IsNullOrEmpty(split2[2]))
				{
					string[] split3 = split2[2].Split(new char[] { '#' }, System.StringSplitOptions.RemoveEmptyEntries);
					// The integer overload of Random.Range excludes its upper bound, so with three
					// choices Random.Range(0, 3) returns 0, 1 or 2.
					_currentMessage = split3[Random.Range(0, split3.Length)];
					if(split2[3] == "true")
					{
						_blockGame = true;	
					}
					else
					{
						_blockGame = false;	
						
					}
				}
				// An empty message never leaves the game blocked.
				if(string.IsNullOrEmpty(_currentMessage))
					_blockGame = false;	
			}
		}
		
		
	}
	
	private IEnumerator __checkMessage()
	{
		string message	= string.Empty;
		
		yield return new WaitForEndOfFrame();
		
		if(_localMessage != null)
		{
			message = _localMessage.text;
		}
		else
		{
			string url = ANIMAL_Urls.kAdministratorMessagePath + "administratorMessage.txt";
			if(ANIMAL_ITALIAN.IsItalian == false)
				url = ANIMAL_Urls.kAdministratorMessagePath + "administratorMessage_e.txt";
			WWW www = new WWW(url);
			yield return www;
			
			// A failed request or an empty body leaves message empty, so ParseMessage returns
			// without touching the current state.
			if(!(string.IsNullOrEmpty(www.error)) || (string.IsNullOrEmpty(www.text)))
			{
				DebugConsole.LogError(www.error);
				Debug.LogWarning(www.error);
			}
			else
			{
				message = www.text;
			}
		}
		
		ParseMessage(message);
	}
	

	
	void Awake()
	{
		_instance = this;
		_instance.StartCoroutine(__checkMessage());
		DontDestroyOnLoad(gameObject);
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

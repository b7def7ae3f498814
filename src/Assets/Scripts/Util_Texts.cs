/*
 * Loads a table of numbered, localized strings and serves them by code through static getters
 * backed by a single instance registered in Start. Start picks the system language, or the default
 * one when forced, and then takes one of three paths: parse the bundled TextAsset at once, let
 * Update start the Download coroutine from the per-language URL, or post the language to a server
 * URL in __downloadFromServer. Every path ends in _parseTexts, which rebuilds the code table, sets
 * the parsed flag and raises OnDownloadedText. Callers can poll isParsed or yield on
 * WaitingForCompletition before reading texts.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;

public class Util_Texts : MonoBehaviour
{
	/// <summary>
	/// One parsed entry: display text plus an optional tint and size, which _parseTexts defaults to
	/// white and 1 when the line omits them.
	/// </summary>
	[Serializable]
	public struct DataString
	{
		public string _text;
		public Color _color;
		public float _size;

		public override string ToString()
		{
			return "{" + _text + "; " + _size + "; " + _size + "}";
		}
	}

	/// <summary>
	/// Source for one language: the bundled file is the fallback, and the remote address is only
	/// read by Download.
	/// </summary>
	[Serializable]
	public struct DataText
	{
		public SystemLanguage _language;
		public TextAsset _localfile;
		public string _remotefile;
	}

	public delegate void DelegateDownloadedText();

	/// <summary>
	/// Drives Update: kDownload starts Download exactly once and moves to kWaitDownload, and
	/// Download sets kIdle when it finishes.
	/// </summary>
	private enum State
	{
		kIdle,
		kDownload,
		kWaitDownload
	}
	
	public bool _downloadTextsFromWeb;
	public bool _downloadFromServer;
	public SystemLanguage _defaultLanguage;
	public bool _forceUseDefaultLanguage;
	public List<DataText> _texts;
	
	/// <summary>
	/// Filled only by _parseTexts and emptied at the start of each parse, so a new load replaces
	/// every previous entry.
	/// </summary>
	private Dictionary<int, DataString> _codes = new Dictionary<int, DataString>();
	private State _state;
	private static Util_Texts _instance;
	private SystemLanguage _language;
	private bool _parsed;
	private List<string> _unique = new List<string>();

	/// <summary>
	/// Stays false until Start has registered the instance and a parse has completed.
	/// </summary>
	public static bool isParsed
	{
		get 
		{ 
			if (_instance == null)
			{
				return false;
			}
			return _instance._parsed; 
		}
	}
    public SystemLanguage Language
    {
        get { return _language; }
    }
    public static event DelegateDownloadedText OnDownloadedText;

	public static Util_Texts getInstance()
	{
		return _instance;
	}
	
	/// <summary>
	/// An unknown code, or a call before Start has run, yields a placeholder ending in the code
	/// rather than null.
	/// </summary>
	public static string getText(int index)
	{
		if (getInstance() == null)
		{
			return "No text n." + index;
		}
		if (getInstance()._codes.ContainsKey(index))
		{
			string buf = getInstance()._codes[index]._text;
			buf = buf.Replace('#', 'n');
			return buf;
		}
		return "No text n." + index;
	}
	
	/// <summary>
	/// Outputs are preset to white and 1, so they hold those values when the placeholder is
	/// returned.
	/// </summary>
	public static string getText(int index, out Color color, out float size)
	{
		color = Color.white;
		size = 1;
		if (getInstance() == null)
		{
			return "No text n." + index;
		}
		if (getInstance()._codes.ContainsKey(index))
		{
			color = getInstance()._codes[index]._color;
			size = getInstance()._codes[index]._size;
			return getInstance()._codes[index]._text;
		}
		
		
		return "No text n." + index;
	}

	/// <summary>
	/// Groups digits with dots: 1234567 gives rst=1, cent=234, mille=567 and "1.234.567"; 12345
	/// gives "12.345"; anything under 1000 is returned unformatted.
	/// </summary>
	public string toPointWithDot(int value)
	{
		int rst = value / (1000 * 1000);
		int cent =  (value - rst * 1000000) / 1000;
		int mille = (value - rst * 1000000) % 1000;
		
		string ret = string.Empty;
		if(value >= (1000 * 1000))
		{
			ret = rst + string.Format(".{0:000}", cent) + string.Format(".{0:000}", mille);
		}
		
		if(value < (1000 * 1000))
		{
			ret = cent + string.Format(".{0:000}", mille);		
		}
		
		if(value < 1000)
		{
			ret = value.ToString();
		}
		
		return ret;
	}

	public override string ToString()
	{
		string ret = string.Empty;
		foreach(KeyValuePair<int,DataString> kvp in _codes)
		{
			ret += "@" + kvp.Key + ";" + kvp.Value._text + ";";
			ret += "\n";
		}
		return ret;
	}

	void _parseTexts(string text)
	{
		string buffer = text;
		string[] lines = buffer.Split(new char[]{'\n'});
		_codes.Clear();
		foreach(string line in lines)
		{
			string[] rows = line.Split(new char[]{'@'});
			if (rows.Length > 1)
			{
				DataString data = new DataString();
				data._color = Color.white;
				data._size = 1;
				data._text = string.Empty;
				string value = rows[1];
				string[] sub_rows = value.Split(new char[]{';'});
				int _code = int.Parse(sub_rows[0]);
				data._text = sub_rows[1];
				
				// '#' marks a line break: "Hello#World" becomes "Hello" and "World" joined by a
				// newline.
				string[] sub_rows_text = data._text.Split('#');
				if (sub_rows_text.Length > 1)
				{
					data._text = string.Empty;
					for (int ii = 0; ii < sub_rows_text.Length; ii++)
					{
						string text_buf = sub_rows_text[ii];
						data._text += text_buf;
						if (ii < sub_rows_text.Length-1)
						{
							data._text += '\n';
						}
					}
				}

                System.Globalization.CultureInfo customCulture = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.CurrentCulture.Clone();
                customCulture.NumberFormat.CurrencyDecimalSeparator = ".";

				try
				{

					// An empty size field keeps the default 1, and a badly formatted one is logged
					// and also leaves 1.
					if (sub_rows.Length > 2 && sub_rows[2].Length > 0)
					{
                        data._size = Float.Parse(sub_rows[2], NumberStyles.Any, customCulture);
					}
				}
				catch (FormatException ex)
				{
					Debug.LogWarning(ex.Message + ": " + sub_rows[2]);
				}
                // The color field needs three comma-separated components, taken as red, green and
                // blue.
                if (sub_rows.Length > 3)
                {
                    string[] sub_color = sub_rows[3].Split(new char[] { ',' });
                    data._color = new Color(Float.Parse(sub_color[0], NumberStyles.Any, customCulture), Float.Parse(sub_color[1], NumberStyles.Any, customCulture), Float.Parse(sub_color[2], NumberStyles.Any, customCulture));
                }
				
				// A repeated code makes Add throw; the warning is logged and the first entry for
				// that code is kept.
				try
				{
					_codes.Add(_code, data);
				}
				catch(Exception ex)
				{
					Debug.LogWarning(data + ": " + ex.Message);
				}
			
			}
		}
		// Reached on every load path, including the local-file fallbacks, so subscribers hear
		// about each completed parse.
		_parsed = true;
        if (OnDownloadedText != null)
        {
            OnDownloadedText();
        }
	}

	/// <summary>
	/// Tries the requested language first, then the default language; the first matching list entry
	/// wins.
	/// </summary>
	private DataText _findDataTextFromLanguage(SystemLanguage lan)
	{
		foreach(DataText text in _texts)
		{
			if (lan == text._language)
			{
				return text;	
			}
		}
		
		foreach(DataText text in _texts)
		{
			if (_defaultLanguage == text._language)
			{
				return text;
			}
		}
		
		DebugConsole.LogError("Missing language. Create a default language!");
		Debug.LogError("Missing language. Create a default language!");
		
		
		// The returned empty struct has null file fields.
		return new DataText();
	}

	/// <summary>
	/// Fetches the remote file for the current language and, if the response text is empty, parses
	/// the bundled file for that language.
	/// </summary>
	IEnumerator Download()
	{
		DataText text = _findDataTextFromLanguage(_language);
		
		Debug.Log("*** WWW:Download");
		WWW www = new WWW(text._remotefile);
		float t = Time.time;
		yield return www;
		Debug.LogWarning("*** query time: " + (Time.time - t) + "sec");
		
		if (www.text.Length > 0)
		{
			_parseTexts(www.text);
			DebugConsole.Log("Loaded TEXTS");
		}
		else
		{
			Debug.LogWarning("Error download remote file, use local file!");
			DebugConsole.LogError("Error download remote file, use local file!");	
			_parseTexts(text._localfile.text);		
		}
		
		_state = State.kIdle;
	}

	IEnumerator __downloadFromServer(SystemLanguage language)
	{
		string table = string.Empty;
		// Only Italian, English and Arabic have server table codes; every other language requests
		// the Italian table.
		switch(language)
		{
		case SystemLanguage.Italian:
			table = "it";
			break;
		case SystemLanguage.English:
			table = "en";
			break;
		case SystemLanguage.Arabic:
			table = "ar";
			break;
		default:
			table = "it";
			break;
		}
		
		string url = ANIMAL_Urls.kText;

		yield return new WaitForEndOfFrame();
        WWWForm form = new WWWForm();
        form.AddField("language", table);
        Debug.Log("*** WWW:__downloadFromServer");
        WWW www = new WWW(url, form);
        float t = Time.time;
		yield return www;
        Debug.LogWarning("*** query time: " + (Time.time - t) + "sec");
        // A transport error or an empty body both fall back to the bundled file.
        if (!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.text))
		{
			DebugConsole.LogWarning("Util_Texts: " + www.error);
			// The fallback is chosen from the _language field, not from the language argument.
			DataText text = _findDataTextFromLanguage(_language);
			_parseTexts(text._localfile.text);
		}
		else
		{
			_parseTexts(www.text);
		}
		
		yield return null;
	}
	
	public void DownloadFromServer()
	{
		_language = Application.systemLanguage;
		
		if (_forceUseDefaultLanguage)
		{
			_language = _defaultLanguage;
		}
		
		StartCoroutine(__downloadFromServer(_language));
	}

	/// <summary>
	/// Kept alive across scene loads so the static getters keep working after the first scene is
	/// unloaded.
	/// </summary>
	void Start()
	{
		DontDestroyOnLoad(this);
		_instance = this;
		
		_language = Application.systemLanguage;
		if (_forceUseDefaultLanguage)
		{
			_language = _defaultLanguage;
		}
		
		if (_downloadFromServer) 
		{
			DownloadFromServer();
		}
		else
		{
			if (!_downloadTextsFromWeb)
			{	
				DataText language = _findDataTextFromLanguage(_language);	
				_parseTexts(language._localfile.text);
			}
			else
			{
				_state = State.kDownload;
			}
		}
	}
	
	/// <summary>
	/// Update only matters for the web-download path, where it turns the kDownload request into a
	/// single coroutine start.
	/// </summary>
	void Update()
	{
		switch(_state)
		{
		case State.kIdle:
			break;
		case State.kDownload:
			{
				StartCoroutine(Download());	
				_state = State.kWaitDownload;
			}
			break;
		case State.kWaitDownload:
			break;
		}
	}
	
	/// <summary>
	/// Waits a frame, then builds a 32-character GUID string without separators, retrying until it
	/// is not yet in _unique, and stores it.
	/// </summary>
	IEnumerator _addRandomCode()
	{		
		string GuidString = string.Empty;
		while(true)
		{
			yield return new WaitForEndOfFrame();
			Guid g = Guid.NewGuid();
			GuidString = g.ToString();
			GuidString = GuidString.Replace("=",string.Empty);
			GuidString = GuidString.Replace("+",string.Empty);
			GuidString = GuidString.Replace("-",string.Empty);
			if (_unique.IndexOf(GuidString) != -1)
			{
				continue;
			}
			break;
		}
		_unique.Add(GuidString);
	}
	
	/// <summary>
	/// Starts one generator per frame until the list reaches count, then logs every code.
	/// </summary>
	IEnumerator RandomCode(int count)
	{
		_unique.Clear();
		while(_unique.Count < count)
		{
			StartCoroutine(_addRandomCode());
			yield return new WaitForEndOfFrame();
		}
		foreach(string cod in _unique)
		{
			DebugConsole.LogWarning(cod);
		}
	}
	
	/// <summary>
	/// Yields once per frame until a parse has finished; with no load path running it never ends.
	/// </summary>
	public IEnumerator WaitingForCompletition()
	{
		while(_parsed == false)
		{
			yield return new WaitForEndOfFrame();
		}
		yield break;
	}
}

/*
 * Runs as a persistent singleton that, on Awake, reads a system message in XML and decides whether
 * the running build is outdated. The XML comes from _localMessage when assigned; otherwise the
 * Italian or English file under kAdministratorMessagePath is downloaded. ParseMessage fills
 * _currentMessage, _buildGame, _blockGame and _link. It clears the message again when the
 * installed build is already new enough. Message then treats _currentMessage as a text id for
 * Util_Texts, and BlockGame and Link expose the other two values.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

using System.Xml.Serialization;
using System.Xml.Linq;
using System.Linq;

public class ANIMAL_UpdateMessage : MonoBehaviour
{
    #region Inspector
    public TextAsset _localMessage;
    #endregion

    #region Fields

    static ANIMAL_UpdateMessage _instance;
	
	string 	_currentMessage	= string.Empty;
	
	/// <summary>
	/// Stays 1 until a build element is parsed.
	/// </summary>
	float 	_buildGame		= 1;

    /// <summary>
    /// Stays false when the download fails or the file cannot be parsed before blockgame is read.
    /// </summary>
    bool _blockGame = false;

    string _link = string.Empty;

    //Public getters
    public string Link
    {
        get { return _link; }
    }

    public string Message
	{
		get 
		{ 
			// ParseMessage leaves the id followed by "\n". For example, "5001#" becomes "5001\n",
			// which int.Parse accepts because trailing white space is allowed. A value of
			// "5001#5002" becomes "5001\n5002\n", which int.Parse rejects with a FormatException.
			if (!string.IsNullOrEmpty(_currentMessage))
				return Util_Texts.getText(int.Parse(_currentMessage));
				return string.Empty;
		}
	}

    public bool BlockGame
    {
        get { return _blockGame; }
    }
    
    public void ResetMessage()
	{
		_currentMessage = string.Empty;
	}

    #endregion

    #region Public static functions
    public static ANIMAL_UpdateMessage getInstance()
		{
			return _instance;
		}
	#endregion

		bool ParseMessage(string message)
		{
			XDocument doc = XDocument.Parse(message);
			if(doc!=null)
			{
				XElement el = doc.Root.Element("desc"); ;
                if (el == null)
                    return false;

				// An empty desc value returns false without touching _currentMessage, so any
				// earlier message is kept.
				if (string.IsNullOrEmpty(el.Attribute("value").Value))
					return false;

                string str = string.Empty;
                string bugs = string.Empty;

                try
                {
                    str = el.Attribute("value").Value;
                }
                catch (System.FormatException f)
                {
                    Debug.LogWarning(f.Message);
                    str = el.Attribute("value").Value;
                }
                
                char[] delimiterChars = { '#' };
                // Empty pieces are dropped, so "#a##b#" yields "a" and "b", and the loop builds
                // "a\nb\n".
                string[] words = str.Split(delimiterChars, System.StringSplitOptions.RemoveEmptyEntries);

                _currentMessage = string.Empty;

                foreach (string word in words)
				{
                    _currentMessage += word;
                    _currentMessage += "\n";
                }

                // Unlike desc and linkandroid, build and blockgame are read without a null check,
                // so the file must contain both.
                el = doc.Root.Element("build");
                string tmp = el.Attribute("value").Value;
                _buildGame = Float.Parse(tmp, NumberStyles.Any,null);
				
				el = doc.Root.Element("blockgame");
                string tmp2 = el.Attribute("value").Value;
                // bool.Parse accepts only "true" or "false", ignoring case and surrounding spaces.
                _blockGame = bool.Parse(tmp2);

                el = doc.Root.Element("linkandroid");
                if (el != null)
                {
                    _link = el.Attribute("value").Value;
                }
                else
                {
                    _link = "https://www.gamehome.example/home";
                }

                // If the file requires 1.3 and Build is 1.2, the message is kept and true is
                // returned. With Build 1.3 or higher, the message is cleared. _blockGame and _link
                // keep their parsed values in both cases.
                if (ANIMAL_GameVersion.Build >= _buildGame)
                {
                    _currentMessage = string.Empty;
                    return false; //sto usando una nuova versione tutto ok
                }
            }
            else
                return false;

            return true;
        }

        IEnumerator __checkMessage()
        {
            string message = string.Empty;

            yield return new WaitForEndOfFrame();

            if (_localMessage != null)
            {
                message = _localMessage.text;
            }
            else
            {
                //using server
                string url = ANIMAL_Urls.kAdministratorMessagePath + "systemMessage.xml";

                // Non-Italian players get the "_e" file.
                if (!ANIMAL_ITALIAN.IsItalian)
                    url = ANIMAL_Urls.kAdministratorMessagePath + "systemMessage_e.xml";

                WWW www = new WWW(url);
                yield return www;

                // On a download error or an empty body, the coroutine logs and stops, leaving
                // _currentMessage empty and BlockGame false.
                if (!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.text))
                {
                    DebugConsole.LogError(www.error);
                    Debug.LogWarning(www.error);
                    yield break;
                }

                message = www.text;
            }

            if (!ParseMessage(message))
            {
                yield break;
            }
        }

		//*-----------------*
        // IT'S ALL STUFF MONOBEHAVIOUR
        //*-----------------*

        void Awake()
    {
        _instance = this;
        // The check starts in the same Awake that registers the instance and marks it persistent,
        // so it keeps running across scene loads.
        _instance.StartCoroutine(__checkMessage());
        DontDestroyOnLoad(gameObject);
    }
}

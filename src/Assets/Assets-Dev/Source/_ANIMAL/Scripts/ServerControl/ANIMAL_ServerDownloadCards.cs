/*
 * Brings locally saved card images up to date with a card list, through a state machine that
 * Update advances one step per frame. The list comes from _downloadFromLocal when assigned,
 * otherwise from ANIMAL_Urls.kCards. Only entries past the count stored in download.bin are
 * fetched, one at a time, as PNGs saved through Util_Texture2D. The result goes out through the
 * static OnImagesDownloaded or OnImagesError events, and then the object destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class ANIMAL_ServerDownloadCards: MonoBehaviour
{
	public TextAsset _downloadFromLocal;
    public tk2dUIProgressBar _progressBar;
    public tk2dUIProgressBar _progressSingleBar;
	public tk2dTextMesh _currentFile;
	public tk2dTextMesh _textProgress;
	public delegate void DelegateDownloadedImages( int count );
	public delegate void DelegateDownloadedImagesError();
	public static event DelegateDownloadedImages OnImagesDownloaded;
	public static event DelegateDownloadedImagesError OnImagesError;
	
	List<string> _images = new List<string>();
	List<string> _errors = new List<string>();
	string _tempArgs = string.Empty;
	
	const float TIMEOUT = 5.0f;
	float _timeout = TIMEOUT;
	/// <summary>
	/// Retries allowed per image after an error whose text contains "400": the first request plus
	/// up to 3 more, so at most 4 tries.
	/// </summary>
	const int _MAXATTEMPTS = 3;
	
	int _oldimagescount = 0;
	int _newimagescount = 0;
	
	// Download
	int _states = (int)State.kIdle;
	int _count = 0;
	int _countDownloaded = 0;
	int _attempts = 0;
	private struct ItemToDownload
	{
		public string _name;
		public string _url;
	};
	ItemToDownload _currentItemToDownload;
	
    private static ANIMAL_ServerDownloadCards _instance = null;
    public static ANIMAL_ServerDownloadCards Instance { get { return _instance; } }
	
	/// <summary>
	/// Keeps only lines containing '@' and takes the first non-empty '@'-separated piece, so
	/// "fox01@3" gives "fox01". '\r' also splits, so CRLF text breaks into clean lines.
	/// </summary>
	List<string> getListImagesFromString( string args )
	{
		List<string> list = new List<string>();
	
		char[] splitters = new char[] { '\n', '\r' };
		
		string[] row = args.Split( splitters, System.StringSplitOptions.RemoveEmptyEntries );	
		
		foreach( string s in row )
        {
			char[] splittersString = new char[] { '@' };	
			
			if( s.Contains("@") )
			{
				string[] boh = s.Split( splittersString, System.StringSplitOptions.RemoveEmptyEntries );	
				if( boh.Length > 0 )
				{
					list.Add( boh[0] );
				}
			}
		}
		
		return list;
	}
	
	/// <summary>
	/// Counts the entries in the list saved by saveCardsDownloaded, read with
	/// BinaryReader.ReadString to match BinaryWriter.Write(string); returns 0 when no file exists
	/// yet.
	/// </summary>
	int getSavedCardsCount()
	{
		string file = Application.persistentDataPath + "/download.bin";

		if( File.Exists( file ) )
		{
			FileStream f = File.Open( file, FileMode.Open );
			BinaryReader b = new BinaryReader( f );
			
			string args = b.ReadString();
			
			f.Close();
			
			List<string> listCount = getListImagesFromString(args);
			return listCount.Count;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Overwrites download.bin with the whole list text, so the next run's count starts from this
	/// list's length.
	/// </summary>
	void saveCardsDownloaded( string args)
	{
		string file = Application.persistentDataPath + "/download.bin";
		FileStream f = File.Create( file );
		BinaryWriter writer = new BinaryWriter( f );
		writer.Write( args );
		f.Close();
	}
	
	List<ItemToDownload> _urlsToDownload = new List<ItemToDownload>();
		
	void DownloadedCard()
	{
		EnumState = (int)State.kDownloadedCards;
		
		// If any image failed, the saved list is left unchanged, so the same range is fetched
		// again on the next run.
		if( _errors.Count == 0 )
		{
			if( OnImagesDownloaded != null )
			{
				OnImagesDownloaded( _count );
			}
			
			saveCardsDownloaded( _tempArgs );
		}
		else
		{
			if( OnImagesError != null )
			{
				OnImagesError();
			}
		}
		
		// The object is destroyed on both outcomes; the events are static, so subscribers outlive
		// it.
		Destroy( gameObject );
	}
	
	void Awake( )
    {
        if( _instance == null )
        {
            DontDestroyOnLoad( gameObject );
            _instance = this;
        }
        else if( _instance != this )
        {
            Destroy( gameObject );
        }
	}
	
	void Start()
	{
		EnumState = (int)State.kIdle;
	}
		
	enum State
	{
		kIdle,
		kCheckServer,
		kCheckingServer,
		kCheckedServer,
		kDownloadCard,
		kDownloadingCard,
		kDownloadNextCard,
		kDownloadedCards,
		kError
	};
	
	//--------
	// UPDATE
	//--------
	
	private WWW www;

	public int EnumState
	{
		get{ return _states; }
		set{ _states = value; }
	}
	
	float _lastProgress = -1;


	void Update()
	{
		switch( (State)EnumState )
		{
		case State.kIdle:
			_states = (int)State.kCheckServer;
			break;
			
		case State.kError:
			DebugConsole.LogError("+ Error download file cards");
			_states = (int)State.kIdle;
			if( OnImagesError != null )
			{
				OnImagesError();
			}
			Destroy( gameObject );
			break;
			
		case State.kCheckServer:
			
			if( _downloadFromLocal != null )
			{
				_tempArgs = _downloadFromLocal.text;
				_images = getListImagesFromString(_tempArgs);
				EnumState = (int)State.kCheckedServer;
			}
			else
			{
				string s = ANIMAL_Urls.kCards;

				www = new WWW( s );
				EnumState = (int)State.kCheckingServer;
				_timeout = TIMEOUT;
			}
			break;
			
		case State.kCheckingServer:
			
			// While the request is open, the timeout drops here every frame and again below when
			// progress is unchanged. A stuck request therefore loses 2 x deltaTime per frame and
			// hits kError after about 2.5 s.
			_timeout -= Time.deltaTime;
			
			if( www.isDone )
			{
				Debug.Log( www.text );
				
				_tempArgs = www.text;
				
				if( www.error != null )
				{
					_tempArgs = string.Empty;	
					DebugConsole.LogError( www.error );
				}
				else
				{
					_tempArgs = www.text;
				}
				
				if( _tempArgs.Length == 0 )
				{
					EnumState = (int)State.kError;
				}
				else
				{
					_images = getListImagesFromString(_tempArgs);
					EnumState = (int)State.kCheckedServer;
				}
			}
			else
			{
				float progress = www.progress;
				
				if( _lastProgress == progress )
				{
					_timeout -= Time.deltaTime;
				}
				else
				{
					_timeout = TIMEOUT;
					_lastProgress = progress;
				}
				
				if( _timeout < 0 )
				{
					www = null;
					EnumState = (int)State.kError;
				}	
			}
			
			break;
		
		case State.kCheckedServer:
			
			_oldimagescount = getSavedCardsCount();
			_newimagescount = _images.Count;
			
			if( _oldimagescount == _newimagescount )
			{
				_count = 0;
				DebugConsole.Log("* no card downloaded");
			}
			else
			{
				// New entries are assumed to be appended: 10 saved and 13 listed gives _count 3
				// and downloads _images[10] to _images[12].
				_count = _newimagescount-_oldimagescount;
			}
			
			EnumState = (int)State.kDownloadCard;
			
			if( _count > 0 )
			{
				string s = ANIMAL_Urls.kCardsPath;
				
				int i = 0;
				for( int u = _oldimagescount; u < _newimagescount ; ++u )
				{
					ItemToDownload item = new ItemToDownload();
					item._name = _images[u];
					item._url = s + item._name + ".png";
					_urlsToDownload.Add( item );
					
					i++;
				}

				EnumState = (int)State.kDownloadNextCard;
			}
			else
			{
				// With nothing new, the finish path runs in this same frame and still rewrites
				// download.bin.
				DownloadedCard();
			}
			
			break;
		
		case State.kDownloadingCard:
		
			// _countDownloaded rises when a download starts, so the first of 3 files already shows
			// 1/3, or 33%.
			float p = (float)_countDownloaded/(float)_count;

			if( _progressBar != null )
			{
				_progressBar.Value = p;
				
				if( _textProgress != null )
				{
					_textProgress.text = ((int)(p*100)).ToString() + "%";	
				}
			}
			

			if( www.isDone )
			{
				// _progressSingleBar and _currentFile are dereferenced directly, so both must be
				// assigned.
				_progressSingleBar.Value = 0;
				
				if( www.error != null )
				{
					// Only errors whose text contains "400" are retried, by reissuing the same
					// URL; any other error fails the whole run.
					if( www.error.Contains("400") )
					{
						DebugConsole.LogWarning("* " + www.error + " " + _currentItemToDownload._name );
						
						if( _attempts < _MAXATTEMPTS )
						{
							www = new WWW( _currentItemToDownload._url );	
							_attempts++;
						}
						else
						{
							_errors.Add( _currentItemToDownload._name );
							DebugConsole.LogError("+ " + www.error);
							
							www = null;
							EnumState = (int)State.kError;
						}
					}
					else
					{
						_errors.Add( _currentItemToDownload._name );
						DebugConsole.LogError("+ " + www.error);
							
						www = null;
						EnumState = (int)State.kError;
					}
				}
				else
				{
					Texture2D t = www.texture;
					
					// A missing texture is recorded and the loop moves on, so the run finishes but
					// then reports OnImagesError.
					if(t==null)
					{
						_errors.Add( _currentItemToDownload._name );
					}
					else
					{
						Util_Texture2D.Save( _currentItemToDownload._name + ".png", t );
					}

					Resources.UnloadUnusedAssets();
					  
					EnumState = (int)State.kDownloadNextCard;
				}
			}
			else
			{
				float progress = www.progress;
				_progressSingleBar.Value = progress;
				
				// Here the timeout falls once per frame while progress is unchanged and resets
				// when it moves, so a 5 s stall ends in kError.
				if( _lastProgress == progress )
				{
					_timeout -= Time.deltaTime;
				}
				else
				{
					_timeout = TIMEOUT;
				}
				
				if( _timeout < 0 )
				{
					www = null;
					EnumState = (int)State.kError;
				}	

				_lastProgress = progress;
			}
			break;
			
		case State.kDownloadNextCard:
			
			// Items leave the front of the queue in list order, and the retry count and timeout
			// reset for each.
			if( _urlsToDownload.Count > 0 )
			{
				EnumState = (int)State.kDownloadingCard;
				_currentItemToDownload = _urlsToDownload[0];
				_urlsToDownload.RemoveAt(0);
				
				_timeout = TIMEOUT;
				_attempts = 0;
				www = new WWW( _currentItemToDownload._url );
	
				_countDownloaded++;

				DebugConsole.Log("* download: " + _currentItemToDownload._name );
				
				_currentFile.text = Util_Texts.getText( 20012 ) + _currentItemToDownload._name;
			}
			else
			{
				DownloadedCard();
			}
			
			break;
			
		case State.kDownloadedCards:
			break;
		}
	}
}

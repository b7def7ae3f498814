/*
 * Tracks whether the server is reachable and publishes the result through the static IsConnect
 * flag and the OnPingDone and OnPingError events. With _useWWW set, a coroutine requests
 * ANIMAL_Urls.kServerPing, waits 5 s after each reply and repeats. Otherwise, Update sends a Unity
 * Ping to IPServer every _constTimeToNextPing seconds. OnPingError fires once per run of failures,
 * until a success clears _checkError.
 */
using UnityEngine;
using System.Collections;

public class ANIMAL_ServerPing: MonoBehaviour
{
	// the setting ANIMAL_SERVER points the ping at that server, as it does ANIMAL_Urls
	static string IPServer = string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("ANIMAL_SERVER")) ? "74.125.232.146" : new System.Uri(ANIMAL_Urls.kServer).Host;
	private Ping ping;
	
	private float _timeToNextPing = 0;
	public float _constTimeToNextPing = 2;
	private float _timeToError = 0;
	private bool _checkError = false;
	private bool _pingDone = false;
	
	public bool _useWWW = true;
	
	public delegate void PingDone();
	public delegate void PingError();
	
	public static event PingDone OnPingDone;
	public static event PingError OnPingError;
				
	public static bool IsConnect;
	
    private static ANIMAL_ServerPing _instance = null;
	
    void Awake()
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
		
		if( !_useWWW )
		{
			ping = new Ping( IPServer );
		}
	}
	
	IEnumerator __update()
	{
		while( true )
		{
			Debug.Log("*** WWW:__update");
			WWW www = new WWW( ANIMAL_Urls.kServerPing );
			float t = Time.time;
			yield return www;
			
			Debug.LogWarning("*** query time: " + (Time.time-t).ToString() + "sec");
			
			// Success needs both no error and a non-empty body; OnPingDone fires on every success.
			if( !string.IsNullOrEmpty( www.error ) || string.IsNullOrEmpty( www.text )  )
			{
				DebugConsole.LogError( www.error );
				IsConnect = false;
			
				if( OnPingError != null && !_checkError )
				{
					DebugConsole.Log( "- ping: Error");
					_checkError = true;
					OnPingError();
				}
			}
			else
			{
				DebugConsole.Log( "Internet done!");
				_pingDone = true;

				_timeToError = 0;
				_checkError = false;
				IsConnect = true;
			
				if( OnPingDone != null )
				{
					OnPingDone();
				}
			}
		
			yield return new WaitForSeconds( 5.0f );
		}
	}
	
	// Use this for initialization
	void Start()
	{
		if( _useWWW )
		{
			StartCoroutine( __update() );
		}
	}
	
	void Update()
	{
		if( _useWWW )
		{
			return;	
		}

		if( ping!=null && ping.isDone )
		{
			if( !_pingDone )
			{
				_pingDone = true;
				
				DebugConsole.Log( "ping: " + ping.time + "ms");
				_timeToError = 0;
				_checkError = false;
				IsConnect = true;
			
				if( OnPingDone != null )
				{
					OnPingDone();
				}
			}
		}
		else
		{
			_timeToError += Time.deltaTime;
			
			// _timeToError is reset only by a finished ping, so it keeps growing across restarted
			// pings. With the default 2 s interval, the error fires after more than 5 s without a
			// reply.
			if( _timeToError > _constTimeToNextPing + 3 )
			{
				IsConnect = false;
			
				if( OnPingError != null && !_checkError )
				{
					DebugConsole.Log( "- ping: Error");
					_checkError = true;
					OnPingError();
				}
			}
		}		
		
		_timeToNextPing += Time.deltaTime;
		
		// Each interval destroys the old Ping and starts a new one, clearing _pingDone so the next
		// reply counts again.
		if( _timeToNextPing > _constTimeToNextPing )
		{
			_timeToNextPing = 0;
			_pingDone = false;
			
			if( ping != null )
			{
				ping.DestroyPing();
			}
				
			ping = new Ping( IPServer );
		}
	}
}

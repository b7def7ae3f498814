using UnityEngine;

public class Util_DeactiveEnableWithPlatform : MonoBehaviour 
{
	public bool WindowsAndMac;
	public bool WindowsStore;
	public bool WindowsPhone;
	public bool Apple;
	public bool Android;
	public bool _Editor;

	public bool value;

	// Use this for initialization
	void Start () 
	{
		bool match = false;
#if UNITY_STANDALONE_WIN || UNITY_STANDALONE_OSX
		if(WindowsAndMac) match = true;
#endif
#if UNITY_WSA || UNITY_METRO
		if(WindowsStore) match = true;
#endif
#if UNITY_WP8 || UNITY_WP_8_1
		if(WindowsPhone) match = true;
#endif
#if UNITY_IOS || UNITY_IPHONE
		if(Apple) match = true;
#endif
#if UNITY_ANDROID
		if(Android) match = true;
#endif
#if UNITY_EDITOR
		if(_Editor) match = true;
#endif
		
		if(match) gameObject.SetActive (value);
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}

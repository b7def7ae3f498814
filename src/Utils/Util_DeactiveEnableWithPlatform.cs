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
		if(Android) gameObject.SetActive(value);
		
		if(Android) gameObject.SetActive (value);
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}

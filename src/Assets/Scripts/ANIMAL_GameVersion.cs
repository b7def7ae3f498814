/*
 * Exposes the inspector-set version and build number through static properties that read the last
 * enabled instance, and keeps that object across scene loads. Version returns 1 while no instance
 * has been enabled.
 */
using UnityEngine;

public class ANIMAL_GameVersion : MonoBehaviour 
{
	static private ANIMAL_GameVersion _instance = null;
	public	float			_version	= 0;
	public	int			_build		= 1;
	
	static public float Version
	{
		get
		{
			if(_instance != null)
				return _instance._version;
			return 1;
		}
	}
	
	static public float Build
	{
		get
		{
			return _instance._build;
		}
	}
	
	void OnEnable()
	{
		_instance = this;
	}
	
	// Use this for initialization
	void Start () 
	{
		DontDestroyOnLoad(gameObject);
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}

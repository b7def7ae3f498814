/*
 * Holds an inspector-set language flag, keeps it across scene loads and lets code read it
 * statically through IsItalian, which stays false until an instance has woken.
 */
using UnityEngine;

public class ANIMAL_ITALIAN : MonoBehaviour 
{
	public  bool	_isItalian	= false;
	
	public static ANIMAL_ITALIAN _instance = null;
	
	public static bool IsItalian
	{
		get
		{
			if(_instance != null)
				return _instance._isItalian;
			return false;
		}
	}
	
	void Awake()
	{
		_instance = this;
		DontDestroyOnLoad(this);
	}
}

/*
 * Downloads textures through one static instance. DownloadTexture2D starts a WWW request on it,
 * and subscribers to OnDownloadTexture2D receive the URL and the texture when it arrives.
 */
using UnityEngine;
using System.Collections;

public class Util_DownloadSprite : MonoBehaviour 
{
	public delegate void DelegateDownloadTexture2D(string url, Texture2D texture);
	public static event DelegateDownloadTexture2D OnDownloadTexture2D;
	
	private static Util_DownloadSprite _instance = null;
	
	// Use this for initialization
	void Start () 
	{
		// DownloadTexture2D needs this Start to have run first, because it starts its coroutine on
		// _instance.
		_instance = this;
	}
	
	IEnumerator Download(string tag, string url)
	{
		Debug.Log("*** WWW:__update");
		
		WWW www = new WWW(url);
		float _time = Time.time;
		yield return www;
		
		Debug.LogWarning("*** query time: " + (Time.time - _time).ToString() + "sec");
		
		// Handlers run before the texture is passed to Resources.UnloadAsset below, so they must
		// use it during the callback.
		if(OnDownloadTexture2D != null) OnDownloadTexture2D.Invoke(url, www.texture);
		
		Resources.UnloadAsset(www.texture);
		Resources.UnloadUnusedAssets();
	}
	
	public static void DownloadTexture2D(string url)
	{
		_instance.StartCoroutine(_instance.Download(url, url));
	}
}

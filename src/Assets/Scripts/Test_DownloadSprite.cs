/*
 * Exercises a download, save and reload cycle for one card image. Start subscribes to the download
 * event and requests the texture. The handler saves the texture under the last path segment of its
 * URL, and a coroutine reloads that file after a second and puts it on the child named Sprite.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class Test_DownloadSprite : MonoBehaviour {

	string	url = ANIMAL_Urls.kCardsPath + "1001.png";
	
	void Start () {
		Util_DownloadSprite.OnDownloadTexture2D += HandleOnDownloadTexture2D;
		Util_DownloadSprite.DownloadTexture2D(url);
	}

	IEnumerator TestSpriteFromDisk(string file)
	{
		yield return new WaitForSeconds(1);
		
		Texture2D texture = Util_Texture2D.Load(file);
		if (texture != null) {
			DebugConsole.Log("* Created sprite " + file);
			// The sprite covers the whole texture, pivots at its centre and uses 40 pixels per
			// unit.
			Sprite spriteNew 		= Sprite.Create(texture , new Rect(0,0,texture.width,texture.height) ,new Vector2(0.5f,0.5f) , 40);
			
			Transform spriteT 		= transform.FindChild("Sprite");
			SpriteRenderer spriteOld 	= spriteT.gameObject.GetComponent<SpriteRenderer>();
			spriteOld.sprite 		= spriteNew;

		} else {
			DebugConsole.LogError("- Error load texture:" + file + ", from HDD");
		}
	}
	
	void HandleOnDownloadTexture2D (string url, Texture2D texture) {
		DebugConsole.Log("* Downloaded " + url);
		 // For a URL ending in /1001.png, the last non-empty segment is 1001.png, which is used
		 // both as the saved file name and as the name reloaded.
		 string[] urlSplit  = url.Split(new char[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
		Util_Texture2D.Save(urlSplit[urlSplit.Length-1], texture);
		StartCoroutine(TestSpriteFromDisk(urlSplit[urlSplit.Length-1]));
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

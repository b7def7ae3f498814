/*
 * Keeps the player's coin balance in a static field shared by every instance, fetches it from a
 * server, checks whether a price is affordable and deducts spent coins. Refresh, called from
 * Start, starts a coroutine that posts a user id and parses the reply as the new balance. Remove
 * posts a deduction, can spawn flying particles, then counts the local balance down over several
 * frames. Update copies the balance into an attached text mesh each frame, so the countdown shows
 * as an animated number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class ANIMAL_BazarUserMonay : MonoBehaviour {

	public GameObject _particle;
	/// <summary>
	/// Static, so every instance reads and writes one balance; it stays 0 until the first fetch
	/// succeeds.
	/// </summary>
	public static int _coins = 0;

	private tk2dTextMesh _text;

	public IEnumerator __userGetCoins( int id ){
		
		WWWForm form = new WWWForm();
		form.AddField("user_id", id);

		Debug.Log("*** WWW:ANIMAL_Gui get coins by user id");
		WWW www = new WWW(ANIMAL_Urls.kCoinsGet, form); 
		yield return www;
		
		if (!string.IsNullOrEmpty(www.error)) {
			DebugConsole.LogError(www.error);
		} else {
			Debug.Log(www.text);
			
			try{
				
				// A non-numeric reply throws here and leaves the previous balance as it was.
				_coins = int.Parse(www.text);

			}catch(Exception e){
				
				DebugConsole.LogWarning(string.Concat("__userGetCoins: ", e.Message));
				Debug.LogWarning(e.Message);
			}
	    }
	}

	public void Refresh(){

		// A negative player id, or no game data instance at all, falls back to a fixed id.
		if( ANIMAL_GameData.Instance != null ){
			
			if( ANIMAL_GameData.Instance.Player.GetID() < 0 ){
				
				StartCoroutine(__userGetCoins(77940));
				
			}else{
				
				StartCoroutine(__userGetCoins(ANIMAL_GameData.Instance.Player.GetID()));
			}
			
		}else {
			
			StartCoroutine(__userGetCoins(77940));
		}
	}

	public bool WeCanBuyIt( int coins ){

		// A price equal to the balance counts as affordable.
		if( coins > _coins ){
						
			return false;
		}
		return true;
	}

	private IEnumerator __useParticle( Vector3 target, int counter ){
		
		for( int i = 0; i < counter; i++ ){
			
			GameObject o = GameObject.Instantiate(_particle) as GameObject;
			o.transform.position = transform.position;
			o.SetActive(true);
            o.GetComponent<ANIMAL_GuiParticle>().Play(target);
			// Each spawn waits a random delay drawn from a normal distribution, so particles leave
			// at uneven intervals.
			yield return new WaitForSeconds(RandomFromDistribution.RandomRangeNormalDistribution(0, 0.05f, RandomFromDistribution.ConfidenceLevel_e._60));
		}
	}
	
	public IEnumerator Remove( int coins, bool useParticles, Vector3 particlesTarget ){
		
		yield return new WaitForEndOfFrame();
		
		if( useParticles ){

			// The particle count grows more slowly than the amount: 600 coins gives 600/20 = 30
			// particles, 5 coins gives 5, and 0 or less gives none.
			if( coins >= 1000 ){
				
				StartCoroutine(__useParticle(particlesTarget, coins/30));
				
			}else if( coins >= 500 ){

				StartCoroutine(__useParticle(particlesTarget, coins/20));
				
			}else if( coins >= 100 ){
				
				StartCoroutine(__useParticle(particlesTarget, coins/6));
				
			}else if( coins >= 50 ){
				
				StartCoroutine(__useParticle(particlesTarget, coins/8));
				
			}else if( coins >= 25 ){
				
				StartCoroutine(__useParticle(particlesTarget, coins/7));
				
			}else if( coins >= 10 ){
				
				StartCoroutine(__useParticle(particlesTarget, coins/2));
				
			}else if( coins >= 1 ){
				
				StartCoroutine(__useParticle(particlesTarget, coins));
			}
		}

		WWWForm form = new WWWForm();
		if( ANIMAL_GameData.Instance != null ){
			
			if( ANIMAL_GameData.Instance.Player.GetID() < 0 ){
				
				form.AddField("user_id", "77940");
				
			}else{
				
				form.AddField("user_id", ANIMAL_GameData.Instance.Player.GetID().ToString());
			}
			
		}else {
			
			form.AddField("user_id", "77940");
		}
		form.AddField("coins", coins.ToString());
		
		Debug.Log("*** WWW:ANIMAL_Gui get coins by user id");
		WWW www = new WWW(ANIMAL_Urls.kCoinsRemove, form); 
		yield return www;
		
		if (!string.IsNullOrEmpty(www.error)) {
			DebugConsole.LogError(www.error);
		} else {
			Debug.Log(www.text);
			
			// The local balance changes only after the server call succeeds, stepping down by 100,
			// 10 or 1 per frame: 235 goes to 135, 35, 25, 15, 5, then 4 down to 0, taking 11
			// frames.
			while( coins > 0 ){
				
				if( coins > 100 ){
					_coins -= 100;
					coins -= 100;

				}else if( coins > 10 ){
					_coins -= 10;
					coins -= 10;

				}else{

					_coins--;
					--coins;
				}
				yield return new WaitForEndOfFrame();
			}
		}
	}
	// Use this for initialization
	void Start () {

		_text = this.GetComponent<tk2dTextMesh>();
		Refresh();
	}
	
	// Update is called once per frame
	void Update () {

		if( _text != null ){

			_text.text = _coins.ToString();
		}
	}
}

/*
 * Shows a dungeon door as one of two child icons, Open or Close under IconDoorOpenClose, and
 * reports presses through two static events that carry the door and its destination room's _x and
 * _y. The _opened flag is the only state. Open, Close and the delayed animated open set it
 * together with the icon visibility, and OnEnable reapplies it so a reactivated door shows its
 * last state. The animated open and the close shake use the icon references cached by Open, Close
 * or OnEnable, so one of these must have run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ANIMAL_DungeonDoor : MonoBehaviour {

	// -----------------------------------------------------
	// Funzione per il pressed
	// -----------------------------------------------------
	public delegate void DelegateOpenRoom( ANIMAL_DungeonDoor target , int x , int y );
    /// <summary>
    /// Static, so every door shares one subscriber list, and listeners tell doors apart by the
    /// target argument.
    /// </summary>
    public static event DelegateOpenRoom OnOpenRoom;
    public static event DelegateOpenRoom OnClosedRoom;

	// -----------------------------------------------------
	// Stanza destinazione ingresso
	// -----------------------------------------------------
	[Header("Stanza di destinazione")]
	public ANIMAL_DungeonMapNode _room;

	// -----------------------------------------------------
	// Effetto all'apertura
	// -----------------------------------------------------
	[Header("Open FX")]
	public GameObject _openFX;

	// -----------------------------------------------------
	// Chiamato per aprire il warp porta in maniera classica
	// -----------------------------------------------------
	public void Open ()
	{
		// The icons are looked up again on each call instead of trusting the cache, so Open works
		// even before OnEnable has run.
		_closeIcon = transform.FindChild("IconDoorOpenClose").FindChild("Close").gameObject;
		_openIcon = transform.FindChild("IconDoorOpenClose").FindChild("Open").gameObject;

		_opened = true;
		_closeIcon.SetActive(false);
		_openIcon.SetActive(true);
	}

	// -----------------------------------------------------
	// Apri dopo un festone
	// -----------------------------------------------------
	IEnumerator __openWithAnimation ()
	{
		// The 2.5 second delay comes before any visible change, so _opened stays false until it
		// ends; deactivating the object stops the coroutine and leaves the door closed.
		yield return new WaitForSeconds(2.5f);

		// Crea effetto open
		GameObject o = GameObject.Instantiate(_openFX) as GameObject;
		o.SetActive(true);
		o.transform.parent = _openIcon.transform.parent;
		o.transform.localPosition = Vector3.zero;
		// The world position is set last, so the effect sits exactly on the open icon whatever the
		// local zero above gave.
		o.transform.position = _openIcon.transform.position;

		_opened = true;
		_closeIcon.SetActive(false);
		_openIcon.SetActive(true);
	}

	public void OpenWithAnimation ()
	{
		StartCoroutine( __openWithAnimation() );
	}

	// -----------------------------------------------------
	// Chiamato per chiudere il warp porta in maniera classica
	// -----------------------------------------------------
	public void Close ()
	{
		_closeIcon = transform.FindChild("IconDoorOpenClose").FindChild("Close").gameObject;
		_openIcon = transform.FindChild("IconDoorOpenClose").FindChild("Open").gameObject;

		_opened = false;
		_closeIcon.SetActive(true);
		_openIcon.SetActive(false);
	}

	private GameObject _closeIcon;
	private GameObject _openIcon;

	void OnEnable ()
	{
		_closeIcon = transform.FindChild("IconDoorOpenClose").FindChild("Close").gameObject;
		_openIcon = transform.FindChild("IconDoorOpenClose").FindChild("Open").gameObject;

		if ( _opened ) {
			Open ();
		} else {
			Close ();
		}
	}

	void OpenPressed ()
	{
		OnOpenRoom( this , _room._x , _room._y );

	}

	void ClosePressed ()
	{
		// A tween still on the close icon means a shake is running; because the tween removes
		// itself when finished, this blocks only repeat presses during the shake.
		if ( _closeIcon.GetComponent<Util_iTweenMoveX>() != null ) {
			return;
		}

		// Chiudi
		if ( OnClosedRoom != null ) {
			OnClosedRoom( this , _room._x , _room._y );
		}

		// Shakes the close icon along X with shrinking swings: 0 to 0.1, to -0.1, to 0.05, to
		// -0.05, to 0.01, back to 0, which is six legs of 0.1 seconds and 0.6 seconds in all.
		Util_iTweenMoveX pShowRewardAnimation = _closeIcon.AddComponent<Util_iTweenMoveX>();
		List<Util_iTweenMoveX.Node> nodesShake = new List<Util_iTweenMoveX.Node>();
		pShowRewardAnimation._removeScriptWhenFinished = true;
		Util_iTweenMoveX.Node pNodeForward = new Util_iTweenMoveX.Node();
		pNodeForward._start = 0.0f;
		pNodeForward._end = 0.1f;
		pNodeForward._timeTo = 0.1f;
		nodesShake.Add(pNodeForward);
		Util_iTweenMoveX.Node pNodeBackward = new Util_iTweenMoveX.Node();
		pNodeBackward._start = 0.1f;
		pNodeBackward._end = -0.1f;
		pNodeBackward._timeTo = 0.1f;
		nodesShake.Add(pNodeBackward);
		Util_iTweenMoveX.Node pNodeForward2 = new Util_iTweenMoveX.Node();
		pNodeForward2._start = -0.1f;
		pNodeForward2._end = 0.05f;
		pNodeForward2._timeTo = 0.1f;
		nodesShake.Add(pNodeForward2);
		Util_iTweenMoveX.Node pNodeBackward2 = new Util_iTweenMoveX.Node();
		pNodeBackward2._start = 0.05f;
		pNodeBackward2._end = -0.05f;
		pNodeBackward2._timeTo = 0.1f;
		nodesShake.Add(pNodeBackward2);
		Util_iTweenMoveX.Node pNodeForward3 = new Util_iTweenMoveX.Node();
		pNodeForward3._start = -0.05f;
		pNodeForward3._end = 0.01f;
		pNodeForward3._timeTo = 0.1f;
		nodesShake.Add(pNodeForward3);
		Util_iTweenMoveX.Node pNodeBackward3 = new Util_iTweenMoveX.Node();
		pNodeBackward3._start = 0.01f;
		pNodeBackward3._end = 0.0f;
		pNodeBackward3._timeTo = 0.1f;
		nodesShake.Add(pNodeBackward3);
		pShowRewardAnimation.Play(nodesShake);
	}

	// -----------------------------------------------------
	// Stato
	// -----------------------------------------------------
	private bool _opened;

}

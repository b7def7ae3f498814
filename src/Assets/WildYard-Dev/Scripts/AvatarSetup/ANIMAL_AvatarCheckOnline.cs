/*
 * Shows an avatar's status by activating one of three child markers (offline, online or different
 * version), chosen from server avatar data.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Collections.Generic;

public class ANIMAL_AvatarCheckOnline : MonoBehaviour {

	private GameObject _offLine;
	private GameObject _onLine;
	private GameObject _differentVersion;

	IEnumerator __checkOnline(ANIMAL_ServerProtocol.AVATAR data) {
		yield return new WaitForEndOfFrame();

		// A dungeon flag hides all markers. Otherwise a version mismatch on a non-bot avatar shows
		// only the version marker, and the online flag decides the rest.
		if (data._dungeon) {
			_onLine.SetActive(false);
			_offLine.SetActive(false);
			_differentVersion.SetActive(false);
		} else if (data._version != ANIMAL_GameVersion.Version && !data._isBot) {
			_onLine.SetActive(false);
			_offLine.SetActive(false);
			_differentVersion.SetActive(true);
		} else if (data != null && data._online == true) {
			_onLine.SetActive(true);
			_offLine.SetActive(false);
		} else {
			_onLine.SetActive(false);
			_offLine.SetActive(true);
		}
	}
	
	public void CheckOnline(ANIMAL_ServerProtocol.AVATAR data) {
		if (data != null) {
			StartCoroutine(__checkOnline(data));
		}
	}
	
	/// <summary>
	/// Children 0, 1 and 2 must exist, in that order.
	/// </summary>
	void Start () {
		_offLine = transform.GetChild(0).gameObject;
		_onLine = transform.GetChild(1).gameObject;
		_differentVersion = transform.GetChild(2).gameObject;
		_onLine.SetActive(false);
	}
}

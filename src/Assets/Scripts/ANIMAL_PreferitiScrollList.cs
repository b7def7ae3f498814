/*
 * Lists favourite avatars in a tk2d scroll area. The static filter events of
 * ANIMAL_FilterButtonPreferiti reach the handlers here. Each handler resets the record chain and
 * passes _content on through this instance's own event. The listener fills the list with
 * AddElement, then calls UpdateContent and HideAttendere.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Lista degli avatar preferiti. Passa i tasti filtro (ANIMAL_FilterButtonPreferiti) al controller
/// con il contenuto della lista, che il controller riempie con AddElement (record concatenati come in ANIMAL_Classifica).
/// </summary>
public class ANIMAL_PreferitiScrollList : MonoBehaviour {

	public delegate void DelegateFilterButtonPreferiti(GameObject content);
	public event DelegateFilterButtonPreferiti OnFilterPreferiti;

	public delegate void DelegateFilterButtonCerca(GameObject content);
	public event DelegateFilterButtonCerca OnFilterCerca;

	public delegate void DelegateButtonExit();
	public event DelegateButtonExit OnExit;

	public GameObject 	_content;
	public tk2dUIScrollableArea _scrollArea;
	public tk2dTextMesh	_attendere;
	public tk2dTextMesh	_info;
	public tk2dUIItem	_buttonExit;
	public List<tk2dUIItem> _buttons;

	/// <summary>
	/// The last record added. Null means the next AddElement starts a new chain under the
	/// container.
	/// </summary>
	private GameObject	_last	= null;

	/// <summary>
	/// The template object itself is activated and reparented, not copied, so each call needs its
	/// own object. The first record sits at the origin of _content's first child. Each later record
	/// becomes a child of the previous one, placed 1.1 times that record's Height lower. For
	/// example, a Height of 50 gives y = -55, and the offsets add up along the chain.
	/// </summary>
	public GameObject AddElement(GameObject template)
	{
		if(_last == null)
		{
			GameObject container = _content.transform.GetChild(0).gameObject;
			if(container == null)
				return null;

			GameObject gg = template;
			gg.SetActive(true);
			gg.transform.parent = container.transform;
			gg.transform.localPosition = Vector3.zero;
			_last = gg;

			return gg;
		}

		ANIMAL_TemplateRecord record = _last.GetComponent<ANIMAL_TemplateRecord>();
		float height = record.Height;

		GameObject g = template;
		g.SetActive(true);
		g.transform.parent = _last.transform;
		g.transform.localPosition = new Vector3(0, -height * 1.1f, 0);
		_last = g;

		return g;
	}

	public void UpdateContent()
	{
		_scrollArea.ContentLength = _scrollArea.MeasureContentLength();
		_scrollArea.ResetScroll();
	}

	public void HideAttendere()
	{
		_attendere.GetComponent<Renderer>().enabled = false;

		// Only the first record is a direct child of the container, so zero children means the
		// list is empty.
		if(_content.transform.GetChild(0).childCount == 0)
		{
			_info.GetComponent<Renderer>().enabled = true;
			_info.text = Util_Texts.getText(20004);
		}
		else
		{
			_info.GetComponent<Renderer>().enabled = false;
		}
	}

	public void EnableButtons()
	{
		foreach (tk2dUIItem button in _buttons)
			button.enabled = true;
		_buttonExit.enabled = true;
	}

	public void DisableButtons()
	{
		foreach (tk2dUIItem button in _buttons)
			button.enabled = false;
		_buttonExit.enabled = false;
	}

	void OnEnable()
	{
		ANIMAL_FilterButtonPreferiti.OnFilterButtonPreferiti += HandleButton_OnFilterButtonPreferiti;
		ANIMAL_FilterButtonPreferiti.OnFilterButtonCerca += HandleButton_OnFilterButtonCerca;
	}

	void OnDisable()
	{
		ANIMAL_FilterButtonPreferiti.OnFilterButtonPreferiti -= HandleButton_OnFilterButtonPreferiti;
		ANIMAL_FilterButtonPreferiti.OnFilterButtonCerca -= HandleButton_OnFilterButtonCerca;
	}

	void HandleButton_OnFilterButtonPreferiti()
	{
		// Reset before raising the event, so the refill starts a fresh chain.
		_last = null;
		_attendere.text = Util_Texts.getText(20000);
		_attendere.GetComponent<Renderer>().enabled = true;
		_info.GetComponent<Renderer>().enabled = false;
		if(OnFilterPreferiti != null)
			OnFilterPreferiti(_content);
	}

	void HandleButton_OnFilterButtonCerca()
	{
		// Unlike the favourites filter, the search filter shows no wait text and leaves _info as
		// it is.
		_last = null;
		if(OnFilterCerca != null)
			OnFilterCerca(_content);
	}

	void Handle_OnExit()
	{
		if(OnExit != null)
			OnExit();
	}
}

/*
 * Shows the challenge list in a tk2d scroll area. Each static event of ANIMAL_FilterButton reaches
 * a handler here. The handler resets the record chain, shows the wait text (except for search) and
 * passes _content on through this instance's matching event. The listener fills the list with
 * AddElement, then calls UpdateContent and HideAttendere. Remove-match presses from
 * ANIMAL_FilterButtonMatchAccept are forwarded with their match data through OnRemoveMatch. All
 * subscriptions exist only between OnEnable and OnDisable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Lista delle sfide (VS): partite in corso, in attesa, completate e avatar da sfidare.
/// Passa i tasti filtro (ANIMAL_FilterButton) al controller con il contenuto della lista,
/// che il controller svuota e riempie con AddElement (record concatenati come in ANIMAL_Classifica).
/// </summary>
public class ANIMAL_SfideScrollList : MonoBehaviour {

	public delegate void DelegateFilterButtonInCorso(GameObject content);
	public event DelegateFilterButtonInCorso OnFilterInCorso;

	public delegate void DelegateFilterButtonInAttesa(GameObject content);
	public event DelegateFilterButtonInAttesa OnFilterInAttesa;

	public delegate void DelegateFilterButtonAvatars(GameObject content);
	public event DelegateFilterButtonAvatars OnFilterAvatars;

	public delegate void DelegateFilterButtonAvatarsAll(GameObject content);
	public event DelegateFilterButtonAvatarsAll OnFilterAvatarsAll;

	public delegate void DelegateFilterButtonAvatarsOnLine(GameObject content);
	public event DelegateFilterButtonAvatarsOnLine OnFilterAvatarsOnLine;

	public delegate void DelegateFilterButtonAvatarsOffLine(GameObject content);
	public event DelegateFilterButtonAvatarsOffLine OnFilterAvatarsOffLine;

	public delegate void DelegateFilterButtonAvatarSearch(GameObject content);
	public event DelegateFilterButtonAvatarSearch OnFilterAvatarsSearch;

	public delegate void DelegateFilterButtonCompletate(GameObject content);
	public event DelegateFilterButtonCompletate OnFilterCompletate;

	public delegate void DelegateButtonExit();
	public event DelegateButtonExit OnExit;

	public delegate void DelegateRemoveMatch(ANIMAL_ServerProtocol.FILTER_MATCH.Data Data);
	public event DelegateRemoveMatch OnRemoveMatch;

	public GameObject 	_content;
	public tk2dUIScrollableArea _scrollArea;
	public tk2dTextMesh	_attendere;
	public tk2dTextMesh	_info;
	public tk2dUIItem	_buttonExit;
	public ANIMAL_FilterButton _filterButton;
	public List<tk2dUIItem> _buttons;

	/// <summary>
	/// The last record added. Null means the next AddElement starts a new chain under the
	/// container.
	/// </summary>
	private GameObject	_last	= null;

	/// <summary>
	/// The template object itself is activated and reparented, not copied, so every call needs its
	/// own object. The first record goes at the origin of _content's first child. Each later record
	/// becomes a child of the previous one, 1.1 times that record's Height lower. For example, with
	/// Height 40 each step is y = -44, so the third record ends up 88 below the first.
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
		// The length is measured from the chained records first, so the scroll reset applies to
		// the new content size.
		_scrollArea.ContentLength = _scrollArea.MeasureContentLength();
		_scrollArea.ResetScroll();
	}

	/// <summary>
	/// Called before every filter request except search. The wait text and the info text are never
	/// shown together.
	/// </summary>
	public void ShowAttendere()
	{
		_attendere.text = Util_Texts.getText(20000);
		_attendere.GetComponent<Renderer>().enabled = true;
		_info.GetComponent<Renderer>().enabled = false;
	}

	public void HideAttendere()
	{
		_attendere.GetComponent<Renderer>().enabled = false;

		// Only the first record is a direct child of the container, so zero children means no
		// records were added.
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
		// The events are static and keep a reference to this instance. Each += here therefore has
		// a matching -= in OnDisable.
		ANIMAL_FilterButton.OnFilterButtonInCorso += HandleButton_OnFilterButtonInCorso;
		ANIMAL_FilterButton.OnFilterButtonInAttesa += HandleButton_OnFilterButtonInAttesa;
		ANIMAL_FilterButton.OnFilterButtonAvatars += HandleButton_OnFilterButtonAvatars;
		ANIMAL_FilterButton.OnFilterButtonAvatarsAll += HandleButton_OnFilterButtonAvatarsAll;
		ANIMAL_FilterButton.OnFilterButtonAvatarsOnLine += HandleButton_OnFilterButtonAvatarsOnLine;
		ANIMAL_FilterButton.OnFilterButtonAvatarsOffLine += HandleButton_OnFilterButtonAvatarsOffLine;
		ANIMAL_FilterButton.OnFilterButtonSearch += HandleButton_OnFilterButtonSearch;
		ANIMAL_FilterButton.OnFilterButtonCompletate += HandleButton_OnFilterButtonCompletate;
		ANIMAL_FilterButtonMatchAccept.OnPressButtonRemoveMatch += HandleButton_OnRemoveMatch;
	}

	void OnDisable()
	{
		ANIMAL_FilterButton.OnFilterButtonInCorso -= HandleButton_OnFilterButtonInCorso;
		ANIMAL_FilterButton.OnFilterButtonInAttesa -= HandleButton_OnFilterButtonInAttesa;
		ANIMAL_FilterButton.OnFilterButtonAvatars -= HandleButton_OnFilterButtonAvatars;
		ANIMAL_FilterButton.OnFilterButtonAvatarsAll -= HandleButton_OnFilterButtonAvatarsAll;
		ANIMAL_FilterButton.OnFilterButtonAvatarsOnLine -= HandleButton_OnFilterButtonAvatarsOnLine;
		ANIMAL_FilterButton.OnFilterButtonAvatarsOffLine -= HandleButton_OnFilterButtonAvatarsOffLine;
		ANIMAL_FilterButton.OnFilterButtonSearch -= HandleButton_OnFilterButtonSearch;
		ANIMAL_FilterButton.OnFilterButtonCompletate -= HandleButton_OnFilterButtonCompletate;
		ANIMAL_FilterButtonMatchAccept.OnPressButtonRemoveMatch -= HandleButton_OnRemoveMatch;
	}

	void HandleButton_OnFilterButtonInCorso()
	{
		_last = null;
		ShowAttendere();
		if(OnFilterInCorso != null)
			OnFilterInCorso(_content);
	}

	void HandleButton_OnFilterButtonInAttesa()
	{
		// Presses that come from the filter buttons pass false and leave the toggles as they are.
		HandleButton_OnFilterButtonInAttesa(false);
	}

	/// <summary>
	/// Filtro "in attesa"; con selectButton accende anche il suo tasto (la lista riaperta dopo la cancellazione di una sfida)
	/// </summary>
	public void HandleButton_OnFilterButtonInAttesa(bool selectButton)
	{
		// Sets the four filter toggles by hand, so only "in attesa" shows as on when the list is
		// opened from code instead of by a press.
		if(selectButton)
		{
			_filterButton._buttonFilterInCorso.IsOn = false;
			_filterButton._buttonFilterCompletate.IsOn = false;
			_filterButton._buttonFilterAvatars.IsOn = false;
			_filterButton._buttonFilterInAttesa.IsOn = true;
		}

		// The chain is reset before the event, so the listener refills the list from its first
		// record.
		_last = null;
		ShowAttendere();
		if(OnFilterInAttesa != null)
			OnFilterInAttesa(_content);
	}

	void HandleButton_OnFilterButtonAvatars()
	{
		_last = null;
		ShowAttendere();
		if(OnFilterAvatars != null)
			OnFilterAvatars(_content);
	}

	void HandleButton_OnFilterButtonAvatarsAll()
	{
		_last = null;
		ShowAttendere();
		if(OnFilterAvatarsAll != null)
			OnFilterAvatarsAll(_content);
	}

	void HandleButton_OnFilterButtonAvatarsOnLine()
	{
		_last = null;
		ShowAttendere();
		if(OnFilterAvatarsOnLine != null)
			OnFilterAvatarsOnLine(_content);
	}

	void HandleButton_OnFilterButtonAvatarsOffLine()
	{
		_last = null;
		ShowAttendere();
		if(OnFilterAvatarsOffLine != null)
			OnFilterAvatarsOffLine(_content);
	}

	void HandleButton_OnFilterButtonSearch()
	{
		// Search shows no wait text, unlike every other filter.
		_last = null;
		if(OnFilterAvatarsSearch != null)
			OnFilterAvatarsSearch(_content);
	}

	void HandleButton_OnFilterButtonCompletate()
	{
		_last = null;
		ShowAttendere();
		if(OnFilterCompletate != null)
			OnFilterCompletate(_content);
	}

	void HandleButton_OnRemoveMatch(ANIMAL_ServerProtocol.FILTER_MATCH.Data Data)
	{
		// Passes the pressed match's data on unchanged. Nothing happens if no listener is
		// attached.
		if(OnRemoveMatch != null)
			OnRemoveMatch(Data);
	}

	void Handle_OnExit()
	{
		if(OnExit != null)
			OnExit();
	}
}

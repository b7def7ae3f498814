/*
 * Drives a scrollable ranking panel. On Start it raises OnLoadClassifica with the content object
 * so a listener can fill it, then measures the scroll area and cycles a waiting text every half
 * second until Enable is called. Rows are chained through AddElement, each placed under the
 * previous row and offset by its height, so the list grows as a nested chain. HideAttendere ends
 * the waiting look and shows an empty-list text when the container has no children.
 */
using UnityEngine;
using System.Collections;

public class ANIMAL_Classifica : MonoBehaviour {

	public 	delegate void DelegateLoadClassifica(GameObject content);

	public	event DelegateLoadClassifica OnLoadClassifica;

	public 	delegate void DelegateButtonExit();
	
	public	event DelegateButtonExit OnExit;

	public GameObject 	_content;
	public tk2dUIScrollableArea _scrollArea;
	public tk2dTextMesh	_attendere;
	public tk2dTextMesh	_info;
	public tk2dTextMesh	_rank;
	public tk2dTextMesh _rankShadow;
	public tk2dUIItem	_buttonExit;
	public GameObject	_templateRecordPending;

	private GameObject	_last	= null;
	
	private int			_index = 0;
	private bool		_enable = false;
	
	/// <summary>
	/// The first row goes to the origin of the content's first child. Every later row is parented
	/// to the previous row and placed 1.1 times that row's height below it; for example, a height
	/// of 2 gives a local y of -2.2. The passed object itself is reparented. Only the first call
	/// returns it, and later calls return null.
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
		
		return null;
	}
	
	public void UpdateContent()
	{
		_scrollArea.ContentLength = _scrollArea.MeasureContentLength();
		_scrollArea.ResetScroll();
	}

	void OnEnable () 
	{
	}
	void OnDisable () 
	{
	}
	
	void Handle_OnExit()
	{
		if(OnExit != null)
			OnExit();
	}
	
	/// <summary>
	/// _index steps through 0 to 3, showing texts 20000 to 20003, and 4 changes nothing. At 5 it
	/// shows 20000 and is set to -1, then incremented to 0, so one cycle is six half-second ticks.
	/// </summary>
	IEnumerator __update()
	{
		while(_enable == false)
		{
			switch(_index)
			{
			case 0:
			{
				_attendere.text = Util_Texts.getText(20000);
			}
			break;
			case 1:
			{	
				_attendere.text = Util_Texts.getText(20001);
			}	
			break;
			case 2:
			{	
				_attendere.text = Util_Texts.getText(20002);
			}
			break;
			case 3:
			{	
				_attendere.text = Util_Texts.getText(20003);
			}
			break;
			}
			if(_index > 4)
			{
				_index = -1;
				_attendere.text = Util_Texts.getText(20000);
			}
			_index ++;
			
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	
	public void Disable()
	{
		_attendere.GetComponent<Renderer>().enabled = true;
		_info.GetComponent<Renderer>().enabled = false;
		_buttonExit.enabled = false;
		_enable = false;
	}
	
	public void Enable()
	{
		_attendere.GetComponent<Renderer>().enabled = false;
		_info.GetComponent<Renderer>().enabled = true;
		_buttonExit.enabled = true;
		_enable = true;
	}
	
	public void HideAttendere()
	{
		_attendere.GetComponent<Renderer>().enabled = false;
		_buttonExit.enabled = true;
		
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
	
	/// <summary>
	/// The renderers and exit button switch to the waiting state here only when a listener is
	/// attached.
	/// </summary>
	public void Load()
	{
		if(OnLoadClassifica != null)
		{	
			OnLoadClassifica(_content);
			Disable();
		}
	}

	// Use this for initialization
	void Start () 
	{
		Load();
		UpdateContent();
		
		// The loop ends at the first tick after Enable sets _enable to true; a later Disable does
		// not restart it.
		StartCoroutine(__update());
	}
}

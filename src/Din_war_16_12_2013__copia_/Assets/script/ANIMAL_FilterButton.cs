/*
 * Makes a set of tk2d toggle buttons behave as mutually exclusive filters and announces each
 * choice through a static event. OnToggle takes the toggled button, raises the event for it and
 * turns the other buttons in its group off. Four top-level filters form one group. Choosing the
 * avatars filter reveals a second group of all, online and offline toggles plus a search item, and
 * preselects online. Each of the other three top-level filters hides that second group again.
 */
using UnityEngine;

public class ANIMAL_FilterButton : MonoBehaviour {
	
	public delegate void DelegateFilterButtonInCorso ();
	/// <summary>
	/// One static, argument-free event per filter; listeners learn only which filter was chosen and
	/// must keep their own state.
	/// </summary>
	public static event DelegateFilterButtonInCorso OnFilterButtonInCorso;

	public delegate void DelegateFilterButtonInAttesa ();
	public static event DelegateFilterButtonInAttesa OnFilterButtonInAttesa;

	public delegate void DelegateFilterButtonAvatars ();
	public static event DelegateFilterButtonAvatars OnFilterButtonAvatars;

	public delegate void DelegateFilterButtonAvatarsAll ();
	public static event DelegateFilterButtonAvatarsAll OnFilterButtonAvatarsAll;

	public delegate void DelegateFilterButtonAvatarsOnLine ();
	public static event DelegateFilterButtonAvatarsOnLine OnFilterButtonAvatarsOnLine;

	public delegate void DelegateFilterButtonAvatarsOffLine ();
	public static event DelegateFilterButtonAvatarsOffLine OnFilterButtonAvatarsOffLine;

	public delegate void DelegateFilterButtonCompletate ();
	public static event DelegateFilterButtonCompletate OnFilterButtonCompletate;

	public delegate void DelegateFilterButtonSearch ();
	public static event DelegateFilterButtonSearch OnFilterButtonSearch;
	
	/// <summary>
	/// Top-level group: choosing any one turns the other three off.
	/// </summary>
	public tk2dUIToggleButton _buttonFilterInCorso;
	public tk2dUIToggleButton _buttonFilterInAttesa;
	public tk2dUIToggleButton _buttonFilterAvatars;
	public tk2dUIToggleButton _buttonFilterCompletate;
	
	/// <summary>
	/// Avatar sub-filters, shown only while the avatars filter is chosen.
	/// </summary>
	public tk2dUIToggleButton _buttonFilterAvatarsAll;
	public tk2dUIToggleButton _buttonFilterAvatarsOnline;
	public tk2dUIToggleButton _buttonFilterAvatarsOffline;
	
	public tk2dUIItem _buttonFilterAvatarSearch;
	

	/// <summary>
	/// Events fire before the other buttons change. Each branch returns once its button is handled,
	/// so a sender that matches none of them does nothing.
	/// </summary>
	private void OnToggle(tk2dUIToggleButton sender){	
		
		if (_buttonFilterInCorso == sender){
			if (OnFilterButtonInCorso!=null)
				OnFilterButtonInCorso();
			
			_buttonFilterInAttesa.IsOn = false;
			_buttonFilterCompletate.IsOn = false;
			_buttonFilterAvatars.IsOn = false;
			
			_buttonFilterAvatarsAll.gameObject.SetActive (false);
			_buttonFilterAvatarsOnline.gameObject.SetActive (false);
			_buttonFilterAvatarsOffline.gameObject.SetActive (false);
			
			_buttonFilterAvatarSearch.gameObject.SetActive (false);
			
			
			return;
		}
		
		if (_buttonFilterInAttesa == sender){
			if (OnFilterButtonInAttesa!=null)
				OnFilterButtonInAttesa();

			_buttonFilterInCorso.IsOn = false;			
			_buttonFilterCompletate.IsOn = false;
			_buttonFilterAvatars.IsOn = false;
			
			_buttonFilterAvatarsAll.gameObject.SetActive (false);
			_buttonFilterAvatarsOnline.gameObject.SetActive (false);
			_buttonFilterAvatarsOffline.gameObject.SetActive (false);
			
			_buttonFilterAvatarSearch.gameObject.SetActive (false);
			


			return;
		}
		
		if (_buttonFilterCompletate == sender){			
			if (OnFilterButtonCompletate!=null)
				OnFilterButtonCompletate();

			_buttonFilterInCorso.IsOn = false;
			_buttonFilterInAttesa.IsOn = false;
			_buttonFilterAvatars.IsOn = false;
			
			_buttonFilterAvatarsAll.gameObject.SetActive (false);
			_buttonFilterAvatarsOnline.gameObject.SetActive (false);
			_buttonFilterAvatarsOffline.gameObject.SetActive (false);
			
			_buttonFilterAvatarSearch.gameObject.SetActive (false);

			return;
		}
		
		// Example: pressing Avatars raises OnFilterButtonAvatars, turns the three other top
		// filters off, shows the sub-filters and search, and leaves Online on with All and Offline
		// off.
		if (_buttonFilterAvatars == sender){
			if (OnFilterButtonAvatars!=null)
				OnFilterButtonAvatars();

			_buttonFilterInCorso.IsOn = false;
			_buttonFilterInAttesa.IsOn = false;
			_buttonFilterCompletate.IsOn = false;
			
			_buttonFilterAvatarsAll.gameObject.SetActive (true);
			_buttonFilterAvatarsOnline.gameObject.SetActive (true);
			_buttonFilterAvatarsOffline.gameObject.SetActive (true);
			
			_buttonFilterAvatarSearch.gameObject.SetActive (true);
			
			// Online becomes the default sub-filter every time the avatars filter is chosen.
			_buttonFilterAvatarsAll.IsOn = false;
			_buttonFilterAvatarsOnline.IsOn = true;
			_buttonFilterAvatarsOffline.IsOn = false;
			
			return;
		}
		
		
		// Sub-filter branches only clear their two siblings and leave the top-level group as it
		// is.
		if (_buttonFilterAvatarsAll == sender){
			if (OnFilterButtonAvatarsAll!=null)
				OnFilterButtonAvatarsAll();
			
			_buttonFilterAvatarsOnline.IsOn = false;
			_buttonFilterAvatarsOffline.IsOn = false;
			
			return;
		}
		
		
		if (_buttonFilterAvatarsOnline == sender){
			if (OnFilterButtonAvatarsOnLine!=null)
				OnFilterButtonAvatarsOnLine();
			
			_buttonFilterAvatarsAll.IsOn = false;
			_buttonFilterAvatarsOffline.IsOn = false;
			
			return;
		}
		
		
		if (_buttonFilterAvatarsOffline == sender){			
			if (OnFilterButtonAvatarsOffLine!=null)
				OnFilterButtonAvatarsOffLine();
			
			
			_buttonFilterAvatarsAll.IsOn = false;
			_buttonFilterAvatarsOnline.IsOn = false;
			
			return;
		}
		
		
		// The search item is a tk2dUIItem rather than a toggle, so it is matched by game object.
		// Choosing it clears all three sub-filters.
		if (_buttonFilterAvatarSearch.gameObject == sender.gameObject){
			if (OnFilterButtonSearch!=null)
				OnFilterButtonSearch();

			_buttonFilterAvatarsAll.IsOn = false;
			_buttonFilterAvatarsOnline.IsOn = false;
			_buttonFilterAvatarsOffline.IsOn = false;
			
			return;
		}
		
		
		
		
	}
}

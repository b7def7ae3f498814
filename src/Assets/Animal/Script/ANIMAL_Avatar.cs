/*
 * Turns one map object into either a dungeon node or a player avatar, and reports taps on it
 * through static events. SetDataDungeon hides the character skin and enables a totem, a dungeon
 * graphic or the defeated totem. SetData shows the skin with the player's name, experience and
 * appearance indices. Start finds the "baloon", "status" and "crown" children and configures
 * status and crown from _data, so SetData has to run before Start for them to reflect it. Update
 * treats a press as a tap only if it begins and ends on this object's 2D collider within one
 * second. ShowBaloon briefly shows that balloon child.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ANIMAL_Avatar : MonoBehaviour {

	/// <summary>
	/// Static, so subscribers hear presses from every avatar instance and tell them apart by the
	/// instance passed in.
	/// </summary>
	public delegate void DelegateAvatarPressed(ANIMAL_Avatar avatar);
	public static event DelegateAvatarPressed OnAvatarPressed;
	
	/// <summary>
	/// Raised when a press that began on an avatar is released over no 2D collider at all.
	/// </summary>
	public delegate void DelegateAvatarPressedError();
	public static event DelegateAvatarPressedError OnAvatarPressedError;

	public delegate void DelegateBaloonShowed();
	public static event DelegateBaloonShowed OnAvatarBaloonShowed;

	public GameObject _avatarSkin;
	public tk2dTextMesh _name;

    /// <summary>
    /// Indexed by the totem type cast to int, and the defeat branch of SetDataDungeon touches
    /// indices 0 to 6, so this list needs at least seven entries in enum order.
    /// </summary>
    [Header("Totems prefabs")]
    [Tooltip("Sono i totem che dobbiamo visualizzare a seconda del tipo impostato")]
    public List<GameObject> _totems;
    /// <summary>
    /// Indexed by _dungeonGfxID; an ID past the end falls back to entry 0.
    /// </summary>
    [Header("Avatar Dungeons prefabs")]
    [Tooltip("Sono gli avatars per i dungeons")]
    public List<GameObject> _dungeons;
    public GameObject _dungeonsShadow;
    /// <summary>
    /// Stays null when no direct child is named "baloon", and then ShowBaloon does nothing.
    /// </summary>
    private GameObject _baloon;
	private GameObject _status;
	private GameObject _crown;
	
	public ANIMAL_DungeonMapNode.Avatar _dataDungeon;
	public ANIMAL_DungeonMapNode.Avatar DataDungeon{
		get{
			return _dataDungeon;
		}
	}
	
	private ANIMAL_ServerProtocol.AVATAR _data;

	public ANIMAL_ServerProtocol.AVATAR Data{
		get{ return _data;}
	}
	//------------------------------------------------------------------------------------------
	public void SetDataDungeon(ANIMAL_DungeonMapNode.Avatar data){
		// Neither _name nor _data is touched here, so only the totem and dungeon objects change.
		_dataDungeon = data;
		
		_avatarSkin.SetActive(false);		

        // Only the six listed types enable a totem; any other value leaves every totem as it was.
        // The enum's numeric value picks the entry, e.g. a type worth 3 enables _totems[3].
        switch (_dataDungeon._totemType)
        {
            case ANIMAL_DungeonMapNode.TotemType.kLand:
            case ANIMAL_DungeonMapNode.TotemType.kAmphibia:
            case ANIMAL_DungeonMapNode.TotemType.kWater:
            case ANIMAL_DungeonMapNode.TotemType.kFlying:
            case ANIMAL_DungeonMapNode.TotemType.kInsects:
            case ANIMAL_DungeonMapNode.TotemType.kPrehistoric:
                _totems[(int)_dataDungeon._totemType].SetActive(true);
                break;
        }

        // A negative ID shows no dungeon graphic. An ID past the end, e.g. 7 with five entries,
        // throws inside the try, and the catch shows _dungeons[0] and logs the ID.
        if (_dataDungeon._dungeonGfxID >= 0)
        {
            try
            {
                _dungeons[_dataDungeon._dungeonGfxID].SetActive(true);
                _dungeonsShadow.SetActive(true);
            }
            catch (System.ArgumentOutOfRangeException ex)
            {
                _dungeons[0].SetActive(true);
                _dungeonsShadow.SetActive(true);
                Debug.LogWarning("_dataDungeon._dungeonGfxID = " + _dataDungeon._dungeonGfxID);
                Debug.LogWarning(ex.Message);
            }
            catch (System.NullReferenceException ex)
            {
                _dungeons[0].SetActive(true);
                _dungeonsShadow.SetActive(true);
                Debug.LogWarning("_dataDungeon._dungeonGfxID = " + _dataDungeon._dungeonGfxID);
                Debug.LogWarning(ex.Message);
            }
        }

        _dungeonsShadow.SetActive(false);

        // A defeated node of any type but kLand ends up showing only totem 0, whatever the switch
        // above enabled.
        if (_dataDungeon._defeat && _dataDungeon._totemType != (ANIMAL_DungeonMapNode.TotemType.kLand))
        {
            _totems[1].SetActive(false);
            _totems[2].SetActive(false);
            _totems[3].SetActive(false);
            _totems[4].SetActive(false);
            _totems[5].SetActive(false);
            _totems[6].SetActive(false);
            _totems[0].SetActive(true);
        }
	}
	//------------------------------------------------------------------------------------------
	public void SetData(ANIMAL_ServerProtocol.AVATAR data){
		// Start reads _data for the status and crown children, so calling this after Start leaves
		// those two unchanged.
		_data = data;

        if (_name)
        {
            // Name and experience are joined by a comma, e.g. "Leo,120"; the label's first child
            // must carry a tk2dTextMesh, which gets the same string.
            _name.text = data._name + "," + data._exp;
            _name.transform.GetChild(0).GetComponent<tk2dTextMesh>().text = _name.text;
        }

        _avatarSkin.SetActive(true);

        // All appearance indices go in one call to the character setup component on the skin
        // object.
        _avatarSkin.GetComponent<ANIMAL_AvatarCharacterSetup>().UpdateAll(data._grender,
                                                                        data._index_hair,
                                                                        data._index_head,
                                                                        data._index_body,
                                                                        data._index_legs,
                                                                        data._index_gadget,
                                                                        data._index_color);
	}
	//------------------------------------------------------------------------------------------
	IEnumerator __showBaloon(string text){
		yield return new WaitForEndOfFrame();
		_baloon.SetActive(true);
		
		// The label is the balloon's second child and must have a tk2dTextMesh.
		tk2dTextMesh label = _baloon.transform.GetChild(1).GetComponent<tk2dTextMesh>() as tk2dTextMesh;
		label.text = text;
		// When the avatar is mirrored by a negative x scale, the label gets x scale -1 so its text
		// is not drawn reversed.
		if(transform.localScale.x < 0){
            label.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
        }else{
            label.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }
        // The balloon stays visible for two seconds, and OnAvatarBaloonShowed fires only after it
        // has been hidden again.
        yield return new WaitForSeconds(2);
        _baloon.SetActive(false);

		if(OnAvatarBaloonShowed != null){
			OnAvatarBaloonShowed();
		}
	}
	//------------------------------------------------------------------------------------------
	public void ShowBaloon(string text){
		// Totem nodes never show a balloon.
		if(_dataDungeon != null && _dataDungeon._isTotem) {
			return;
		}
		
		if(_baloon != null){
			StartCoroutine(__showBaloon(text));
		}
	}
	//------------------------------------------------------------------------------------------
	private void OnTotemPressed(){
		if(OnAvatarPressed != null){
			OnAvatarPressed(this);
		}
	}

	//------------------------------------------------------------------------------------------
	// Use this for initialization
	void Start () {
		// Each of the three loops scans only direct children and keeps the first one whose name
		// matches.
		for(int i = 0; i < this.transform.childCount; i++){
			Transform t = this.transform.GetChild(i) as Transform;
			if(t.name == "baloon"){
				_baloon = t.gameObject;
				break;
			}
		}
		
        for (int i = 0; i < this.transform.childCount; i++)
        {
            Transform t = this.transform.GetChild(i) as Transform;
            if (t.name == "status")
            {
                _status = t.gameObject;
                // The status child must have ANIMAL_AvatarCheckOnline; it receives _data, which is
                // still null unless SetData ran before Start.
                _status.GetComponent<ANIMAL_AvatarCheckOnline>().CheckOnline(_data);
                break;
            }
        }


        for (int i = 0; i < this.transform.childCount; i++)
        {
            Transform t = this.transform.GetChild(i) as Transform;
            if (t.name == "crown")
            {
                _crown = t.gameObject;
                // The crown is shown only when data has been set and its _gold flag is true.
                if (_data != null && _data._gold)
                {
                    _crown.SetActive(true);
                }
                else
                {
                    _crown.SetActive(false);
                }
                break;
            }
        }

    }

    //------------------------------------------------------------------------------------------
    private bool _touched = false;
	/// <summary>
	/// Counts seconds since the press began; past 1.0 _touched is cleared, so a slower release no
	/// longer counts as a tap.
	/// </summary>
	private float _timeToCancelTouch = 0;

	// Update is called once per frame
	void Update () {

		if (_touched)
		{
			_timeToCancelTouch += Time.deltaTime;
			if (_timeToCancelTouch > 1.0f)
			{
				_touched = false;
			}
		}

	    // A touch can start a press only while none is pending, which keeps the first began touch
	    // that hits this avatar.
	    for (int i = 0; i < Input.touchCount; ++i) {
	        if (Input.GetTouch(i).phase == TouchPhase.Began && !_touched) {

#region raycast
                DebugConsole.LogWarning(Input.GetTouch(i).position.ToString());
                Vector3 dir = transform.TransformDirection(Vector3.forward);
                // A 3D collider within 10 units along the avatar's forward axis from the touch
                // point blocks the press. The return leaves Update at once, skipping the remaining
                // touches and the mouse check.
                if (Physics.Raycast(Camera.allCameras[0].ScreenToWorldPoint( Input.GetTouch(i).position), dir, 10))
                {
                    print("There is something in front of the object!");
                    return;
                }

                // A 2D raycast with a zero direction acts as a point test at the touch's world
                // position, using the first camera in Camera.allCameras.
                RaycastHit2D hit = Physics2D.Raycast(Camera.allCameras[0].ScreenToWorldPoint( Input.GetTouch(i).position), Vector2.zero);

                if (hit != null && hit.collider != null && hit.collider.gameObject == this.gameObject)
                {
					_touched = true;
					_timeToCancelTouch = 0;
                }
#endregion
            }
			else if(Input.GetTouch(i).phase == TouchPhase.Ended && _touched){
				_touched = false;
              DebugConsole.LogWarning(Input.GetTouch(i).position.ToString());
              
                RaycastHit2D hit = Physics2D.Raycast(Camera.allCameras[0].ScreenToWorldPoint( Input.GetTouch(i).position), Vector2.zero);

                if (hit != null && hit.collider != null && hit.collider.gameObject == this.gameObject)
                {
                        if (OnAvatarPressed != null)
                        {
                            OnAvatarPressed(this);
                        }
						
						Util_AudioManager.Play("Tap", 0);
						return;
                }
                else
                {
					if (hit.collider == null){
	                    if (OnAvatarPressedError != null)
	                    {
	                        OnAvatarPressedError();
	                    }
					}
                }
				
				_touched = false;
				_timeToCancelTouch = 0;                    
            }
        }


    	// Mouse button 0 repeats the touch logic; a hit on this collider starts a press only if
    	// none is pending.
    	if (Input.GetMouseButtonDown(0))
        {
        	Vector2 position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

#region raycast
            Vector3 dir = transform.TransformDirection(Vector3.forward);
            if (Physics.Raycast(Camera.allCameras[0].ScreenToWorldPoint(position), dir, 10))
                return;
            
            RaycastHit2D hit = Physics2D.Raycast(Camera.allCameras[0].ScreenToWorldPoint(position), Vector2.zero);

            if (hit.collider != null && hit.collider.gameObject == this.gameObject)
            {
                if (!_touched)
                {
                	_touched = true;
					_timeToCancelTouch = 0;
                }
            }

#endregion
        }
        else if (Input.GetMouseButtonUp(0))
        {
        	Vector2 position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

#region raycast

			if(_touched){

	            RaycastHit2D hit = Physics2D.Raycast(Camera.allCameras[0].ScreenToWorldPoint(position), Vector2.zero);

	            // Because _touched is already known to be true here, a release over this avatar
	            // always raises the event, plays "Tap" and returns.
	            if (hit.collider != null && hit.collider.gameObject == this.gameObject)
	            {
	                    if (_touched)
	                    {
	                        if (OnAvatarPressed != null)
	                        {
	                            OnAvatarPressed(this);
	                        }
							
							Util_AudioManager.Play("Tap", 0);
	                        return;
	                    }
						_touched = false;
						_timeToCancelTouch = 0;
	            }
	            else
	            {
	                // As with touch, the error event fires only when nothing is under the pointer;
	                // a release over another collider just cancels the press.
	                if(hit.collider == null){
                        if (OnAvatarPressedError != null)
                        {
                            OnAvatarPressedError();
                        }
					}
					
					_touched = false;
					_timeToCancelTouch = 0;					
	            }
	        
	        }

#endregion
        }
    }

}

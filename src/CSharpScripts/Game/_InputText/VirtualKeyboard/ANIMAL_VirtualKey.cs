/*
 * Acts as one on-screen key: its GameObject name is both its label and the text it types. Update
 * also maps a physical key to the same press. Return and Backspace keys forward to the keyboard's
 * enter and delete, and other keys append their label through ANIMAL_VirtualKeyboard.OnPress.
 */
using UnityEngine;

public class ANIMAL_VirtualKey : MonoBehaviour
{
	public KeyCode	keyCode				= KeyCode.None;
	public KeyCode	keyCodeAlt			= KeyCode.None;
	public bool		requireShift		= false;

	string			key					= string.Empty;

	public void OnPress()
	{
	    ANIMAL_VirtualKeyboard.OnPress(gameObject);
	}


    public void OnPressCanc()
    {
        ANIMAL_VirtualKeyboard.OnPressCanc();
    }


    public void OnPressReturn()
	{
		ANIMAL_VirtualKeyboard.OnPressEnter();
	}


	void OnEnable()
	{
		// ANIMAL_VirtualKeyboard.OnPress reads the typed text from this same child path, so the
		// label shown is exactly what gets appended.
		transform.GetChild(0).GetChild(0).GetComponent<tk2dTextMesh>().text = gameObject.name;
		key = gameObject.name;
	}


	void Update()
	{
		if (keyCode == KeyCode.Return)
		{
		    if (Input.GetKeyDown(KeyCode.Return))
				 OnPressReturn();
		}
			
		else if (keyCode == KeyCode.Backspace)
		{
		    if (Input.GetKeyDown(KeyCode.Backspace))
				OnPressCanc();
		}

		else if (requireShift)
		{
		    // A requireShift key types only when keyCode goes down while either Shift is held;
		    // without Shift it just logs a debug string. keyCodeAlt is not checked in this branch.
		    int shiftInt = 0;
			string str = string.Empty;
	            
	        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
				shiftInt = 1;
				
		    if (Input.GetKeyDown(keyCode))
			{
				str = "- meno";
	                
	            if(shiftInt == 1)
				{
	               	str = " under";
	               	OnPress();
				}
			}

			if (str != string.Empty)
	           	Debug.Log (string.Empty + str);
		}

		else if (Input.GetKeyDown(keyCode) || Input.GetKeyDown(keyCodeAlt))
        {
            OnPress();
        }
    }


    void OnGUI()
    {
    }
}

/*
 * Runs a single on-screen keyboard through a static instance that Awake sets and OnDisable clears,
 * so the static methods expect an enabled keyboard. OnOpen loads a text input's text into the
 * buffer and slides the keyboard up. Key presses append to the buffer, cancel removes its last
 * character, and enter slides the keyboard down and writes the buffer back to that input.
 */
using UnityEngine;

public class ANIMAL_VirtualKeyboard : MonoBehaviour
{
	private static	int					maxLength	= 10;

	private static	ANIMAL_VirtualKeyboard	_instance	= null;
	public static	ANIMAL_VirtualKeyboard	Instance	{ get { return _instance; } }

	public		tk2dTextMesh		_textInserted;
	public		tk2dSprite			_background;
	public		string				text		= "";
	/// <summary>
	/// Writes both the stored string and the shown mesh; the static key handlers update the two
	/// fields directly instead.
	/// </summary>
	public		string				Text		{ get { return text; } set { _textInserted.text = value; text = value; } }

	private		bool				_done		= false;
	private		bool				_active		= false;

	// the form's text input that the keyboard types into: a tap on the input opens the keyboard, Return hands it the text
	private		tk2dUITextInput		_input		= null;

	private void OnOpen(tk2dUIItem field)
	{
		_input = field.GetComponent<tk2dUITextInput>();
		Text = _input.Text;
		Open();
	}

	private void Done()
	{
		// Active goes false before _done is set, because the active setter resets _done to false.
		active = false;
		_done = true;
		if (_input != null)
			_input.Text = text;
	}

	private void Awake()
	{
		_instance = this;
	}

	private void OnDisable()
	{
		_instance = null;
	}

	private void OnEnable()
	{
	}

	public bool active
	{
		get
		{
			return _active;
		}
		set
		{
			_active = value;
			if (_background)
            	_background.GetComponent<Renderer>().enabled = value;
            
            if (value)
            {
				// Up at y 2.6 is shown, down at -2.6 is hidden; visibile tests this y.
				transform.localPosition=new Vector3 (0, 2.6f, 0);
				_instance._textInserted.text = _instance.text;
				_done = false;
            }
            else
            {
				transform.localPosition=new Vector3 (0, -2.6f, 0);
				_instance._textInserted.text = _instance.text;
				_done = false;
			}
		}
	}

	public bool done
	{
		get
		{
			return _done;
		}
	}
	
	public bool visibile
	{
		get
		{
			return transform.localPosition.y == 2.6f || (_active);
		}
	}


	// ************    
	// STATIC 
	// ************
	#region Public interface
	public static ANIMAL_VirtualKeyboard Open()
	{
	    _instance.active = true;

		return _instance;
    }


    public static void OnPressEnter()
	{
		_instance.Done();
    }


    public static void OnPressCanc()
    {
        if (string.IsNullOrEmpty(_instance.text))
            return;

        // Drops the last character, so "abc" becomes "ab".
        _instance.text = _instance.text.Remove(_instance.text.Length - 1);
        _instance._textInserted.text = _instance.text;
    }
    #endregion


    public static void OnPress(GameObject o)
    {
		// Once the buffer holds maxLength (10) characters, further presses are ignored.
		if (_instance.text.Length >= maxLength)
            return;

        // The key's label is read from the text mesh on its first child's first child.
        _instance.text += o.transform.GetChild(0).GetChild(0).GetComponent<tk2dTextMesh>().text;
		_instance._textInserted.text = _instance.text;
    }
}

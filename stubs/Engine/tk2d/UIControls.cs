// Stands in for 2D Toolkit's UI controls (toggle, text input, progress bar, drop-down menu, demo controller base): they keep their state and fire their events.
using System;
using UnityEngine;

public class tk2dUIToggleButton : MonoBehaviour
{
	[field: NonSerialized] public event Action<tk2dUIToggleButton> OnToggle;

	// The scene's message wiring: the toggle sends this method, with itself, to the target when a click toggles it.
	public GameObject sendMessageTarget { get; set; }
	public string SendMessageOnToggleMethodName = "";

	bool _isOn;
	tk2dUIItem _uiItem;

	// The item whose click toggles: the one on this object (the scene's own; a scene-made object gets one).
	public tk2dUIItem uiItem
	{
		get { if (_uiItem == null) _uiItem = GetComponent<tk2dUIItem>(); return _uiItem; }
		set { _uiItem = value; }
	}

	public bool IsOn
	{
		get { return _isOn; }
		set
		{
			if (_isOn == value) return;
			_isOn = value;
			OnToggle?.Invoke(this);
		}
	}

	void OnEnable() { if (uiItem != null) uiItem.OnClick += ButtonToggle; }
	void OnDisable() { if (_uiItem != null) _uiItem.OnClick -= ButtonToggle; }

	void ButtonToggle()
	{
		_isOn = !_isOn;
		OnToggle?.Invoke(this);
		if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnToggleMethodName))
			sendMessageTarget.SendMessage(SendMessageOnToggleMethodName, this, SendMessageOptions.DontRequireReceiver);
	}
}

public class tk2dUIToggleControl : tk2dUIToggleButton { }

public class tk2dUITextInput : MonoBehaviour
{
	[field: NonSerialized] public event Action<tk2dUITextInput> OnTextChange;

	// The scene's message wiring: sent, with this input, to the target when typing changes the text.
	public GameObject sendMessageTarget { get; set; }
	public string SendMessageOnTextChangeMethodName = "";

	public string emptyDisplayText = "";
	public int maxCharacterLength = 30;
	string _text = "";

	public string Text
	{
		get { return _text; }
		set
		{
			value = value ?? "";
			_text = value.Length > maxCharacterLength ? value.Substring(0, maxCharacterLength) : value;
		}
	}

	// For the host: the player types this text in place of the old one. False when the input is inactive or disabled.
	public bool SimulateType(string text)
	{
		if (this == null || !isActiveAndEnabled) return false;
		string old = _text;
		Text = text;
		if (_text == old) return true;
		try
		{
			OnTextChange?.Invoke(this);
			if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnTextChangeMethodName))
				sendMessageTarget.SendMessage(SendMessageOnTextChangeMethodName, this, SendMessageOptions.DontRequireReceiver);
		}
		catch (Exception e) { Debug.LogException(e); }
		return true;
	}
}

public class tk2dUIProgressBar : MonoBehaviour
{
	float _percent;
	public float Value
	{
		get { return _percent; }
		set { _percent = value < 0 ? 0 : value > 1 ? 1 : value; }
	}
}

public class tk2dUIDropDownMenu : MonoBehaviour
{
	// The chosen item's index (the host may set it as the player's choice).
	public int Index { get; set; }
}

// 2D Toolkit's demo base class, which the shop and deck screens extend.
public class tk2dUIBaseDemoController : MonoBehaviour
{
	protected void DoSetActive(Transform t, bool state) { t.gameObject.SetActive(state); }
}

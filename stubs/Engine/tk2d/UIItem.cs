// Stands in for 2D Toolkit's tk2dUIItem: a button's events and scene messages; the host presses and releases it (no tk2dUIManager raycasts here).
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	[field: NonSerialized] public event Action OnDown;
	[field: NonSerialized] public event Action OnUp;
	[field: NonSerialized] public event Action OnClick;
	[field: NonSerialized] public event Action OnRelease;
	[field: NonSerialized] public event Action<tk2dUIItem> OnDownUIItem;
	[field: NonSerialized] public event Action<tk2dUIItem> OnUpUIItem;
	[field: NonSerialized] public event Action<tk2dUIItem> OnClickUIItem;
	[field: NonSerialized] public event Action<tk2dUIItem> OnReleaseUIItem;

	// The scene's message wiring: each named method is sent to the target with this item as argument (a field, so that a prefab's clone keeps it; not filled with a placeholder).
	[HideInInspector] public GameObject sendMessageTarget;
	public string SendMessageOnDownMethodName = "";
	public string SendMessageOnUpMethodName = "";
	public string SendMessageOnClickMethodName = "";
	public string SendMessageOnReleaseMethodName = "";

	bool _pressed;
	public bool IsPressed { get { return _pressed; } }

	// For the host: a tap (press then release on the item). False when the item is inactive or disabled.
	public bool SimulateClick()
	{
		if (!SimulateDown()) return false;
		SimulateRelease();
		return true;
	}

	// For the host: the touch goes down on the item.
	public bool SimulateDown()
	{
		if (this == null || !isActiveAndEnabled || _pressed) return false;
		_pressed = true;
		Guard(() =>
		{
			OnDown?.Invoke();
			OnDownUIItem?.Invoke(this);
			Send(SendMessageOnDownMethodName);
		});
		return true;
	}

	// For the host: the touch leaves the item while down (a drag elsewhere); the release then is no click.
	public void SimulateExit()
	{
		if (this == null || !_pressed) return;
		_pressed = false;
		Guard(Up);
	}

	// For the host: the touch is lifted; a click if the item is still pressed.
	public void SimulateRelease()
	{
		if (this == null) return;
		bool click = _pressed;
		_pressed = false;
		Guard(() =>
		{
			if (click)
			{
				Up();
				OnClick?.Invoke();
				OnClickUIItem?.Invoke(this);
				Send(SendMessageOnClickMethodName);
			}
			OnRelease?.Invoke();
			OnReleaseUIItem?.Invoke(this);
			Send(SendMessageOnReleaseMethodName);
		});
	}

	// A handler's exception is logged and ends the touch's work, as in Unity's frame.
	static void Guard(Action work)
	{
		try { work(); }
		catch (Exception e) { Debug.LogException(e); }
	}

	void Up()
	{
		OnUp?.Invoke();
		OnUpUIItem?.Invoke(this);
		Send(SendMessageOnUpMethodName);
	}

	void Send(string methodName)
	{
		GameObject target = sendMessageTarget;
		if (target != null && !string.IsNullOrEmpty(methodName))
			target.SendMessage(methodName, this, SendMessageOptions.DontRequireReceiver);
	}
}

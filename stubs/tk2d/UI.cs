// Stand-in for 2D Toolkit: UI items (a click, the player's tap, sends the item's message and raises its events).
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public GameObject sendMessageTarget;
	public string SendMessageOnClickMethodName = "";

	public event Action OnClick;

	// Returns false, doing nothing, while the item's BoxCollider is disabled.
	public bool Click()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if(box != null && !box.enabled) return false;
		if(sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnClickMethodName))
		{
			sendMessageTarget.SendMessage(SendMessageOnClickMethodName, SendMessageOptions.DontRequireReceiver);
		}
		if(OnClick != null) OnClick();
		return true;
	}
}

public class tk2dUIBaseItemControl : MonoBehaviour
{
}

public class tk2dUIToggleButton : tk2dUIBaseItemControl
{
	public GameObject onStateGO;
	public GameObject offStateGO;
	public bool isOn;

	public event Action<tk2dUIToggleButton> OnToggle;

	public bool IsOn
	{
		get { return isOn; }
		set { isOn = value; ShowState(); }
	}

	private tk2dUIItem hookedItem;

	// The item on the same object is the one whose clicks toggle the button; Start hooks it if Awake ran before it was added.
	void Awake()
	{
		ShowState();
		Hook();
	}

	void Start()
	{
		Hook();
	}

	private void Hook()
	{
		if(hookedItem != null) return;
		hookedItem = GetComponent<tk2dUIItem>();
		if(hookedItem != null) hookedItem.OnClick += Toggle;
	}

	private void Toggle()
	{
		IsOn = !isOn;
		if(OnToggle != null) OnToggle(this);
	}

	private void ShowState()
	{
		if(onStateGO != null) onStateGO.SetActive(isOn);
		if(offStateGO != null) offStateGO.SetActive(!isOn);
	}
}

public class tk2dUIUpDownButton : tk2dUIBaseItemControl
{
	public GameObject upStateGO;
	public GameObject downStateGO;

	// Nothing is held down between frames, so the up state shows.
	void Awake()
	{
		if(upStateGO != null) upStateGO.SetActive(true);
		if(downStateGO != null) downStateGO.SetActive(false);
	}
}

/*
 * Owns the InControl setup: the first enabled instance becomes the singleton, sets up
 * InputManager, subscribes to device attach, detach and active-change events, and attaches a touch
 * device plus one keyboard device for the current key context. Button queries map ButtonID values
 * onto controls of every device, of the active device, or of the device matched to player 1 or 2
 * by joystick id. Input blocking is counted by blocker objects: blocking sets a flag at once, and
 * the flag clears only in LateUpdate once no blockers remain. A SpiderInput-to-device map gives
 * each spider a device on first request and is rebound as devices come and go.
 */
using UnityEngine;
using System.Collections.Generic;

using InControl;

public class SpiderInputManager : MonoBehaviour
{
	/// <summary>
	/// Set only by the first instance to be enabled and cleared only when that same instance is
	/// disabled.
	/// </summary>
	private static SpiderInputManager s_pSingleton = null;
	public static SpiderInputManager Singleton
	{
		get { return s_pSingleton; }
	}

	public bool logDebugInfo = false;
	public bool invertYAxis = false;

	private bool m_bGameInputBlocked = false;
	private bool m_bUIInputBlocked = false;

	/// <summary>
	/// Placeholder control returned for InputDevice.Null instead of a control of that device.
	/// </summary>
	InputControl NullControl = new InputControl( "NULL", InputControlType.Button0 );

	/// <summary>
	/// Keeps the touch screen device from being attached twice; OnDisable clears it so the next
	/// enable attaches it again.
	/// </summary>
	private bool m_bTouchDeviceAttached = false;
	/// <summary>
	/// Each device is built once per manager; SetKeyInputContext swaps the two keyboard devices in
	/// and out of InputManager.
	/// </summary>
	private InputDevice m_TouchScreenInputDevice = new UnityInputDevice( new TouchScreenInputProfile() );
	private InputDevice m_InGameKeyboardInputDevice = new UnityInputDevice( new InGameKeyInputProfile() );
	private InputDevice m_MetaGameKeyboardInputDevice = new UnityInputDevice( new MetaGameKeyInputProfile() );

	private KeyInputContext m_KeyContext = KeyInputContext.IN_METAGAME;

	/// <summary>
	/// Each list holds a blocker at most once, so a single Stop call releases it; removing an
	/// object that is not in the list changes nothing.
	/// </summary>
	private List<Object> GameInputBlockers = new List<Object>();
	private List<Object> UIInputBlockers = new List<Object>();

	/// <summary>
	/// A value can be null while that spider's device is detached; the entry stays so a newly
	/// attached device can refill it.
	/// </summary>
	Dictionary<SpiderInput, InputDevice> device_map = new Dictionary<SpiderInput, InputDevice>();


	void OnEnable()
	{
		// Any later instance stays passive: it neither sets up input nor, in OnDisable, tears it
		// down.
		if(s_pSingleton != null)
		{
			return;
		}

		s_pSingleton = this;

		if(logDebugInfo)
		{
			Debug.Log( "InControl (version " + InputManager.Version + ")" );
			InControl.Logger.OnLogMessage += LogMessage;
		}

		InputManager.InvertYAxis = invertYAxis;

		InputManager.Setup();

		InputManager.OnDeviceAttached += NotifyDeviceAttached;
		InputManager.OnDeviceDetached += NotifyDeviceDetached;
		InputManager.OnActiveDeviceChanged += NotifyActiveDeviceChanged;

		// Attaches the touch device and the metagame keyboard device once InputManager has been
		// set up and hooked.
		SetKeyInputContext(KeyInputContext.IN_METAGAME);
	}


	void OnDisable()
	{
		// Only the singleton owns the shared input setup, so only it resets it.
		if(s_pSingleton != this)
		{
			return;
		}

		InputManager.OnDeviceAttached -= NotifyDeviceAttached;
		InputManager.OnDeviceDetached -= NotifyDeviceDetached;
		InputManager.OnActiveDeviceChanged -= NotifyActiveDeviceChanged;
		// Removing a handler that was never added is a no-op for C# events, so this runs even when
		// logDebugInfo was off.
		InControl.Logger.OnLogMessage -= LogMessage;

		InputManager.Reset();

		m_bTouchDeviceAttached = false;
		s_pSingleton = null;
	}


	void LogMessage( LogMessage logMessage )
	{
		switch (logMessage.type)
		{
		case LogMessageType.Info:
			Debug.Log( logMessage.text );
			break;
			
		case LogMessageType.Warning:
			Debug.LogWarning( logMessage.text );
			break;
			
		case LogMessageType.Error:
			Debug.LogError( logMessage.text );
			break;
		}
	}


	void Update()
	{
		// Advances InControl once per frame; the IsPressed, WasPressed and WasReleased values read
		// by the queries below come from this update.
		InputManager.Update();
	}


	/// <summary>
	/// Flags are cleared only here, after every blocker is gone. Example: a blocker that calls
	/// BlockGameInput and then StopBlockingGameInput in the same Update leaves GameInputBlocked
	/// true until this runs later in the frame.
	/// </summary>
	void LateUpdate()
	{
		if(m_bGameInputBlocked)
		{
			if(GameInputBlockers.Count == 0)
			{
				m_bGameInputBlocked = false;
			}
		}

		if(m_bUIInputBlocked)
		{
			if(UIInputBlockers.Count == 0)
			{
				m_bUIInputBlocked = false;
			}
		}
	}

	/// <summary>
	/// Sets the flag at once; a blocker already in the list is ignored so it is never counted
	/// twice.
	/// </summary>
	public void BlockGameInput( Object blocker )
	{
		if(GameInputBlockers.Contains(blocker) == true)
		{
			return;
		}

		GameInputBlockers.Add(blocker);
		m_bGameInputBlocked = true;
	}


	/// <summary>
	/// Only removes the blocker; the flag stays set until LateUpdate finds the list empty.
	/// </summary>
	public void StopBlockingGameInput( Object blocker )
	{
		GameInputBlockers.Remove(blocker);
	}


	public bool GameInputBlocked
	{
		get{ return m_bGameInputBlocked; }
	}


	public void BlockUIInput( Object blocker )
	{
		if(UIInputBlockers.Contains(blocker) == true)
		{
			return;
		}

		UIInputBlockers.Add(blocker);
		m_bUIInputBlocked = true;
	}


	public void StopBlockingUIInput( Object blocker )
	{
		UIInputBlockers.Remove(blocker);
	}


	public bool UIInputBlocked
	{
		get{ return m_bUIInputBlocked; }
	}


	/// <summary>
	/// Several IDs share one control: OK and JUMP use Action1; CANCEL, BACK and THREAD use Action2;
	/// ALT and TOGGLE_ZOOM use Action3; NAVIGATE_LEFT and TIME_MACHINE use LeftBumper;
	/// NAVIGATE_RIGHT, WEATHER_DEVICE and CANCEL_THREAD use RightBumper; ANCHOR and RIGHT_TRIGGER
	/// use RightTrigger.
	/// </summary>
	InputControl GetDeviceControlForButtonID( InputDevice inputDevice, ButtonID button_id )
	{
		if(inputDevice == InputDevice.Null)
		{
			return NullControl;
		}

		switch(button_id)
		{
		case ButtonID.OK:						return inputDevice.Action1;
		case ButtonID.CANCEL:					return inputDevice.Action2;
		case ButtonID.BACK:						return inputDevice.Action2;
		case ButtonID.ALT:						return inputDevice.Action3;
		case ButtonID.MENU:						return inputDevice.Action4;
		case ButtonID.START:					return inputDevice.StartButton;
		case ButtonID.NAVIGATE_LEFT:			return inputDevice.LeftBumper;
		case ButtonID.NAVIGATE_RIGHT:			return inputDevice.RightBumper;

		case ButtonID.TIME_MACHINE:				return inputDevice.LeftBumper;
		case ButtonID.WEATHER_DEVICE:			return inputDevice.RightBumper;

		case ButtonID.JUMP:						return inputDevice.Action1;
		case ButtonID.THREAD:					return inputDevice.Action2;
		case ButtonID.TOGGLE_ZOOM:				return inputDevice.Action3;

		case ButtonID.ANCHOR:					return inputDevice.RightTrigger;
		case ButtonID.CANCEL_THREAD:			return inputDevice.RightBumper;

		case ButtonID.LEFT_TRIGGER:				return inputDevice.LeftTrigger;
		case ButtonID.RIGHT_TRIGGER:			return inputDevice.RightTrigger;

		case ButtonID.DPAD_UP:					return inputDevice.DPadUp;
		case ButtonID.DPAD_DOWN:				return inputDevice.DPadDown;
		case ButtonID.DPAD_RIGHT:				return inputDevice.DPadRight;
		case ButtonID.DPAD_LEFT:				return inputDevice.DPadLeft;
		}

		// An ID with no case above gets null here.
		return null;
	}


	/// <summary>
	/// Scans InputManager.Devices in order and stops at the first device whose mapped control is
	/// held.
	/// </summary>
	public bool IsAnyDeviceButtonPressed( ButtonID button_id )
	{
		for(int i = 0; i < InputManager.Devices.Count; ++i)
		{
			InputDevice inputDevice = InputManager.Devices[i];
			InputControl control = GetDeviceControlForButtonID(inputDevice, button_id);
			if(control.IsPressed == true)
			{
				return true;
			}
		}

		return false;
	}


	/// <summary>
	/// For each device, tests the boolean conversion of the controls for OK, CANCEL, BACK, MENU,
	/// START, NAVIGATE_LEFT and NAVIGATE_RIGHT; CANCEL and BACK resolve to the same Action2
	/// control.
	/// </summary>
	public bool IsAnyButtonPressedFromAnyDevice()
	{
		for(int i = 0; i < InputManager.Devices.Count; ++i)
		{
			InputDevice inputDevice = InputManager.Devices[i];

			if(GetDeviceControlForButtonID(inputDevice, ButtonID.OK))
			{
				return true;
			}
			if(GetDeviceControlForButtonID(inputDevice, ButtonID.CANCEL))
			{
				return true;
			}
			if(GetDeviceControlForButtonID(inputDevice, ButtonID.BACK))
			{
				return true;
			}
			if(GetDeviceControlForButtonID(inputDevice, ButtonID.MENU))
			{
				return true;
			}
			if(GetDeviceControlForButtonID(inputDevice, ButtonID.START))
			{
				return true;
			}
			if(GetDeviceControlForButtonID(inputDevice, ButtonID.NAVIGATE_LEFT))
			{
				return true;
			}
			if(GetDeviceControlForButtonID(inputDevice, ButtonID.NAVIGATE_RIGHT))
			{
				return true;
			}
		}

		return false;
	}


	/// <summary>
	/// Same scan as IsAnyDeviceButtonPressed, but for a press that began this frame.
	/// </summary>
	public bool WasAnyDeviceButtonPressed( ButtonID button_id )
	{
		for(int i = 0; i < InputManager.Devices.Count; ++i)
		{
			InputDevice inputDevice = InputManager.Devices[i];
			InputControl control = GetDeviceControlForButtonID(inputDevice, button_id);
			if(control.WasPressed == true)
			{
				return true;
			}
		}

		return false;
	}


	public bool WasAnyDeviceButtonReleased( ButtonID button_id )
	{
		for(int i = 0; i < InputManager.Devices.Count; ++i)
		{
			InputDevice inputDevice = InputManager.Devices[i];
			InputControl control = GetDeviceControlForButtonID(inputDevice, button_id);
			if(control.WasReleased == true)
			{
				return true;
			}
		}

		return false;
	}


	/// <summary>
	/// Uses the device whose joystick id matches the player's slot, whether or not it is in the
	/// spider map. With bGamepadOnly, a non-Unity device or one with JoystickId 0 or below returns
	/// false, matching IsDeviceGamepad.
	/// </summary>
	public bool WasDeviceButtonReleasedForPlayer( ButtonID button_id, int player_id, bool bGamepadOnly = false )
	{
		InputDevice inputDevice = GetDeviceAssignedToPlayer(player_id);
		if(inputDevice != null)
		{
			InputControl control = GetDeviceControlForButtonID( inputDevice, button_id );

			if(bGamepadOnly)
			{
				UnityInputDevice unityDevice = inputDevice as UnityInputDevice;
				if(unityDevice == null || unityDevice.JoystickId <= 0)
				{
					return false;
				}
			}

			return control.WasReleased;
		}

		return false;
	}

	/// <summary>
	/// Held-state version of the per-player query, with the same lookup and gamepad filter.
	/// </summary>
	public bool IsDeviceButtonPressedForPlayer( ButtonID button_id, int player_id, bool bGamepadOnly = false )
	{
		InputDevice inputDevice = GetDeviceAssignedToPlayer(player_id);
		if(inputDevice != null)
		{
			InputControl control = GetDeviceControlForButtonID( inputDevice, button_id );

			if(bGamepadOnly)
			{
				UnityInputDevice unityDevice = inputDevice as UnityInputDevice;
				if(unityDevice == null || unityDevice.JoystickId <= 0)
				{
					return false;
				}
			}

			return control.IsPressed;
		}
		
		return false;
	}

	public bool WasDeviceButtonPressedForPlayer( ButtonID button_id, int player_id, bool bGamepadOnly = false )
	{
		InputDevice inputDevice = GetDeviceAssignedToPlayer(player_id);
		if(inputDevice != null)
		{
			InputControl control = GetDeviceControlForButtonID( inputDevice, button_id );

			if(bGamepadOnly)
			{
				UnityInputDevice unityDevice = inputDevice as UnityInputDevice;
				if(unityDevice == null || unityDevice.JoystickId <= 0)
				{
					return false;
				}
			}

			return control.WasPressed;
		}

		return false;
	}

	/// <summary>
	/// Returns the JoystickId of the first UnityInputDevice holding the button, or 0 if none; a
	/// held control on a non-Unity device is passed over and the scan continues.
	/// </summary>
	public int IsAnyGamepadButtonPressed( ButtonID button_id )
	{
		for(int i = 0; i < InputManager.Devices.Count; ++i)
		{
			InputDevice inputDevice = InputManager.Devices[i];
			InputControl control = GetDeviceControlForButtonID(inputDevice, button_id);
			if(control.IsPressed == true)
			{
				UnityInputDevice unityDevice = inputDevice as UnityInputDevice;
				if(unityDevice != null)
				{
					return unityDevice.JoystickId;
				}
			}
		}

		return 0;
	}

	/// <summary>
	/// Same as IsAnyGamepadButtonPressed but keyed on WasPressed; 0 means no Unity device matched.
	/// </summary>
	public int WasAnyGamepadButtonPressed( ButtonID button_id )
	{
		for(int i = 0; i < InputManager.Devices.Count; ++i)
		{
			InputDevice inputDevice = InputManager.Devices[i];
			InputControl control = GetDeviceControlForButtonID(inputDevice, button_id);
			if(control.WasPressed == true)
			{
				UnityInputDevice unityDevice = inputDevice as UnityInputDevice;
				if(unityDevice != null)
				{
					return unityDevice.JoystickId;
				}
			}
		}
		
		return 0;
	}

	public int WasAnyGamepadButtonReleased( ButtonID button_id )
	{
		for(int i = 0; i < InputManager.Devices.Count; ++i)
		{
			InputDevice inputDevice = InputManager.Devices[i];
			InputControl control = GetDeviceControlForButtonID(inputDevice, button_id);
			if(control.WasReleased == true)
			{
				UnityInputDevice unityDevice = inputDevice as UnityInputDevice;
				if(unityDevice != null)
				{
					return unityDevice.JoystickId;
				}
			}
		}
		
		return 0;
	}

	/// <summary>
	/// With bAnalogStickOnly, whichever of DPad and LeftStick changed more recently wins. Example:
	/// DPad UpdateTick 120 against LeftStick 100 returns zero; equal ticks fall through to
	/// Direction.
	/// </summary>
	public Vector2 GetActiveLeftStickDirection( bool bAnalogStickOnly = false )
	{
		InputDevice active = InputManager.ActiveDevice;

		if(bAnalogStickOnly)
		{
			bool bDPadBeingUsed = active.DPad.UpdateTick > active.LeftStick.UpdateTick;

			if(bDPadBeingUsed)
			{
				return Vector2.zero;
			}
		}

		return active.Direction;
	}

	/// <summary>
	/// A gamepad here is a UnityInputDevice with a JoystickId above 0.
	/// </summary>
	public bool IsActiveDeviceGamepad()
	{
		InputDevice active = InputManager.ActiveDevice;

		UnityInputDevice unityDevice = active as UnityInputDevice;
		if(unityDevice != null)
		{
			if(unityDevice.JoystickId > 0)
			{
				return true;
			}
		}
		
		return false;
	}


	public bool IsActiveDeviceTouchScreen()
	{
		return InputManager.ActiveDevice == m_TouchScreenInputDevice;
	}

	public bool IsDeviceGamepad( InputDevice my_device )
	{
		UnityInputDevice unityDevice = my_device as UnityInputDevice;
		if(unityDevice != null)
		{
			if(unityDevice.JoystickId > 0)
			{
				return true;
			}
		}

		return false;
	}


	public KeyInputContext GetKeyInputContext(){ return m_KeyContext; }
	public void SetKeyInputContext( KeyInputContext context )
	{
		// The touch screen device is attached once; the keyboard device of the context replaces the other one.
		if(m_bTouchDeviceAttached == false)
		{
			InputManager.AttachDevice(m_TouchScreenInputDevice);
			m_bTouchDeviceAttached = true;
		}

		m_KeyContext = context;
		// Only IN_GAME selects the in-game keyboard device; every other context selects the
		// metagame one. Example: switching to IN_GAME detaches the metagame device and attaches
		// the in-game one, and switching back reverses it.
		InputManager.DetachDevice(context == KeyInputContext.IN_GAME ? m_MetaGameKeyboardInputDevice : m_InGameKeyboardInputDevice);
		InputManager.AttachDevice(context == KeyInputContext.IN_GAME ? m_InGameKeyboardInputDevice : m_MetaGameKeyboardInputDevice);
	}

	/// <summary>
	/// Lookup order: an existing map entry, then an unmapped device matching the spider's player
	/// slot, then any unmapped device. An existing entry is returned even when it is null after a
	/// detach, and a failed search stores nothing, so the next call searches again.
	/// </summary>
	public InputDevice GetDeviceForSpiderInput( SpiderInput spider_input )
	{
		if(device_map.ContainsKey(spider_input))
		{
			return device_map[spider_input];
		}

		Spider spider = spider_input.GetComponent<Spider>();
		InputDevice inputDevice = GetUnusedDeviceAssignedToSpider(spider);

		if(inputDevice == null)
		{
			inputDevice = GetUnusedDevice();
		}

		if(inputDevice != null)
		{
			device_map[spider_input] = inputDevice;
			return inputDevice;
		}

		return null;
	}

	public void RemoveSpiderInputFromDeviceMap( SpiderInput spider_input )
	{
		device_map.Remove(spider_input);
	}
	
	/// <summary>
	/// Skips devices already in the map and non-Unity devices; only player numbers 1 and 2 can
	/// match, so other spiders get null here and fall back to GetUnusedDevice.
	/// </summary>
	InputDevice GetUnusedDeviceAssignedToSpider( Spider spider )
	{
		foreach(InputDevice device in InputManager.Devices)
		{
			if(device_map.ContainsValue(device))
			{
				continue;
			}

			UnityInputDevice unityDevice = device as UnityInputDevice;
			if(unityDevice == null)
			{
				continue;
			}

			if(spider.PlayerNumber == 1 && MultiPlayerManager.Singleton.Player1.joystick_id == unityDevice.JoystickId)
			{
				return device;
			}
			else if(spider.PlayerNumber == 2 && MultiPlayerManager.Singleton.Player2.joystick_id == unityDevice.JoystickId)
			{
				return device;
			}
		}

		return null;
	}

	/// <summary>
	/// Like GetUnusedDeviceAssignedToSpider but ignores the map, so a device already bound to
	/// another spider can still be returned.
	/// </summary>
	InputDevice GetActiveDeviceAssignedToSpider( Spider spider )
	{
		foreach(InputDevice device in InputManager.Devices)
		{
			UnityInputDevice unityDevice = device as UnityInputDevice;
			if(unityDevice == null)
			{
				continue;
			}

			if(spider.PlayerNumber == 1 && MultiPlayerManager.Singleton.Player1.joystick_id == unityDevice.JoystickId)
			{
				return device;
			}
			else if(spider.PlayerNumber == 2 && MultiPlayerManager.Singleton.Player2.joystick_id == unityDevice.JoystickId)
			{
				return device;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Any index other than 1 or 2 yields null, which the per-player queries turn into false.
	/// </summary>
	InputDevice GetDeviceAssignedToPlayer( int player_index )
	{
		if(player_index == 1)
		{
			return GetActiveDeviceAssignedToSpider(MultiPlayerManager.Singleton.Player1.spider);
		}
		else if(player_index == 2)
		{
			return GetActiveDeviceAssignedToSpider(MultiPlayerManager.Singleton.Player2.spider);
		}

		return null;
	}

	/// <summary>
	/// The first spider to ask gets the active device. After that, the first device in
	/// InputManager.Devices that is not already a map value is used; null when every device is
	/// taken.
	/// </summary>
	InputDevice GetUnusedDevice()
	{
		if(device_map.Count == 0)
		{
			return InputManager.ActiveDevice;
		}

		foreach(InputDevice device in InputManager.Devices)
		{
			if(device_map.ContainsValue(device))
			{
				continue;
			}
			
			return device;
		}
		
		return null;
	}

	/// <summary>
	/// Gives the new device to the first entry left null by a detach, in dictionary enumeration
	/// order; with no such entry the device stays unassigned.
	/// </summary>
	void NotifyDeviceAttached( InputDevice device )
	{
		SpiderInput spider_input = null;

		foreach(KeyValuePair<SpiderInput, InputDevice> entry in device_map)
		{
			if(entry.Value == null)
			{
				spider_input = entry.Key;
				break;
			}
		}

		if(spider_input != null)
		{
			device_map[spider_input] = device;
			spider_input.NotifyDeviceAttached(device);
		}
	}

	/// <summary>
	/// The entry is nulled rather than removed so the spider keeps its slot for
	/// NotifyDeviceAttached to refill.
	/// </summary>
	void NotifyDeviceDetached( InputDevice device )
	{
		SpiderInput spider_input = null;
		
		foreach(KeyValuePair<SpiderInput, InputDevice> entry in device_map)
		{
			if(entry.Value == device)
			{
				spider_input = entry.Key;
				break;
			}
		}
		
		if(spider_input != null)
		{
			device_map[spider_input] = null;
			spider_input.NotifyDeviceDetached(device);
		}
	}

	/// <summary>
	/// Rebinding happens only in game levels with exactly one mapped spider; with two, each keeps
	/// its device when the active device changes.
	/// </summary>
	void NotifyActiveDeviceChanged( InputDevice device )
	{
		if(GameEngine.GetCurrentSceneType() != SceneType.GAME_LEVEL)
		{
			return;
		}

		if(device_map.Count == 1)
		{
			SpiderInput spider_input = null;
			
			foreach(KeyValuePair<SpiderInput, InputDevice> entry in device_map)
			{
				spider_input = entry.Key;
				break;
			}
			
			if(spider_input)
			{
				device_map[spider_input] = device;
				spider_input.NotifyActiveDeviceChanged(device);
			}
		}
	}

	/// <summary>
	/// Touch is checked first, then gamepad; a gamepad whose profile name contains Playstation
	/// gives the PlayStation type and any other gamepad the Xbox type, and everything else falls to
	/// mouse and keyboard.
	/// </summary>
	public HUDInputDeviceType GetCurrentHUDInputDeviceType()
	{
		if(IsActiveDeviceTouchScreen())
		{
			return HUDInputDeviceType.TOUCH_SCREEN;
		}
		else if(IsActiveDeviceGamepad())
		{
			InputDevice active = InputManager.ActiveDevice;
			
			UnityInputDevice unityDevice = active as UnityInputDevice;
			if(unityDevice != null)
			{
				if(unityDevice.Profile.Name.Contains("Playstation"))
				{
					return HUDInputDeviceType.PLAYSTATION_GAMEPAD;
				}
				else
				{
					return HUDInputDeviceType.XBOX_GAMEPAD;
				}
			}
		}

		return HUDInputDeviceType.MOUSE_KEYBOARD;
	}

	/// <summary>
	/// Prints the time, device name and control handle when Action1 to Action4, the right trigger
	/// or the right bumper is released on the active device.
	/// </summary>
	void DebugInput()
	{
		// Check for input on any joystick.
		var device = InputManager.ActiveDevice;

		if (device.Action1.WasReleased)
		{
			print( Time.time + device.Name + "  WAS RELEASED - ACTION 1 - " + device.Action1.Handle );
		}

		if (device.Action2.WasReleased)
		{
			print( Time.time + device.Name + "  WAS RELEASED - ACTION 2 - " + device.Action2.Handle );
		}

		if (device.Action3.WasReleased)
		{
			print( Time.time + device.Name + "  WAS RELEASED - ACTION 3 - " + device.Action3.Handle );
		}

		if (device.Action4.WasReleased)
		{
			print( Time.time + device.Name + "  WAS RELEASED - ACTION 4 - " + device.Action4.Handle );
		}

		if(device.RightTrigger.WasReleased)
		{
			print( Time.time + device.Name + "  WAS RELEASED - RIGHT TRIGGER - " + device.RightTrigger.Handle );
		}

		if(device.RightBumper.WasReleased)
		{
			print( Time.time + device.Name + "  WAS RELEASED - RIGHT BUMPER - " + device.RightBumper.Handle );
		}
	}
}

// Stand-in for the InControl asset's InputManager (outside code): the attached devices, read once per frame by
// Update (a second call in the same frame does nothing). Setup creates no devices: the game attaches its own.
// ActiveDevice is the device whose controls changed last, else the first attached one, else InputDevice.Null.
// Reset detaches every device without events and forgets the subscribers, as before Setup.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace InControl
{
    public static class InputManager
    {
        public const string Version = "1.0 (stand-in)";

        static readonly List<InputDevice> s_Devices = new List<InputDevice>();
        static readonly ReadOnlyCollection<InputDevice> s_ReadOnlyDevices = s_Devices.AsReadOnly();
        static InputDevice s_ActiveDevice = InputDevice.Null;
        static ulong s_UpdateTick;
        static int s_LastUpdateFrame = -1;
        static bool s_IsSetup;

        public static event Action<InputDevice> OnDeviceAttached;
        public static event Action<InputDevice> OnDeviceDetached;
        public static event Action<InputDevice> OnActiveDeviceChanged;

        public static bool InvertYAxis { get; set; }

        public static ReadOnlyCollection<InputDevice> Devices
        {
            get { return s_ReadOnlyDevices; }
        }

        public static InputDevice ActiveDevice
        {
            get { return s_ActiveDevice; }
        }

        public static void Setup()
        {
            if (s_IsSetup)
            {
                return;
            }
            s_IsSetup = true;
            s_LastUpdateFrame = -1;
            Logger.LogInfo("InControl (version " + Version + ") set up");
        }

        /// <summary>
        /// Only devices already attached are read. InControl's own Update also runs its device
        /// managers, which find joysticks and attach them; nothing in this stub attaches a device
        /// by itself.
        /// </summary>
        public static void Update()
        {
            if (s_LastUpdateFrame == Time.frameCount)
            {
                return;
            }
            s_LastUpdateFrame = Time.frameCount;
            s_UpdateTick++;
            for (int i = 0; i < s_Devices.Count; i++)
            {
                s_Devices[i].Update(s_UpdateTick, Time.deltaTime);
            }
            RefreshActiveDevice();
        }

        public static void Reset()
        {
            s_Devices.Clear();
            s_ActiveDevice = InputDevice.Null;
            s_LastUpdateFrame = -1;
            s_IsSetup = false;
            OnDeviceAttached = null;
            OnDeviceDetached = null;
            OnActiveDeviceChanged = null;
        }

        public static void AttachDevice(InputDevice inputDevice)
        {
            if (inputDevice == null || s_Devices.Contains(inputDevice))
            {
                return;
            }
            s_Devices.Add(inputDevice);
            if (OnDeviceAttached != null)
            {
                OnDeviceAttached(inputDevice);
            }
            RefreshActiveDevice();
        }

        public static void DetachDevice(InputDevice inputDevice)
        {
            if (!s_Devices.Remove(inputDevice))
            {
                return;
            }
            if (OnDeviceDetached != null)
            {
                OnDeviceDetached(inputDevice);
            }
            RefreshActiveDevice();
        }

        static void RefreshActiveDevice()
        {
            InputDevice active = s_Devices.Contains(s_ActiveDevice) ? s_ActiveDevice : null;
            foreach (InputDevice device in s_Devices)
            {
                if (device.LastChangeTick > 0 && (active == null || device.LastChangeTick > active.LastChangeTick))
                {
                    active = device;
                }
            }
            if (active == null)
            {
                active = s_Devices.Count > 0 ? s_Devices[0] : InputDevice.Null;
            }
            if (active != s_ActiveDevice)
            {
                s_ActiveDevice = active;
                if (OnActiveDeviceChanged != null)
                {
                    OnActiveDeviceChanged(active);
                }
            }
        }
    }
}

using UnityEngine;

public class PerformanceManager : MonoBehaviour {
	
	//ENUMS
	public enum DevicePerformanceClass{
		LOW,
		HIGH
	};
	
	private static PerformanceManager s_pSingleton = null;
	
	private DevicePerformanceClass PerfClass = DevicePerformanceClass.HIGH;

	public static PerformanceManager Singleton
	{
		get { return s_pSingleton; }
	}
	

	public void Awake()
	{
		// A later instance keeps the first one's rating and stays HIGH itself, since it never runs
		// detection or replaces the singleton.
		if (s_pSingleton != null)
		{
			return;
		}
		s_pSingleton = this;
		
		DeterminePerformanceClass();
	}
	
	//Determines Performace only for Android Provides Based on Device Detection Script data and KPI Scripts
	private void DeterminePerformanceClass() {
		
		Debug.Log ("PERFORMANCE MANAGER - ANDROID");
		Debug.Log ("Device Model:  " + SystemInfo.deviceModel.ToUpper());
		Debug.Log ("Graphics Type:  " + SystemInfo.graphicsDeviceName.ToUpper());

		
		// Relies on MemoryStrategyManager having set its Singleton before this Awake runs.
		MemoryStrategyManager pStrategyManager = MemoryStrategyManager.Singleton;
		
		//Check to see if this is a low memory device or on the slow list
		if (pStrategyManager.IsLowMemoryDevice()
		    || IsDeviceOnSlowList(SystemInfo.deviceModel.ToUpper(), SystemInfo.graphicsDeviceName.ToUpper()))
		{
			PerfClass = DevicePerformanceClass.LOW;
		}
		else
		{
			PerfClass = DevicePerformanceClass.HIGH;
		}
	}
	
	public bool IsLowPerformanceDevice()
	{
		if (PerfClass == DevicePerformanceClass.LOW)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Overwrites the detected class and nothing re-runs detection, so the last call wins.
	/// </summary>
	public void SetLowPerformanceDevice(bool bIsLowPerf)
	{
		if (bIsLowPerf)
		{
			PerfClass = DevicePerformanceClass.LOW;
		}
		else
		{
			PerfClass = DevicePerformanceClass.HIGH;
		}
	}
	
	//Check list of slow devices for this model
	private bool IsDeviceOnSlowList(string device_model, string graphics_device) {
		//Based Purely on KPI script data see report for more reason
		string[] slowDevices = new string[] {"GALAXY S2",
			"ASUS NEXUS 7",
			"SAMSUNG SGH-T989"};
		
		//Based Purely on KPI script data see report for more reason
		string[] slowGPUs = new string[] {"ADRENO (TM) 220",
			"NVIDIA TEGRA 3"};
		
		//Check Devices
		for (int pii = 0; pii < slowDevices.Length; pii++)
		{
			// Exact, case-sensitive whole-string match against the uppercased model, so list
			// entries must be uppercase and any extra text in the name misses.
			if (slowDevices[pii] == device_model)
			{
				Debug.Log("Hardware Device is on the slow list:  " + device_model);
				return true; 
			}    
		}
		
		//Check GPU		
		for (int pij = 0; pij < slowGPUs.Length; pij++)
		{
			if (slowGPUs[pij] == graphics_device)
			{
				Debug.Log("Graphics Device is on the slow list:  " + graphics_device);
				return true;
			}    
		}
		return false;
	}
}

using UnityEngine;

/// <summary>
/// 设备信息: the device description sent with the login ("model|os|memoryMB|platform"), the kind of
/// network in use, and the device limit check (non-zero: the device has too little memory to run
/// the game).
/// </summary>
public static class DeviceInfo
{
	// 最低内存要求(MB)
	public const int MinMemorySize = 512;

	public static string netWork
	{
		get
		{
			switch (Application.internetReachability)
			{
				case NetworkReachability.ReachableViaLocalAreaNetwork:
					return "wifi";
				case NetworkReachability.ReachableViaCarrierDataNetwork:
					return "mobile";
				default:
					return "none";
			}
		}
	}

	public static string GetSystemInfo()
	{
		return string.Format("{0}|{1}|{2}|{3}", SystemInfo.deviceModel, SystemInfo.operatingSystem,
			SystemInfo.systemMemorySize, Application.platform);
	}

	public static int checkDeviceLimit()
	{
		int memory = SystemInfo.systemMemorySize;
		if (memory > 0 && memory < MinMemorySize)
			return 1;
		return 0;
	}
}

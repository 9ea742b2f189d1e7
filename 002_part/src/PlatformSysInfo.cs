/*
 * Holds the bundle version, bundle identifier and build configuration for the running app.
 * GetSysInfos asks native code for all three, passing the same target string each time. The values
 * come back through the Set methods, so until those have run the getters return null and the
 * derived getters return their fallbacks.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class PlatformSysInfo
{	
	#region define extern func
	[DllImport("__Internal", EntryPoint="_GetBuildConfiguration")]
	private static extern void _GetBuildConfiguration(string message);
	
	[DllImport("__Internal", EntryPoint="_GetBundleIdentifier")]
	private static extern void _GetBundleIdentifier(string message);
	
	[DllImport("__Internal", EntryPoint="_GetBundleVersion")]
	private static extern void _GetBundleVersion(string message);
	#endregion
	
	#region private static member
	private static string _bundleIdentifier;
	private static string _buildConfiguration;
	private static string _bundleVersion;
	
	private const string _platformUnknownInfo = "Platform_Fix_Error";
	#endregion

	//Get Sys Infos
	public static void GetSysInfos()
	{
		_GetBuildConfiguration("Main:OnGetSysInfo");
		_GetBundleIdentifier("Main:OnGetSysInfo");
		_GetBundleVersion("Main:OnGetSysInfo");
	}

	#region public function
	// get version number (bundleVersion)
	public static string GetBundleVersion()
	{
		return _bundleVersion;
	}
	
	// "1.0.1" -> 10001  2.12.12-> 21212
	public static int GetBundleVersionToInt()
	{
	    if (string.IsNullOrEmpty(_bundleVersion))
	        return -1;
	    string[] vvs = _bundleVersion.Split('.');
	    if (vvs == null || vvs.Length < 3)
	        return -1;
	    
	    int rstVal = -1;
	    try
	    {
	        int sub1 = Convert.ToInt32(vvs[0]);
	        int sub2 = Convert.ToInt32(vvs[1]);
	        int sub3 = Convert.ToInt32(vvs[2]);        
	        rstVal = sub1 * 10000 + sub2 * 100 + sub3;
	    }
	    catch (Exception)
	    {
	        return -1;
	    }
	    return rstVal;	    
	}

	public static string GetBundleIdentifier()
	{
		return _bundleIdentifier;
	}
	
	/// <summary>
	/// Returns the first character of the build configuration, or 'E' when none has been set.
	/// </summary>
	public static char GetBuildConfCode()
	{
		if (string.IsNullOrEmpty(_buildConfiguration))
			return 'E';
		
		return _buildConfiguration[0];
	}
	
	/// <summary>
	/// 环境配置（Dev-开发环境，）
	/// </summary>
	/// <returns>Build configuration.</returns>	
	public static string GetBuildConfiguration()
	{
		return _buildConfiguration;
	}
	#endregion

	#region public function
	public static void SetBundleVersion(string bv)
	{
		_bundleVersion = bv;
	}
	
	public static void SetBundleIdentifier(string bi)
	{
		_bundleIdentifier = bi;
	}
	
	public static void SetBuildConfiguration(string bc)
	{
		_buildConfiguration = bc;
	}
	#endregion
}

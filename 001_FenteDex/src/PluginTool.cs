using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// 平台插件接口: file access the package itself can not give through the engine. Here the shipped
/// data lives under the streaming assets folder: BeginCopyDataFiles lists the files of one of its
/// folders (paths relative to streaming assets), GetCopyFile gives one of them, and CopyAFile copies
/// it to a full destination path, normally under GetAndroidResPath (the writable data folder).
/// </summary>
public class PluginTool
{
	private static PluginTool mInstance = null;

	private List<string> mCopyFiles = new List<string>();

	public static PluginTool instance
	{
		get
		{
			if (mInstance == null)
				mInstance = new PluginTool();
			return mInstance;
		}
	}

	public int BeginCopyDataFiles(string folder)
	{
		mCopyFiles.Clear();
		string root = Application.streamingAssetsPath;
		string dir = Path.Combine(root, folder);
		if (!Directory.Exists(dir))
			return 0;

		string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
		System.Array.Sort(files, System.StringComparer.Ordinal);
		for (int i = 0; i < files.Length; ++i)
		{
			string relative = files[i].Substring(root.Length).Replace('\\', '/').TrimStart('/');
			mCopyFiles.Add(relative);
		}
		return mCopyFiles.Count;
	}

	public string GetCopyFile(int index)
	{
		if (index < 0 || index >= mCopyFiles.Count)
			return string.Empty;
		return mCopyFiles[index];
	}

	public string GetAndroidResPath()
	{
		return Application.persistentDataPath + "/";
	}

	public void CopyAFile(string srcFile, string destPath)
	{
		string src = Path.Combine(Application.streamingAssetsPath, srcFile);
		if (!File.Exists(src))
			return;
		string dir = Path.GetDirectoryName(destPath);
		if (!string.IsNullOrEmpty(dir))
			Directory.CreateDirectory(dir);
		File.Copy(src, destPath, true);
	}
}

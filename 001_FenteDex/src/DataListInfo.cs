using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// 资源列表 (FileList): every resource file of a version. The server's list comes in the FileList
/// bundle, the local one is FileList.t3lk in the local data folder; GetDiff compares them.
/// </summary>
public class DataListInfo
{
	public List<DataInfo> mDataList = new List<DataInfo>();

	private static string LocalDataFolder
	{
		get { return Application.persistentDataPath + "/DataIOS"; }
	}

	/// <summary>
	/// True when every file of the list is present in the local data folder with its size.
	/// </summary>
	public static bool CheckAllRes(DataListInfo info)
	{
		if (info == null || info.mDataList == null)
			return false;

		string folder = LocalDataFolder;
		for (int i = 0; i < info.mDataList.Count; ++i)
		{
			DataInfo data = info.mDataList[i];
			if (data == null || string.IsNullOrEmpty(data.mPath))
				continue;
			string path = Path.Combine(folder, data.mPath);
			if (File.Exists(path))
			{
				if (new FileInfo(path).Length != data.mSize)
					return false;
			}
			else if (!Directory.Exists(path))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// downData: files of the server list that are missing locally or differ (md5); removeData:
	/// local files the server list no longer has.
	/// </summary>
	public static void GetDiff(ref List<DataInfo> downData, ref List<DataInfo> removeData, DataListInfo localInfo, DataListInfo serverInfo)
	{
		if (downData == null)
			downData = new List<DataInfo>();
		if (removeData == null)
			removeData = new List<DataInfo>();
		downData.Clear();
		removeData.Clear();

		Dictionary<string, DataInfo> local = new Dictionary<string, DataInfo>();
		if (localInfo != null && localInfo.mDataList != null)
		{
			for (int i = 0; i < localInfo.mDataList.Count; ++i)
			{
				DataInfo data = localInfo.mDataList[i];
				if (data != null && data.mPath != null)
					local[data.mPath] = data;
			}
		}

		HashSet<string> onServer = new HashSet<string>();
		if (serverInfo != null && serverInfo.mDataList != null)
		{
			for (int i = 0; i < serverInfo.mDataList.Count; ++i)
			{
				DataInfo data = serverInfo.mDataList[i];
				if (data == null || data.mPath == null)
					continue;
				onServer.Add(data.mPath);

				DataInfo old;
				if (!local.TryGetValue(data.mPath, out old) || old.mMd5 != data.mMd5)
					downData.Add(data);
			}
		}

		foreach (KeyValuePair<string, DataInfo> pair in local)
		{
			if (!onServer.Contains(pair.Key))
				removeData.Add(pair.Value);
		}
	}
}

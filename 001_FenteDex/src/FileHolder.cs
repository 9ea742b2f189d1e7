using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// 文件包: a group of files kept together in a bundle (one folder of it). Files are found by their
/// name without extension; GetAlias lists those names.
/// </summary>
public class FileHolder : ScriptableObject
{
	protected Dictionary<string, string> mFiles = new Dictionary<string, string>();
	protected List<string> mAlias = new List<string>();

	/// <summary>
	/// Takes the files of a folder (not its subfolders), in name order.
	/// </summary>
	public void SetFolder(string folder)
	{
		mFiles.Clear();
		mAlias.Clear();
		if (!Directory.Exists(folder))
			return;

		string[] files = Directory.GetFiles(folder);
		System.Array.Sort(files, System.StringComparer.Ordinal);
		for (int i = 0; i < files.Length; ++i)
		{
			string alias = Path.GetFileNameWithoutExtension(files[i]);
			if (mFiles.ContainsKey(alias))
				continue;
			mFiles.Add(alias, files[i]);
			mAlias.Add(alias);
		}
	}

	public byte[] GetFileBinByName(string name)
	{
		string path;
		if (name == null || !mFiles.TryGetValue(name, out path))
			return null;
		return File.ReadAllBytes(path);
	}

	public List<string> GetAlias()
	{
		return mAlias;
	}
}

using UnityEngine;

/// <summary>
/// 文本资源: one text file of a bundle (a config, a JSON table); name is the file name and bin its
/// whole text.
/// </summary>
public class TextFileHolder : ScriptableObject
{
	public string bin;
}

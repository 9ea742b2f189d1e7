// Stand-in for part of NGUI (the NGUI interface kit): ByteReader, reads text lines, "key = value" dictionaries and line lists
// from raw bytes (a TextAsset's bytes).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ByteReader
{
	byte[] mBuffer;
	int mOffset = 0;

	public ByteReader(byte[] bytes) { mBuffer = bytes; }

	public ByteReader(TextAsset asset) { mBuffer = asset != null ? asset.bytes : null; }

	public bool canRead { get { return mBuffer != null && mOffset < mBuffer.Length; } }

	static string ReadLine(byte[] buffer, int start, int count)
	{
		return Encoding.UTF8.GetString(buffer, start, count);
	}

	/// <summary>The next line without its line break; a UTF-8 byte order mark at the start is skipped. Null at the end.</summary>
	public string ReadLine()
	{
		if (!canRead) return null;
		if (mOffset == 0 && mBuffer.Length >= 3 && mBuffer[0] == 0xEF && mBuffer[1] == 0xBB && mBuffer[2] == 0xBF) mOffset = 3;
		int max = mBuffer.Length;
		int end = mOffset;
		while (end < max && mBuffer[end] != (byte)'\n' && mBuffer[end] != (byte)'\r') ++end;
		string line = ReadLine(mBuffer, mOffset, end - mOffset);
		if (end < max && mBuffer[end] == (byte)'\r') ++end;
		if (end < max && mBuffer[end] == (byte)'\n') ++end;
		mOffset = end;
		return line;
	}

	/// <summary>Lines "key = value" as a dictionary; empty lines and lines starting with "//" are skipped.</summary>
	public Dictionary<string, string> ReadDictionary()
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		char[] separator = new char[] { '=' };
		while (canRead)
		{
			string line = ReadLine();
			if (line == null) break;
			if (line.StartsWith("//")) continue;
			string[] split = line.Split(separator, 2, System.StringSplitOptions.RemoveEmptyEntries);
			if (split.Length == 2)
			{
				string key = split[0].Trim();
				string val = split[1].Trim().Replace("\\n", "\n");
				dict[key] = val;
			}
		}
		return dict;
	}

	/// <summary>Every non-empty line that is not a "//" comment, trimmed, with "\n" escapes turned into line breaks.</summary>
	public List<string> ReadList()
	{
		List<string> list = new List<string>();
		while (canRead)
		{
			string line = ReadLine();
			if (line == null) break;
			if (line.StartsWith("//")) continue;
			line = line.Trim();
			if (line.Length == 0) continue;
			list.Add(line.Replace("\\n", "\n"));
		}
		return list;
	}
}

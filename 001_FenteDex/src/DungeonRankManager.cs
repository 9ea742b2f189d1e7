/*
 * Caches a top-three clear-time ranking for each dungeon sheet, received from the server, and
 * limits how often that ranking is requested again. OnImpulseDunRankInfo parses a rank message
 * into a fixed three-slot array keyed by the dungeon's sheet and records when it arrived.
 * RequireDunRankInfos then either asks the server again or, when the cached list is fresh, raises
 * the same GEDungeonRankFlush event the parser raises. Both dictionaries use the sheet as key, and
 * listeners read the rows through GetDunRankInfos.
 */
using System.Collections.Generic;
using Common;
using FenteDex;
using UnityEngine;

public class DungeonRankManager : Singleton<DungeonRankManager>
{
	public const uint DungeonRankCountMax = 3u;

	public const float DungeonRankFlushCD = 5f;

	/// <summary>
	/// One ranking row. Serial reads id, name and seconds in that order, and that order must match
	/// the message layout.
	/// </summary>
	public struct SDunRankInfo
	{
		public ulong charId;

		public string charName;

		public int dunCleanSeconds;

		public void Serial(ref ZenraLix.BitMemStream f)
		{
			f.SerialUInt64(ref charId);
			f.SerialUnicodeString(ref charName);
			f.Serial(ref dunCleanSeconds);
		}

		public void Clear()
		{
			charId = 0uL;
			charName = string.Empty;
			dunCleanSeconds = 0;
		}
	}

	/// <summary>
	/// Real-time stamp of the last rank message for each sheet, compared against the five-second
	/// window in RequireDunRankInfos.
	/// </summary>
	private Dictionary<T3Sheets.EntitySheet, float> mDunFlushTime;

	private Dictionary<T3Sheets.EntitySheet, SDunRankInfo[]> mDunRankLists;

	public DungeonRankManager()
	{
		mDunRankLists = new Dictionary<T3Sheets.EntitySheet, SDunRankInfo[]>();
		mDunFlushTime = new Dictionary<T3Sheets.EntitySheet, float>();
	}

	public void OnImpulseDunRankInfo(ref ZenraLix.BitMemStream memStream)
	{
		if (memStream == null)
		{
			return;
		}
		// The count is read before the dungeon id. If the id maps to no sheet, the method returns
		// after consuming only these two fields.
		uint rankCount = 0u;
		uint dungeonId = 0u;
		memStream.Serial(ref rankCount);
		memStream.Serial(ref dungeonId);
		T3Sheets.EntitySheet dungeonSheet = SheetManager.GetInstance().GetDungeonSheet(dungeonId);
		if (dungeonSheet == null)
		{
			return;
		}
		SDunRankInfo[] data = null;
		if (mDunRankLists.ContainsKey(dungeonSheet))
		{
			if (mDunRankLists[dungeonSheet] == null)
			{
				mDunRankLists[dungeonSheet] = new SDunRankInfo[3u];
			}
			data = mDunRankLists[dungeonSheet];
		}
		else
		{
			data = new SDunRankInfo[3u];
			mDunRankLists.Add(dungeonSheet, data);
		}
		if (data == null)
		{
			return;
		}
		if (mDunFlushTime.ContainsKey(dungeonSheet))
		{
			mDunFlushTime[dungeonSheet] = Time.realtimeSinceStartup;
		}
		else
		{
			mDunFlushTime.Add(dungeonSheet, Time.realtimeSinceStartup);
		}
		// All three slots are cleared first, so a message with fewer ranks leaves no stale rows.
		// With rankCount 1, slots 1 and 2 end up empty. Ranks past the third are not read.
		for (uint i = 0u; i < 3u; i++)
		{
			data[i].Clear();
		}
		for (uint j = 0u; j < rankCount && j < 3u; j++)
		{
			data[j].Serial(ref memStream);
		}
		if (GameUIManager.instance.IsPanelVisible("PCR_CaliculateRecord"))
		{
			GameUIManager.instance.ShowWindow("PCR_CaliculateRecord", false);
		}
		ClientEvent clientEvent = FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().CreateEvent();
		if (clientEvent != null)
		{
			clientEvent.SetID(GameEventID.GEDungeonRankFlush);
			clientEvent.AddParameter(dungeonSheet.sheetID.GetSheetID());
			FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().PushEvent(clientEvent);
		}
	}

	public SDunRankInfo[] GetDunRankInfos(T3Sheets.EntitySheet sheet)
	{
		if (sheet != null && mDunRankLists.ContainsKey(sheet))
		{
			SDunRankInfo[] result = mDunRankLists[sheet];
			return result;
		}
		return null;
	}

	public void RequireDunRankInfos(T3Sheets.EntitySheet sheet)
	{
		if (sheet == null)
		{
			return;
		}
		// With no stamp yet, num equals now and the age is zero, so only a missing list forces a
		// request. Example: stamped at 100 s, a call at 103 s reuses the cache, while a call at
		// 105 s sends a new request.
		float num = Time.realtimeSinceStartup;
		if (mDunFlushTime.ContainsKey(sheet))
		{
			num = mDunFlushTime[sheet];
		}
		if (!mDunRankLists.ContainsKey(sheet) || Time.realtimeSinceStartup - num >= 5f)
		{
			T3MsgHandle.MsgDungeon.SendDungeonRank(sheet.sheetID.ID);
			return;
		}
		ClientEvent clientEvent = FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().CreateEvent();
		if (clientEvent != null)
		{
			clientEvent.SetID(GameEventID.GEDungeonRankFlush);
			clientEvent.AddParameter(sheet.sheetID.GetSheetID());
			FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().PushEvent(clientEvent);
		}
	}
}

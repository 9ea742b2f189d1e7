/*
 * Tracks the client side of a dungeon rush driven by server messages and passes each update to
 * registered callbacks. OnImpulseDungeonRushInfo picks a nested message struct by type, clears it,
 * deserializes it from the stream and calls the matching OnImpulse handler. Each handler updates
 * the manager's aggregate state (rushing flag, dungeon, task count, finished runs, accumulated
 * rewards) and invokes delegates. The status delegate fires on setting, begin, end and stop, so
 * one listener can follow every change of the rushing flag. The Want and Require methods only send
 * requests; the resulting state arrives later through the same message path.
 */
using Common;
using T3Sheets;
using FenteDex;
using UnityEngine;

public class DungeonRushManager : Singleton<DungeonRushManager>
{
	/// <summary>
	/// One looted item. Serial reads sheet id, then quality, and caches the item sheet looked up
	/// from that id, so after Clear itemSheet is null until Serial runs. A null stream leaves the
	/// values as they were.
	/// </summary>
	public struct SLootItem
	{
		private ItemSheet mCachedSheet;

		public uint sheetId;

		public int quality;

		public ItemSheet itemSheet
		{
			get
			{
				return mCachedSheet;
			}
		}

		public void Clear()
		{
			mCachedSheet = null;
			sheetId = 0u;
			quality = 0;
		}

		public void Serial(ref ZenraLix.BitMemStream impulseStream)
		{
			if (impulseStream == null)
			{
				return;
			}
			impulseStream.Serial(ref sheetId);
			impulseStream.Serial(ref quality);
			mCachedSheet = SheetManager.GetInstance().GetItemSheet(sheetId);
		}
	}

	public struct SDunRushSetting
	{
		public uint sheetId;

		public T3MoneyType costMoneyType;

		public int costMoney;

		public ushort costTime;

		public byte costEnergy;

		public bool isRushing;

		public byte curTaskCount;

		public void Clear()
		{
			sheetId = 0u;
			costMoneyType = T3MoneyType.NB_MoneyType;
			costMoney = 0;
			costTime = 0;
			costEnergy = 0;
			isRushing = false;
			curTaskCount = 0;
		}

		public void Serial(ref ZenraLix.BitMemStream f)
		{
			// The rest of the settings are read only when isRushing is false. Because the
			// dispatcher clears the struct first, a rushing setting leaves every other field at
			// its cleared value.
			f.Serial(ref isRushing);
			if (!isRushing)
			{
				f.Serial(ref sheetId);
				int value = 0;
				f.Serial(ref value);
				// The money word is packed: the top byte gives the money type and the low 24 bits
				// give the amount. Example: 0x010003E8 yields type 1 and amount 1000.
				costMoneyType = (T3MoneyType)(value >> 24);
				costMoney = value & 0xFFFFFF;
				f.Serial(ref costTime);
				f.Serial(ref costEnergy);
				f.Serial(ref curTaskCount);
			}
		}
	}

	public struct SDunRushBegin
	{
		public uint sheetId;

		public ushort taskCount;

		/// <summary>
		/// Client clock at arrival, set by OnImpulseBegin rather than read from the stream. Clear
		/// does not reset it, and the other mc times work the same way.
		/// </summary>
		public float mcBeginTime;

		public void Clear()
		{
			sheetId = 0u;
			taskCount = 0;
		}

		public void Serial(ref ZenraLix.BitMemStream f)
		{
			f.Serial(ref sheetId);
			f.Serial(ref taskCount);
		}
	}

	public struct SDunRushStart
	{
		public uint sheetId;

		public ushort curTask;

		public ushort costTime;

		public float mcStartTime;

		public void Clear()
		{
			sheetId = 0u;
			curTask = 0;
			costTime = 0;
		}

		public void Serial(ref ZenraLix.BitMemStream f)
		{
			f.Serial(ref sheetId);
			f.Serial(ref curTask);
			f.Serial(ref costTime);
		}
	}

	public struct SDunRushFinish
	{
		public uint sheetId;

		public ushort curTask;

		public SLootItem[] curLootList;

		public uint lootCount;

		public float mcFinishTime;

		public int getUnBoundMoney;

		public int getZq;

		public int getExp;

		public void Clear()
		{
			sheetId = 0u;
			curTask = 0;
			lootCount = 0u;
			if (curLootList != null)
			{
				for (int i = 0; i < curLootList.Length; i++)
				{
					curLootList[i].Clear();
				}
			}
			getUnBoundMoney = 0;
			getZq = 0;
			getExp = 0;
		}

		public void Serial(ref ZenraLix.BitMemStream f)
		{
			f.Serial(ref sheetId);
			f.Serial(ref curTask);
			// The 20-slot array is allocated once and reused. A struct copy returned by
			// GetDunRushFinish shares this array, so the next finish message overwrites the slots
			// that copy sees.
			if (curLootList == null)
			{
				curLootList = new SLootItem[20];
			}
			// Every slot is cleared before reading, and at most 20 items are read even if
			// lootCount is larger. Slots past lootCount hold cleared items.
			lootCount = 0u;
			for (uint j = 0u; j < 20; j++)
			{
				curLootList[j].Clear();
			}
			// Any exception while reading is swallowed. Fields read before it keep their values,
			// and the rest keep the values set by Clear and the lines above.
			try
			{
				f.Serial(ref lootCount);
				for (uint i = 0u; i < lootCount && i < 20; i++)
				{
					curLootList[i].Serial(ref f);
				}
				// Each reward amount is preceded by a presence flag, and an absent amount is set
				// to zero.
				bool flag = false;
				f.Serial(ref flag);
				if (flag)
				{
					f.Serial(ref getUnBoundMoney);
				}
				else
				{
					getUnBoundMoney = 0;
				}
				f.Serial(ref flag);
				if (flag)
				{
					f.Serial(ref getZq);
				}
				else
				{
					getZq = 0;
				}
				f.Serial(ref flag);
				if (flag)
				{
					f.Serial(ref getExp);
				}
				else
				{
					getExp = 0;
				}
			}
			catch
			{
			}
		}
	}

	public struct SDunRushEnd
	{
		public uint sheetId;

		public float mcEndTime;

		public void Clear()
		{
			sheetId = 0u;
		}

		public void Serial(ref ZenraLix.BitMemStream f)
		{
			f.Serial(ref sheetId);
		}
	}

	public struct SDunOrderComfirm
	{
		public uint sheetId;

		public ushort orderCount;

		public void Clear()
		{
			sheetId = 0u;
			orderCount = 0;
		}

		public void Serial(ref ZenraLix.BitMemStream f)
		{
			f.Serial(ref sheetId);
			f.Serial(ref orderCount);
		}
	}

	public struct SDunRushStop
	{
		public float mcStopTime;

		public int mStopCode;

		public void Clear()
		{
			mStopCode = 0;
		}

		public void Serial(ref ZenraLix.BitMemStream f)
		{
			// A failed read leaves the stop code at zero.
			try
			{
				f.Serial(ref mStopCode);
			}
			catch
			{
				mStopCode = 0;
			}
		}
	}

	/// <summary>
	/// Capacity of SDunRushFinish.curLootList.
	/// </summary>
	public const int MaxLootRushItemCount = 20;

	private bool mIsRushing;

	private DungeonSheet mRushingDungeon;

	private int mTotalTaskCount;

	/// <summary>
	/// Counts finish messages; begin, end and Reset set it back to zero.
	/// </summary>
	private int mRushedTotalTime;

	/// <summary>
	/// Rewards summed over finish messages. Begin and Reset zero them but end does not, so they can
	/// still be read after the rush ends, until the next begin.
	/// </summary>
	private int mObtainedUnBoundMoney;

	private int mObtainedZq;

	private int mObtainedExp;

	private SDunRushSetting dunRushSetting;

	private SDunRushStart dunRushStart;

	private SDunRushBegin dunRushBegin;

	private SDunRushFinish dunRushFinish;

	private SDunRushEnd dunRushEnd;

	private SDunOrderComfirm dunRushOrderConfirm;

	private SDunRushStop dunRushStop;

	private CommonDelegateDefines.CommonVVDelegate dunRushSettingHandle;

	private CommonDelegateDefines.CommonVVDelegate dunRushBeginHandle;

	private CommonDelegateDefines.CommonVVDelegate dunRushStartHandle;

	private CommonDelegateDefines.CommonVVDelegate dunRushFinishHandle;

	private CommonDelegateDefines.CommonVVDelegate dunRushEndHandle;

	private CommonDelegateDefines.CommonVVDelegate dunRushOrderConfirmHandle;

	private CommonDelegateDefines.CommonVVDelegate dunRushStopHandle;

	/// <summary>
	/// Fired on every change of the rushing flag, alongside the more specific delegate.
	/// </summary>
	private CommonDelegateDefines.CommonVVDelegate dunRushStatusHandle;

	public DungeonRushManager()
	{
		mIsRushing = false;
	}

	/// <summary>
	/// Each case clears before deserializing, so fields the message omits never carry over from the
	/// previous message of that type. Unknown types are ignored, and the stream is not touched.
	/// </summary>
	public void OnImpulseDungeonRushInfo(TDungeonRushInfoType type, ref ZenraLix.BitMemStream impulseStream)
	{
		switch (type)
		{
		case TDungeonRushInfoType.RushSetting:
			dunRushSetting.Clear();
			dunRushSetting.Serial(ref impulseStream);
			OnImpulseSetting();
			break;
		case TDungeonRushInfoType.RushBegin:
			dunRushBegin.Clear();
			dunRushBegin.Serial(ref impulseStream);
			OnImpulseBegin();
			break;
		case TDungeonRushInfoType.RushStart:
			dunRushStart.Clear();
			dunRushStart.Serial(ref impulseStream);
			OnImpulseStart();
			break;
		case TDungeonRushInfoType.RushFinish:
			dunRushFinish.Clear();
			dunRushFinish.Serial(ref impulseStream);
			OnImpulseFinish();
			break;
		case TDungeonRushInfoType.RushEnd:
			dunRushEnd.Clear();
			dunRushEnd.Serial(ref impulseStream);
			OnImpulseEnd();
			break;
		case TDungeonRushInfoType.TaskChangeRespone:
			dunRushOrderConfirm.Clear();
			dunRushOrderConfirm.Serial(ref impulseStream);
			OnImpulseOrderComfirm();
			break;
		case TDungeonRushInfoType.RushStop:
			dunRushStop.Clear();
			dunRushStop.Serial(ref impulseStream);
			OnImpulseStop();
			break;
		default:
			break;
		}
	}

	private void OnImpulseSetting()
	{
		// When the setting reports a rush in progress, the task count and dungeon come from
		// cleared fields: a count of zero and a lookup of sheet id 0.
		mIsRushing = dunRushSetting.isRushing;
		mTotalTaskCount = dunRushSetting.curTaskCount;
		mRushingDungeon = SheetManager.GetInstance().GetDungeonSheet(dunRushSetting.sheetId);
		// The sweep window is opened if hidden. Then the setting delegate and the status delegate
		// run, in that order.
		if (!GameUIManager.instance.IsPanelVisible("PSe_Sweep"))
		{
			GameUIManager.instance.ShowWindow("PSe_Sweep", true);
		}
		if (dunRushSettingHandle != null)
		{
			dunRushSettingHandle();
		}
		if (dunRushStatusHandle != null)
		{
			dunRushStatusHandle();
		}
	}

	private void OnImpulseBegin()
	{
		dunRushBegin.mcBeginTime = Time.realtimeSinceStartup;
		// A begin restarts the count of finished runs and the reward totals.
		mTotalTaskCount = dunRushBegin.taskCount;
		mRushedTotalTime = 0;
		mIsRushing = true;
		mObtainedUnBoundMoney = 0;
		mObtainedZq = 0;
		mObtainedExp = 0;
		if (dunRushBeginHandle != null)
		{
			dunRushBeginHandle();
		}
		if (dunRushStatusHandle != null)
		{
			dunRushStatusHandle();
		}
	}

	private void OnImpulseStart()
	{
		dunRushStart.mcStartTime = Time.realtimeSinceStartup;
		if (dunRushStartHandle != null)
		{
			dunRushStartHandle();
		}
	}

	private void OnImpulseFinish()
	{
		dunRushFinish.mcFinishTime = Time.realtimeSinceStartup;
		// Each finish adds one run and its optional rewards, which are zero when the message
		// omitted them.
		mRushedTotalTime++;
		mObtainedUnBoundMoney += dunRushFinish.getUnBoundMoney;
		mObtainedZq += dunRushFinish.getZq;
		mObtainedExp += dunRushFinish.getExp;
		if (dunRushFinishHandle != null)
		{
			dunRushFinishHandle();
		}
	}

	private void OnImpulseEnd()
	{
		dunRushEnd.mcEndTime = Time.realtimeSinceStartup;
		mIsRushing = false;
		mTotalTaskCount = 0;
		mRushedTotalTime = 0;
		if (dunRushEndHandle != null)
		{
			dunRushEndHandle();
		}
		if (dunRushStatusHandle != null)
		{
			dunRushStatusHandle();
		}
	}

	private void OnImpulseOrderComfirm()
	{
		// The server's confirmed order count replaces the total task count.
		mTotalTaskCount = dunRushOrderConfirm.orderCount;
		if (dunRushOrderConfirmHandle != null)
		{
			dunRushOrderConfirmHandle();
		}
	}

	/// <summary>
	/// Stop clears the flag and the task count but keeps the dungeon, the finished-run count and
	/// the totals. Unlike the other handlers, it fires the status delegate before the specific one.
	/// </summary>
	private void OnImpulseStop()
	{
		dunRushStop.mcStopTime = Time.realtimeSinceStartup;
		mTotalTaskCount = 0;
		mIsRushing = false;
		if (dunRushStatusHandle != null)
		{
			dunRushStatusHandle();
		}
		if (dunRushStopHandle != null)
		{
			dunRushStopHandle();
		}
	}

	/// <summary>
	/// Clears state and every message struct, but leaves every registered delegate attached.
	/// </summary>
	public void Reset()
	{
		mIsRushing = false;
		mRushingDungeon = null;
		mTotalTaskCount = 0;
		mRushedTotalTime = 0;
		mObtainedUnBoundMoney = 0;
		mObtainedZq = 0;
		mObtainedExp = 0;
		dunRushSetting.Clear();
		dunRushStart.Clear();
		dunRushBegin.Clear();
		dunRushFinish.Clear();
		dunRushEnd.Clear();
		dunRushOrderConfirm.Clear();
		dunRushStop.Clear();
	}

	/// <summary>
	/// Runs the same handler as a server stop, so listeners see the same delegates, but mStopCode
	/// keeps the value from the last stop message. Nothing is sent to the server.
	/// </summary>
	public void RushStop()
	{
		if (mIsRushing)
		{
			OnImpulseStop();
		}
	}

	public bool IsRushing()
	{
		return mIsRushing;
	}

	public DungeonSheet GetRushingDungeon()
	{
		return mRushingDungeon;
	}

	public int GetTotalTaskCount()
	{
		return mTotalTaskCount;
	}

	public int GetRushedTimes()
	{
		return mRushedTotalTime;
	}

	public int GetObtainedUnBoundMoney()
	{
		return mObtainedUnBoundMoney;
	}

	public int GetObtainedZq()
	{
		return mObtainedZq;
	}

	public int GetObtainedExp()
	{
		return mObtainedExp;
	}

	/// <summary>
	/// Getters return struct copies, so changes made to them do not reach the manager, though
	/// SDunRushFinish copies share its loot array.
	/// </summary>
	public SDunRushSetting GetDunRushSetting()
	{
		return dunRushSetting;
	}

	public SDunRushBegin GetDunRushBegin()
	{
		return dunRushBegin;
	}

	public SDunRushStart GetDunRushStart()
	{
		return dunRushStart;
	}

	public SDunRushFinish GetDunRushFinish()
	{
		return dunRushFinish;
	}

	public SDunRushEnd GetDunRushEnd()
	{
		return dunRushEnd;
	}

	public SDunOrderComfirm GetDunRushOrderConfirm()
	{
		return dunRushOrderConfirm;
	}

	public SDunRushStop GetDunRushStop()
	{
		return dunRushStop;
	}

	/// <summary>
	/// Null handlers are ignored. A handler registered twice is invoked twice and needs two
	/// unregister calls to remove.
	/// </summary>
	public void RegisterDunRushStop(CommonDelegateDefines.CommonVVDelegate handle)
	{
		if (handle != null)
		{
			dunRushStopHandle += handle;
		}
	}

	public void UnRegisterDunRushStop(CommonDelegateDefines.CommonVVDelegate handle)
	{
		if (handle != null)
		{
			dunRushStopHandle -= handle;
		}
	}

	public void RegisterDunRushStatus(CommonDelegateDefines.CommonVVDelegate handle)
	{
		if (handle != null)
		{
			dunRushStatusHandle += handle;
		}
	}

	public void UnRegisterDunRushStatus(CommonDelegateDefines.CommonVVDelegate handle)
	{
		if (handle != null)
		{
			dunRushStatusHandle -= handle;
		}
	}

	public void RegisterDunRushSetting(CommonDelegateDefines.CommonVVDelegate handle)
	{
		if (handle != null)
		{
			dunRushSettingHandle += handle;
		}
	}

	public void UnRegisterDunRushSetting(CommonDelegateDefines.CommonVVDelegate handle)
	{
		if (handle != null)
		{
			dunRushSettingHandle -= handle;
		}
	}

	public void RegisterDunRushBegin(CommonDelegateDefines.CommonVVDelegate handle)
	{
		if (handle != null)
		{
			dunRushBeginHandle += handle;
		}
	}

	public void UnRegisterDunRushBegin(CommonDelegateDefines.CommonVVDelegate handle)
	{
		if (handle != null)
		{
			dunRushBeginHandle -= handle;
		}
	}

	public void RegisterDunRushStart(CommonDelegateDefines.CommonVVDelegate handle)
	{
		if (handle != null)
		{
			dunRushStartHandle += handle;
		}
	}

	public void UnRegisterDunRushStart(CommonDelegateDefines.CommonVVDelegate handle)
	{
		if (handle != null)
		{
			dunRushStartHandle -= handle;
		}
	}

	public void RegisterDunRushFinish(CommonDelegateDefines.CommonVVDelegate handle)
	{
		if (handle != null)
		{
			dunRushFinishHandle += handle;
		}
	}

	public void UnRegisterDunRushFinish(CommonDelegateDefines.CommonVVDelegate handle)
	{
		if (handle != null)
		{
			dunRushFinishHandle -= handle;
		}
	}

	public void RegisterDunRushEnd(CommonDelegateDefines.CommonVVDelegate handle)
	{
		if (handle != null)
		{
			dunRushEndHandle += handle;
		}
	}

	public void UnRegisterDunRushEnd(CommonDelegateDefines.CommonVVDelegate handle)
	{
		if (handle != null)
		{
			dunRushEndHandle -= handle;
		}
	}

	public void RegisterDunRushOrderConfirm(CommonDelegateDefines.CommonVVDelegate handle)
	{
		if (handle != null)
		{
			dunRushOrderConfirmHandle += handle;
		}
	}

	public void UnRegisterDunRushOrderConfirm(CommonDelegateDefines.CommonVVDelegate handle)
	{
		if (handle != null)
		{
			dunRushOrderConfirmHandle -= handle;
		}
	}

	public void RequireDungeonRush(DungeonSheet sheet)
	{
		if (sheet != null)
		{
			T3MsgHandle.MsgDungeon.SendDungeonRushRequireTask(sheet.sheetID.ID);
		}
	}

	/// <summary>
	/// These task adjustments need a dungeon set by an earlier setting message; without one,
	/// nothing is sent. Each call asks for a change of one task.
	/// </summary>
	public void WantIncCurTask()
	{
		if (mRushingDungeon != null)
		{
			T3MsgHandle.MsgDungeon.SendDungeonRushAddTask(mRushingDungeon.sheetID.ID, 1);
		}
	}

	public void WantDecCutTask()
	{
		if (mRushingDungeon != null)
		{
			T3MsgHandle.MsgDungeon.SendDungeonRushRemoveTask(mRushingDungeon.sheetID.ID, 1);
		}
	}

	/// <summary>
	/// Sent unconditionally, even when no dungeon is set.
	/// </summary>
	public void WantClearDunRushTask()
	{
		T3MsgHandle.MsgDungeon.SendDungeonRushClearTask();
	}
}

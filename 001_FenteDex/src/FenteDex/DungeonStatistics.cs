/*
 * Collects a dungeon run's statistics and final score from server messages and formats some of
 * them for display. SerialStatInfo fills the combat and gain counters. SerialFinalScore fills
 * experience, the three star values, the star level and the used time. The getters read these
 * back, while the remaining-time values are set by callers.
 */
using T3Sheets;
using Common;
using FenteDex;
using UnityEngine;

namespace FenteDex
{
	internal class DungeonStatistics
	{
		private int mDamage;

		private int mInjured;

		private int mKilledFauna;

		private long mObtainExp;

		private long mObtainZhenQi;

		private int mObtainLingQi;

		private int mObtainMoney;

		private uint mMaxFauna;

		public int ExpGained;

		public byte StarLevel = 1;

		public byte[] StarLevels = new byte[3];

		private float mTimeRemaining;

		private float mTimeDynRemaining;

		public int TotalRewardExp;

		public uint TotalUsedTime;

		public DungeonStatistics()
		{
			Init();
		}

		public void Init()
		{
			Clear();
		}

		public void Clear()
		{
			// Clear runs from the constructor and overrides the field initializer, so a fresh
			// instance starts at star level 3 with star values 2, 3 and 4.
			StarLevels[0] = 2;
			StarLevels[1] = 3;
			StarLevels[2] = 4;
			StarLevel = 3;
			mDamage = 0;
			mInjured = 0;
			mKilledFauna = 0;
			mObtainExp = 0L;
			mObtainZhenQi = 0L;
			mObtainLingQi = 0;
			mObtainMoney = 0;
			mMaxFauna = 0u;
			mTimeRemaining = 0f;
			mTimeDynRemaining = 0f;
			ExpGained = 0;
			TotalRewardExp = 0;
			TotalUsedTime = 0u;
		}

		public void SetTimeRemaining(uint seconds)
		{
			SetTimeRemaining((float)seconds);
		}

		public void SetTimeRemaining(float seconds)
		{
			mTimeRemaining = seconds;
		}

		public float GetTimeRemaining()
		{
			return mTimeRemaining;
		}

		public void SetTimeDynRemaining(uint seconds)
		{
			SetTimeDynRemaining((float)seconds);
		}

		public void SetTimeDynRemaining(float seconds)
		{
			mTimeDynRemaining = seconds;
		}

		public float GetTimeDynRemaining()
		{
			return mTimeDynRemaining;
		}

		/// <summary>
		/// Returns the used seconds from the final score as a float.
		/// </summary>
		public float GetUsedSeconds()
		{
			return TotalUsedTime;
		}

		public int GetKilledFaunaNum()
		{
			return mKilledFauna;
		}

		public long GetObtainExp()
		{
			return mObtainExp;
		}

		public long GetObtainZhenQi()
		{
			return mObtainZhenQi;
		}

		public int GetObtainLingQi()
		{
			return mObtainLingQi;
		}

		public int GetObtainMoney()
		{
			return mObtainMoney;
		}

		public void SerialFinalScore(ref ZenraLix.BitMemStream msg)
		{
			msg.Serial(ref ExpGained);
			msg.Serial(ref StarLevels[0]);
			msg.Serial(ref StarLevels[1]);
			msg.Serial(ref StarLevels[2]);
			msg.Serial(ref StarLevel);
			msg.Serial(ref TotalUsedTime);
			// TotalRewardExp is set only here, from the experience just read.
			TotalRewardExp = ExpGained;
			ShowResult();
		}

		public void SerialStatInfo(ref ZenraLix.BitMemStream msg)
		{
			// Three values in the message are read into this scratch local and dropped, which
			// keeps the following fields aligned.
			int value = 0;
			msg.Serial(ref mDamage);
			msg.Serial(ref value);
			msg.Serial(ref value);
			msg.Serial(ref mInjured);
			msg.Serial(ref mKilledFauna);
			msg.Serial(ref mObtainMoney);
			msg.Serial(ref mObtainExp);
			msg.Serial(ref mObtainZhenQi);
			msg.Serial(ref mObtainLingQi);
			msg.Serial(ref value);
			msg.Serial(ref mMaxFauna);
		}

		public void Reset()
		{
		}

		public string GetDamage()
		{
			return mDamage.ToString();
		}

		public string GetInjured()
		{
			return mInjured.ToString();
		}

		/// <summary>
		/// The percentage uses integer division: 7 of 20 gives "7/20 35%", and 1 of 3 gives 33%. A
		/// zero maximum shows "-".
		/// </summary>
		public string GetKilledDesc()
		{
			if (mMaxFauna == 0)
			{
				return "-";
			}
			int num = mKilledFauna * 100 / (int)mMaxFauna;
			return mKilledFauna + "/" + mMaxFauna + " " + num + "%";
		}

		/// <summary>
		/// Only index 0 with a selected character yields a row: the player's own damage, with no
		/// percentage. Every other case returns false with empty strings.
		/// </summary>
		public bool GetDamageDesc(out string name, out string dmg, out string dmgPercent, uint index)
		{
			CharSummary selectChar = Singleton<GameClient>.GetInstance().GetSelectChar();
			if (index == 0 && selectChar != null)
			{
				name = selectChar.Name + " : ";
				dmg = mDamage.ToString();
				dmgPercent = string.Empty;
				return true;
			}
			name = string.Empty;
			dmg = string.Empty;
			dmgPercent = string.Empty;
			return false;
		}

		private void ShowResult()
		{
		}
	}
}

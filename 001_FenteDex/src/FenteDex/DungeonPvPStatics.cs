/*
 * Holds one player's result from a PvP dungeon, filled by Serial in the fixed field order of the
 * message.
 */
using UnityEngine;
using FenteDex;

namespace FenteDex
{
	internal class DungeonPvPStatics
	{
		public uint mPlayerDataSetId;

		public int mPlayerBattleScore;

		public bool mIsVictor;

		public int mPvPScore;

		public uint mPvPHonor;

		public DungeonPvPStatics()
		{
			Init();
		}

		public void Init()
		{
			Clear();
		}

		public void Clear()
		{
			mPlayerDataSetId = 0u;
			mPlayerBattleScore = 0;
			// A cleared instance counts as a win until Serial overwrites it.
			mIsVictor = true;
			mPvPScore = 0;
			mPvPHonor = 0u;
		}

		public void Serial(ref ZenraLix.BitMemStream msg)
		{
			msg.Serial(ref mPlayerDataSetId);
			msg.Serial(ref mPlayerBattleScore);
			msg.Serial(ref mIsVictor);
			msg.Serial(ref mPvPScore);
			msg.Serial(ref mPvPHonor);
		}
	}
}

/*
 * Holds a reward's candidate item sheets and a list of award indexes; Reset empties both.
 */
using System.Collections.Generic;
using Common;
using T3Sheets;

namespace FenteDex
{
	internal class DungeonReward
	{
		public List<ItemSheet> CandidateItems = new List<ItemSheet>();

		public List<uint> AwardIndex = new List<uint>();

		public void Reset()
		{
			CandidateItems.Clear();
			AwardIndex.Clear();
		}
	}
}

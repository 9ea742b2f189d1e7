/*
 * Builds a two-level lookup from brick ID and level to phrase sheet, taken from the sheets
 * SheetManager returns for the sphrase type. Init must run before Load or Clear, since both use
 * the map it creates. Load fills the map once and then returns early until Clear resets the flag.
 */
using System.Collections.Generic;
using UnityEngine;
using T3Sheets;

namespace FenteDex
{
	internal class PhraseSheetManager : RealSingleton<PhraseSheetManager>
	{
		private Dictionary<int, Dictionary<int, PhraseSheet>> mPhraseSheetsMap;

		bool mIsLoad = false;

		public void Init()
		{
			mPhraseSheetsMap = new Dictionary<int, Dictionary<int, PhraseSheet>>();
			mIsLoad = false;
		}

		public void Clear()
		{
			mPhraseSheetsMap.Clear();
			mIsLoad = false;
		}

		public void Load()
		{
			if (mIsLoad)
			{
				return;
			}

			SortedDictionary<string, EntitySheet> sheets = null;
			SheetManager.GetInstance().BuildSheetMap(out sheets, "sphrase");
			// Returning here leaves mIsLoad false, so a later Load call tries again.
			if (sheets == null)
			{
				Debug.LogWarning(" -----------> PhraseSheet has not init yet ..... ");
				return;
			}

			foreach (var e in sheets.Values)
			{
				var sheet = SheetManager.GetInstance().GetPhraseSheet(e.sheetID.GetSheetID());
				if (sheet == null)
				{
					continue;
				}
				string brickName = sheet.GetRootBrickName();
				BrickSheet bs = SheetManager.GetInstance().GetBrickSheet(brickName);
				if (bs != null)
				{
					int id = bs.ID;
					int level = bs.Level;
					Dictionary<int, PhraseSheet> levelList = null;
					mPhraseSheetsMap.TryGetValue(id, out levelList);
					if (levelList != null)
					{
						// When two phrases share a brick ID and level, the first one seen is kept.
						// Sheets are walked in SortedDictionary key order, so that is the one with
						// the lowest key.
						if (levelList.ContainsKey(level))
						{
							continue;
						}
						levelList.Add(level, sheet);
					}
					else
					{
						Dictionary<int, PhraseSheet> ll = new Dictionary<int, PhraseSheet>();
						ll.Add(level, sheet);
						mPhraseSheetsMap.Add(id, ll);
					}
				}
			}

			mIsLoad = true;
		}
		public PhraseSheet GetPhraseSheet(int ID, int Level)
		{
			if (mPhraseSheetsMap == null)
			{
				return null;
			}
			Dictionary<int, PhraseSheet> levelList = null;
			mPhraseSheetsMap.TryGetValue(ID, out levelList);
			if (levelList == null)
			{
				return null;
			}
			PhraseSheet sheet = null;
			levelList.TryGetValue(Level, out sheet);
			return (sheet);
		}
	}
}

/*
 * Collects VIP data in a fixed order. Init removes any friend-limit observer left by an earlier
 * Load. InitSheet runs once the sheets are loaded: it keeps the first VipLimitTableSheet from the
 * vip_limit_table map and the first xp_table entry whose key contains "vip", and caches one
 * description per limit row. Load then attaches the leaf observer, but only when both the USER
 * branch and the leaf exist. The getters read these cached results, so they return 0 or an empty
 * array until InitSheet and Load have run.
 */
using System.Collections.Generic;
using UnityEngine;
using FenteDex;
using ZenraLix;
using Common;
using T3Sheets;

/// <summary>
/// VIP: levels and their descriptions come from the vip_limit_table sheet (entry i is VIP level
/// i + 1), the experience to reach each level from the VIP xp_table sheet. The friend upper limit
/// is the USER ":FRIEND_UPPER_LIMIT" leaf; its changes push GEFriendUpperLimitChange.
/// </summary>
public class VipManager : FenteDex.Singleton<VipManager>
{
    private VipLimitTableSheet mVipLimitSheet = null;
    private XpTableSheet mVipXpSheet = null;
    /// <summary>
    /// Starts as an empty array, not null, so GetVipMaxLevel returns 0 and GetDescriptionArray
    /// needs no null check before InitSheet.
    /// </summary>
    private string[] mDescriptions = new string[0];

    /// <summary>
    /// 0 means no leaf is bound; every use goes through CheckLeafNode first.
    /// </summary>
    private int mFriendLimitLeaf = 0;
    private CommonObserver mFriendLimitObserver = new CommonObserver();

    public VipManager()
    {
    }

    public void Init()
    {
        // The observer is detached before the handle is zeroed; once the handle is zeroed, the old
        // registration could no longer be removed.
        if (DBRoot.CheckLeafNode(mFriendLimitLeaf))
        {
            RSingleton<DBRoot>.GetInstance().RemoveObserver(mFriendLimitLeaf, mFriendLimitObserver);
        }
        mFriendLimitObserver.Reset();
        mFriendLimitLeaf = 0;
    }

    /// <summary>
    /// 表格加载完成后取VIP表
    /// </summary>
    public void InitSheet()
    {
        SortedDictionary<string, EntitySheet> sheetMap;
        // The map is a SortedDictionary, so "first" means the lowest key that casts to
        // VipLimitTableSheet; later entries are ignored.
        SheetManager.GetInstance().BuildSheetMap(out sheetMap, "vip_limit_table");
        mVipLimitSheet = null;
        if (sheetMap != null)
        {
            foreach (KeyValuePair<string, EntitySheet> pair in sheetMap)
            {
                mVipLimitSheet = pair.Value as VipLimitTableSheet;
                if (mVipLimitSheet != null)
                {
                    break;
                }
            }
        }

        SheetManager.GetInstance().BuildSheetMap(out sheetMap, "xp_table");
        mVipXpSheet = null;
        if (sheetMap != null)
        {
            foreach (KeyValuePair<string, EntitySheet> pair in sheetMap)
            {
                // The match ignores case because the key is lowered first; the first matching key
                // wins even if its value is not an XpTableSheet, which leaves the sheet null.
                if (pair.Key.ToLower().Contains("vip"))
                {
                    mVipXpSheet = pair.Value as XpTableSheet;
                    break;
                }
            }
        }

        DfnVipLimit[] table = (mVipLimitSheet != null) ? mVipLimitSheet.Table : null;
        if (table == null)
        {
            mDescriptions = new string[0];
            return;
        }
        mDescriptions = new string[table.Length];
        for (int i = 0; i < table.Length; ++i)
        {
            // A null row becomes an empty string rather than being skipped, so the array length,
            // and with it the VIP level count, always equals the table length.
            mDescriptions[i] = (table[i] != null) ? table[i].Description : string.Empty;
        }
    }

    public void Load()
    {
        DBRoot root = RSingleton<DBRoot>.GetInstance();
        int userBranch = root.GetServerDBBranch("USER");
        if (!DBRoot.CheckBranchNode(userBranch))
        {
            return;
        }
        mFriendLimitLeaf = root.GetLeaf(userBranch, ":FRIEND_UPPER_LIMIT");
        if (!DBRoot.CheckLeafNode(mFriendLimitLeaf))
        {
            return;
        }
        // The handler is set before the observer is registered, so the first change reported
        // already pushes GEFriendUpperLimitChange.
        mFriendLimitObserver.OnUpdateChanges = OnFriendLimitChanged;
        root.AddLeafObserver(mFriendLimitLeaf, mFriendLimitObserver);
    }

    private void OnFriendLimitChanged()
    {
        ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (eve != null)
        {
            eve.SetID(GameEventID.GEFriendUpperLimitChange);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
        }
    }

    public int GetFriendUpperLimitValue()
    {
        if (!DBRoot.CheckLeafNode(mFriendLimitLeaf))
        {
            return 0;
        }
        return (int)RSingleton<DBRoot>.GetInstance().GetValue64(mFriendLimitLeaf);
    }

    public int GetVipMaxLevel()
    {
        return mDescriptions.Length;
    }

    public string[] GetDescriptionArray()
    {
        return mDescriptions;
    }

    /// <summary>
    /// 升到lvl级需要的VIP经验
    /// </summary>
    public int GetVipExpByLvl(int lvl)
    {
        if (mVipXpSheet == null || mVipXpSheet.Exp == null || lvl <= 0)
        {
            return 0;
        }
        // Level 1 reads Exp[0]. With 10 entries, level 15 is clamped to index 9 and returns the
        // last value.
        int index = lvl - 1;
        if (index >= mVipXpSheet.Exp.Length)
        {
            index = mVipXpSheet.Exp.Length - 1;
        }
        return mVipXpSheet.Exp[index];
    }
}

/*
 * Drives a row of BuffIcon slots from a BuffsManager list. Awake attaches a BuffIcon to each child
 * named ib1, ib2 and so on, up to ColumnNum, and saves their positions. OnInit loads the manager
 * and makes UpdateBonusChanged its change callback. Active icons stay at the front of mBonusIcon,
 * and mBounsCount counts them. Each list index is placed at the position saved for that index, so
 * removing a buff closes the gap.
 */
using System.Collections.Generic;
using UnityEngine;
using FenteDex;
public class BuffIconList : MonoBehaviour
{
  /// <summary>
  /// Shared by all instances. Awake sets it to 16 when Platform is 0 and to 8 otherwise.
  /// </summary>
  public static int ColumnNum;
  private List<BuffIcon> mBonusIcon = new List<BuffIcon>();
  UnityEngine.Vector3[] mBonusIconsPos;
  private int mBounsCount;
  private BuffsManager mBuffesManager;

  private void Awake()
  {
    if (xyjClient.Setting.Platform == 0)
    {
      ColumnNum = 16;
    }
    else
    {
      ColumnNum = 8;
    }

    mBonusIconsPos = new Vector3[ColumnNum];
    mBuffesManager = new BuffsManager();
    for (int iIcon = 0; iIcon < ColumnNum; ++iIcon)
    {
      string iconName = "ib" + (iIcon + 1);
      GameObject buffFrm = ObjectCommon.GetChild(this.gameObject, iconName);
      if (buffFrm != null)
      {
        BuffIcon buffIcon = buffFrm.AddComponent<BuffIcon>();
        mBonusIcon.Add(buffIcon);
        mBonusIconsPos[iIcon] = buffFrm.transform.localPosition;
      }
    }
    OnShow();
  }
  /// <summary>
  /// 初始化buff数据
  /// </summary>
  /// <param name="dbName"></param>
  /// <param name="responseClick">是否响应点击事件 true：响应 false：不响应</param>
  public void OnInit(string dbName, bool responseClick)
  {
    mBuffesManager.OnInit(dbName);
    mBuffesManager.OnBonusChanged = UpdateBonusChanged;
    for (int i = 0; i < mBonusIcon.Count; i++)
    {
      mBonusIcon[i].ResponseClick = responseClick;
    }
  }

  private void OnShow()
  {
    mBounsCount = 0;
    for (int ibonus = 0; ibonus < mBonusIcon.Count; ++ibonus)
      mBonusIcon[ibonus].ClearResource();

    UpdateBonusChanged(mBuffesManager.mBonus);
  }

  /// <summary>
  /// Searches only the first buffsCount icons, which are the active ones, and matches by Slot. A
  /// return of ColumnNum means the buff was not found.
  /// </summary>
  private int FindBuff(List<BuffIcon> buffs, int buffsCount, BuffInfo buffinfo)
  {
    if (buffs == null)
    {
      return ColumnNum;
    }

    for (int ibuffs = 0; ibuffs < buffsCount; ibuffs++)
    {
      if (buffs[ibuffs].mBuffInfo.Slot == buffinfo.Slot)
      {
        return ibuffs;
      }
    }

    return ColumnNum;
  }

  public void UpdateBonusChanged(List<BuffInfo> buffList)
  {
    for (int i = 0; i < buffList.Count; i++)
    {
      int ret = FindBuff(mBonusIcon, mBounsCount, buffList[i]);
      if (ret < ColumnNum)
      {
        BuffIcon buffIcon = mBonusIcon[ret];
        // A SheetID of 0 marks a removed buff: its icon is cleared and moved to the end of the
        // list so active icons stay together. Example: with A, B and C active and B removed, the
        // list becomes A, C, ..., B and the count drops to 2, so C moves to B's saved position.
        if (0 == buffList[i].SheetID)
        {
          buffIcon.ClearResource();
          buffIcon.BuffLock = false;
          mBonusIcon.RemoveAt(ret);
          mBonusIcon.Add(buffIcon);
          mBounsCount--;
        }
        else
        {
          buffIcon.BuffLock = false;
        }
      }
      else
      {
        // A buff in an unknown slot with a nonzero SheetID fills the next free index while there
        // is room. Once ColumnNum icons are active, further buffs are dropped.
        if (0 != buffList[i].SheetID && mBounsCount < ColumnNum)
        {
          mBonusIcon[mBounsCount].Reset(buffList[i]);
          mBounsCount++;
        }
      }
    }

    if (mBonusIcon.Count < 1) return;

    for (int i = 0; i < mBounsCount; i++)
    {
      mBonusIcon[i].gameObject.SetActive(true);
      mBonusIcon[i].transform.localPosition = mBonusIconsPos[i];
    }

    for (int i = mBounsCount; i < ColumnNum; i++)
    {
      mBonusIcon[i].gameObject.SetActive(false);
      mBonusIcon[i].transform.localPosition = mBonusIconsPos[i];
    }
  }
};

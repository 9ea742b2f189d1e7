/*
 * Shows a dungeon's top three clear records. Awake binds the row objects p1 to p3 under
 * Anchor/Window to UIDunRankInfo helpers and wires the close button. OnShow reads the single show
 * argument queued for "PCR_CaliculateRecord", looks up that dungeon's sheet and rank records, and
 * writes up to three records into the rows. If any step in OnShow fails, the window is hidden
 * instead of showing partial data. OnClose blanks every row.
 */
using System.Collections.Generic;
using UnityEngine;

public class DungeonRankPanel : GameUIPanelBase
{
    // UI组件
    private ExUIButton mBtnClose;
    //副本排行信息列表
    private UIDunRankInfo[] mDunRankInfo = null;

    //通关的角色名字信息
    public static string styDunRankName = "<E=29, {0}, {1}>{1}</E>";

    void Awake()
    {
        GameUIManager.SetUILayer(gameObject, Common.UILayerLevel.Level_5);

        GameObject goWnd = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);
        if (goWnd == null)
        {
            // Returning here leaves mDunRankInfo null, so OnShow will hide the window at once.
            return;
        }

        this.mDunRankInfo = new UIDunRankInfo[3];
        for (int i = 0; i < 3; ++i)
        {
            // Row objects are numbered from one, so index 0 binds p1 and index 2 binds p3. A
            // missing child leaves that row's labels null, because Init returns early.
            GameObject goChild = ObjectCommon.GetChild(goWnd, string.Format("p{0}", i+1), true);
            this.mDunRankInfo[i] = new UIDunRankInfo();
            this.mDunRankInfo[i].Init(goChild);
        }

        this.mBtnClose = ObjectCommon.GetChildComponent<ExUIButton>(goWnd, "lv0/b1");
        if (this.mBtnClose != null)
        {
            this.mBtnClose.OnButtonClick = new TmUiEvent(this.OnBtnCloseClicked);
        }
    }
    #region 事件回调
    void OnBtnCloseClicked()
    {
        GameUIManager.instance.ShowWindow("PCR_CaliculateRecord", false, null);
    }
    #endregion
    public override void OnClose()
    {
        // The null check sits in the loop condition, so a panel whose Awake returned early still
        // closes without error.
        for (int i = 0; this.mDunRankInfo != null && this.mDunRankInfo.Length > i; ++i)
        {
            this.mDunRankInfo[i].Clear();
        }
    }

    public override void OnRemove()
    {
        
    }

    public override void OnShow()
    {
        if (this.mDunRankInfo == null || this.mDunRankInfo.Length != 3)
        {
            GameUIManager.instance.ShowWindow("PCR_CaliculateRecord", false, null);
            return;
        }

        List<string> arrShowArg = GameUIManager.instance.GetShowArgs("PCR_CaliculateRecord");
        // The argument is removed as soon as it is read, so each show uses its argument once. A
        // later show without a fresh argument closes the window.
        GameUIManager.instance.RemoveShowArgs("PCR_CaliculateRecord");
        if (arrShowArg == null || arrShowArg.Count != 1)
        {
            GameUIManager.instance.ShowWindow("PCR_CaliculateRecord", false, null);
            return;
        }

        T3Sheets.EntitySheet dunEntitySheet = SheetManager.GetInstance().GetDungeonSheet(arrShowArg[0]);
        if (dunEntitySheet == null)
        {
            GameUIManager.instance.ShowWindow("PCR_CaliculateRecord", false, null);
            return;
        }

        DungeonRankManager.SDunRankInfo[] infos = FenteDex.Singleton<DungeonRankManager>.GetInstance().GetDunRankInfos(dunEntitySheet);
        if (infos == null)
        {
            GameUIManager.instance.ShowWindow("PCR_CaliculateRecord", false, null);
            return;
        }

        // With fewer than three records, the remaining rows are not written and keep their
        // existing text. Records beyond the third are ignored.
        for (int i = 0; i < infos.Length && i < 3; ++i)
        {
            if (this.mDunRankInfo != null && this.mDunRankInfo.Length > i)
            {
                this.mDunRankInfo[i].FlushInfos(infos[i]);
            }
        }
    }

    /// <summary>
    /// Holds the three rich labels of one ranking row. Any label may be null if its child is
    /// missing, and each method checks before writing.
    /// </summary>
    public class UIDunRankInfo
    {
        public ExUIRichLabel mLabName;
        public ExUIRichLabel mLabRole;
        public ExUIRichLabel mLabTime;

        public void Init(GameObject goParent)
        {
            if (goParent == null)
            {
                return;
            }

            this.mLabName = ObjectCommon.GetChildComponent<ExUIRichLabel>(goParent, "rl2");
            this.mLabRole = ObjectCommon.GetChildComponent<ExUIRichLabel>(goParent, "rl3");
            this.mLabTime = ObjectCommon.GetChildComponent<ExUIRichLabel>(goParent, "rl4");
        }

        public void FlushInfos(DungeonRankManager.SDunRankInfo info)
        {
            if (this.mLabName != null)
            {
                // A null or empty character name shows a dash placeholder instead of a formatted
                // empty name.
                if (string.IsNullOrEmpty(info.charName))
                {
                    this.mLabName.text = "--";
                }
                else
                {
                    this.mLabName.text = string.Format(DungeonRankPanel.styDunRankName, info.charId, info.charName);
                }
            }

            if (this.mLabTime != null)
            {
                // The clear time in seconds is formatted by CountDownManager. mLabRole is never
                // written here; it is only blanked in Clear.
                this.mLabTime.text = FenteDex.Singleton<CountDownManager>.GetInstance().GetSecondMinuteStr(info.dunCleanSeconds);
            }
        }

        public void Clear()
        {
            if (this.mLabName != null)
            {
                this.mLabName.text = string.Empty;
            }
            if (this.mLabRole != null)
            {
                this.mLabRole.text = string.Empty;
            }
            if (this.mLabTime != null)
            {
                this.mLabTime.text = string.Empty;
            }
        }
    }



}

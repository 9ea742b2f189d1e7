/*
 * Recharge window (PCZ_ChongZhi), shown by ChargeManager.ShowChargeUI when the platform config's charge UI is on. It
 * lists the config's charges (mChargeCfg.mChargeList: text l1, price l2) in rows cloned from lv2/sv/ExUIGrid/item; a
 * row's buy button b_ok hands its blue diamonds to ChargeManager.BuyCharge. Close: lv1/b_quit.
 */
using System.Collections.Generic;
using UnityEngine;
using FenteDex;

public class UIChargePanel : GameUIPanelBase
{
    private GameObject mGridObj;
    private GameObject mTemplateObj;
    private List<GameObject> mRows = new List<GameObject>();

    void Awake()
    {
        InitGameUIPanelBase();
        GameObject window = ObjectCommon.GetChild(gameObject, "Anchor/Window");
        ExUIButton closeBtn = ObjectCommon.GetChildComponent<ExUIButton>(window, "lv1/b_quit");
        if (closeBtn != null)
        {
            closeBtn.OnButtonClick = OnCloseClicked;
        }
        mGridObj = ObjectCommon.GetChild(window, "lv2/sv/ExUIGrid");
        mTemplateObj = ObjectCommon.GetChild(window, "lv2/sv/ExUIGrid/item");
        if (mTemplateObj != null)
        {
            // The template stays inactive, so only its active clones show as rows.
            mTemplateObj.SetActive(false);
        }
    }

    public override void OnShow()
    {
        // Rows from an earlier show are destroyed first, so reopening the window does not
        // duplicate them.
        ClearRows();
        // If any of these is missing, the window is shown with no rows.
        if (mGridObj == null || mTemplateObj == null || xyjClient.mPlatFormCfg == null
            || xyjClient.mPlatFormCfg.mChargeCfg == null || xyjClient.mPlatFormCfg.mChargeCfg.mChargeList == null)
        {
            return;
        }
        foreach (ChargeInfo info in xyjClient.mPlatFormCfg.mChargeCfg.mChargeList)
        {
            // Each clone starts inactive because the template is inactive.
            GameObject row = NGUITools.AddChild(mGridObj, mTemplateObj);
            row.SetActive(true);
            UILabel infoLabel = ObjectCommon.GetChildComponent<UILabel>(row, "l1");
            if (infoLabel != null)
            {
                infoLabel.text = info.Info;
            }
            UILabel priceLabel = ObjectCommon.GetChildComponent<UILabel>(row, "l2");
            if (priceLabel != null)
            {
                priceLabel.text = info.RMB.ToString();
            }
            ExUIButton buyBtn = ObjectCommon.GetChildComponent<ExUIButton>(row, "b_ok");
            if (buyBtn != null)
            {
                // A fresh local is made for each row, so each button's closure keeps its own row's
                // amount.
                string blueDiamond = info.BlueDiamond.ToString();
                buyBtn.OnButtonClick = () => Singleton<ChargeManager>.GetInstance().BuyCharge(blueDiamond);
            }
            mRows.Add(row);
        }
        // Called once after all rows are added, so the grid lays them all out together.
        ExUIGrid grid = mGridObj.GetComponent<ExUIGrid>();
        if (grid != null)
        {
            grid.Reposition();
        }
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
        // Rows are destroyed only here and at the next OnShow; OnClose leaves them in place.
        ClearRows();
    }

    private void ClearRows()
    {
        foreach (GameObject row in mRows)
        {
            Object.Destroy(row);
        }
        mRows.Clear();
    }

    private void OnCloseClicked()
    {
        // The window is closed through ChargeManager rather than hidden here.
        Singleton<ChargeManager>.GetInstance().CloseChargeUI();
    }
}

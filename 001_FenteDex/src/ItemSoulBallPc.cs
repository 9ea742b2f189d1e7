using UnityEngine;
using FenteDex;
using Common;

/// <summary>
/// 注灵界面的一颗魂珠: shows the state of item soul mIndex of the item being vitalized (lit
/// when the soul is filled, dim and "hungry" while empty), its connecting line to the next ball,
/// and the selection mark. A click asks for this soul to be the one vitalized.
/// Children of the ball object: "select" (selection mark), "dim" (empty-soul cover) and a button.
/// </summary>
public class ItemSoulBallPc
{
    // 注灵后一段时间内魂珠变化时播放特效(VitalizeInvPc.Update递减)
    public static float HasChanceToShowFx = 0;

    public bool isHungry = false;

    private GameObject mParent = null;
    private GameObject mSelectObj = null;
    private GameObject mDimObj = null;
    private GameObject mConnectLine = null;
    private int mIndex = 0;
    private VitalizeInvPc.ItemSoulBallChanged mOnChanged = null;
    private ItemSoul mSoul = new ItemSoul();

    public GameObject Parent
    {
        get { return mParent; }
    }

    public void Init(GameObject parent, int index, VitalizeInvPc.ItemSoulBallChanged onChanged)
    {
        mParent = parent;
        mIndex = index;
        mOnChanged = onChanged;
        if (mParent == null)
        {
            return;
        }
        mSelectObj = ObjectCommon.GetChild(mParent, "select", true);
        mDimObj = ObjectCommon.GetChild(mParent, "dim", true);
        ExUIButton button = mParent.GetComponent<ExUIButton>();
        if (button != null)
        {
            button.OnButtonClick = WantSelectMe;
        }
        SetSelectActive(false);
    }

    public void SetConnectLine(GameObject line)
    {
        mConnectLine = line;
    }

    public void SetSelectActive(bool active)
    {
        if (mSelectObj != null)
        {
            mSelectObj.SetActive(active);
        }
    }

    public void OnDisplaying()
    {
        if (mParent != null)
        {
            mParent.SetActive(true);
        }
    }

    public void OnHidding()
    {
        SetSelectActive(false);
        isHungry = false;
    }

    /// <summary>
    /// 按当前注灵物品的魂刷新魂珠
    /// </summary>
    public void FlushBallUsingMyData()
    {
        PolishInventoryManager.GetInstance().GetSoul(mIndex, ref mSoul);
        bool filled = mSoul != null && mSoul.GetState() != TItemSoulState.Empty
            && mSoul.GetState() != TItemSoulState.UnKnown;
        if (mSoul == null)
        {
            mSoul = new ItemSoul();
        }
        if (mDimObj != null)
        {
            mDimObj.SetActive(!filled);
        }
        if (mConnectLine != null)
        {
            mConnectLine.SetActive(filled);
        }
        if (mOnChanged != null)
        {
            mOnChanged(mIndex);
        }
    }

    public void WantSelectMe()
    {
        isHungry = true;
        PolishInventoryManager.GetInstance().WantSelectSoul(mIndex);
    }
}

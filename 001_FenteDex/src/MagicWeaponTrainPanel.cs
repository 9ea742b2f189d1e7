/*
 * Holds two small helpers for a training or upgrade UI. TempMateialButton wraps an ExUIButton and
 * passes its stored string to a callback when clicked. UIFoodPet drives one slot that holds a
 * weapon picked as "food". It mirrors the slot's id into MagicWeaponUpGradePanel.mFoodIds at its
 * own index. Clicking an empty slot opens the selection window in swallow mode, and clicking a
 * filled slot empties it and asks the manager to try a swallow.
 */
using UnityEngine;
using FenteDex;
using Common;
using T3Sheets;
using GalsaTix;


class TempMateialButton
{
    public delegate void ClickWithParam(string words);
    public ClickWithParam OnClick;
    public string mWords;
    private ExUIButton mButton;

    public TempMateialButton(ExUIButton button)
    {
        if (button != null)
        {
            mButton = button;
            mButton.OnButtonClick = this.OnButtonClicked;
        }
    }

    void OnButtonClicked()
    {
        if (OnClick != null)
        {
            // mWords is read at click time, so changes made after construction are passed on.
            OnClick(mWords);
        }
    }
}

class UIFoodPet
{
    public ulong mId;
    private SimpleIcon mIcon;
    private ExUIRichLabel mRLabelName;
    private int mIndex;

    public UIFoodPet()
    {
    }

    /// <summary>
    /// Must run before FillData or Clear, since they rely on the slot index it stores.
    /// </summary>
    public void Init(GameObject obj, int i)
    {
        mIcon = ObjectCommon.AddChildComponent<SimpleIcon>(obj, "ss2");
        mRLabelName = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "rl1");

        ExUIButton mButton = ObjectCommon.GetChildComponent<ExUIButton>(obj, "b1");
        if (mButton != null)
        {
            mButton.OnButtonClick = OnButtonClicked;
        }
        mIndex = i;
    }

    public void FillData(ulong id)
    {
        mId = id;
        MagicWeapon wp = Singleton<MagicWeaponManager>.GetInstance().GetMagicWeapnById(mId);
        // mId has already been set, but an unknown weapon or sheet returns before mFoodIds is
        // updated.
        if (wp == null)
            return;
        MagicWeaponSheet sheet = wp.GetSheet();
        if (sheet == null)
            return;
        if (mIcon != null)
        {
            mIcon.SetIcon(sheet.GetAtlas(), sheet.GetSprite());
        }
        if (mRLabelName != null)
        {
            mRLabelName.text = sheet.GetNameWithColor();
        }
        MagicWeaponUpGradePanel.mFoodIds[mIndex] = id;
    }

    void OnButtonClicked()
    {
        // An id of 0 marks an empty slot.
        if (mId == 0)
        {
            Singleton<MagicWeaponManager>.GetInstance().mMWSelectMode = TMWSelectMode.SwollowSelect;
            GameUIManager.instance.ShowWindow("PMS_MagicSelect", true);
        }
        else
        {
            // Clear runs first, so the slot's entry in mFoodIds is already 0 when trySwallow is
            // called.
            Clear();
            Singleton<MagicWeaponManager>.GetInstance().trySwallow();
        }
    }

    public void Clear()
    {
        mId = 0;
        if (mIcon != null)
        {
            mIcon.ClearIcon();
        }
        if (mRLabelName != null)
        {
            mRLabelName.text = string.Empty;
        }
        MagicWeaponUpGradePanel.mFoodIds[mIndex] = 0;
    }
}

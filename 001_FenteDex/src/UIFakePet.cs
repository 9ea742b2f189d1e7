/*
 * Fills and drives one row of the borrow list for an offline magic weapon (TOfflineMW). Init looks
 * up the row's child widgets and wires its buttons, and fill writes the sheet icon, levels, owner
 * name, main skill name and friend or stranger text. Clicking t1 sets AffrimManager's OnAffirmed
 * to OnRealBorrowClicked and shows the "PAF_Affirm" window with a formatted warning. Confirming
 * pushes a GESelectBorrowPet event carrying the owner's _CharId, and MagicWeaponBorrowPanel
 * handles that event. The info button sends an info request for the matching list entry. Both
 * click handlers do nothing until fill has stored a pet.
 */
using System.Text;
using UnityEngine;
using FenteDex;
using T3MsgHandle;

class UIFakePet : EXUIListItemTest
{
    SimpleIcon mIcon;
    UILabel mLabelPetLevel;
    UILabel mLabelCharLevel;
    UILabel mLabelCharname;
    UILabel mLabelFriend;
    UILabel mLabelFriendPoint;
    ExUIRichLabel mMainSkillLabel;

    TOfflineMW mPet;

    /// <summary>
    /// This builder is shared by every row. OnButtonClicked resets Length to 0 before each use so
    /// text from an earlier click is not carried over.
    /// </summary>
    static StringBuilder mStrBuilder = new StringBuilder(32);

    ExUIButton mInfoButton;
    public GameObject mButtonObj;
    
    public override void Init(GameObject obj)
    {
        base.Init(obj);
        mIcon = ObjectCommon.AddChildComponent<SimpleIcon>(obj, "it1/ss2");
        mLabelPetLevel = ObjectCommon.GetChildComponent<UILabel>(obj, "it1/l1");
        mLabelCharLevel = ObjectCommon.GetChildComponent<UILabel>(obj, "l3");
        mLabelCharname = ObjectCommon.GetChildComponent<UILabel>(obj, "l4");
        mLabelFriend = ObjectCommon.GetChildComponent<UILabel>(obj, "l5");
        mLabelFriendPoint = ObjectCommon.GetChildComponent<UILabel>(obj, "l1");
        // The l6 child is always hidden on these rows.
        GameObject teamObj = ObjectCommon.GetChild(obj, "l6", true);
        if (null != teamObj)
        {
            teamObj.SetActive(false);
        }
        mMainSkillLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "rl1");
        mInfoButton = ObjectCommon.GetChildComponent<ExUIButton>(obj, "it1/b1");
        if(null != mInfoButton)
        {
            mInfoButton.OnButtonClick = OnInfoClicked;
        }

        // This field exposes the t1 object so that MagicWeaponBorrowPanel.GetDefaultObj can return
        // it for the first row.
        mButtonObj = ObjectCommon.GetChild(obj, "t1", true);
        ExUIButton button = ObjectCommon.GetChildComponent<ExUIButton>(obj, "t1");
        if (null != button)
        {
            button.OnButtonClick = OnButtonClicked;
        }
    }

    public override void Release()
    {
        // The t1 button is looked up again by path because it is not kept in a field.
        ExUIButton button = ObjectCommon.GetChildComponent<ExUIButton>(mObj, "t1");
        if (null != button)
        {
            button.OnButtonClick = null;
        }

        base.Release();
    }
    public void fill(TOfflineMW pet)
    {
        // A null pet returns before assignment, so the row keeps its previous mPet and its
        // previous text.
        if (null == pet)
        {
            return;
        }
        mPet = pet;
        
        T3Sheets.MagicWeaponSheet sheet = SheetManager.GetInstance().GetMagicWeaponSheet(mPet._SheetId);
        // If no sheet is found, this returns after mPet has already been set. The labels keep
        // their old text, but clicks act on the new pet.
        if(null == sheet)
        {
            return;
        }

        if(null != mIcon)
        {
            mIcon.SetIcon(sheet.GetAtlas(), sheet.GetSprite());
        }
        if (null != mLabelPetLevel)
        {
            // For example, a _Level of 5 displays as "Lv.5".
            mLabelPetLevel.text = string.Format("Lv.{0}", mPet._Level.ToString()); 
        }
        if (null != mLabelCharLevel)
        {
            mLabelCharLevel.text = mPet._CharLevel.ToString();
        }
        if(null != mLabelCharname)
        {
            mLabelCharname.text = mPet._CharName;
        }
        if(null != mMainSkillLabel)
        {
            var skillId = mPet._MainSkill;
            // A _MainSkill of 0 means no skill, so the label is cleared. Any other id is resolved
            // through Phrase, and the label is also cleared when no skill sheet comes back.
            if (skillId == 0)
            {
                mMainSkillLabel.text = string.Empty;
            }
            else
            {
                var phrase = new Phrase();
                phrase.BuildPhrase(skillId);
                var skillSheet = phrase.GetSkillInfo();
                if (null == skillSheet)
                {
                    mMainSkillLabel.text = string.Empty;
                }
                else
                {
                    mMainSkillLabel.text = skillSheet.SkillName;
                }
            }
        }

        if (null != mLabelFriend)
        {
            // This label and the friend-point label below run the same IsFriend check on the
            // owner's _CharId. Each picks a friend or a stranger string key.
            if (FenteDex.Singleton<FriendManager>.GetInstance().IsFriend(mPet._CharId))
            {
                mLabelFriend.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("pet_friend");
            }
            else
            {
                mLabelFriend.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("pet_stranger");
            }
        }

        if (null != mLabelFriendPoint)
        {
            if (FenteDex.Singleton<FriendManager>.GetInstance().IsFriend(mPet._CharId))
            {
                mLabelFriendPoint.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("pet_friend_gain");
            }
            else
            {
                mLabelFriendPoint.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("pet_stranger_gain");
            }
        }
    }

    public void OnButtonClicked()
    {
        if(null == mPet)
        {
            return;
        }
        // OnAffirmed is overwritten on every click, so only the row clicked last responds when the
        // player confirms.
        FenteDex.Singleton<AffrimManager>.GetInstance().OnAffirmed = OnRealBorrowClicked;
        mStrBuilder.Length = 0;
        // The localized template receives the owner name as argument 0 and the level as argument
        // 1.
        mStrBuilder.AppendFormat(GalsaTix.StringManagerParser.instance().GetStaticStringVal("warning_pet_select"),
            mPet._CharName, mPet._Level.ToString());

        FenteDex.Singleton<AffrimManager>.GetInstance().WarningWords = mStrBuilder.ToString();
        GameUIManager.instance.ShowWindow("PAF_Affirm", true, null);
    }

    private void OnRealBorrowClicked()
    {
        if (null == mPet)
        {
            return;
        }
        // If CreateEvent returns null, no event is pushed and nothing is borrowed.
        ClientEvent tEvt = FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().CreateEvent();
        if (null != tEvt)
        {
            tEvt.SetID(Common.GameEventID.GESelectBorrowPet);
            tEvt.AddParameter(mPet._CharId);
            FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().PushEvent(tEvt);
        }
    }
    private void OnInfoClicked()
    {
        if(null == mPet || null == FenteDex.Singleton<MagicWeaponManager>.GetInstance().mOffLineMWList)
        {
            return;
        }

        // The first list entry whose _CharId matches this row is used, and the request sends that
        // entry's sheet id and level. If no entry matches, no request is sent.
        for (int i = 0; i < FenteDex.Singleton<MagicWeaponManager>.GetInstance().mOffLineMWList.Count; i ++)
        {
            if (FenteDex.Singleton<MagicWeaponManager>.GetInstance().mOffLineMWList[i]._CharId == mPet._CharId)
            {
                MsgMagicWeapon.SendRequirInfo(FenteDex.Singleton<MagicWeaponManager>.GetInstance().mOffLineMWList[i]._SheetId,
                    FenteDex.Singleton<MagicWeaponManager>.GetInstance().mOffLineMWList[i]._Level, mPet._CharId);
                break;
            }
        }
    }
}

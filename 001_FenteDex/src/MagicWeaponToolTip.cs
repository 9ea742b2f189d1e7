/*
 * Fills a tooltip panel that describes one magic weapon, drawing its data from one of two sources
 * picked by MagicWeaponManager's mBorrowPanel flag. Awake caches the labels and buttons under
 * "Anchor/Window", OnShow writes the text and colours into them each time the panel is shown, and
 * OnRemove detaches the click handlers. In the borrow case the weapon is found by sheet id in the
 * manager's offline list, and its stats come from a separate property array. In the other case
 * everything comes from the manager's current tooltip weapon. Both cases share one Phrase object
 * to turn skill ids into skill sheets.
 */
using UnityEngine;
using System.Text;
using Common;
using FenteDex;
using T3Sheets;
using GalsaTix;

class MagicWeaponToolTip : GameUIPanelBase
{
    private ExUIButton mButton;
    private ExUIRichLabel mMainSkillNameLabel;
    private UILabel mMainSkillDesLabel;
    private ExUIRichLabel mViceSkillNameLabel;
    private UILabel mViceSillLabel;
    private UILabel mTypeLabel;
    private UILabel mType;
    private UILabel mLevelLabel;
    private ExUIRichLabel mPriceLabel;
    private ExUIRichLabel mNameLabel;
    /// <summary>
    /// Reused by Awake to build the five stat label paths without a new builder each time.
    /// </summary>
    private StringBuilder mStrBuilder = new StringBuilder( 32 );

    /// <summary>
    /// One label per stat, indexed 0 to 4; Awake fills it from the paths "ob/sx/l1" to "ob/sx/l5".
    /// </summary>
    private ExUIRichLabel[] mPropetyLabel = new ExUIRichLabel[5];

    /// <summary>
    /// Shared by every skill lookup in OnShow; BuildPhrase is called again before each
    /// GetSkillInfo, so no state from an earlier lookup is read.
    /// </summary>
    private Phrase fuckPhrase = new Phrase();

    private void Awake()
    {
        GameUIManager.SetUILayer(gameObject, UILayerLevel.Level_9);
        GameObject window = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);

        ExUIButton cancelButton = ObjectCommon.GetChildComponent<ExUIButton>(window, "ob/b1");
        if (cancelButton != null)
        {
            cancelButton.OnButtonClick = OnCancelClicked;
        }

        mButton = ObjectCommon.GetChildComponent<ExUIButton>(window, "ob/b2");
        if (mButton != null)
        {
            mButton.OnButtonClick = OnOKClicked;
            // The OK button starts hidden, so only the cancel button is usable; both handlers
            // close the same window.
            this.mButton.gameObject.SetActive(false);
        }

        mMainSkillNameLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(window, "ob/jn/l2");
        mMainSkillDesLabel = ObjectCommon.GetChildComponent<UILabel>(window, "ob/jn/l3");

        mViceSkillNameLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(window, "ob/jn/l5");
        mViceSillLabel = ObjectCommon.GetChildComponent<UILabel>(window, "ob/jn/l6");
        mTypeLabel = ObjectCommon.GetChildComponent<UILabel>(window, "ob/l2");
        mType = ObjectCommon.GetChildComponent<UILabel>(window, "ob/l1");
        mLevelLabel = ObjectCommon.GetChildComponent<UILabel>(window, "ob/l4");

        mNameLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(window, "ob/rl1");
        mPriceLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(window, "ob/rl2");

        // Index 0 maps to "ob/sx/l1", because count + 1 is appended, and index 4 maps to
        // "ob/sx/l5".
        for (byte count = 0; count < 5; ++count)
        {
            // Setting Length to 0 empties the builder so the previous path is not carried into the
            // next one.
            mStrBuilder.Length = 0;
            mStrBuilder.AppendFormat("ob/sx/l{0}", (count + 1).ToString());
            mPropetyLabel[count] = ObjectCommon.GetChildComponent<ExUIRichLabel>(window, mStrBuilder.ToString());
        }
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
        GameObject window = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);

        // The cancel button is not kept in a field, so it is looked up again here to clear its
        // handler.
        ExUIButton cancelButton = ObjectCommon.GetChildComponent<ExUIButton>(window, "ob/b1");
        if (cancelButton != null)
        {
            cancelButton.OnButtonClick = null;
        }

        if (mButton != null)
        {
            mButton.OnButtonClick = null;
        }
    }

    public override void OnShow()
    {
        if (Singleton<MagicWeaponManager>.GetInstance().mBorrowPanel)
        {
            uint sheetId = Singleton<MagicWeaponManager>.GetInstance().getSheetId();
            System.Collections.Generic.List<TOfflineMW> offMWList = Singleton<MagicWeaponManager>.GetInstance().getOffLineWM();
            byte level = 0;
            uint mainSkillId = 0;
            uint viceSkillId = 0;
            if (offMWList == null)
                return;
            // The first entry whose sheet id matches wins. If none matches, level stays 0 and both
            // skill ids stay 0, so the panel shows "Non" for both skills.
            for (int index = 0; index < offMWList.Count; ++index)
            {
                if (offMWList[index]._SheetId == sheetId)
                {
                    level = offMWList[index]._Level;
                    mainSkillId = offMWList[index]._MainSkill;
                    viceSkillId = offMWList[index]._ViceSkill;
                    break;
                }
            }
            int[] propetys = Singleton<MagicWeaponManager>.GetInstance().getProperty();
            MagicWeaponSheet sheetFromId = SheetManager.GetInstance().GetMagicWeaponSheet(sheetId);
            // A missing sheet stops the fill here, leaving labels with whatever an earlier show
            // wrote.
            if (sheetFromId == null)
                return;
            mNameLabel.text = sheetFromId.GetNameWithColorAndPotential();
            mLevelLabel.text = level.ToString();

            if (mainSkillId != 0)
            {
                fuckPhrase.BuildPhrase(mainSkillId);
                BrickSheet sheet = fuckPhrase.GetSkillInfo();
                // When no skill sheet is found, the name and description labels are left
                // unchanged.
                if (sheet != null)
                {
                    string text = sheet.SkillName;
                    ClientCommon.DrawStrWithColor(ref text, sheet.SkillClass);
                    mMainSkillNameLabel.text = text;
                    mMainSkillDesLabel.text = sheet.SkillExplain;
                    mMainSkillDesLabel.color = ItemCommonConf.GetClassColor(sheet.SkillClass);
                }
            }
            else
            {
                mMainSkillNameLabel.text = StringManagerParser.instance().GetStaticStringVal("Non");
                mMainSkillDesLabel.text = string.Empty;
            }

            if (viceSkillId != 0)
            {
                fuckPhrase.BuildPhrase(viceSkillId);
                BrickSheet sheet = fuckPhrase.GetSkillInfo();
                if (sheet != null)
                {
                    string text = sheet.SkillName;
                    ClientCommon.DrawStrWithColor(ref text, sheet.SkillClass);
                    mViceSkillNameLabel.text = text;
                    mViceSillLabel.text = sheet.SkillExplain;
                    mViceSillLabel.color = ItemCommonConf.GetClassColor(sheet.SkillClass);
                }
            }
            else
            {
                mViceSkillNameLabel.text = StringManagerParser.instance().GetStaticStringVal("Non");
                mViceSillLabel.text = string.Empty;
            }

            // The price is followed by a rich-text inline image tag that the rich label renders
            // next to the number.
            mPriceLabel.text = string.Format("{0}{1}", sheetFromId.GetPrice(), "<I=1,30,30>#item_1:tongqian</I>");
            mTypeLabel.text = StringManagerParser.instance().GetStaticStringVal(sheetFromId.GetPetType().ToString());
            mTypeLabel.color = Color.yellow;
            mType.color = Color.yellow;

            // This loop runs backward, so stat count 4 goes to label 0 and stat 0 goes to label 4.
            // Each label is named by its own CharacteristicsType value, paired with
            // propetys[count].
            for (int count = 4; count >= 0; count--)
            {
                mPropetyLabel[(4 - count)].text = string.Format("{0}+{1}", StringManagerParser.instance().GetStaticStringVal(((CharacteristicsType)count).ToString()), propetys[count]);
                // Quality is shifted down by one to pick the item class colour. For example,
                // quality 3 uses TItemClass value 2.
                mPropetyLabel[(4 - count)].color = ItemCommonConf.GetClassColor((TItemClass)(sheetFromId.GetQuality() - 1));
            }


            // Clearing the flag once the borrow fill finishes makes the next OnShow read the
            // tooltip weapon, unless the flag is set again.
            Singleton<MagicWeaponManager>.GetInstance().mBorrowPanel = false;
        }
        else
        {
            MagicWeapon mw = Singleton<MagicWeaponManager>.GetInstance().GetToolTipMagicWeapon();
            if (mw == null)
                return;

            MagicWeaponSheet sheet = mw.GetSheet();
            if (sheet == null)
                return;

            mNameLabel.text = sheet.GetNameWithColorAndPotential();
            mLevelLabel.text = mw.GetLevel().ToString();

            if (mw.GetMainSkillId() != 0)
            {
                fuckPhrase.BuildPhrase(mw.GetMainSkillId());
                BrickSheet skillSheet = fuckPhrase.GetSkillInfo();
                if (skillSheet != null)
                {
                    string text = skillSheet.SkillName;
                    ClientCommon.DrawStrWithColor(ref text, skillSheet.SkillClass);
                    mMainSkillNameLabel.text = text;
                    mMainSkillDesLabel.text = skillSheet.SkillExplain;
                    mMainSkillDesLabel.color = ItemCommonConf.GetClassColor(skillSheet.SkillClass);
                }
            }
            else
            {
                mMainSkillNameLabel.text = StringManagerParser.instance().GetStaticStringVal("Non");
                mMainSkillDesLabel.text = string.Empty;
            }


            if (mw.GetViceSkill() != 0)
            {
                fuckPhrase.BuildPhrase(mw.GetViceSkill());
                BrickSheet skillSheet = fuckPhrase.GetSkillInfo();
                if (skillSheet != null)
                {
                    string text = skillSheet.SkillName;
                    ClientCommon.DrawStrWithColor(ref text, skillSheet.SkillClass);
                    mViceSkillNameLabel.text = text;
                    mViceSillLabel.text = skillSheet.SkillExplain;
                    mViceSillLabel.color = ItemCommonConf.GetClassColor(skillSheet.SkillClass);
                }
            }
            else
            {
                mViceSkillNameLabel.text = StringManagerParser.instance().GetStaticStringVal("Non");
                mViceSillLabel.text = string.Empty;
            }

            mPriceLabel.text = string.Format("{0}{1}", sheet.GetPrice(), "<I=1,30,30>#item_1:tongqian</I>");
            mTypeLabel.text = StringManagerParser.instance().GetStaticStringVal(sheet.GetPetType().ToString());
            mTypeLabel.color = Color.yellow;
            mType.color = Color.yellow;

            // Labels follow CharacteristicsType order here: label 0 holds stat 0, and the value
            // comes from the weapon itself.
            for (byte count = 0; count < 5; count++)
            {
                mPropetyLabel[count].text = string.Format("{0}+{1}", StringManagerParser.instance().GetStaticStringVal(((CharacteristicsType)count).ToString()), mw.GetProperyValue((CharacteristicsType)count));
                mPropetyLabel[count].color = ItemCommonConf.GetClassColor((TItemClass)(sheet.GetQuality() - 1));
            }
        }
    }

    private void OnCancelClicked()
    {
        GameUIManager.instance.ShowWindow("PPT_PetTips", false);
    }

    private void OnOKClicked()
    {
        GameUIManager.instance.ShowWindow("PPT_PetTips", false);
    }


}

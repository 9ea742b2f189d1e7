/*
 * Shows one skill in a skill list item and classifies it for guidance. Awake caches the child
 * widgets by fixed paths. SetSkillInfo fills the icon, name, level status, cost and cooldown,
 * using the player's learned phrase for the same skill ID in place of the passed one when it
 * exists. GetSkillsType repeats that lookup to classify the skill without touching the UI. The
 * guide icon can be limited to one item through a static flag on UISkillList.
 */
using UnityEngine;
using FenteDex;
using T3Sheets;
using GalsaTix;

public class UISkillItem : UIIconBase
{
    private void Awake()
    {
        ExUITab tab = base.gameObject.GetComponent<ExUITab>();
        // The tab is told not to recolor labels, since this item sets the level label color
        // itself.
        if (tab != null) { tab.IsChangeLabelColor = false; }

        this.spirteIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(base.gameObject, "it1/ss3");

        // The labels are null-checked before use, so a prefab missing one of these children only
        // leaves that field blank.
        mSkillNameLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(gameObject, "l1");
        mLevelLabel = ObjectCommon.GetChildComponent<UILabel>(gameObject, "l2");
        mMPExpendLabel = ObjectCommon.GetChildComponent<UILabel>(gameObject, "l5");
        mCDTimeLabel = ObjectCommon.GetChildComponent<UILabel>(gameObject, "l7");
        mSkillMention = ObjectCommon.GetChild(gameObject, "s1", true);
    }

    protected override void OnIconDestroy()
    {
        mPhrase = null;
        mSkillNameLabel = null;
        mLevelLabel = null;
        mMPExpendLabel = null;
        mCDTimeLabel = null;

        base.OnIconDestroy();
    }

    public void SetSkillInfo(Phrase phrase)
    {
        if (phrase == null)
            return;

        BrickSheet skillInfo = phrase.GetSkillInfo();
        if (skillInfo == null)
            return;

        // If the skill is learned, the learned phrase and its sheet replace the passed ones, so
        // level and cooldown come from the player's copy; otherwise the passed sheet is shown
        // grayed.
        Phrase learnPhrase = Singleton<PhraseManager>.GetInstance().GetLearnedPhraseBySkillID(skillInfo.ID);
        if (learnPhrase != null)
        {
            phrase = learnPhrase;
            skillInfo = phrase.GetSkillInfo();
            if (skillInfo == null)
                return;
        }
        mPhrase = phrase;

        FlushItemIcon(skillInfo.Atlas, skillInfo.Icon,false);

        //设置禁用
        if (learnPhrase != null)
        {
            SetIconDisableCol(false);
        }
        else
        {
            //未学习完成灰化
            SetIconDisableCol(true);
        }

        // SkillClass 0 to 4 maps to name styles TipNameLv1 to Lv5, so SkillClass 2 gives
        // TipNameLv3; out-of-range values such as 7 (giving 8) fall back to 1.
        int nLv = (int)skillInfo.SkillClass + 1;
        if (nLv > 5 || nLv <= 0)
            nLv = 1;

        //设置名称
        if (mSkillNameLabel != null)
        {
            mSkillNameLabel.text = string.Format("<S=TipNameLv{0}>{1}</S>", nLv, skillInfo.SkillName);
        }

        //设置技能等级
        if (mLevelLabel != null)
        {
			// The not-learned check comes first; a learned skill with Level 0 shows the can-learn
			// text, and Level 3 shows "3" plus the localized level suffix.
			if(learnPhrase == null)
			{
				mLevelLabel.color = Color.red;
				mLevelLabel.text = StringManagerParser.instance().GetStaticStringVal("NotLearn");
			}
            else if (skillInfo.Level <= 0)
            {
                mLevelLabel.color = Color.green;
                mLevelLabel.text = StringManagerParser.instance().GetStaticStringVal("CanLearn");
            }
            else
            {
                mLevelLabel.color = Color.white;
                mLevelLabel.text = skillInfo.Level.ToString() + StringManagerParser.instance().GetStaticStringVal("Lvl");
            }
        }

        //设置消耗类型
        if (mMPExpendLabel != null && skillInfo.CostType.Length >= 2)
        {
            //技能消耗
            mMPExpendLabel.text = skillInfo.CostType[1].ToString();
        }

        //设置CD时间
        if (mCDTimeLabel != null)
        {
            // The cooldown number is followed by the localized seconds suffix.
            mCDTimeLabel.text = skillInfo.CDTime.ToString() + StringManagerParser.instance().GetStaticStringVal("Second");
        }
    }

    /// <summary>
    /// Uses the same learned-phrase lookup as SetSkillInfo: null input gives Unknow, not learned
    /// gives DisabelStudy, learned at Level 0 gives EnabelStudy, otherwise Upgrade. skillItem is
    /// only null-checked.
    /// </summary>
    public SkillsType GetSkillsType(Phrase phrase, UISkillItem skillItem)
    {
        if (phrase == null) return SkillsType.Unknow;
        if (skillItem == null) return SkillsType.Unknow;

        BrickSheet skillInfo = phrase.GetSkillInfo();
        if (skillInfo == null) return SkillsType.Unknow;

        Phrase learnPhrase = Singleton<PhraseManager>.GetInstance().GetLearnedPhraseBySkillID(skillInfo.ID);
        if (learnPhrase != null)
        {
            phrase = learnPhrase;
            skillInfo = phrase.GetSkillInfo();
            if (skillInfo == null) return SkillsType.Unknow;
        }

        if (learnPhrase == null) return SkillsType.DisabelStudy;
 
        if (skillInfo.Level <= 0)
            return SkillsType.EnabelStudy;

        return SkillsType.Upgrade;
    }
    /// <summary>
    /// 设置技能的引导提示图标
    /// </summary>
    /// <param name="state"></param>
    public void SetSkillIcon(bool state)
    {
        // Shows the guide icon only while the shared flag is unset, then sets it so later items
        // skip it; hiding never clears the flag.
        if (UISkillList.mIsSetSkilMentionIcon == false && state == true)
        {
            ObjectCommon.SetObjActive(mSkillMention, true);
            UISkillList.mIsSetSkilMentionIcon = true;
        }
        else if (state == false)
        {
            ObjectCommon.SetObjActive(mSkillMention, false);
        }
    }
    /// <summary>
    /// 设置技能是否显示可提示升级
    /// </summary>
    /// <param name="state"></param>
    public void SetSkillMentionIcon(bool state)
    {
        // Unlike SetSkillIcon, this ignores the shared flag.
        ObjectCommon.SetObjActive(mSkillMention, state);
    }


    //选择的技能
    public static Phrase S_SelectPhrase = null;

    /// <summary>
    /// Holds the phrase after resolution, which is the learned version when one exists.
    /// </summary>
    public Phrase mPhrase;

    //技能名字标签
    ExUIRichLabel mSkillNameLabel;

    //技能级别标签
    UILabel mLevelLabel;

    //消耗类型标签
    UILabel mMPExpendLabel;

    //CD时间标签
    UILabel mCDTimeLabel;

    //技能引导提示
    GameObject mSkillMention;
}

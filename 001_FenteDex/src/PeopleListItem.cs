/*
 * Fills one row of a group member list from a MemberInfo record and wires the row's click and
 * checkbox callbacks. Init caches the row's child widgets by child name, and setMemberByInfo must
 * run after Init because it writes to those cached widgets. setMemberByInfo picks label colors and
 * rich-text wrapping from three things: whether the member is online, the member's title, and
 * whether the row is the local user. Clicking a row for another member opens a function menu
 * window, while clicking the checkbox only posts a client event. Release drops the cached
 * references and clears the one string builder that all rows share.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;
using FenteDex;
using Common;

public class PeopleListItem : EXUIListItemTest
{
    /// <summary>
    /// Column labels found by Init under the child names given there; the offline path and the
    /// per-label writes check each one for null before writing its text.
    /// </summary>
    private ExUIRichLabel mRankLabel = null;
    private ExUIRichLabel mPopularityLabel = null;
    private ExUIRichLabel mNameLabel = null;
    private ExUIRichLabel mLevelLabel = null;
    private ExUIRichLabel mPositionLabel = null;
    private ExUIRichLabel mProfessionLabel = null;
    private UISprite mCheckSprite = null;
    /// <summary>
    /// Listener on child "ss3"; setMemberByInfo assigns OnMemberClicked to it on every bind.
    /// </summary>
    private UIEventListener mListener = null;
    /// <summary>
    /// Child "ss4"; setMemberByInfo hides it at the start of every bind and shows it again only for
    /// an online member whose iuTitle is 0.
    /// </summary>
    private GameObject mBackGroud = null;
    public ExUICheckbox uiCheckBox = null;
    /// <summary>
    /// Member shown by this row; set by setMemberByInfo and read later by OnMemberClicked and by
    /// the checkbox logic.
    /// </summary>
    public MemberInfo mMemberInfo = null;

    /// <summary>
    /// Static, so every row instance shares this one builder; each use sets Length to 0 before
    /// AppendFormat, so text from an earlier column or row never carries over.
    /// </summary>
    static StringBuilder mStrBuilder = new StringBuilder(32);

    /// <summary>
    /// Clears the widget and member references, then resets the shared builder before handing off
    /// to the base Release.
    /// </summary>
    public override void Release()
    {
        mRankLabel = null;
        mPopularityLabel = null;
        mLevelLabel = null;
        mPositionLabel = null;
        mProfessionLabel = null;
        mCheckSprite = null;
        uiCheckBox = null;
        mMemberInfo = null;
        mNameLabel = null;
        mBackGroud = null;

        mStrBuilder.Length = 0;

        base.Release();
    }

    /// <summary>
    /// Returns before base.Init when obj is null, leaving every field as it was; otherwise it looks
    /// up each widget under obj by its child name after the base initialization.
    /// </summary>
    public override void Init(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        
        base.Init(obj);
        mRankLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "l7");
        mPopularityLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "l8");
        mNameLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "l9");
        mLevelLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "l10");
        mPositionLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "l11");
        mProfessionLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "l12");
        uiCheckBox = ObjectCommon.GetChildComponent<ExUICheckbox>(obj, "fuxuankuang");
        mCheckSprite = ObjectCommon.GetChildComponent<UISprite>(obj, "duihao");
        mListener = ObjectCommon.GetChildComponent<UIEventListener>(obj, "ss3");
        mBackGroud = ObjectCommon.GetChild(obj, "ss4", true);
    }

    /// <summary>
    /// Does nothing when no member is bound or when the row's name equals UserEntity.UserName, so a
    /// user never opens the menu on themselves. Otherwise it passes the id and the name as strings;
    /// for example, id 1024 and name "Ann" become ["1024", "Ann"] for the FM_FunctionMenu window.
    /// </summary>
    void OnMemberClicked(GameObject go)
    {
        if (mMemberInfo == null)
            return;

        if (mMemberInfo.name.Equals(UserEntity.UserName))
        {
            return;
        }

        List<string> param = new List<string>();

        param.Add(mMemberInfo.mId.ToString());
        param.Add(mMemberInfo.name);

        GameUIManager.instance.ShowWindow("FM_FunctionMenu", true, param);
    }

    /// <summary>
    /// Ignores a null info, leaving the previous member and texts in place. Otherwise it picks one
    /// of four styles: offline shows gray plain text; online with iuTitle 0 shows white text
    /// wrapped in TipNameLv5 tags; online and the local user shows white text wrapped in
    /// TextEmphasized tags; any other online member shows white plain text. After styling, it sets
    /// the checkbox state and the click handler.
    /// </summary>
    public void setMemberByInfo(MemberInfo info)
    {
        if (info == null)
        {
            return;
        }

        // Hidden first so a reused row never keeps the background from a member bound earlier.
        if (mBackGroud != null)
        {
            mBackGroud.SetActive(false);
        }

        // Stored before branching, so the checkbox logic below and later clicks read this same
        // record.
        mMemberInfo = info;

        // Offline path: each label turns gray and gets plain text, with no rich-text tags.
        if (mMemberInfo.isOnline == false)
        {
            if (mRankLabel != null)
            {
                mRankLabel.color = Color.gray;
                mRankLabel.text = info.mRank.ToString();
            }

            if (mPopularityLabel != null)
            {
                mPopularityLabel.color = Color.gray;
                mPopularityLabel.text = info.hornourPoit.ToString();
            }

            if (mNameLabel != null)
            {
                mNameLabel.color = Color.gray;
                mNameLabel.text = info.name.ToString();
            }

            if (mLevelLabel != null)
            {
               mLevelLabel.color = Color.gray;
               mLevelLabel.text = info.level.ToString();
            }

            if (mPositionLabel != null)
            {
                mPositionLabel.color = Color.gray;
                // iuTitle 0, 1 and 2 map to the GroupLeader, DeputyLeader and GroupMember string
                // keys; any other value falls back to GroupMember, so iuTitle 7 shows the member
                // text.
                switch (info.iuTitle)
                {
                    case 0:  //族长
                        mPositionLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("GroupLeader");
                        break;
                    case 1:  //副族长
                        mPositionLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("DeputyLeader");
                        break;
                    case 2:  //普通成员
                        mPositionLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("GroupMember");
                        break;
                    default:
                        mPositionLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("GroupMember");
                        break;
                }

            }

            if (mProfessionLabel != null)
            {
                mProfessionLabel.color = Color.gray;
                // job 1 to 4 each select one string key; any other job value writes nothing, so
                // the label keeps the text it had before this call.
                switch (info.job)
                {
                    case 3:
                        mProfessionLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("WuLing");
                        break;
                    case 1:
                        mProfessionLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("WuSheng");
                        break;
                    case 2:
                        mProfessionLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("XianYi");
                        break;
                    case 4:
                        mProfessionLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("FeiYu");
                        break;
                    default:
                        break;
                }
            }
        }
        else
        {
            // Online path: every label is set to white first, so a row that was gray for an
            // offline member turns white.
            mRankLabel.color = Color.white;
            mPopularityLabel.color = Color.white;
            mNameLabel.color = Color.white;
            mLevelLabel.color = Color.white;
            mPositionLabel.color = Color.white;
            mProfessionLabel.color = Color.white;

            // Online member with title 0: the background is shown and every column is wrapped in
            // the TipNameLv5 style tag.
            if (mMemberInfo.iuTitle == 0)//族长
            {
                mBackGroud.SetActive(true);

                if (mRankLabel != null)
                {
                    // Resets the shared builder, then wraps the value; for example, rank 3 becomes
                    // "<S=TipNameLv5>3</S>".
                    mStrBuilder.Length = 0;
                    mStrBuilder.AppendFormat("<S={0}>{1}</S>", "TipNameLv5", info.mRank.ToString());
                    mRankLabel.text = mStrBuilder.ToString();
                }

                if (mPopularityLabel != null)
                {
                    mStrBuilder.Length = 0;
                    mStrBuilder.AppendFormat("<S={0}>{1}</S>", "TipNameLv5", info.hornourPoit.ToString());
                    mPopularityLabel.text = mStrBuilder.ToString();
                }

                if (mNameLabel != null)
                {
                    mStrBuilder.Length = 0;
                    mStrBuilder.AppendFormat("<S={0}>{1}</S>", "TipNameLv5", info.name.ToString());
                    mNameLabel.text = mStrBuilder.ToString();
                }

                if (mLevelLabel != null)
                {
                    mStrBuilder.Length = 0;
                    mStrBuilder.AppendFormat("<S={0}>{1}</S>", "TipNameLv5", info.level.ToString());
                    mLevelLabel.text = mStrBuilder.ToString();
                }

                if (mPositionLabel != null)
                {
                    mStrBuilder.Length = 0;
                    // This branch is reached only when iuTitle is 0, so case 0 is the one that
                    // runs here.
                    switch (info.iuTitle)
                    {
                        case 0:  //族长
                            mStrBuilder.AppendFormat("<S={0}>{1}</S>", "TipNameLv5", GalsaTix.StringManagerParser.instance().GetStaticStringVal("GroupLeader"));
                            break;
                        case 2:  //普通成员
                            mStrBuilder.AppendFormat("<S={0}>{1}</S>", "TipNameLv5", GalsaTix.StringManagerParser.instance().GetStaticStringVal("GroupMember"));
                            break;
                        default:
                            mStrBuilder.AppendFormat("<S={0}>{1}</S>", "TipNameLv5", GalsaTix.StringManagerParser.instance().GetStaticStringVal("GroupMember"));
                            break;
                    }

                    mPositionLabel.text = mStrBuilder.ToString();
                }

                if (mProfessionLabel != null)
                {
                    mStrBuilder.Length = 0;
                    switch (info.job)
                    {
                        case 3:
                            mStrBuilder.AppendFormat("<S={0}>{1}</S>", "TipNameLv5", GalsaTix.StringManagerParser.instance().GetStaticStringVal("WuLing"));
                            mProfessionLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("WuLing");
                            break;
                        case 1:
                            mStrBuilder.AppendFormat("<S={0}>{1}</S>", "TipNameLv5", GalsaTix.StringManagerParser.instance().GetStaticStringVal("WuSheng"));
                            mProfessionLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("WuSheng");
                            break;
                        case 2:
                            mStrBuilder.AppendFormat("<S={0}>{1}</S>", "TipNameLv5", GalsaTix.StringManagerParser.instance().GetStaticStringVal("XianYi"));
                            mProfessionLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("XianYi");
                            break;
                        case 4:
                            mStrBuilder.AppendFormat("<S={0}>{1}</S>", "TipNameLv5", GalsaTix.StringManagerParser.instance().GetStaticStringVal("FeiYu"));
                            mProfessionLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("FeiYu");
                            break;
                        default:
                            break;
                    }

                    // The final profession text always comes from the builder, whichever case ran
                    // above.
                    mProfessionLabel.text = mStrBuilder.ToString();
                }
            }
            else
            {
                // Online members with any title other than 0 hide the background.
                mBackGroud.SetActive(false);

                // The local user's own row: each value is wrapped in the TextEmphasized style, so
                // level 45 becomes "<S=TextEmphasized>45</S>".
                if (info.name.Equals(UserEntity.UserName))
                {
                    if (mRankLabel != null)
                    {
                        mStrBuilder.Length = 0;
                        mStrBuilder.AppendFormat("<S={0}>{1}</S>", "TextEmphasized", info.mRank.ToString());
                        mRankLabel.text = mStrBuilder.ToString();
                    }

                    if (mPopularityLabel != null)
                    {
                        mStrBuilder.Length = 0;
                        mStrBuilder.AppendFormat("<S={0}>{1}</S>", "TextEmphasized", info.hornourPoit.ToString());
                        mPopularityLabel.text = mStrBuilder.ToString();
                    }

                    if (mNameLabel != null)
                    {
                        mStrBuilder.Length = 0;
                        mStrBuilder.AppendFormat("<S={0}>{1}</S>", "TextEmphasized", info.name.ToString());
                        mNameLabel.text = mStrBuilder.ToString();
                    }

                    if (mLevelLabel != null)
                    {
                        mStrBuilder.Length = 0;
                        mStrBuilder.AppendFormat("<S={0}>{1}</S>", "TextEmphasized", info.level.ToString());
                        mLevelLabel.text = mStrBuilder.ToString();
                    }

                    if (mPositionLabel != null)
                    {
                        mStrBuilder.Length = 0;
                        // Unlike the title-0 branch, every title value can reach this switch, so
                        // all three titles are handled here, with GroupMember as the fallback.
                        switch (info.iuTitle)
                        {
                            case 0:  //族长
                                mStrBuilder.AppendFormat("<S={0}>{1}</S>", "TextEmphasized", GalsaTix.StringManagerParser.instance().GetStaticStringVal("GroupLeader"));
                                break;
                            case 1:  //副族长
                                mStrBuilder.AppendFormat("<S={0}>{1}</S>", "TextEmphasized", GalsaTix.StringManagerParser.instance().GetStaticStringVal("DeputyLeader"));
                                break;
                            case 2:  //普通成员
                                mStrBuilder.AppendFormat("<S={0}>{1}</S>", "TextEmphasized", GalsaTix.StringManagerParser.instance().GetStaticStringVal("GroupMember"));
                                break;
                            default:
                                mStrBuilder.AppendFormat("<S={0}>{1}</S>", "TextEmphasized", GalsaTix.StringManagerParser.instance().GetStaticStringVal("GroupMember"));
                                break;
                        }

                        mPositionLabel.text = mStrBuilder.ToString();
                    }

                    if (mProfessionLabel != null)
                    {
                        mStrBuilder.Length = 0;
                        switch (info.job)
                        {
                            case 3:
                                mStrBuilder.AppendFormat("<S={0}>{1}</S>", "TextEmphasized", GalsaTix.StringManagerParser.instance().GetStaticStringVal("WuLing"));
                                mProfessionLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("WuLing");
                                break;
                            case 1:
                                mStrBuilder.AppendFormat("<S={0}>{1}</S>", "TextEmphasized", GalsaTix.StringManagerParser.instance().GetStaticStringVal("WuSheng"));
                                mProfessionLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("WuSheng");
                                break;
                            case 2:
                                mStrBuilder.AppendFormat("<S={0}>{1}</S>", "TextEmphasized", GalsaTix.StringManagerParser.instance().GetStaticStringVal("XianYi"));
                                mProfessionLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("XianYi");
                                break;
                            case 4:
                                mStrBuilder.AppendFormat("<S={0}>{1}</S>", "TextEmphasized", GalsaTix.StringManagerParser.instance().GetStaticStringVal("FeiYu"));
                                mProfessionLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("FeiYu");
                                break;
                            default:
                                break;
                        }

                        mProfessionLabel.text = mStrBuilder.ToString();
                    }
                }
                else
                {
                    // Other online members: plain text; the white color comes from the assignments
                    // at the top of the online path.
                    if (mRankLabel != null)
                    {
                        mRankLabel.text = info.mRank.ToString();
                    }

                    if (mPopularityLabel != null)
                    {
                        mPopularityLabel.text = info.hornourPoit.ToString();
                    }

                    if (mNameLabel != null)
                    {
                        mNameLabel.text = info.name;
                    }

                    if (mLevelLabel != null)
                    {
                        mLevelLabel.text = info.level.ToString();
                    }

                    if (mPositionLabel != null)
                    {
                        // Same title mapping as the offline path, without the gray color.
                        switch (info.iuTitle)
                        {
                            case 0:  //族长
                                mPositionLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("GroupLeader");
                                break;
                            case 1:  //副族长
                                mPositionLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("DeputyLeader");
                                break;
                            case 2:  //普通成员
                                mPositionLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("GroupMember");
                                break;
                            default:
                                mPositionLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("GroupMember");
                                break;
                        }

                    }

                    if (mProfessionLabel != null)
                    {
                        // As in the offline path, a job outside 1 to 4 leaves the previous
                        // profession text in place.
                        switch (info.job)
                        {
                            case 3:
                                mProfessionLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("WuLing");
                                break;
                            case 1:
                                mProfessionLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("WuSheng");
                                break;
                            case 2:
                                mProfessionLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("XianYi");
                                break;
                            case 4:
                                mProfessionLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("FeiYu");
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            
        }

        // Runs for every member, online or offline. When GroupManager reports isGroupLeader as
        // false, the checkbox and its check sprite are both hidden, so only a leader can mark
        // rows.
        if (Singleton<GroupManager>.GetInstance().isGroupLeader() == false)
        {
            uiCheckBox.gameObject.SetActive(false);
            mCheckSprite.gameObject.SetActive(false);
        }
        else
        {
            // The leader's own row is unchecked and hidden, so the leader can never mark
            // themselves.
            if (mMemberInfo.name.Equals(UserEntity.UserName))
            {
                uiCheckBox.isChecked = false;
                uiCheckBox.gameObject.SetActive(false);
                mCheckSprite.gameObject.SetActive(false);
            }
            else
            {
                // Each bind shows the checkbox, resets it to unchecked and assigns the handler;
                // plain assignment replaces any handler from an earlier bind rather than adding
                // another.
                uiCheckBox.gameObject.SetActive(true);
                mCheckSprite.gameObject.SetActive(true);
                uiCheckBox.isChecked = false;
                uiCheckBox.onClickEvent = OnMemberCheckboxClicked;
            }
        }

        // Assigned on every bind, replacing the earlier handler; it stays inert for the local user
        // because OnMemberClicked returns early on that row.
        if (mListener != null)
        {
            mListener.onClick = OnMemberClicked;
        }

    }
    /// <summary>
    /// Posts a GEGROUPMEMBERCHECKCHANGED event through the ClientEventManager singleton, and skips
    /// posting when CreateEvent returns null. Only the event ID is set, so the event itself says
    /// nothing about which row or member changed.
    /// </summary>
    void OnMemberCheckboxClicked()
    {
        ClientEvent ev = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (ev != null)
        {
            ev.SetID(GameEventID.GEGROUPMEMBERCHECKCHANGED);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(ev);
        }
    }
}

/*
 * Fills one row of a leaderboard list from a TLeaderboardNode, showing name, role, score and
 * position. Init must run first to bind the child widgets. UpdateWithRankInfo then toggles
 * decorative sprites by position and wraps each label in a rich-text style chosen by GetStyle, and
 * all rows share one static StringBuilder. Release drops the widget references before the base
 * class releases the item.
 */
using UnityEngine;
using System.Text;
using Common;
using FenteDex;

class UIRankItem : EXUIListItemTest
{
    public UIRankItem()
    {
    }

    ExUIRichLabel                                   mNameLabel;
    ExUIRichLabel                                   mRankLabel;
    ExUIRichLabel                                   mRoleLabel;
    ExUIRichLabel                                   mScoreLabel;

    UISprite                                        mLeftTag;
    UISprite                                        mRightTag;

    UISlicedSprite                                  mTopBk;
    UISlicedSprite                                  mBk;



    /// <summary>
    /// Shared by every row. Each use sets Length to 0 first, so text from an earlier row or label
    /// never carries into the next.
    /// </summary>
    static StringBuilder mStrBuilder = new StringBuilder(32);

    public override void Release()
    {
        mStrBuilder.Length = 0;

        mNameLabel = null;
        mRankLabel = null;
        mRoleLabel = null;
        mScoreLabel = null;

        mLeftTag = null;
        mRightTag = null;

        mTopBk = null;
        mBk = null;

        base.Release();
    }

    public override void Init(GameObject obj)
    {
        base.Init(obj);

        mNameLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "rl_name");
        mRankLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "rl_number");
        mRoleLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "rl_occupation");
        mScoreLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "rl_score");

        mLeftTag = ObjectCommon.GetChildComponent<UISprite>(obj, "s1");
        mRightTag = ObjectCommon.GetChildComponent<UISprite>(obj, "s4");

        mTopBk = ObjectCommon.GetChildComponent<UISlicedSprite>(obj, "s3");
        mBk = ObjectCommon.GetChildComponent<UISlicedSprite>(obj, "s2");
    }

    /// <summary>
    /// rank is zero-based, so rank 0 is shown as 1. For peer rows the two side tags appear only on
    /// the entry exactly three slots after the peer block's begin rank; for example, with a begin
    /// rank of 40 they appear at rank 43. Non-peer rows always hide them.
    /// </summary>
    public void UpdateWithRankInfo(uint rank, TLeaderboardNode info, TRankType rankType, bool peer)
    {
        if (null != mLeftTag && null != mRightTag)
        {
            if (peer)
            {
                if ((rank - Singleton<RankManager>.GetInstance().mPeerBeginRank[(byte)rankType]) == 3)
                {
                    mLeftTag.gameObject.SetActive(true);
                    mRightTag.gameObject.SetActive(true);
                }
                else
                {
                    mLeftTag.gameObject.SetActive(false);
                    mRightTag.gameObject.SetActive(false);
                }
            }
            else
            {
                mLeftTag.gameObject.SetActive(false);
                mRightTag.gameObject.SetActive(false);
            }
        }

        if (null != mTopBk && null != mBk)
        {
            // Ranks 0 to 2, the top three, get the top background instead of the normal one.
            if (rank <= 2)
            {
                mTopBk.gameObject.SetActive(true);
                mBk.gameObject.SetActive(false);
            }
            else
            {
                mTopBk.gameObject.SetActive(false);
                mBk.gameObject.SetActive(true);
            }
        }

        // GetStyle takes a byte, so ranks above 255 skip it. Such ranks are emphasized only when
        // they equal the RankManager mRanks entry for this rank type, and otherwise the labels
        // stay unstyled.
        string style = rank <= byte.MaxValue ? GetStyle((byte)rank, rankType)
            : (rank == (long)Singleton<RankManager>.GetInstance().mRanks[(int)rankType] ? "TextEmphasized" : string.Empty);
        if (mNameLabel != null)
        {
            if (string.IsNullOrEmpty(style))
            {
                mNameLabel.text = info._CharName;
            }
            else
            {
                mStrBuilder.Length = 0;
                // For rank 0 this produces text like <S=TipNameLv5>name</S>.
                mStrBuilder.AppendFormat("<S={0}>{1}</S>", style, info._CharName);
                mNameLabel.text = mStrBuilder.ToString();
            }
        }

        if (mRoleLabel != null)
        {
            if (string.IsNullOrEmpty(style))
            {
                // The role value is cast to ERole, and its enum name is used as the key into the
                // string table.
                mRoleLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal(((ERole)info._CharRole).ToString());
            }
            else
            {
                mStrBuilder.Length = 0;
                mStrBuilder.AppendFormat("<S={0}>{1}</S>", style, GalsaTix.StringManagerParser.instance().GetStaticStringVal(((ERole)info._CharRole).ToString()));
                mRoleLabel.text = mStrBuilder.ToString();
            }
        }

        if (mScoreLabel != null)
        {
            if (string.IsNullOrEmpty(style))
            {
                mScoreLabel.text = info._RankValue.ToString();
            }
            else
            {
                mStrBuilder.Length = 0;
                mStrBuilder.AppendFormat("<S={0}>{1}</S>", style, info._RankValue.ToString());
                mScoreLabel.text = mStrBuilder.ToString();
            }
        }

        if (mRankLabel != null)
        {
            if (string.IsNullOrEmpty(style))
            {
                mStrBuilder.Length = 0;
                // The localized rank_rank format string receives rank + 1 as its first argument,
                // so rank 4 displays as 5.
                mStrBuilder.AppendFormat(GalsaTix.StringManagerParser.instance().GetStaticStringVal("rank_rank"), rank + 1); ;
                mRankLabel.text = mStrBuilder.ToString();
            }
            else
            {
                mStrBuilder.Length = 0;
                mStrBuilder.AppendFormat(GalsaTix.StringManagerParser.instance().GetStaticStringVal("rank_rank"), rank + 1); ;
                // The formatted text is copied out before the builder is reset, because the same
                // builder then builds the styled wrapper around it.
                string str = mStrBuilder.ToString();

                mStrBuilder.Length = 0;
                mStrBuilder.AppendFormat("<S={0}>{1}</S>", style, str);
                mRankLabel.text = mStrBuilder.ToString();
            }
        }
    }

    /// <summary>
    /// Ranks 0, 1 and 2 map to fixed styles, and any other rank equal to the RankManager mRanks
    /// value for this type is emphasized. The top three are checked first, so an mRanks value of 0
    /// to 2 still gets the top-three style.
    /// </summary>
    public string GetStyle(byte rank, TRankType rankType)
    {
        string style = string.Empty;

        long mshowPoint = Singleton<RankManager>.GetInstance().mRanks[(int)rankType];

        if (rank == 0)
        {
            style = "TipNameLv5";
        }
        else if (rank == 1)
        {
            style = "TipNameLv4";
        }
        else if (rank == 2)
        {
            style = "TipNameLv3";
        }
        else if (rank == mshowPoint)
        {
            style = "TextEmphasized";
        }
        else
        {
            style = string.Empty;
        }

        return style;
    }
}

/*
 * Fills one pooled row of the assistant panel from an mLinkInfo entry and turns its button into a
 * client event. SetInfo, called by the panel for each visible row, sets the title, description,
 * level label, button visibility and up to three rows of text with one to three stars. It also
 * stores the level and go strings that OnEnter reads on click. OnEnter checks the player's level,
 * splits the go string into an event ID and parameters, and pushes that event. Awake registers a
 * not-open handler that OnRemove unregisters, and a static event/frame pair keeps the many rows
 * from showing the same message more than once.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Common;
using GalsaTix;
using FenteDex;

/// <summary>
/// icon item
/// </summary>
public class AssistantContentItem : UIIconBase
{
    ExUIButton mGo;
    UILabel mTitle;
    UILabel mTitleDes;
    UILabel mLevelLabel;

    UILabel mTextOne;
    UILabel mTextTwo;
    UILabel mTextThird;
    GameObject mStarGroupOne;
    UISlicedSprite mStarOne;
    UISlicedSprite mStarTwo;
    UISlicedSprite mStarThird;
    GameObject mStarGroupTwo;
    UISlicedSprite mStarOneAdd;
    UISlicedSprite mStarTwoAdd;
    UISlicedSprite mStarThirdAdd;
    GameObject mStarGroupThird;
    UISlicedSprite mSOne;
    UISlicedSprite mSTwo;
    UISlicedSprite mSThird;

    /// <summary>
    /// Go string split on ';' by OnEnter; it is kept between clicks and only replaced when mGoText
    /// is not null.
    /// </summary>
    string[] mStrs;
    string[] mStarStr;
    string mGoText;
    string mLevelText;
    /// <summary>
    /// Shared by all instances: the last not-open event shown and the frame it was shown in, so
    /// each row's handler can see that another row already handled it.
    /// </summary>
    static ClientEvent sLastNotOpenEvent;
    static int sLastNotOpenFrame = -1;
   
    void Awake()
    {
        // Without an ExUIDragPanelContents component nothing is cached and no not-open handler is
        // registered, so every later method finds its fields null and skips its work.
        ExUIDragPanelContents comp = gameObject.GetComponent<ExUIDragPanelContents>();
        if (comp == null)
        {
            return;
        }
        mGo = ObjectCommon.GetChildComponent<ExUIButton>(gameObject, "b1");
        mTitle = ObjectCommon.GetChildComponent<UILabel>(gameObject, "l1");
        mTitleDes = ObjectCommon.GetChildComponent<UILabel>(gameObject, "l2");
        mLevelLabel = ObjectCommon.GetChildComponent<UILabel>(gameObject, "l3");

        spirteIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(gameObject, "ss1"); 
      
        mTextOne = ObjectCommon.GetChildComponent<UILabel>(gameObject, "pingjia/$l1");
        mTextTwo = ObjectCommon.GetChildComponent<UILabel>(gameObject, "pingjia/$l2");
        mTextThird = ObjectCommon.GetChildComponent<UILabel>(gameObject, "pingjia/$l3");

        mStarGroupOne = ObjectCommon.GetChild(gameObject, "pingjia/group1", true);
        mStarOne = ObjectCommon.GetChildComponent<UISlicedSprite>(gameObject, "pingjia/group1/star1");
        mStarTwo = ObjectCommon.GetChildComponent<UISlicedSprite>(gameObject, "pingjia/group1/star2");
        mStarThird = ObjectCommon.GetChildComponent<UISlicedSprite>(gameObject, "pingjia/group1/star3");

        mStarGroupTwo = ObjectCommon.GetChild(gameObject, "pingjia/group2", true);
        mStarOneAdd = ObjectCommon.GetChildComponent<UISlicedSprite>(gameObject, "pingjia/group2/star1");
        mStarTwoAdd = ObjectCommon.GetChildComponent<UISlicedSprite>(gameObject, "pingjia/group2/star2");
        mStarThirdAdd = ObjectCommon.GetChildComponent<UISlicedSprite>(gameObject, "pingjia/group2/star3");

        mStarGroupThird = ObjectCommon.GetChild(gameObject, "pingjia/group3", true);
        mSOne = ObjectCommon.GetChildComponent<UISlicedSprite>(gameObject, "pingjia/group3/star1");
        mSTwo = ObjectCommon.GetChildComponent<UISlicedSprite>(gameObject, "pingjia/group3/star2");
        mSThird = ObjectCommon.GetChildComponent<UISlicedSprite>(gameObject, "pingjia/group3/star3");
     
        if (mGo!= null)
        {
            mGo.OnButtonClick = OnEnter;
        }

        // Registered once per item; OnRemove, which the panel calls from OnClose, removes it
        // again.
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GESERVICENOTOPEN, OnNotOpenServer);
    }

    void OnNotOpenServer(ClientEvent eve)
    {
        // all items share one event; show its message only once
        if (eve == sLastNotOpenEvent && Time.frameCount == sLastNotOpenFrame)
        {
            return;
        }
        // Example: eight rows each receive the same event in frame 500; the first shows the
        // message and records the event and frame, and the other seven match both and return. A
        // new event object, or the same one in a later frame, is shown again.
        sLastNotOpenEvent = eve;
        sLastNotOpenFrame = Time.frameCount;
        string content = string.Empty;
        // Parameter 0 is the message text handed to MessageCodeMgr.
        eve.GetParameter(ref content, 0); 
        RSingleton<MessageCodeMgr>.GetInstance().ShowMessage(content);
    }

    /// <summary>
    /// Runs on button click. The player entity must exist and mLevelText must parse as an int; a
    /// player below that level gets the FUNCTION_ISOPEN message and no event. The go string is then
    /// split on ';': element 0 is the event ID and the rest are string parameters. Example:
    /// "42;PAs_Assistant;1" gives event ID 42 with parameters "PAs_Assistant" and "1".
    /// </summary>
    void OnEnter()
    {
        
        UserEntity mChar = FenteDex.Singleton<EntityManager>.GetInstance().GetUserEntity();
        if (mChar == null)
        {
            return;
        } 
        if (mLevelText == null)
        {
            return;
        }
        int grade = 0;
        // A missing or non-numeric level ends the click silently, so a row whose mLevel is not a
        // number never fires its event.
        if(!int.TryParse(mLevelText, out grade)){
            return ;
        };
        if (mChar.GetLevelValue() < grade)
        {
            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("FUNCTION_ISOPEN"); 
            return; 
        }

        if (mGoText != null)
        {
            if (mGo != null)
            {
                mGo.gameObject.SetActive(true);
            }
            
            mStrs = mGoText.Split(';');
        }
        if (mStrs == null || mStrs.Length < 1)
        {
            return;
        }
        int dele = 0;

        ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (eve != null)
        {
            // If the first element is not a number, the event is pushed without its ID being set
            // but still carries the other parameters.
            if (int.TryParse(mStrs[0], out dele))
            {
                eve.SetID((GameEventID)dele);
            }

            if (mStrs.Length >= 2)
            {
                for (int i = 1; i < mStrs.Length; ++i)
                {
                    eve.AddParameter(mStrs[i]);
                }
            }
            
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
        }
       
    }

    /// <summary>
    /// Drops the label references and go string before the base cleanup; mLevelText, mStrs and the
    /// star sprites keep their values.
    /// </summary>
    protected override void OnIconDestroy()
    {
        mTitle = null;
        mTitleDes = null;
        mLevelLabel = null;
        mGoText = null;
        base.OnIconDestroy();
    }

    /// <summary>
    /// Shows entry value of mLink; a null list or an out-of-range index leaves the row as it was.
    /// The stored strings stay in the item until the next call, which is how OnEnter acts on the
    /// latest entry.
    /// </summary>
    public void SetInfo(List<mLinkInfo> mLink , int value)
    {
        if(mLink == null || value < 0 || value >= mLink.Count)
        {
            return;
        }
       
        //info
        if (mTitle != null)
        {
            mTitle.text = mLink[value].mTitle;
        }
        if (mTitleDes  != null)
        {
            mTitleDes.text = mLink[value].mDes;
        }

        mGoText = mLink[value].mGo;
        // Only the empty string hides the button; any other value, null included, shows it.
        if (mGoText == string.Empty)
        {
            if (mGo != null)
            {
                mGo.gameObject.SetActive(false);
            }
        }
        else if (mGo != null)
        {
            mGo.gameObject.SetActive(true);
        }
        // Stored even when it does not parse; in that case the level label keeps its earlier text
        // and OnEnter ignores clicks.
        mLevelText = mLink[value].mLevel;
        int level = 0;
        if (mLevelText != null && mLevelLabel != null && int.TryParse(mLevelText, out level))
        {
            // The levelSign static string is used as a format string and filled with the parsed
            // level.
            mLevelLabel.text = string.Format(StringManagerParser.instance().GetStaticStringVal("levelSign"), level);
        }

        //pingjia
        mStarStr = mLink[value].mStar.Split(';');
        if (mStarStr == null || mStarStr.Length < 1)
        {
            return;
        }
        // mStar holds up to three "text,stars" pairs separated by ';'. Each nested branch shows
        // one more text label and star group than the one before, so the final state matches the
        // pair count. Example: "Easy,2;Reward,3" shows row 1 "Easy" with two stars and row 2
        // "Reward" with three, with row 3 hidden. Four or more pairs enter the Length >= 2 branch
        // but not the Length == 3 one, so only two rows appear.
        if (mStarStr != null && mStarStr.Length >= 1 && mTextOne != null && mTextTwo != null && mTextThird != null)
        {
            string[] dt1 = mStarStr[0].Split(',');
            mTextOne.gameObject.SetActive(true);
            mTextTwo.gameObject.SetActive(false);
            mTextThird.gameObject.SetActive(false);
            if (dt1.Length > 0)
            {
                mTextOne.text = dt1[0];
            }
            mStarGroupOne.SetActive(true);
            mStarGroupTwo.SetActive(false);
            mStarGroupThird.SetActive(false);
            SetStarNum(dt1, 1);

            if (mStarStr.Length >= 2)
            {
                string[] dt2 = mStarStr[1].Split(',');
                mTextOne.gameObject.SetActive(true);
                mTextTwo.gameObject.SetActive(true);
                mTextThird.gameObject.SetActive(false);
                if (dt2.Length > 0)
                {
                    mTextTwo.text = dt2[0];
                }
                mStarGroupOne.SetActive(true);
                mStarGroupTwo.SetActive(true);
                mStarGroupThird.SetActive(false);
                SetStarNum(dt2, 2);


                if (mStarStr.Length == 3)
                {
                    string[] dt3 = mStarStr[2].Split(',');
                    mTextOne.gameObject.SetActive(true);
                    mTextTwo.gameObject.SetActive(true);
                    mTextThird.gameObject.SetActive(true);
                    if (dt3.Length > 0)
                    {
                        mTextThird.text = dt3[0];
                    }
                    mStarGroupOne.SetActive(true);
                    mStarGroupTwo.SetActive(true);
                    mStarGroupThird.SetActive(true);
                    SetStarNum(dt3, 3);
                }
            }
        }
    }
    /// <summary>
    /// Sets how many stars of group len (1 to 3) are active from the number after the comma in str;
    /// an entry with no comma returns early. A star count other than 1, 2 or 3 matches no branch
    /// and leaves that group's stars as an earlier call set them, and since rows are pooled, that
    /// state can come from a different entry.
    /// </summary>
    void SetStarNum(string[] str, int len)
    {
        if (str == null || str.Length < 2)
        {
            return;
        }
        int starLevel = Convert.ToInt32(str[1]);

        if (len == 1 && mStarOne != null && mStarTwo != null && mStarThird != null)
        {
            if (starLevel == 3)
            {
                mStarOne.gameObject.SetActive(true);
                mStarTwo.gameObject.SetActive(true);
                mStarThird.gameObject.SetActive(true);
            }
            else if (starLevel == 2)
            {
                mStarOne.gameObject.SetActive(true);
                mStarTwo.gameObject.SetActive(true);
                mStarThird.gameObject.SetActive(false);
            }
            else if (starLevel == 1)
            {
                mStarOne.gameObject.SetActive(true);
                mStarTwo.gameObject.SetActive(false);
                mStarThird.gameObject.SetActive(false);
            }
        }

        if(len == 2 && mStarOneAdd != null && mStarTwoAdd != null && mStarThirdAdd!= null)
        {
            if (starLevel == 3)
            {
                mStarOneAdd.gameObject.SetActive(true);
                mStarTwoAdd.gameObject.SetActive(true);
                mStarThirdAdd.gameObject.SetActive(true);
            }
            else if (starLevel == 2)
            {
                mStarOneAdd.gameObject.SetActive(true);
                mStarTwoAdd.gameObject.SetActive(true);
                mStarThirdAdd.gameObject.SetActive(false);
            }
            else if (starLevel == 1)
            {
                mStarOneAdd.gameObject.SetActive(true);
                mStarTwoAdd.gameObject.SetActive(false);
                mStarThirdAdd.gameObject.SetActive(false);
            }
        }

        if (len == 3 && mSOne != null && mSTwo != null && mSThird!= null)
        {
            if (starLevel == 3)
            {
                mSOne.gameObject.SetActive(true);
                mSTwo.gameObject.SetActive(true);
                mSThird.gameObject.SetActive(true);
            }
            else if (starLevel == 2)
            {
                mSOne.gameObject.SetActive(true);
                mSTwo.gameObject.SetActive(true);
                mSThird.gameObject.SetActive(false);
            }
            else if (starLevel == 1)
            {
                mSOne.gameObject.SetActive(true);
                mSTwo.gameObject.SetActive(false);
                mSThird.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Called before the item is discarded so that ClientEventManager stops calling OnNotOpenServer
    /// on it; the panel does this in OnClose.
    /// </summary>
    public  void OnRemove()
    { 
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GESERVICENOTOPEN, OnNotOpenServer);
    }
}

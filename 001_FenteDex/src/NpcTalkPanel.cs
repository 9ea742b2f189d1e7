/*
 * Runs an NPC conversation as a click-driven state machine over quest dialog data held by
 * QuestManager. Awake wires the full-screen backdrop and the next button to the same advance
 * logic. OnShow slides the two windows in and loads the first NPC line. Each click then alternates
 * between the NPC line of the current dialog step and the first answer of that step, and that
 * answer's next index picks the following step. A zero answer or NPC text ends the talk through
 * ShowQuestDetail, which opens the quest window, hides the talk window, raises a quest-update
 * event and may report the talk to the server. OnClose saves and clears QuestManager's talk index
 * and rewinds the slide tweens.
 */
using UnityEngine;
using Common;
using T3MsgHandle;
using ZenraLix;
using FenteDex;

public class NpcTalkPanel : GameUIPanelBase
{    
    ExUIRichLabel npcTalkLbl;        //对话标题
    ExUIButton nextPageBtn;     //下一页
    /// <summary>
    /// Index into mDialogs of the current branch talk; 255 is a sentinel meaning the talk is over
    /// and the next step opens the quest detail.
    /// </summary>
    int mTalkStepIndex;         //对话步骤

    GameObject mFullBack;       //全屏按钮

    /// <summary>
    /// Quest list searched first; when the quest found there has a state other than 0, the lookups
    /// fall back to list 0.
    /// </summary>
    int mQuestListType = 1;
    /// <summary>
    /// True while the label shows an NPC line, so the next click shows that step's answer; false
    /// while it shows an answer, so the next click shows the next NPC line.
    /// </summary>
    bool mIsNpcTalk = true;
    /// <summary>
    /// CurrentTalkIndex as it was when the panel last closed; ShowQuestDetail reports the talk to
    /// the server only when this is 3 or more.
    /// </summary>
    int mLastTalkIndex = -1;

    GameObject mUpWindow;
    GameObject mDownWindow;

    UIAtlas Avatar1;
    UISlicedSprite mAvatarSprite1;          //角色头像1

    UIAtlas Avatar2;
    UISlicedSprite mAvatarSprite2;          //角色头像2

    ~NpcTalkPanel()
    {
    }

    void Awake()
    {
        Avatar1 = new GameObject().AddComponent<UIAtlas>();
        Avatar2 = new GameObject().AddComponent<UIAtlas>();

        GameObject child = ObjectCommon.GetChild(this.gameObject, "rl3");
        if (child != null)
        {
            npcTalkLbl = child.GetComponent<ExUIRichLabel>();
        }
        if (null == npcTalkLbl)
        {
            DebugLog.Log("richlabel named Rich rl3 no exist");
        }
        else
        {
            npcTalkLbl.text = string.Empty;
        }

        child = ObjectCommon.GetChild(this.gameObject, "l2");
        if (child != null)
        {
        }
        

        mFullBack = ObjectCommon.GetChild(this.gameObject, "ss4");
        if (mFullBack != null)
        {
            // Clicking anywhere on the full-screen backdrop advances the talk exactly like the
            // next button.
            UIEventListener lst = mFullBack.AddComponent<UIEventListener>();
            lst.onClick = OnClick;
        }

        child = ObjectCommon.GetChild(this.gameObject, "b1");
        if (child != null)
        {
            nextPageBtn = child.GetComponent<ExUIButton>();
        }
        if (null == nextPageBtn)
        {
            DebugLog.Log("btn named b1 no exist");
        }
        else
        {
            nextPageBtn.OnButtonClick = OnClickNext;
        }

        child = ObjectCommon.GetChild(this.gameObject, "ss1");
        if (child != null)
        {
            mAvatarSprite1 = child.GetComponent<UISlicedSprite>();
        }

        child = ObjectCommon.GetChild(this.gameObject, "ss3");
        if (child != null)
        {
            mAvatarSprite2 = child.GetComponent<UISlicedSprite>();
        }


        //初始化图片
        UIAtlas.Sprite sp = new UIAtlas.Sprite();
        // Each avatar atlas gets one sprite whose inner and outer rectangles both span the avatar
        // widget's local scale from the origin with no padding, so a scale of 128 by 128 gives a
        // 128 by 128 sprite; mAvatarSprite1 and mAvatarSprite2 must exist, since their transforms
        // are read here without a check.
        sp.name = "Avatar1";
        Vector3 scale = mAvatarSprite1.transform.localScale;
        sp.inner.x = 0;
        sp.inner.y = 0;
        sp.inner.width = scale.x;
        sp.inner.height = scale.y;

        sp.outer.x = 0;
        sp.outer.y = 0;
        sp.outer.width = scale.x;
        sp.outer.height = scale.y;

        sp.paddingLeft = 0;
        sp.paddingRight = 0;
        sp.paddingBottom = 0;
        sp.paddingTop = 0;

        Avatar1.spriteList.Add(sp);

        UIAtlas.Sprite sp2 = new UIAtlas.Sprite();
        sp2.name = "Avatar2";
        Vector3 scale2 = mAvatarSprite2.transform.localScale;
        sp2.inner.x = 0;
        sp2.inner.y = 0;
        sp2.inner.width = scale2.x;
        sp2.inner.height = scale2.y;

        sp2.outer.x = 0;
        sp2.outer.y = 0;
        sp2.outer.width = scale2.x;
        sp2.outer.height = scale2.y;

        sp2.paddingLeft = 0;
        sp2.paddingRight = 0;
        sp2.paddingBottom = 0;
        sp2.paddingTop = 0;

        Avatar2.spriteList.Add(sp2);

        GameObject AnchorDown = ObjectCommon.GetChild(this.gameObject, "Anchor_Down");
        if (AnchorDown != null)
        {
            mDownWindow = ObjectCommon.GetChild(AnchorDown, "Window");
        }

        GameObject AnchorUp = ObjectCommon.GetChild(this.gameObject, "Anchor_Up");
        if (AnchorUp != null)
        {
            mUpWindow = ObjectCommon.GetChild(AnchorUp, "Window");
        }
    }

    public override void OnRemove()
    {
    }

    void OnDestroy()
    {
        if (Avatar1 != null)
        {
            Destroy(Avatar1.gameObject);
        }
        if (Avatar2 != null)
        {
            Destroy(Avatar2.gameObject);
        }
    }

    public override void OnShow()
    {
        // Both windows play their position tweens forward on every show, and OnClose rewinds them
        // so each show slides in from the start.
        if (mUpWindow != null)
        {
            TweenPosition tweenPlay = mUpWindow.GetComponent<TweenPosition>();
            if (tweenPlay != null)
            {
                tweenPlay.enabled = true;
                tweenPlay.Play(true);
            }
        }

        if (mDownWindow != null)
        {
            TweenPosition tweenPlay = mDownWindow.GetComponent<TweenPosition>();
            if (tweenPlay != null)
            {
                tweenPlay.enabled = true;
                tweenPlay.Play(true);
            }
        }


        // -1 means no talk is pending, so the windows still slide in but the label keeps whatever
        // text it already had.
        if (QuestManager.Instance().CurrentTalkIndex == -1)
        {
            return;
        }

        DebugLog.Log("OnShowid:" + QuestManager.Instance().QuestId + "index:" + QuestManager.Instance().CurrentTalkIndex);
        FillTalk(QuestManager.Instance().QuestId, QuestManager.Instance().CurrentTalkIndex);
    }

    void Close()
    {
        GameUIManager.instance.ShowWindow("PQu7_Quest07",false);
    }


    public override void OnClose()
    {
        // The index is saved before clearing so ShowQuestDetail can still tell which talk
        // finished; clearing it to -1 makes the next OnShow skip loading a talk unless a new index
        // is set.
        mLastTalkIndex = QuestManager.Instance().CurrentTalkIndex;
        QuestManager.Instance().CurrentTalkIndex = -1;
        GameUIManager.instance.ShowMainWindow(true);

        if (mUpWindow != null)
        {
            TweenPosition tweenPlay = mUpWindow.GetComponent<TweenPosition>();
            if (tweenPlay != null)
            {
                tweenPlay.enabled = false;
                // Disabling the tween, snapping to its from position, then calling Reset leaves
                // the window where the next forward Play starts.
                mUpWindow.transform.localPosition = tweenPlay.from;
                tweenPlay.Reset();
            }
        }

        if (mDownWindow != null)
        {
            TweenPosition tweenPlay = mDownWindow.GetComponent<TweenPosition>();
            if (tweenPlay != null)
            {
                tweenPlay.enabled = false;
                mDownWindow.transform.localPosition = tweenPlay.from;
                tweenPlay.Reset();
            }
        }
    }

    void OnNpcTalkOpen(ClientEvent eve)
    {
        // The quest id is read from event parameter 1 and the talk index from parameter 2.
        int id = -1;
        int index = -1;
        eve.GetParameter<int>(ref id, 1);
        eve.GetParameter<int>(ref index, 2);
        FillTalk(id, index);
    }

    void OnClickNext(ClientEvent eve)
    {
        OnClickNext();
    }

    //填充对话内容
    void FillTalk(int id, int index)
    {
        // Looks the quest up in mQuestListType first and, if its state is not 0, again by the same
        // id in list 0. It then shows the NPC line of dialog 0 of the given branch talk and resets
        // the step state, so the next click shows that dialog's answer.
        FenteDex.QuestInfo q = QuestManager.Instance().GetQuestInfoById(mQuestListType, id);
        if (null == q)
        {
            DebugLog.Log("quest not exist!");
            return;
        }

        if (q.GetStateValue32() != 0)
        {
            q = QuestManager.Instance().GetQuestInfoById(0, id);
            if (null == q)
            {
                DebugLog.Log("quest not exist!");
                return;
            }
        }

        uint talkDesID = (uint)q.mBranchTalks[index].mDialogs[0].GetLeafNpcTalkTextValue32();
        npcTalkLbl.SetText(talkDesID );
        mTalkStepIndex = 0;
        mIsNpcTalk = true;
    }


    //打开详细任务
    void ShowQuestDetail(FenteDex.QuestInfo q)
    {
        // The quest is always re-read from list 1 by id, so a quest passed in from list 0 only
        // goes on if list 1 also holds it.
        QuestInfo qa = QuestManager.Instance().GetQuestInfoById(1, q.GetIDValue32() );
        if(null == qa)
            return;

        // The quest window opens for every state except 3; the talk window is hidden and the main
        // window shown either way.
        if(qa.GetStateValue32() != 3)
        {
            GameUIManager.instance.ShowWindow("PQu2_Quest02",true);
        }

        GameUIManager.instance.ShowWindow("PQu7_Quest07",false);
        GameUIManager.instance.ShowMainWindow(true);

        // The update event carries the list type first and the slot second.
        ClientEvent evt = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (evt != null)
        {
            evt.SetID(GameEventID.GEUpdateQuestInfo);
            evt.AddParameter(mQuestListType);           //类型
            evt.AddParameter(QuestManager.Instance().TempSlot);     //slot
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(evt);
        }

        if (mLastTalkIndex >= 3)
        {
            MsgMission.SendTalkTo((byte)QuestManager.Instance().TempSlot);
        }
    }

    void SetNpcTalk(FenteDex.QuestInfo quest)
    {
        // The 255 sentinel is checked before the dialog bound, so it reaches the quest detail even
        // if the dialog count is not above 255.
        if (mTalkStepIndex == 255)
        {
            ShowQuestDetail(quest);
            return;
        }

        // A step at or past the dialog count leaves the panel unchanged, so further clicks do
        // nothing.
        if (mTalkStepIndex >= DBNodeCount.MISSIONS__TALK_DIALOG_COUNT)
        {
            return;
        }

        uint talkDesID = (uint)quest.mBranchTalks[QuestManager.Instance().CurrentTalkIndex].mDialogs[mTalkStepIndex].GetLeafNpcTalkTextValue32();
        // A zero NPC text marks the end of the talk.
        if (talkDesID != 0)
        {
            npcTalkLbl.SetText(talkDesID );                     //对话表
            mIsNpcTalk = true;
        }
        else
        {
            ShowQuestDetail(quest);
        }
    }

    void OnClick(GameObject go)
    {
        OnClickNext();
    }

    void OnClickNext()
    {
        // The quest is found by TempSlot in mQuestListType, but the list 0 fallback looks it up by
        // QuestId, so both must refer to the same quest.
        FenteDex.QuestInfo quest = QuestManager.Instance().GetQuest(mQuestListType, QuestManager.Instance().TempSlot);
        if (null == quest)
        {
            DebugLog.Log("quest not exist!");
            return;
        }

        if (quest.GetStateValue32() != 0)
        {
            quest = QuestManager.Instance().GetQuestInfoById(0, QuestManager.Instance().QuestId);
            if (null == quest)
            {
                DebugLog.Log("quest not exist!");
                return;
            }
        }

        if (mIsNpcTalk)
        {
            int index = QuestManager.Instance().CurrentTalkIndex;
            if (index < 0 || index >= DBNodeCount.MISSIONS__TALK_COUNT)
            {
                return;
            }

            // Only the first answer of the step is used, and its next index becomes the step for
            // the following NPC line. For example, at step 0 with an answer whose next index is 2,
            // this click shows that answer and the next click shows the NPC line of dialog 2.
            uint anwserID = (uint)quest.mBranchTalks[index].mDialogs[mTalkStepIndex].mBranchAnswer[0].GetLeafAnswerTextValue32();
            if (anwserID != 0)
            {
                npcTalkLbl.SetText(anwserID );                                              //回答表id
                mIsNpcTalk = false;
                mTalkStepIndex = quest.mBranchTalks[index].mDialogs[mTalkStepIndex].mBranchAnswer[0].GetLeafNextIndexValue32();
            }
            else
            {
                // No answer text ends the talk, and the 255 sentinel sends SetNpcTalk straight to
                // the quest detail.
                mTalkStepIndex = 255;
                SetNpcTalk(quest);
            }
        }
        else
        {
            SetNpcTalk(quest);
        }
    }

    string GetNpcName()
    {
        // Entity 0 is taken as the player, and its Selection is the id of the NPC whose short name
        // is returned. The result is null if there is no player, the selection is not an NPC, or
        // the NPC has no bars.
        UserEntity userEntity = EntityManager.GetInstance().GetEntity( 0 ) as UserEntity;
        if (userEntity == null)
        {
            return null;
        }
        NPCEntity npc = EntityManager.GetInstance().GetEntity(userEntity.Selection) as NPCEntity;
        if (null != npc)
        {
            if (null == npc.GetBars())
            {
                return null;
            }
            return npc.GetShortName();
        }
        return null;
    }

    string GetPlayerName()
    {
        // Returns null when entity 0 is not a UserEntity or has no bars; otherwise returns its
        // short name.
        FenteDex.UserEntity userEntity = EntityManager.GetInstance().GetEntity( 0 ) as UserEntity;
        if (userEntity == null)
        {
            return null;
        }

        if (null == userEntity.GetBars())
        {
            return null;
        }
        return userEntity.GetShortName();
    }
}

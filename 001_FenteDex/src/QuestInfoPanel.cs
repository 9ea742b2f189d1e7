/*
 * Quest window of the NPC quest talk (PQu2_Quest02, Platform 0): NpcTalkPanel.ShowQuestDetail opens it at the end of a
 * quest talk and names the quest with GEUpdateQuestInfo (parameter 0 the list type, 1 the slot); it shows that quest's
 * title l1 and details l3 as UIQuestInfoPanel does; b_accept accepts the quest when it is available, else hands it in, as
 * UINPCPanel.OnButtonOkClicked does. Close b1.
 */
using UnityEngine;
using FenteDex;
using Common;
using GalsaTix;

public class QuestInfoPanel : GameUIPanelBase
{
    private ExUIRichLabel mTitleLabel;
    private ExUIRichLabel mDetailLabel;
    private ExUIButton mButtonOk;
    private QuestInfo mQuest;

    void Awake()
    {
        InitGameUIPanelBase();
        GameObject window = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);
        mTitleLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(window, "l1");
        mDetailLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(window, "l3");
        ExUIButton close = ObjectCommon.GetChildComponent<ExUIButton>(window, "b1");
        if (close != null)
        {
            close.OnButtonClick = Close;
        }
        mButtonOk = ObjectCommon.GetChildComponent<ExUIButton>(window, "b_accept");
        if (mButtonOk != null)
        {
            mButtonOk.OnButtonClick = OnButtonOkClicked;
        }
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUpdateQuestInfo, OnUpdateQuestInfo);
    }

    /// <summary>The first show comes after the window's load, when GEUpdateQuestInfo has already gone by: the quest that
    /// QuestManager recorded from it.</summary>
    public override void OnShow()
    {
        Show(QuestManager.Instance().CurrentQuestListState, QuestManager.Instance().TempSlot);
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUpdateQuestInfo, OnUpdateQuestInfo);
    }

    void Close()
    {
        GameUIManager.instance.ShowWindow("PQu2_Quest02", false);
    }

    void OnButtonOkClicked()
    {
        if (mQuest == null)
        {
            return;
        }
        if (mQuest.GetStateValue32() == (byte)QuestState.QuestStatus_Available)
        {
            T3MsgHandle.MsgMission.SendAcceptMission((uint)mQuest.GetIDValue32());
        }
        else
        {
            T3MsgHandle.MsgMission.SendCommitMission((uint)mQuest.GetIDValue32());
        }
        Close();
    }

    /// <summary>GEUpdateQuestInfo: the quest in that list's slot.</summary>
    void OnUpdateQuestInfo(ClientEvent eve)
    {
        int list = -1;
        int slot = -1;
        eve.GetParameter<int>(ref list, 0);
        eve.GetParameter<int>(ref slot, 1);
        Show(list, slot);
    }

    void Show(int list, int slot)
    {
        QuestInfo quest = QuestManager.Instance().GetQuest(list, slot);
        if (quest == null)
        {
            return;
        }
        mQuest = quest;
        if (mButtonOk != null)
        {
            bool accept = quest.GetStateValue32() == (byte)QuestState.QuestStatus_Available;
            mButtonOk.text = StringManagerParser.instance().GetStaticStringVal(accept ? "quest_accept" : "quest_commit");
        }
        if (mTitleLabel != null)
        {
            mTitleLabel.SetText((uint)quest.GetTitleValue32());
        }
        if (mDetailLabel != null)
        {
            mDetailLabel.SetText((uint)quest.GetDetailValue32());
        }
    }
}

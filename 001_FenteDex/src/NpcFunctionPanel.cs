/*
 * NPC function choice window (PQu3_Quest05, Platform 0): QuestManager.OnShowTalk opens it when no quest talk fits the
 * NPC and asks for its menu (GEUINpcFillMenu). The menu comes from the server's TARGET:CONTEXT_MENU: the NPC's name l1,
 * its welcome rl1, a row per programme (shop, travel and its destinations, the other NpcFuncManager functions) and
 * "goodbye"; a row fires its function as UINPCPanel's menu does. Close b1.
 */
using UnityEngine;
using FenteDex;
using ZenraLix;
using T3Sheets;
using Common;
using GalsaTix;

/// <summary>
/// Row keys encode the action: 0 is goodbye, a positive key is a destination index + 1, and a
/// negative key is minus a TBotChatFlags value; OnRowClicked decodes them in that order.
/// </summary>
public class NpcFunctionPanel : GameUIPanelBase
{
    private ExUIRichLabel mNameLabel;
    private ExUIRichLabel mWelcomeLabel;
    private ExUIListViewTest mList;
    /// <summary>
    /// Server branch TARGET:CONTEXT_MENU, looked up once here and read again at each fill.
    /// </summary>
    private int mMenuBranch;
    /// <summary>
    /// Whether the last menu had the teleport programme; it decides what a click on the travel row
    /// does.
    /// </summary>
    private bool mIsTp;

    void Awake()
    {
        InitGameUIPanelBase();
        // Searched recursively, so the window is also found by name when it is not at that exact
        // path.
        GameObject window = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);
        mNameLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(window, "l1");
        mWelcomeLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(window, "rl1");
        mList = ObjectCommon.GetChildComponent<ExUIListViewTest>(window, "sv1/ExUIGrid/ExUIDragPanelContents/list_func");
        ExUIButton close = ObjectCommon.GetChildComponent<ExUIButton>(window, "b1");
        if (close != null)
        {
            close.OnButtonClick = Close;
        }
        mMenuBranch = RSingleton<DBRoot>.GetInstance().GetServerDBBranch("TARGET:CONTEXT_MENU");
        // Removed again in OnRemove.
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUINpcFillMenu, OnFillMenu);
    }

    public override void OnShow()
    {
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUINpcFillMenu, OnFillMenu);
    }

    /// <summary>Closes by removing the window: QuestManager.OnShowTalk opens it again only when it does not exist.</summary>
    void Close()
    {
        GameUIManager.instance.RemoveWindow("PQu3_Quest05");
    }

    /// <summary>GEUINpcFillMenu: the selected NPC's name, welcome and menu; no NPC selected closes the window.</summary>
    void OnFillMenu(ClientEvent eve)
    {
        UserEntity user = Singleton<EntityManager>.GetInstance().GetUserEntity();
        NPCEntity npc = user == null ? null : Singleton<EntityManager>.GetInstance().GetEntity(user.Selection) as NPCEntity;
        // A missing list or an invalid menu branch also closes the window rather than drawing an
        // empty menu.
        if (npc == null || mList == null || !DBRoot.CheckBranchNode(mMenuBranch))
        {
            Close();
            return;
        }
        if (mNameLabel != null)
        {
            mNameLabel.text = npc.GetShortName();
        }
        if (mWelcomeLabel != null)
        {
            mWelcomeLabel.SetText((uint)RSingleton<DBRoot>.GetInstance().GetValue64ByName(mMenuBranch, ":WELCOME_PHRASE"));
        }
        // Old rows are cleared, so a repeated fill event does not stack menus.
        mList.Clear();
        uint programmes = (uint)RSingleton<DBRoot>.GetInstance().GetValue64ByName(mMenuBranch, ":PROGRAMMES");
        // The programmes value is a bit mask: the shop and teleport bits come from TStorePrograms,
        // and the rest are bits 1 << flag of TBotChatFlags.
        mIsTp = (programmes & (uint)TStorePrograms.MENU_TELEPORT) != 0;
        if ((programmes & (uint)TStorePrograms.MENU_SHOP) != 0)
        {
            // The shop and travel rows use the keys of the TeleShop and Tutorial2 flags.
            AddRow(-(int)TBotChatFlags.TeleShop, StringManagerParser.instance().GetStaticStringVal("MenuShop"));
        }
        if (mIsTp)
        {
            AddRow(-(int)TBotChatFlags.Tutorial2, StringManagerParser.instance().GetStaticStringVal("MenuTeleport"));
        }
        for (int i = (int)TBotChatFlags.TeleShop; i < (int)TBotChatFlags.FlagCount; ++i)
        {
            // These flags either have their own rows above or get none. For every other flag i
            // with its bit set, the loop adds a row with key -i and the text npc_func_ plus the
            // flag name.
            if (i == (int)TBotChatFlags.TeleShop || i == (int)TBotChatFlags.BotChat || i == (int)TBotChatFlags.Tutorial2)
                continue;
            if ((programmes & (1 << i)) != 0)
            {
                AddRow(-i, StringManagerParser.instance().GetStaticStringVal("npc_func_" + ((TBotChatFlags)i).ToString()));
            }
        }
        // Goodbye is always the last row, with key 0.
        AddRow(0, StringManagerParser.instance().GetStaticStringVal("MenuAbandon"));
    }

    void AddRow(int key, string text)
    {
        // Each row keeps its key and hands it to OnRowClicked when clicked.
        UINPCFuncItem item = mList.AddElmToList<UINPCFuncItem>();
        item.Key = key;
        item.SetData(text);
        item.OnClickItemHandler = OnRowClicked;
    }

    /// <summary>The travel menu's destinations: TELEPORT_TEXT{i}:GOAL_TEXT names an item sheet whose description is the
    /// place; key i + 1.</summary>
    void FillDestinations()
    {
        // The destinations replace the menu rows in the same list.
        mList.Clear();
        for (int i = 0; i < DBNodeCount.TARGET_CONTEXT_MENU_TELEPORT_TEXT_COUNT; ++i)
        {
            int branch = RSingleton<DBRoot>.GetInstance().GetBranch(mMenuBranch, string.Format("TELEPORT_TEXT{0}", i));
            // Missing entries and texts without an item sheet are skipped, so keys can have gaps;
            // e.g. with only TELEPORT_TEXT2 present, the list has one row, with key 3.
            if (!DBRoot.CheckBranchNode(branch))
                continue;
            uint textId = (uint)RSingleton<DBRoot>.GetInstance().GetValue64ByName(branch, ":GOAL_TEXT");
            ItemSheet sheet = SheetManager.GetInstance().GetItemSheet(textId);
            if (sheet != null)
            {
                AddRow(i + 1, sheet.itemDescription);
            }
        }
        AddRow(0, StringManagerParser.instance().GetStaticStringVal("MenuAbandon"));
    }

    void OnRowClicked(int key)
    {
        if (key == 0)
        {
            Close();
        }
        else if (key > 0)
        {
            Close();
            // Key k sends destination index k - 1 with the Tutorial2 service, so key 3 sends 2.
            T3MsgHandle.MsgBotChat.SendBotChatService((byte)TBotChatFlags.Tutorial2, (byte)(key - 1));
        }
        else if (-key == (int)TBotChatFlags.TeleShop)
        {
            // The shop window is requested through a GEShowWindow event with a 0.5 s time lapse;
            // then this window closes and the trade start is sent.
            UINPCShop.mWantShopType = ShopType.ShopBegin;
            ClientEvent show = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (show != null)
            {
                show.SetID(GameEventID.GEShowWindow);
                show.AddParameter("PNS_NPCShop");
                show.SetTimeLapse(0.5f);
                RealSingleton<ClientEventManager>.Instance.PushEvent(show);
            }
            Close();
            T3MsgHandle.MsgTrade.SendStartBotTrade();
        }
        else if (-key == (int)TBotChatFlags.Tutorial2)
        {
            // With the teleport programme, the travel row opens the destination list in place;
            // without it, the service is sent with index 0 and the window closes.
            if (mIsTp)
            {
                FillDestinations();
            }
            else
            {
                Close();
                T3MsgHandle.MsgBotChat.SendBotChatService((byte)TBotChatFlags.Tutorial2, 0);
            }
        }
        else
        {
            Close();
            // Any other key fires the NpcFuncManager function named after its flag, e.g. key -i
            // fires ((TBotChatFlags)i).ToString().
            Singleton<NpcFuncManager>.GetInstance().NpcFunctionFire(((TBotChatFlags)(-key)).ToString());
        }
    }
}

//----------------------------------------------
// 功能：NPC面板
//----------------------------------------------
using UnityEngine;
using System.Text;
using FenteDex;
using Common;
using ZenraLix;
using T3Sheets;
using GalsaTix;
/// <summary>
/// Shows the dialog of the NPC the user has selected. It shows one of two views: a quest
/// conversation with reward slots and a single accept/continue/commit button, or a function list of
/// shop, teleport and other services plus a goodbye entry. Each list entry carries an integer key
/// that OnFuncListClicked decodes: 0 closes, negated TBotChatFlags values pick a service, and keys
/// from 1 up to MAX_MENU_NUM pick a teleport destination index plus one.
/// </summary>
class UINPCPanel : GameUIPanelBase
{
	#region 声明
	/// <summary>
	/// Keys at or below this value go to OnClickMenu, including the negative service keys. Larger
	/// keys are treated as quest ids.
	/// </summary>
	private const int MAX_MENU_NUM = 8;
	/// <summary>
	/// Number of reward slots, matching the children it1 to it6 that Awake looks up under qi/item.
	/// </summary>
	private const byte MAX_AWARDS = 6;

	/// <summary>
	/// Reused for building child paths, so no new builder is created per call.
	/// </summary>
	private StringBuilder mStrBuilder = new StringBuilder(32);
	private GameObject mChatObj;
	private GameObject mFuncObj;
	private ExUIRichLabel mNPCNameLabel;
	private ExUIRichLabel mWelcomWordsLabel;
	private ExUIRichLabel mQuestTalkLabel;

	private NPCEntity mNPCEntity;
    private QuestInfo mQuestInfo;

	private UIMissionItem[] mQuestItems = new UIMissionItem[MAX_AWARDS];
	private ExUIButton mButtonOk;
	/// <summary>
	/// Database branch of the server's context menu config. FillWelcome, FillMenu and FillOneTp
	/// read their values under it.
	/// </summary>
	private int mMenuBranch;

	private ExUIListViewTest mFunListViewTest;
	/// <summary>
	/// Set by FillMenu from the teleport programme bit. OnClickMenu uses it to decide whether the
	/// teleport entry opens a destination list or sends the request at once.
	/// </summary>
	private bool mIsTp;
	#endregion

	#region
	// 界面释放
	public override void OnRemove()
	{
		// After this, mStrBuilder and mQuestItems are null, so the lookups in Awake must run again
		// before the panel can be filled.
		mChatObj = null;
		mFuncObj = null;
		mNPCNameLabel = null;
		mWelcomWordsLabel = null;
		mQuestTalkLabel = null;
		mNPCEntity = null;
		mQuestInfo = null;
		mButtonOk = null;
		mStrBuilder.Length = 0;
		mStrBuilder = null;
		mQuestItems = null;
		mFunListViewTest = null;
		mMenuBranch = 0;
	}

	void Awake()
	{
		GameUIManager.SetUILayer(gameObject, Common.UILayerLevel.Level_1);
		GameObject mWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);
		ExUIButton tButtonClose = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "b1");
		if (null != tButtonClose)
		{
			tButtonClose.OnButtonClick += OnCloseClicked;
		}
		mButtonOk = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "qi/b_accept");
		if (null != mButtonOk)
		{
			mButtonOk.OnButtonClick += OnButtonOkClicked;
		}

		mNPCNameLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "l1");
		mChatObj = ObjectCommon.GetChild(mWindow, "qi", true);
		mFuncObj = ObjectCommon.GetChild(mWindow, "ql", true);
		mWelcomWordsLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "ql/rl1");
		mQuestTalkLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "qi/rl1");

		mFunListViewTest = ObjectCommon.GetChildComponent<ExUIListViewTest>(mWindow, "ql/sv1/ExUIGrid/ExUIDragPanelContents/list_quest");

		// Builds the paths qi/item/it1 to qi/item/it6 for indices 0 to 5 and attaches a
		// UIMissionItem to each slot.
		for (byte i = 0; i < MAX_AWARDS; ++i)
		{
			mStrBuilder.Length = 0;
			mStrBuilder.AppendFormat("qi/item/it{0}", i + 1);
			mQuestItems[i] = ObjectCommon.AddChildComponent<UIMissionItem>(mWindow, mStrBuilder.ToString());
		}

		// Read once here. Every later menu lookup in this panel goes through this branch.
		mMenuBranch = RSingleton<DBRoot>.GetInstance().GetServerDBBranch("TARGET:CONTEXT_MENU");
	}

	// 关闭时
    public override void OnClose()
    {
    }


	// 显示时
    public override void OnShow()
    {
		// The NPC comes from the user's current selection, not from a parameter. A selection that
		// is not an NPCEntity closes the panel.
		UserEntity _User = Singleton<EntityManager>.GetInstance().GetUserEntity();
		if (null != _User)
		{
			mNPCEntity = Singleton<EntityManager>.GetInstance().GetEntity(_User.Selection) as NPCEntity;
		}
		if (null == mNPCEntity)
		{
			OnCloseClicked();
			return;
		}

		if (null != mNPCNameLabel)
		{
			mNPCNameLabel.text = mNPCEntity.GetShortName();
		}

		// If there is a quest to show, the panel switches to the chat view. Otherwise the function
		// list is rebuilt in the order welcome, services, goodbye.
		mQuestInfo = QuestManager.Instance().GetShowQuest();
		if (null == mQuestInfo)
		{
			if(null != mChatObj)
			{
				mChatObj.SetActive(false);
			}
			if(null != mFuncObj)
			{
				mFuncObj.SetActive(true);
			}
			// List items are added on every fill, so the list is emptied first or entries from
			// earlier shows would repeat.
			Clear();
            FillWelcome();
			FillMenu();
			FillBye();
		}
		else
		{
			mChatObj.SetActive(true);
			mFuncObj.SetActive(false);
			FillPanelWithQuest();
		}
	}

	// 点击关闭按钮
	void OnCloseClicked()
	{
		GameUIManager.instance.ShowWindow("PNP_NPC", false);
	}

	// 点击确定按钮
	void OnButtonOkClicked()
	{
		if (null == mQuestInfo)
		{
			return;
		}
		// Only an available quest is accepted. Any other state, including incomplete, sends a
		// commit for the quest id.
		if (mQuestInfo.GetStateValue32() == (byte)Common.QuestState.QuestStatus_Available)
		{
			T3MsgHandle.MsgMission.SendAcceptMission((uint)mQuestInfo.GetIDValue32());
		}
		else
		{
			T3MsgHandle.MsgMission.SendCommitMission((uint)mQuestInfo.GetIDValue32());
		}
		// The panel closes right after sending, without waiting for a server reply.
		OnCloseClicked();
	}

	/// <summary>
	/// Examples: key 0 closes the panel; a negated flag such as -k and teleport keys 1 to
	/// MAX_MENU_NUM go to OnClickMenu; anything above MAX_MENU_NUM goes to OnClickQuest.
	/// </summary>
	void OnFuncListClicked(int key)
	{
		if (key == 0) // goobye
		{
			Close();
		}
		else if (key <= UINPCPanel.MAX_MENU_NUM)
		{
			OnClickMenu(key);
		}
		else
		{
			OnClickQuest(key);//key is quest id
		}
	}
	#endregion

	#region
	private void Clear()
	{
		RemoveAllFuncItem();
	}


	//NPC问候语(可选)
	private void FillWelcome()
	{
		if (null == mWelcomWordsLabel)
		{
			return;
		}
		// The stored value is a string id, which the rich label resolves itself.
		uint tWelcome = (uint)RSingleton<DBRoot>.GetInstance().GetValue64ByName(mMenuBranch, ":WELCOME_PHRASE");
		mWelcomWordsLabel.SetText(tWelcome);
	}

	private void FillMenu()
	{
		if (null == mFuncObj)
		{
			return ;
		}
		// An invalid branch adds no services, so only the welcome text and goodbye entry remain.
		if (!DBRoot.CheckBranchNode(mMenuBranch))
		{
			return ;
		}

		// PROGRAMMES is a bit mask of offered services. Shop and teleport are tested with their
		// own masks; the other flags are tested by index below.
		uint tProgrammes = (uint)RSingleton<DBRoot>.GetInstance().GetValue64ByName(mMenuBranch, ":PROGRAMMES");
		bool tIsShop = ((tProgrammes & (uint)Common.TStorePrograms.MENU_SHOP) != 0);
		mIsTp = ((tProgrammes & (uint)Common.TStorePrograms.MENU_TELEPORT) != 0);

		if(tIsShop)
		{
			UINPCFuncItem _Item = mFunListViewTest.AddElmToList<UINPCFuncItem>();
			// Service keys are the negated flag value, so they never collide with 0 or with the
			// positive teleport keys.
			_Item.Key = (int)TBotChatFlags.TeleShop * -1;
			string str1 = StringManagerParser.instance().GetStaticStringVal("MenuShop");
			_Item.SetData(str1);
			_Item.OnClickItemHandler = OnFuncListClicked;
		}
		if (mIsTp)
		{
			UINPCFuncItem _Item = mFunListViewTest.AddElmToList<UINPCFuncItem>();
			_Item.Key = (int)TBotChatFlags.Tutorial2 * -1;
			string str1 = StringManagerParser.instance().GetStaticStringVal("MenuTeleport");
			_Item.SetData(str1);
			_Item.OnClickItemHandler = OnFuncListClicked;
		}
		else//no chain menu when have menus
		{
			// Without the teleport programme, destination 0 is listed directly as key 1, if its
			// branch and item sheet exist.
			FillOneTp(0);
		}

		// Each remaining flag index i is tested as bit i of the mask, skipping the three flags
		// handled above. The label is the static string named npc_func_ plus the flag's enum name.
		for (int i = (int)TBotChatFlags.TeleShop; i < (int)TBotChatFlags.FlagCount; ++i)
		{
			// 这三个在前面单独处理
			if (i == (int)TBotChatFlags.TeleShop
				|| i == (int)TBotChatFlags.BotChat
				|| i == (int)TBotChatFlags.Tutorial2)
				continue;

			if ((tProgrammes & (1 << i)) != 0)
			{
				UINPCFuncItem _Item = mFunListViewTest.AddElmToList<UINPCFuncItem>();
				_Item.Key = i * -1;
				string str1 = "npc_func_" + ((TBotChatFlags)i).ToString();
				_Item.SetData(StringManagerParser.instance().GetStaticStringVal(str1));
				_Item.OnClickItemHandler = OnFuncListClicked;
			}
		}
	}

	/// <summary>
	/// Lists each temporary quest slot that has a nonzero id and is not empty. The entry is keyed
	/// by the quest id and titled with the quest's title string id.
	/// </summary>
	private void FillQuest()
	{
		for (int i = 0; i < DBNodeCount.CHOOSE_MISSIONS__COUNT; i++)
		{
			QuestInfo _QuestInfo = QuestManager.Instance().TempQuests[i];
			if (0 == _QuestInfo.GetIDValue32())
			{
				continue;
			}
			if (_QuestInfo.Empty())
			{
				continue;
			}
			UINPCFuncItem _Item = mFunListViewTest.AddElmToList<UINPCFuncItem>();
			_Item.Key = _QuestInfo.GetIDValue32();
			_Item.SetData((uint)_QuestInfo.GetTitleValue32());
			_Item.OnClickItemHandler = OnFuncListClicked;
		}
	}

	private void FillBye()
	{
		if (null == mFunListViewTest)
		{
			return;
		}
		// In OnShow this runs last, so the goodbye entry with key 0 ends the list.
		UINPCFuncItem _Item = mFunListViewTest.AddElmToList<UINPCFuncItem>();
		_Item.Key = 0;
		string str1 = StringManagerParser.instance().GetStaticStringVal("MenuAbandon");
		_Item.SetData(str1);
		_Item.OnClickItemHandler = OnFuncListClicked;
	}
	//--------begin---------
	//-- 根据任务选择界面
	//-- 
    private void FillPanelWithQuest()
	{
		if ((null == mQuestInfo)
			|| (null == mNPCEntity))
		{
			return;
		}
		// Stays 0 when no talk matches, and the label is then set with string id 0.
		uint _TitleId = 0;
		
		if (mQuestInfo.GetStateValue32() == (byte)QuestState.QuestStatus_Complete) //---提交
		{
            // In the complete case, the offer talk is read from the quest looked up again by id,
            // with 0 as the first argument, not from mQuestInfo.
            QuestInfo tQuestInfo = QuestManager.Instance().GetQuestInfoById(0, mQuestInfo.GetIDValue32());
            if (null == tQuestInfo)
            {
                return;
            }
            Talks _OfferTalk = tQuestInfo.mBranchTalks[(int)Common.QuestTalkType.QuestTalk_Offer];
			if (null == _OfferTalk)
			{
				return;
			}
			FenteDex.Dialog _Dialog = _OfferTalk.mDialogs[0];
			if (null != _Dialog)
			{
				_TitleId = (uint)_Dialog.GetLeafNpcTalkTextValue32();
			}
			if (null != mButtonOk)
			{
				mButtonOk.text = StringManagerParser.instance().GetStaticStringVal("quest_commit");
			}
		}
		else if (mQuestInfo.GetStateValue32() == (byte)QuestState.QuestStatus_Incomplete)//---继续
		{
			// Scans the talk branches from QuestTalk_NPC upward and uses the first one whose NPC
			// alias matches this NPC. The button text changes only when that talk has a first
			// dialog.
			for (int i = (int)Common.QuestTalkType.QuestTalk_NPC; i < DBNodeCount.MISSIONS__TALK_COUNT; ++i)
			{
				Talks _NpcTalk = mQuestInfo.mBranchTalks[i];
				if (null == _NpcTalk)
				{
					continue;
				}
				if (_NpcTalk.GetLeafTalkNpcAliasValue32() == mNPCEntity.GetNpcAlias())
				{
					FenteDex.Dialog _Dialog = _NpcTalk.mDialogs[0];
					if (null != _Dialog)
					{
						_TitleId = (uint)_Dialog.GetLeafNpcTalkTextValue32();
						if (null != mButtonOk)
						{
							mButtonOk.text = StringManagerParser.instance().GetStaticStringVal("quest_continue");
						}
					}
					break;
				}

			}

		}
		else if (mQuestInfo.GetStateValue32() == (byte)Common.QuestState.QuestStatus_Available)//---接受
		{
            Talks _AvailableTalks = mQuestInfo.mBranchTalks[(int)Common.QuestTalkType.QuestTalk_Available];
			if (null == _AvailableTalks)
			{
				return;
			}
			FenteDex.Dialog _Dialog = _AvailableTalks.mDialogs[0];
			if (null == _Dialog)
			{
				return;
			}
			_TitleId = (uint)_Dialog.GetLeafNpcTalkTextValue32();
			if (null != mButtonOk)
			{
				mButtonOk.text = StringManagerParser.instance().GetStaticStringVal("quest_accept");
			}
		}
		if (null != mQuestTalkLabel)
		{
			mQuestTalkLabel.SetText(_TitleId);
		}

		// Rewards are packed into slots from 0, and rewards without an item sheet leave no gap.
		// For example, if rewards 0 and 2 have sheets and reward 1 does not, slots 0 and 1 are
		// filled and slots 2 to 5 are cleared by the next loop.
		int index = 0;
		for (int i = 0; i < DBNodeCount.MISSIONS__REWARDITEM_COUNT; i++)
		{
            QuestItem _QuestItem = mQuestInfo.GetQuestItem(i);
			if(_QuestItem == null)
			{
				continue;
			}
			ItemSheet tSheet = SheetManager.GetInstance().GetSheetByID(_QuestItem.getSheetId()) as ItemSheet;
			if (tSheet == null)
			{
				continue;
			}

			mQuestItems[index].FillData(_QuestItem.getQuantity(), tSheet);
			++index;

		}
		for (int i = index; i != MAX_AWARDS; i++)
		{
			if (null != mQuestItems[i])
			{
				mQuestItems[i].Clear();
			}
		}
	}
	//--------end---------


	void FillOneTp(int index)
	{
		if (null == mFunListViewTest)
		{
			return;
		}

		// Destination branches are named TELEPORT_TEXT0, TELEPORT_TEXT1 and so on under the menu
		// branch.
		int _Branch = RSingleton<DBRoot>.GetInstance().GetBranch(mMenuBranch, string.Format("TELEPORT_TEXT{0}", index.ToString()));
		if (!DBRoot.CheckBranchNode(_Branch))
		{
			return;
		}
		// GOAL_TEXT is used as an item sheet id, and that sheet's description becomes the entry
		// text. A missing branch or sheet adds nothing.
		uint _DestStringId = (uint)RSingleton<DBRoot>.GetInstance().GetValue64ByName(_Branch, ":GOAL_TEXT");
		ItemSheet _DestItemSheet = SheetManager.GetInstance().GetItemSheet(_DestStringId);
		if (null == _DestItemSheet)
		{
			return;
		}

		UINPCFuncItem _Item = mFunListViewTest.AddElmToList<UINPCFuncItem>();
		// The key is index plus one so that destination 0 does not collide with the goodbye key 0.
		// OnClickMenu subtracts the one again.
		_Item.Key = index + 1;
		_Item.SetData(_DestItemSheet.itemDescription);
		_Item.OnClickItemHandler = OnFuncListClicked;
	}

	void OnFillTpDest()
	{
		Clear();

		//fill all tp item, even some dest items were empty
		for (int i = 1; i <= (DBNodeCount.TARGET_CONTEXT_MENU_TELEPORT_TEXT_COUNT - 1) + 1; ++i)
		{
			// Calls FillOneTp with indices 0 to TELEPORT_TEXT_COUNT - 1, replacing the service
			// list with destinations.
			FillOneTp(i - 1);
		}
	}

	void Close()
	{
		GameUIManager.instance.ShowWindow("PNP_NPC", false);
	}

	//若为目标传送，当点击"目的地"，则列出i个目的地（
	//[1, DBNodeCount.TARGET_CONTEXT_MENU_TELEPORT_TEXT_COUNT] )
	void OnClickMenu(int id)
	{
		// For a destination key the panel closes and sends the teleport flag with index id - 1.
		// For example, key 1 sends destination 0.
		if (id >= 1 && id <= UINPCPanel.MAX_MENU_NUM)
		{
			Close();
			T3MsgHandle.MsgBotChat.SendBotChatService((byte)TBotChatFlags.Tutorial2, (byte)(id - 1));
			return;
		}

		// Service keys were negated when built, so negating again restores the TBotChatFlags
		// value.
		switch (-id)
		{
			case (int)TBotChatFlags.TeleShop:
				// The shop panel reads this static when it builds. The shop window is shown half a
				// second later through the event queue, and a trade start is sent to the server.
				UINPCShop.mWantShopType = ShopType.ShopBegin;
				var _Event = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
				if (null != _Event)
				{
					_Event.SetID(GameEventID.GEShowWindow);
					_Event.AddParameter("PNS_NPCShop");
					_Event.SetTimeLapse(0.5f);
					RealSingleton<ClientEventManager>.Instance.PushEvent(_Event);
				}
				Close();
				T3MsgHandle.MsgTrade.SendStartBotTrade();
				break;
			case (int)TBotChatFlags.Tutorial2: //目标传送
				// With the teleport programme, the list is replaced by destinations and the panel
				// stays open.
				if (mIsTp)
				{
					OnFillTpDest();
				}
				else//no chain menu
				{
					Close();
					T3MsgHandle.MsgBotChat.SendBotChatService((byte)TBotChatFlags.Tutorial2, 0);
				}
				break;
			default:
				// Any other service is fired by its flag's enum name through NpcFuncManager.
				string tFunctionName = ((TBotChatFlags)(-id)).ToString();
				Singleton<NpcFuncManager>.GetInstance().NpcFunctionFire(tFunctionName);
				break;

		}
	}

	void OnClickQuest(int id)
	{

	}

	void RemoveAllFuncItem()
	{
		if (null == mFunListViewTest)
		{
			return;
		}
		mFunListViewTest.Clear();
	}
	#endregion
}


/// <summary>
/// One row of the function list. Its button reports the stored Key to OnClickItemHandler.
/// </summary>
internal class UINPCFuncItem : EXUIListItemTest
{
	public OnClickItem OnClickItemHandler;
	private ExUIRichLabel mRichLabel;
	public int Key;

	public override void Init(GameObject obj)
	{
		base.Init(obj);
		mRichLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "q_rl");
		ExUIButton _Button = obj.GetComponent<ExUIButton>();
		if (null != _Button)
		{
			// Assigned with = rather than +=, so calling Init again replaces the button handler
			// instead of adding a second one.
			_Button.OnButtonClick = OnButtonClicked;
		}
	}

	public override void Release()
	{
		OnClickItemHandler = null;
		mRichLabel = null;
		base.Release();
	}

	public void SetData(string content)
	{
		// An empty string leaves the previous text in place.
		if (content != string.Empty && null != mRichLabel)
		{
			mRichLabel.text = content;
		}
	}

    public void SetData(uint strId)
    {
		// String id 0 leaves the previous text in place.
		if (0 != strId && null != mRichLabel)
        {
			mRichLabel.SetText(strId);
        }
    }

	public void ClearData()
	{
		// Clears both the plain text and the string id shown by the label.
		mRichLabel.text = string.Empty;
		mRichLabel.SetText(0);
	}

    void OnButtonClicked()
    {
        if (null != OnClickItemHandler)
        {
			OnClickItemHandler(Key);
        }
    }
}

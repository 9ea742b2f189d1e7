/// <summary>
/// Drives the skill tree window for the player's role. Awake subscribes to level, ZhenQi, money and
/// learned-skill notifications, caches the player's stats, finds the UI objects, and builds a
/// per-role map from localized tab labels to SkillTree objects. The first OnShow labels the tabs
/// and fills each of the role's trees with skill items. Clicking an item fills the info area with
/// learn or level-up conditions, colored against the cached stats. Each stat change or
/// learned-skill reply recomputes every item's arrow sprite and the info area, and OnRemove clears
/// the state and unsubscribes.
/// </summary>
public class UISkillTreePanel : GameUIPanelBase {
	/// <summary>
	/// Selects which readiness check SetArrowsIconName applies; None, or any value other than Learn
	/// or Lvlup, blanks the arrow sprite.
	/// </summary>
	public enum ArrowsName : int {
		None = 0,
		Learn = 1,
		Lvlup = 2,
		Count = 3,
	}
	/// <summary>
	/// Values match the number in the info panel's rl{n} child names, because InitSkillInfo casts
	/// its loop counter to this type, so rl10 is stored as ZhenQi. Counters 2 to 6 are stored under
	/// unnamed values, and rl13 is kept as mMaxLvlLabelobj instead.
	/// </summary>
	public enum LabelType : int {
		SkillName = 1,
		LearnUserLvl = 7,
		LearnPreSkill = 8,
		LvlupUserLvl = 9,
		ZhenQi = 10,
		Money = 11,
		LvlupPreSkill = 12,
		Count = 13,
	}
	/// <summary>
	/// TabBtnStr is filled with nine localized strings, three per role, which become both tab
	/// captions and the keys of each role's tree map.
	/// </summary>
	private class PanelLocalization {
		public System.Collections.Generic.List<string> TabBtnStr;
	}
	/// <summary>
	/// Counts OnShow calls so that tab captions and skill items are built only on the first show.
	/// </summary>
	private int mOnShowCount;
	private string mSkillType;
	private int mUserLevel;
	private int mUserMoney;
	private long mUserZhenQi;
	/// <summary>
	/// Stays WuSheng when Awake finds no user entity.
	/// </summary>
	private Common.ERole mVocation = Common.ERole.WuSheng;
	private UISkillTreePanel.PanelLocalization mPanelLocalization;
	private System.Collections.Generic.Dictionary<string, System.String> mSkillSeriesPanelNameMap;
	/// <summary>
	/// Tab caption to tree object for the current role; InitSkillTreeData creates an empty one,
	/// then Awake replaces it with the role's entry from mSkillTreeGOMap.
	/// </summary>
	private System.Collections.Generic.Dictionary<string, UnityEngine.GameObject> mStrGoMap;
	private System.Collections.Generic.Dictionary<Common.ERole, System.Collections.Generic.Dictionary<string, UnityEngine.GameObject>> mSkillTreeGOMap;
	private System.Collections.Generic.List<UnityEngine.GameObject> mItemGOList;
	/// <summary>
	/// Slot index 0 to 49 to its item; the same index range is used in every tree of the role, and
	/// only the first item registered for an index is kept.
	/// </summary>
	private System.Collections.Generic.Dictionary<System.Int32, SkillUIItem> mIndexSkillUIItemMap;
	private System.Collections.Generic.List<UnityEngine.GameObject> mSkillTreeGOList;
	/// <summary>
	/// Tab button to the caption it selects; holds an empty string until RefreshTabBtnString runs.
	/// </summary>
	private System.Collections.Generic.Dictionary<UnityEngine.GameObject, System.String> mTabBtnSkillTypeMap;
	/// <summary>
	/// Position and rotation of the arrow template, reused for every arrow clone added by
	/// AddArrowsIcon.
	/// </summary>
	private UnityEngine.Vector3 mArrowsPos;
	private UnityEngine.Vector3 mArrowsRotation;
	private UnityEngine.GameObject mCloneArrows;
	private UnityEngine.GameObject mWindow;
	/// <summary>
	/// Window position captured in Awake and restored by OnClose.
	/// </summary>
	private UnityEngine.Vector3 mOrcWindowPosition;
	private UnityEngine.GameObject mCurSkillTree;
	private SkillUIItem mSkillInfoItem;
	private FenteDex.Phrase mSelectedSkill;
	private SkillUIItem mSelectedItem;
	/// <summary>
	/// Defaults to the first item button found, and is re-clicked on every OnShow so the info area
	/// always shows a selection.
	/// </summary>
	private UnityEngine.GameObject mSelectedBtn;
	private UnityEngine.GameObject mMaxLvlLabelobj;
	private UnityEngine.GameObject mLearnCondiObj;
	private UnityEngine.GameObject mLvlupCondiObj;
	private System.Collections.Generic.Dictionary<UISkillTreePanel.LabelType, ExUIRichLabel> mTypeLabelMap;
	private void Awake() {
		// These handlers keep mUserLevel, mUserZhenQi and mUserMoney current; every condition
		// color and arrow is computed from these cached values.
		FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GELevelChanged, new FenteDex.ClientEventManager.VoidDelegate(OnUserLevelChange));
		FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEZhenQiChanged, new FenteDex.ClientEventManager.VoidDelegate(OnZhenQiChange));
		InventoriesManager.instance.RegisterMoneyDelegate(new InventoriesManager.DelMoneyChanged(OnUpdateMoney));
		// Plain assignment, so this panel replaces any handler already set; OnRemove sets it back
		// to null.
		FenteDex.Singleton<FenteDex.PhraseManager>.GetInstance().OnLearnedSkillReceive = new FenteDex.PhraseManager.PhraseAnsLearnEnd(OnLearnedSkillReceive);
		FenteDex.UserEntity user = FenteDex.Singleton<FenteDex.EntityManager>.GetInstance().GetEntity(0) as FenteDex.UserEntity;
		// If entity 0 is not a UserEntity, the panel returns here before building any UI state.
		if (user == null) {
			return;
		}
		mVocation = user.mPlayerRole;
		mUserLevel = user.GetLevelValue();
		mUserMoney = FenteDex.Singleton<FenteDex.MoneyManger>.GetInstance().GetMoneyValue(FenteDex.T3MoneyType.UNBOUND_MONEY);
		mUserZhenQi = user.GetZhenQiValue();
		mWindow = ObjectCommon.GetChild(base.gameObject, "Anchor/Window", true);
		if (mWindow != null) {
			mOrcWindowPosition = mWindow.transform.localPosition;
		}
		// Order matters: InitSkillInfo and InitSkillTreePanel need mWindow, and InitSkillTreePanel
		// captures the arrow template that InitSkillItem later clones.
		InitSkillInfo();
		InitSkillTreePanel();
		InitSkillTreeData();
		// mVocation must be WuSheng, WuLing or XianYi, the only roles InitSkillTreeData registers,
		// for this lookup to find a map.
		mStrGoMap = mSkillTreeGOMap[mVocation];
	}
	private void InitSkillInfo() {
		UnityEngine.GameObject infoPanel = ObjectCommon.GetChild(mWindow, "P", true);
		if (null == infoPanel) {
			return;
		}
		UnityEngine.GameObject child;
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		mTypeLabelMap = new System.Collections.Generic.Dictionary<UISkillTreePanel.LabelType, ExUIRichLabel>();
		mLvlupCondiObj = ObjectCommon.GetChild(infoPanel, "lv", true);
		mLearnCondiObj = ObjectCommon.GetChild(infoPanel, "s", true);
		mMaxLvlLabelobj = ObjectCommon.GetChild(infoPanel, "rl13", true);
		// Counter 1 to 12 reads rl1 to rl12; a missing child is skipped silently, while a child
		// without a rich label is logged and left out of the map.
		for (int i = 1; i < 13; i++) {
			// Resetting Length reuses one builder for every name instead of appending onto the
			// previous one.
			sb.Length = 0;
			sb.AppendFormat("rl{0}", i);
			child = ObjectCommon.GetChild(infoPanel, sb.ToString(), true);
			if (null == child) {
				continue;
			}
			ExUIRichLabel label = child.GetComponent<ExUIRichLabel>();
			if (null == label) {
				UnityEngine.Debug.LogError("Could not find ExUIRichLabel in [" + sb.ToString() + "]");
			} else {
				mTypeLabelMap.Add((UISkillTreePanel.LabelType)i, label);
			}
		}
		// Without both condition groups, the buttons are not wired and mSkillInfoItem stays null.
		if (null == mLvlupCondiObj || null == mLearnCondiObj) {
			return;
		}
		child = ObjectCommon.GetChild(mLearnCondiObj, "b1", true);
		UIEventListener listener;
		if (null != child) {
			listener = UIEventListener.Get(child);
			listener.onClick = new UIEventListener.VoidDelegate(OnLearnOrLevelupClick);
		}
		child = ObjectCommon.GetChild(mLvlupCondiObj, "b1", true);
		if (null != child) {
			listener = UIEventListener.Get(child);
			listener.onClick = new UIEventListener.VoidDelegate(OnLearnOrLevelupClick);
		}
		child = ObjectCommon.GetChild(infoPanel, "It1", true);
		if (null != child) {
			// The info panel's icon is driven through its own SkillUIItem, so SetSkillInfoText can
			// call SetSkillIcon on it like on any tree item.
			mSkillInfoItem = child.AddComponent<SkillUIItem>();
			UnityEngine.GameObject iconObj = ObjectCommon.GetChild(child, "ss3", true);
			if (null != mSkillInfoItem && null != iconObj) {
				mSkillInfoItem.spirteIcon = iconObj.GetComponent<UISlicedSprite>();
			}
		}
	}
	private void InitSkillTreePanel() {
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		mItemGOList = new System.Collections.Generic.List<UnityEngine.GameObject>();
		mSkillTreeGOList = new System.Collections.Generic.List<UnityEngine.GameObject>();
		mIndexSkillUIItemMap = new System.Collections.Generic.Dictionary<int, SkillUIItem>();
		mSkillSeriesPanelNameMap = new System.Collections.Generic.Dictionary<string, string>();
		mTabBtnSkillTypeMap = new System.Collections.Generic.Dictionary<UnityEngine.GameObject, string>();
		UnityEngine.GameObject closeObj = ObjectCommon.GetDirectChild(mWindow, "b1");
		if (null != closeObj) {
			ExUIButton closeBtn = closeObj.GetComponent<ExUIButton>();
			if (null != closeBtn) {
				closeBtn.OnButtonClick += new TmUiEvent(OnButtonCloseClick);
			}
		}
		// Collects direct children SkillTree1 to SkillTree13, lowers each one's local z by 2 and
		// hides it; HideAllSkillTree later works over this list.
		for (int i = 1; i <= 13; i++) {
			sb.Length = 0;
			UnityEngine.GameObject tree = ObjectCommon.GetDirectChild(mWindow, sb.AppendFormat("SkillTree{0}", i).ToString());
			if (null == tree) {
				continue;
			}
			float z = tree.transform.localPosition.z - 2f;
			tree.transform.localPosition = new UnityEngine.Vector3(tree.transform.localPosition.x, tree.transform.localPosition.y, z);
			tree.SetActive(false);
			mSkillTreeGOList.Add(tree);
			// Only the first tree provides the arrow template: its Item_Skill_1/s1 is measured and
			// cloned, then the s1 children of its first two items are destroyed. Instantiate names
			// the clones of the template "arrows(Clone)", which is the name SetArrowsIconName
			// searches for.
			if (i == 1) {
				UnityEngine.GameObject firstItem = ObjectCommon.GetChild(tree, "Item_Skill_1", true);
				mCloneArrows = ObjectCommon.GetDirectChild(firstItem, "s1");
				mArrowsPos = mCloneArrows.transform.localPosition;
				mArrowsRotation = mCloneArrows.transform.localEulerAngles;
				mCloneArrows = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(mCloneArrows);
				mCloneArrows.name = "arrows";
				if (mSkillTreeGOList.Count >= 1) {
					UnityEngine.Object.DestroyImmediate(ObjectCommon.GetChild(mSkillTreeGOList[0], "Item_Skill_1/s1", true));
					UnityEngine.Object.DestroyImmediate(ObjectCommon.GetChild(mSkillTreeGOList[0], "Item_Skill_2/s1", true));
				}
			}
		}
		// Tabs t1 to t3 all route to OnTabBtnClicked and start with an empty caption; t1 starts
		// pressed.
		for (int i = 1; i <= 3; i++) {
			sb.Length = 0;
			UnityEngine.GameObject tabObj = ObjectCommon.GetDirectChild(mWindow, sb.AppendFormat("t{0}", i).ToString());
			if (null == tabObj) {
				UnityEngine.Debug.LogError("Could not find GameObject [" + sb.ToString() + "]");
			} else {
				ExUITab tab = tabObj.GetComponent<ExUITab>();
				if (null == tab) {
					UnityEngine.Debug.LogError("Could not find ExUITab in [" + sb.ToString() + "]");
				} else {
					mTabBtnSkillTypeMap.Add(tabObj, string.Empty);
					UIEventListener listener = UIEventListener.Get(tabObj);
					listener.onClick = new UIEventListener.VoidDelegate(OnTabBtnClicked);
					if (i == 1) {
						tabObj.GetComponent<ExUITab>().isPressed = true;
					}
				}
			}
		}
	}
	private void InitSkillTreeData() {
		mStrGoMap = new System.Collections.Generic.Dictionary<string, UnityEngine.GameObject>();
		mSkillTreeGOMap = new System.Collections.Generic.Dictionary<Common.ERole, System.Collections.Generic.Dictionary<string, UnityEngine.GameObject>>();
		mPanelLocalization = new UISkillTreePanel.PanelLocalization();
		mPanelLocalization.TabBtnStr = new System.Collections.Generic.List<string>();
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		GalsaTix.StringManagerParser parser = GalsaTix.StringManagerParser.instance();
		// Loads STreeTab_1 to STreeTab_9 in order, so index role*3+tab addresses the caption of a
		// given role and tab.
		for (int i = 1; i <= 9; i++) {
			sb.Length = 0;
			sb.AppendFormat("STreeTab_{0}", i);
			mPanelLocalization.TabBtnStr.Add(parser.GetStaticStringVal(sb.ToString()));
		}
		// Role 0 is WuSheng, 1 WuLing, 2 XianYi. For role 1, tab 2, caption index 5 maps to
		// SkillTree6. Two identical captions within one role would make Add throw.
		for (int role = 0; role < 3; role++) {
			System.Collections.Generic.Dictionary<string, UnityEngine.GameObject> treeMap = new System.Collections.Generic.Dictionary<string, UnityEngine.GameObject>();
			if (role == 0) {
				mSkillTreeGOMap.Add(Common.ERole.WuSheng, treeMap);
			} else if (role == 1) {
				mSkillTreeGOMap.Add(Common.ERole.WuLing, treeMap);
			} else if (role == 2) {
				mSkillTreeGOMap.Add(Common.ERole.XianYi, treeMap);
			}
			for (int tab = 0; tab < 3; tab++) {
				// Skips a pair when fewer captions were loaded than the index needs.
				if (mPanelLocalization.TabBtnStr.Count >= role * 3 + tab + 1) {
					sb.Length = 0;
					sb.AppendFormat("SkillTree{0}", role * 3 + tab + 1);
					treeMap.Add(mPanelLocalization.TabBtnStr[role * 3 + tab], ObjectCommon.GetChild(mWindow, sb.ToString(), true));
				}
			}
		}
	}
	/// <summary>
	/// Builds items only in the trees of the player's own role; the other roles' trees stay empty.
	/// </summary>
	private void InitEachVocationSkillTree() {
		if (mSkillTreeGOMap.ContainsKey(mVocation)) {
			foreach (UnityEngine.GameObject tree in mSkillTreeGOMap[mVocation].Values) {
				InitSkillItem(tree);
			}
		}
	}
	/// <summary>
	/// Scans Item_Skill_0 to Item_Skill_49 under one tree. A learned phrase at an index shows as
	/// learned with its slot and a level-up arrow. Otherwise the slot's phrase is shown greyed with
	/// slot -1 and a learn arrow. Passive skills are drag-locked in both cases.
	/// </summary>
	private void InitSkillItem(UnityEngine.GameObject goFather) {
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		for (int index = 0; index < 50; index++) {
			sb.Length = 0;
			sb.AppendFormat("Item_Skill_{0}", index);
			UnityEngine.GameObject itemObj = ObjectCommon.GetChild(goFather, sb.ToString(), true);
			if (itemObj != null) {
				// The arrow clone must exist before SetArrowsIconName looks it up further down.
				AddArrowsIcon(itemObj);
				SkillUIItem item = itemObj.AddComponent<SkillUIItem>();
				item.mUIIndex = index;
				UnityEngine.GameObject iconObj = ObjectCommon.GetChild(itemObj, "ss3", true);
				if (iconObj != null) {
					// Icon z is set to -4 and the arrow z to -5 in AddArrowsIcon, which keeps the
					// arrow drawn in front of the icon.
					iconObj.transform.localPosition = new UnityEngine.Vector3(iconObj.transform.localPosition.x, iconObj.transform.localPosition.y, -4f);
					item.spirteIcon = iconObj.GetComponent<UISlicedSprite>();
				}
				UnityEngine.GameObject btnObj = ObjectCommon.GetChild(itemObj, "b1", true);
				if (btnObj != null) {
					if (null == mSelectedBtn) {
						mSelectedBtn = btnObj;
					}
					btnObj.AddComponent<SendEventBase>();
					item.SetClickDelegate(btnObj);
				}
				UIEventListener listener = UIEventListener.Get(btnObj);
				listener.onClick = new UIEventListener.VoidDelegate(OnSkillItemClick);
				FenteDex.Phrase learned = FenteDex.Singleton<FenteDex.PhraseManager>.GetInstance().GetLearnedPhraseByIndex(index);
				if (learned != null) {
					item.SetSkillIcon(learned);
					item.ChangeIndex(Common.TInventory.SkillList, learned.Slot);
					// mPhrase must be assigned before SetArrowsIconName, which reads the phrase
					// from the item to decide whether the arrow shows.
					item.mPhrase = learned;
					SetArrowsIconName(itemObj, UISkillTreePanel.ArrowsName.Lvlup);
					if (learned.GetSkillInfo() != null && learned.GetSkillInfo().IsPassive) {
						item.SetDragLock(true);
					}
				} else {
					FenteDex.Phrase phrase = FenteDex.Singleton<FenteDex.PhraseManager>.GetInstance().GetAllPhraseBySlot(index);
					item.SetSkillIcon(phrase);
					if (phrase == null) {
						// Without a phrase for this slot, the item gets no phrase, slot or arrow
						// state, and its arrow keeps the blank sprite from AddArrowsIcon.
						UnityEngine.Debug.LogWarning("????????????sheet??????????????????sheet???????????????Item_Skill_" + index.ToString());
					} else {
						item.ChangeIndex(Common.TInventory.SkillList, -1);
						item.mPhrase = phrase;
						item.SetIconDisableCol(true);
						SetArrowsIconName(itemObj, UISkillTreePanel.ArrowsName.Learn);
						if (phrase.GetSkillInfo() != null && phrase.GetSkillInfo().IsPassive) {
							item.SetDragLock(true);
						}
					}
				}
				if (!mIndexSkillUIItemMap.ContainsKey(index)) {
					mIndexSkillUIItemMap.Add(index, item);
				}
			}
		}
	}
	/// <summary>
	/// Empties and drops every cached collection and reference, destroys the arrow template clone
	/// and detaches all four notification handlers registered in Awake.
	/// </summary>
	public override void OnRemove() {
		mPanelLocalization = null;
		if (mSkillSeriesPanelNameMap != null) {
			mSkillSeriesPanelNameMap.Clear();
		}
		mSkillSeriesPanelNameMap = null;
		if (mStrGoMap != null) {
			mStrGoMap.Clear();
		}
		mStrGoMap = null;
		if (mSkillTreeGOMap != null) {
			mSkillTreeGOMap.Clear();
		}
		mSkillTreeGOMap = null;
		if (mItemGOList != null) {
			mItemGOList.Clear();
		}
		mItemGOList = null;
		if (mIndexSkillUIItemMap != null) {
			mIndexSkillUIItemMap.Clear();
		}
		mIndexSkillUIItemMap = null;
		if (mSkillTreeGOList != null) {
			mSkillTreeGOList.Clear();
		}
		mSkillTreeGOList = null;
		if (mTabBtnSkillTypeMap != null) {
			mTabBtnSkillTypeMap.Clear();
		}
		mTabBtnSkillTypeMap = null;
		if (mCloneArrows != null) {
			UnityEngine.Object.Destroy(mCloneArrows);
		}
		mCloneArrows = null;
		mWindow = null;
		mCurSkillTree = null;
		mSkillInfoItem = null;
		mSelectedSkill = null;
		mSelectedItem = null;
		mSelectedBtn = null;
		mMaxLvlLabelobj = null;
		mLearnCondiObj = null;
		mLvlupCondiObj = null;
		FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GELevelChanged, new FenteDex.ClientEventManager.VoidDelegate(OnUserLevelChange));
		FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEZhenQiChanged, new FenteDex.ClientEventManager.VoidDelegate(OnZhenQiChange));
		InventoriesManager.instance.UnRegisterMoneyDelegate(new InventoriesManager.DelMoneyChanged(OnUpdateMoney));
		FenteDex.Singleton<FenteDex.PhraseManager>.GetInstance().OnLearnedSkillReceive = null;
	}
	public override void OnShow() {
		mOnShowCount++;
		// Building is deferred to the first show so that it runs after Awake has picked the role's
		// map.
		if (mOnShowCount < 2) {
			RefreshTabBtnString();
			InitEachVocationSkillTree();
		}
		// Runs on every show: shows only the current tree, then re-clicks the selected button so
		// the info area is refreshed against current stats.
		HideAllSkillTree();
		if (null != mSelectedBtn) {
			OnSkillItemClick(mSelectedBtn);
		}
	}
	public override void OnClose() {
		if (mWindow != null) {
			// Restores the local position captured in Awake.
			mWindow.transform.localPosition = mOrcWindowPosition;
		}
	}
	private void OnTabBtnClicked(UnityEngine.GameObject go) {
		if (!mTabBtnSkillTypeMap.ContainsKey(go)) {
			return;
		}
		// The caption stored for the tab is the key into mStrGoMap; a tab whose caption is still
		// empty matches no tree, so nothing changes.
		mSkillType = mTabBtnSkillTypeMap[go];
		SetCurSkillTree();
	}
	private void SetCurSkillTree() {
		// Switches only when the caption has a tree, hiding the previous one first so that one
		// tree is visible at a time.
		if (mStrGoMap.ContainsKey(mSkillType)) {
			if (null != mCurSkillTree) {
				mCurSkillTree.SetActive(false);
			}
			mCurSkillTree = mStrGoMap[mSkillType];
			mCurSkillTree.SetActive(true);
		}
	}
	/// <summary>
	/// Pairs the n-th caption of the role's map with the n-th tab button in the key order of
	/// mTabBtnSkillTypeMap, writing it both to the tab's rl1 label and to the map.
	/// </summary>
	private void RefreshTabBtnString() {
		UnityEngine.GameObject[] tabs = new UnityEngine.GameObject[mTabBtnSkillTypeMap.Count];
		mTabBtnSkillTypeMap.Keys.CopyTo(tabs, 0);
		int index = 0;
		UnityEngine.GameObject labelObj = null;
		foreach (string skillType in mSkillTreeGOMap[mVocation].Keys) {
			labelObj = ObjectCommon.GetChild(tabs[index], "rl1", true);
			// A tab without rl1 keeps its empty caption, but the index still advances so later
			// captions stay aligned with later tabs.
			if (null != labelObj) {
				labelObj.GetComponent<ExUIRichLabel>().text = skillType;
				mTabBtnSkillTypeMap[tabs[index]] = skillType;
			}
			index++;
		}
	}
	/// <summary>
	/// Hides every collected tree, then shows the current one; with no current tree yet, the first
	/// tree in mStrGoMap becomes current.
	/// </summary>
	private void HideAllSkillTree() {
		for (int i = 0; i < mSkillTreeGOList.Count; i++) {
			mSkillTreeGOList[i].SetActive(false);
		}
		if (mCurSkillTree == null) {
			foreach (UnityEngine.GameObject tree in mStrGoMap.Values) {
				tree.SetActive(true);
				mCurSkillTree = tree;
				break;
			}
		} else {
			mCurSkillTree.SetActive(true);
		}
	}
	private void OnButtonCloseClick() {
		// Closing is requested by pushing a GEShowWindow event with "PSk_Skill" as its parameter
		// rather than by closing the panel here.
		ClientEvent eve = FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().CreateEvent();
		if (eve != null) {
			eve.SetID(Common.GameEventID.GEShowWindow);
			eve.AddParameter("PSk_Skill");
			FenteDex.RealSingleton<FenteDex.ClientEventManager>.Instance.PushEvent(eve);
		}
	}
	private void OnSkillItemClick(UnityEngine.GameObject go) {
		if (null == go) {
			return;
		}
		mSelectedBtn = go;
		// The clicked object is an item's b1 button, so its parent carries the SkillUIItem added
		// in InitSkillItem.
		UnityEngine.GameObject itemObj = go.transform.parent.gameObject;
		if (null != itemObj) {
			mSelectedItem = itemObj.GetComponent<SkillUIItem>();
			if (null == mSelectedItem) {
				return;
			}
			mSelectedSkill = mSelectedItem.mPhrase;
			SetSkillInfoText(mSelectedSkill);
		}
	}
	/// <summary>
	/// Learned skill: shows level-up conditions for the next level, or the max-level label when
	/// there is none. Unlearned skill: shows learn conditions. Each cost reads required/current,
	/// for example "300/1250" for ZhenQi. The matching button state and colors are then set.
	/// </summary>
	private void SetSkillInfoText(FenteDex.Phrase phrase) {
		if (phrase == null || phrase.GetSkillInfo() == null) {
			return;
		}
		// Stops before touching any label if one cached label is null.
		foreach (ExUIRichLabel label in mTypeLabelMap.Values) {
			if (null == label) {
				return;
			}
		}
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		T3Sheets.BrickSheet info = phrase.GetSkillInfo();
		mSkillInfoItem.SetSkillIcon(phrase);
		mTypeLabelMap[UISkillTreePanel.LabelType.SkillName].text = info.SkillName;
		// Learned status is checked by skill ID with PhraseManager, not taken from the item.
		if (FenteDex.Singleton<FenteDex.PhraseManager>.Instance.GetLearnedPhraseBySkillID(info.ID) != null) {
			FenteDex.Phrase next = FenteDex.Singleton<FenteDex.PhraseManager>.Instance.GetNextLevelSkill(phrase);
			if (next == null) {
				mLearnCondiObj.SetActive(false);
				mLvlupCondiObj.SetActive(false);
				mMaxLvlLabelobj.SetActive(true);
				return;
			}
			T3Sheets.BrickSheet nextInfo = next.GetSkillInfo();
			if (nextInfo == null) {
				UnityEngine.Debug.LogError("SkillTree : Do not have BrickSheet!!!");
				return;
			}
			mMaxLvlLabelobj.SetActive(false);
			mLearnCondiObj.SetActive(false);
			mLvlupCondiObj.SetActive(true);
			mTypeLabelMap[UISkillTreePanel.LabelType.LvlupUserLvl].text = nextInfo.LevelLimit.ToString();
			sb.Length = 0;
			mTypeLabelMap[UISkillTreePanel.LabelType.ZhenQi].text = sb.AppendFormat("{0}/{1}", nextInfo.ReqZhenQi, mUserZhenQi).ToString();
			sb.Length = 0;
			mTypeLabelMap[UISkillTreePanel.LabelType.Money].text = sb.AppendFormat("{0}/{1}", nextInfo.ReqMoney, mUserMoney).ToString();
			string preSkillName = FenteDex.Singleton<FenteDex.PhraseManager>.Instance.GetPreSkillName(next);
			// With no prerequisite name, the prerequisite row under the condition group is hidden
			// and its label cleared.
			if (string.IsNullOrEmpty(preSkillName)) {
				UnityEngine.GameObject preSkillObj = ObjectCommon.GetChild(mWindow, "P/lv/$l5", true);
				if (null != preSkillObj) {
					preSkillObj.SetActive(false);
				}
				mTypeLabelMap[UISkillTreePanel.LabelType.LvlupPreSkill].text = string.Empty;
			} else {
				UnityEngine.GameObject preSkillObj = ObjectCommon.GetChild(mWindow, "P/lv/$l5", true);
				if (null != preSkillObj) {
					preSkillObj.SetActive(true);
				}
				mTypeLabelMap[UISkillTreePanel.LabelType.LvlupPreSkill].text = preSkillName;
			}
			LevelupButtonDisable();
		} else {
			mLearnCondiObj.SetActive(true);
			mLvlupCondiObj.SetActive(false);
			mMaxLvlLabelobj.SetActive(false);
			mTypeLabelMap[UISkillTreePanel.LabelType.LearnUserLvl].text = info.LevelLimit.ToString();
			string preSkillName = FenteDex.Singleton<FenteDex.PhraseManager>.Instance.GetPreSkillName(phrase);
			if (string.IsNullOrEmpty(preSkillName)) {
				UnityEngine.GameObject preSkillObj = ObjectCommon.GetChild(mWindow, "P/s/$l4", true);
				if (null != preSkillObj) {
					preSkillObj.SetActive(false);
				}
				mTypeLabelMap[UISkillTreePanel.LabelType.LearnPreSkill].text = string.Empty;
			} else {
				UnityEngine.GameObject preSkillObj = ObjectCommon.GetChild(mWindow, "P/s/$l4", true);
				if (null != preSkillObj) {
					preSkillObj.SetActive(true);
				}
				mTypeLabelMap[UISkillTreePanel.LabelType.LearnPreSkill].text = preSkillName;
			}
			// Button state and colors depend on mSelectedSkill, which callers set to this same
			// phrase first.
			LearnButtonDisable();
		}
	}
	/// <summary>
	/// Both the learn and level-up buttons send the same request with the selected skill's ID. The
	/// cast keeps the low 16 bits, so an ID of 70000 would be sent as 4464.
	/// </summary>
	private void OnLearnOrLevelupClick(UnityEngine.GameObject go) {
		if (mSelectedSkill != null && mSelectedSkill.GetSkillInfo() != null) {
			T3MsgHandle.MsgPhrase.SendLearnSkillToServer((ushort)mSelectedSkill.GetSkillInfo().ID);
		}
	}
	/// <summary>
	/// Gives an item its own arrow clone with the template's x, y and rotation, z of -5, and a
	/// blank sprite until SetArrowsIconName decides.
	/// </summary>
	private void AddArrowsIcon(UnityEngine.GameObject father) {
		if (null == father) {
			return;
		}
		UnityEngine.GameObject arrows = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(mCloneArrows);
		if (null != arrows) {
			arrows.transform.parent = father.transform;
			arrows.transform.localPosition = new UnityEngine.Vector3(mArrowsPos.x, mArrowsPos.y, -5f);
			arrows.transform.localEulerAngles = mArrowsRotation;
			UISprite sprite = arrows.GetComponent<UISprite>();
			sprite.MakePixelPerfect();
			if (null != sprite) {
				sprite.spriteName = "none";
			}
		}
	}
	/// <summary>
	/// Shows the learn or level-up sprite only when CanLearn or CanLevelup passes for the item's
	/// phrase; otherwise the arrow stays blank. Nothing happens if the item has no SkillUIItem or
	/// no arrow clone.
	/// </summary>
	private void SetArrowsIconName(UnityEngine.GameObject father, UISkillTreePanel.ArrowsName an = UISkillTreePanel.ArrowsName.None) {
		if (null == father) {
			return;
		}
		SkillUIItem item = father.GetComponent<SkillUIItem>();
		UnityEngine.GameObject arrows = ObjectCommon.GetChild(father, "arrows(Clone)", true);
		if (null != arrows && null != item) {
			UISprite sprite = arrows.GetComponent<UISprite>();
			if (null != sprite) {
				if (an == UISkillTreePanel.ArrowsName.Learn) {
					if (CanLearn(item.mPhrase)) {
						sprite.spriteName = "labeled_62_sprite";
					} else {
						sprite.spriteName = "none";
					}
				} else if (an == UISkillTreePanel.ArrowsName.Lvlup) {
					if (CanLevelup(item.mPhrase)) {
						sprite.spriteName = "labeled_63_sprite";
					} else {
						sprite.spriteName = "none";
					}
				} else {
					sprite.spriteName = "none";
				}
				sprite.MakePixelPerfect();
			}
		}
	}
	/// <summary>
	/// Called after every stat change: re-evaluates the arrows of all 50 indices, then redraws the
	/// info area, which also recolors labels and resets button states.
	/// </summary>
	private void UpdateArrowsIconAndBtnCol() {
		for (int i = 0; i < 50; i++) {
			SetItemArrowsByIndex(i);
		}
		SetSkillInfoText(mSelectedSkill);
	}
	private void SetItemArrowsByIndex(int index) {
		if (!mIndexSkillUIItemMap.ContainsKey(index)) {
			return;
		}
		SkillUIItem item = mIndexSkillUIItemMap[index];
		if (null == item || null == item.gameObject) {
			return;
		}
		// Learned status is queried again from PhraseManager, so an item switches from learn to
		// level-up checks once its skill is learned.
		FenteDex.Phrase learned = FenteDex.Singleton<FenteDex.PhraseManager>.GetInstance().GetLearnedPhraseByIndex(index);
		if (learned != null) {
			SetArrowsIconName(item.gameObject, UISkillTreePanel.ArrowsName.Lvlup);
		} else {
			SetArrowsIconName(item.gameObject, UISkillTreePanel.ArrowsName.Learn);
		}
	}
	private void LearnButtonDisable() {
		UnityEngine.GameObject btnObj = ObjectCommon.GetChild(mLearnCondiObj, "b1", true);
		if (null == btnObj) {
			return;
		}
		ExUIButton btn = btnObj.GetComponent<ExUIButton>();
		if (null == btn) {
			return;
		}
		// The button is enabled only when every learn condition holds.
		if (CanLearn(mSelectedSkill)) {
			btn.disable = false;
		} else {
			btn.disable = true;
		}
		SetLabelColor(UISkillTreePanel.ArrowsName.Learn);
	}
	private void LevelupButtonDisable() {
		UnityEngine.GameObject btnObj = ObjectCommon.GetChild(mLvlupCondiObj, "b1", true);
		if (null == btnObj) {
			return;
		}
		ExUIButton btn = btnObj.GetComponent<ExUIButton>();
		if (null == btn) {
			return;
		}
		// The button is enabled only when every condition for the next level holds.
		if (CanLevelup(mSelectedSkill)) {
			btn.disable = false;
		} else {
			btn.disable = true;
		}
		SetLabelColor(UISkillTreePanel.ArrowsName.Lvlup);
	}
	/// <summary>
	/// Colors each shown condition white when met and red when not. Learn conditions cover level
	/// and prerequisites, while level-up conditions for the next level also cover ZhenQi and money.
	/// </summary>
	private void SetLabelColor(UISkillTreePanel.ArrowsName type) {
		if (mSelectedSkill == null || mSelectedSkill.GetSkillInfo() == null) {
			return;
		}
		T3Sheets.BrickSheet info = mSelectedSkill.GetSkillInfo();
		if (info == null) {
			return;
		}
		if (type == UISkillTreePanel.ArrowsName.Learn) {
			if (mUserLevel >= info.LevelLimit) {
				mTypeLabelMap[UISkillTreePanel.LabelType.LearnUserLvl].color = UnityEngine.Color.white;
			} else {
				mTypeLabelMap[UISkillTreePanel.LabelType.LearnUserLvl].color = UnityEngine.Color.red;
			}
			if (FenteDex.Singleton<FenteDex.PhraseManager>.Instance.PreSkillAllLearn(mSelectedSkill)) {
				mTypeLabelMap[UISkillTreePanel.LabelType.LearnPreSkill].color = UnityEngine.Color.white;
			} else {
				mTypeLabelMap[UISkillTreePanel.LabelType.LearnPreSkill].color = UnityEngine.Color.red;
			}
		} else if (type == UISkillTreePanel.ArrowsName.Lvlup) {
			FenteDex.Phrase next = FenteDex.Singleton<FenteDex.PhraseManager>.Instance.GetNextLevelSkill(mSelectedSkill);
			if (next == null) {
				return;
			}
			T3Sheets.BrickSheet nextInfo = next.GetSkillInfo();
			if (nextInfo == null) {
				return;
			}
			if (mUserLevel >= nextInfo.LevelLimit) {
				mTypeLabelMap[UISkillTreePanel.LabelType.LvlupUserLvl].color = UnityEngine.Color.white;
			} else {
				mTypeLabelMap[UISkillTreePanel.LabelType.LvlupUserLvl].color = UnityEngine.Color.red;
			}
			if (mUserZhenQi >= nextInfo.ReqZhenQi) {
				mTypeLabelMap[UISkillTreePanel.LabelType.ZhenQi].color = UnityEngine.Color.white;
			} else {
				mTypeLabelMap[UISkillTreePanel.LabelType.ZhenQi].color = UnityEngine.Color.red;
			}
			if (mUserMoney >= nextInfo.ReqMoney) {
				mTypeLabelMap[UISkillTreePanel.LabelType.Money].color = UnityEngine.Color.white;
			} else {
				mTypeLabelMap[UISkillTreePanel.LabelType.Money].color = UnityEngine.Color.red;
			}
			if (FenteDex.Singleton<FenteDex.PhraseManager>.Instance.PreSkillAllLearn(next)) {
				mTypeLabelMap[UISkillTreePanel.LabelType.LvlupPreSkill].color = UnityEngine.Color.white;
			} else {
				mTypeLabelMap[UISkillTreePanel.LabelType.LvlupPreSkill].color = UnityEngine.Color.red;
			}
		}
	}
	/// <summary>
	/// Learning needs the level limit, a skill book in the inventory and all prerequisites; ZhenQi
	/// and money are not checked.
	/// </summary>
	private bool CanLearn(FenteDex.Phrase phrase) {
		if (phrase == null || phrase.GetSkillInfo() == null) {
			return false;
		}
		bool haveBook = InventoriesManager.instance.HaveSkillBook(phrase);
		bool preSkillLearned = FenteDex.Singleton<FenteDex.PhraseManager>.Instance.PreSkillAllLearn(phrase);
		if (mUserLevel >= phrase.GetSkillInfo().LevelLimit && haveBook && preSkillLearned) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// Checks the next level's requirements against the cached stats; at level 30, a next level
	/// with limit 32 fails. A skill with no next level can never level up.
	/// </summary>
	private bool CanLevelup(FenteDex.Phrase phrase) {
		if (phrase == null || phrase.GetSkillInfo() == null) {
			return false;
		}
		FenteDex.Phrase next = FenteDex.Singleton<FenteDex.PhraseManager>.GetInstance().GetNextLevelSkill(phrase);
		if (next == null || next.GetSkillInfo() == null) {
			return false;
		}
		bool enoughZhenQi = mUserZhenQi >= next.GetSkillInfo().ReqZhenQi;
		bool enoughMoney = mUserMoney >= next.GetSkillInfo().ReqMoney;
		bool preSkillLearned = FenteDex.Singleton<FenteDex.PhraseManager>.Instance.PreSkillAllLearn(next);
		if (mUserLevel >= next.GetSkillInfo().LevelLimit && enoughZhenQi && enoughMoney && preSkillLearned) {
			return true;
		}
		return false;
	}
	private void OnUserLevelChange(ClientEvent eve) {
		string level = string.Empty;
		// The level arrives as a string in parameter 0; Convert.ToInt32 returns 0 for null and
		// throws on non-numeric text.
		eve.GetParameter<string>(ref level, 0);
		mUserLevel = System.Convert.ToInt32(level);
		UpdateArrowsIconAndBtnCol();
	}
	private void OnZhenQiChange(ClientEvent eve) {
		long zhenQi = 0L;
		eve.GetParameter<long>(ref zhenQi, 0);
		mUserZhenQi = zhenQi;
		UpdateArrowsIconAndBtnCol();
	}
	private void OnUpdateMoney() {
		// Money is re-read from the money manager because the delegate carries no value.
		mUserMoney = FenteDex.Singleton<FenteDex.MoneyManger>.GetInstance().GetMoneyValue(FenteDex.T3MoneyType.UNBOUND_MONEY);
		UpdateArrowsIconAndBtnCol();
	}
	private void OnLearnedSkillReceive(FenteDex.Phrase p) {
		// The learned phrase is read from PhraseManager and mapped from its skill ID to a slot
		// index to find the item to update.
		FenteDex.Phrase learned = FenteDex.Singleton<FenteDex.PhraseManager>.GetInstance().GetlearnedPhrase();
		if (learned != null) {
			int index = FenteDex.Singleton<FenteDex.PhraseManager>.GetInstance().PhraseID2Index(learned.GetSkillID());
			if (mIndexSkillUIItemMap.ContainsKey(index)) {
				SkillUIItem item = mIndexSkillUIItemMap[index];
				item.mPhrase = learned;
				// Keeps the selection in sync, so the info area switches to the newly learned
				// phrase and its next level.
				if (item == mSelectedItem) {
					mSelectedSkill = learned;
				}
				item.SetIconDisableCol(false);
				item.ChangeIndex(Common.TInventory.SkillList, learned.Slot);
				item.SetSkillIcon(learned);
			}
		}
		UpdateArrowsIconAndBtnCol();
	}
}

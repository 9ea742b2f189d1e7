/*
 * ShortcutManager builds one Shortcut for each child branch that exists under the server-side
 * SHORTCUT database branch. Each Shortcut registers an observer, so a change to its branch makes
 * UpdateChanges read the slot, sheet ID and count leaves, turn the sheet into item or phrase icon
 * data and notify listeners. OnSpring activates an entry: a phrase triggers an attack, and an item
 * is used only if at least two seconds have passed since the last use. Manager methods find phrase
 * shortcuts by server slot to deliver cooldown, validity and special-effect updates, and they send
 * shortcut update messages to the server. Clear wipes the database branch, resets the skill bar
 * and lets Load build the list again.
 */
using System;
using System.Collections.Generic;
using ZenraLix;
using UnityEngine;
using Common;
using T3Sheets;

namespace FenteDex
{
	/// <summary>
	/// Forwards every database update to the single OnUpdateChanges callback, whichever node
	/// changed; it does nothing while no callback is set.
	/// </summary>
	public class ShortcutDBObserver:IPropertyObserver
    {
        public delegate void UpdateChanges();
        public UpdateChanges OnUpdateChanges = null; 
		public override void Update(int node)
		{
            if (OnUpdateChanges != null)
            OnUpdateChanges();
		}
	};

	/// <summary>
	/// Client view of one shortcut bar entry backed by leaves of a database branch; Build must run
	/// before UpdateChanges or IsAutoSkill, because both read the leaf handles it stores.
	/// </summary>
	public class Shortcut
	{
		public delegate void ShortcutChanged(); 
        public delegate void CDTimeChanged(float maxTime, float curTime, bool isGroupCD = false);
        public delegate void CostValidate(bool validate);

        /// <summary>
        /// Minimum number of seconds between item uses; it also counts from the last phrase
        /// activation, because both paths write LastSpringTime.
        /// </summary>
        private const float mItemSpringLeastInterval = 2.0f;
        
		/// <summary>
		/// Time.time of the last activation; it starts at 0, so the first item use passes once game
		/// time exceeds two seconds.
		/// </summary>
		public float LastSpringTime = 0;
		

		public ShortcutChanged OnShortcutChanged;

		public CDTimeChanged OnCDTimeChanged;

		public CostValidate OnCostValidate;


		public EntitySheet.SheetType ShortcutType
		{
			get
			{
				return mShortcutType;
			}
		}

		public short Slot
		{
			get
			{
				return mSlot;
			}
		}

		public string Atlas
		{
			get
			{
				return mAtlas;
			}
		}
		
		public string Icon
		{
			get
			{
				return mIcon;
			}
		}

        public int ShortcutIndex
        {
            get
            {
                return mShortcutIndex;
            }
        }

		private EntitySheet.SheetType mShortcutType;

        /// <summary>
        /// Sentinel slot used before the first update and after Clear; it matches none of the
        /// special slots 6 to 8.
        /// </summary>
        private const short INVALID_SHORTCUT_PARAM = 999;

        /// <summary>
		/// Slot in server side.
		/// </summary>
        private short mSlot = INVALID_SHORTCUT_PARAM;

        private string mAtlas = string.Empty;
		private string mIcon = string.Empty;

        /// <summary>
        /// Each shortcut owns its own observer, which Build registers on the shortcut's branch.
        /// </summary>
        private ShortcutDBObserver mShortcutDBObserver = new ShortcutDBObserver();
        private int mShortcutIndex = 0;
        /// <summary>
        /// Leaf handles stored by Build; the actual values are read from the database on each use.
        /// </summary>
        private int mSheetID = 0;
        private int mSlotParam = 0;
        private int mNumLeaf = 0;
        
		/// <summary>
		/// Setting the type to Invalid makes the manager's phrase lookups skip this entry; the leaf
		/// handles and the observer stay, so a later database update refills it.
		/// </summary>
		public void Clear()
		{
			LastSpringTime = 0;

			mShortcutType = EntitySheet.SheetType.Invalid;
			mSlot = INVALID_SHORTCUT_PARAM;

			mAtlas = string.Empty;
			mIcon = string.Empty;
		}
		
		public Shortcut()
        {
        }

        /// <summary>
        /// The callback is assigned after registration, and the null check in Update ignores any
        /// update that arrives before the assignment.
        /// </summary>
        public void Build(int nodeBranch, int index)
        {
            RSingleton<DBRoot>.GetInstance().AddBranchObserver(nodeBranch, mShortcutDBObserver);
            mShortcutDBObserver.OnUpdateChanges = UpdateChanges;
            mSheetID = RSingleton<DBRoot>.GetInstance().GetLeaf(nodeBranch, ":SHEET");
            
            mSlotParam = RSingleton<DBRoot>.GetInstance().GetLeaf(nodeBranch, ":SLOT_PARAM");
            
            mNumLeaf = RSingleton<DBRoot>.GetInstance().GetLeaf(nodeBranch, ":NUMBER");
            // Index is the numeric branch name taken from Load, and FillSkillShortcut uses it as
            // the destination sent to the server.
            mShortcutIndex = index;
        }

        /// <summary>
        /// Reads all three leaves again on every branch change. Items take their icon from the
        /// ItemSheet and post GEShortCutNumChanged with the slot and count; phrases take their icon
        /// from the first brick. An unknown sheet ID clears the entry, and a found sheet of any
        /// other type leaves the previous fields untouched. Listeners are notified last, except
        /// when the phrase cast fails and the method returns early.
        /// </summary>
        public void UpdateChanges()
        {
            mSlot = RSingleton<DBRoot>.GetInstance().GetValue16(mSlotParam);
            int nSheetID = RSingleton<DBRoot>.GetInstance().GetValue32(mSheetID);
            Int16 nNumber = RSingleton<DBRoot>.GetInstance().GetValue16(mNumLeaf);

            EntitySheet entitySheet = SheetManager.GetInstance().GetSheetByID((uint)nSheetID);
            if (entitySheet != null)
            {
                if (entitySheet.mSheetType == EntitySheet.SheetType.Item)
                {
                    ItemSheet itemSheet = entitySheet as ItemSheet;
                    mShortcutType = EntitySheet.SheetType.Item;
                    mAtlas = itemSheet.m_Atlas;
                    mIcon = itemSheet.m_SmallIcon;
                    
                    // fire data change event
                    ClientEvent ce = new ClientEvent();
                    ce.SetID(GameEventID.GEShortCutNumChanged);
                    ce.AddParameter(mSlot);
                    ce.AddParameter(nNumber);
                    RealSingleton<ClientEventManager>.GetInstance().PushEvent(ce);
                    // Example: an item in slot 7 with number 3 sets ShortcutManager.mMpNum to 3;
                    // items in other slots only fire the event.
                    if (mSlot == 6)
                    {
                        ShortcutManager.GetInstance().mHpNum = nNumber;
                    }
                    else if (mSlot == 7)
                    {
                        ShortcutManager.GetInstance().mMpNum = nNumber;
                    }
                    else if (mSlot == 8)
                    {
                        ShortcutManager.GetInstance().mHpMpNum = nNumber;
                    }
                }
                else if (entitySheet.mSheetType == EntitySheet.SheetType.Sphrase)
                {
                    PhraseSheet phraseSheet = entitySheet as PhraseSheet;
                    if (phraseSheet == null)
                    {
                        return;
                    }
                    mShortcutType = EntitySheet.SheetType.Sphrase;
                    // Only the first brick supplies the icon; if that brick is not found, the old
                    // atlas and icon remain while the type becomes Sphrase.
                    BrickSheet brickSheet = SheetManager.GetInstance().GetBrickSheet(phraseSheet.Bricks[0]);


                    if (brickSheet != null)
                    {
                        mAtlas = brickSheet.Atlas;
                        mIcon = brickSheet.Icon;
                    }
                }
            }
            else
            {
                Clear();
            }

            if (OnShortcutChanged != null)
                OnShortcutChanged();
        }
		
		/// <summary>
		/// Looks up the current sheet directly instead of trusting the stored type, and sets
		/// mShortcutType to Sphrase when the sheet is a phrase; returns the first brick's AutoSkill
		/// flag, or false otherwise.
		/// </summary>
		public bool IsAutoSkill()
		{
			int nSheetID = RSingleton<DBRoot>.GetInstance().GetValue32(mSheetID);
			EntitySheet entitySheet = SheetManager.GetInstance().GetSheetByID((uint)nSheetID);

			if (entitySheet != null && entitySheet.mSheetType == EntitySheet.SheetType.Sphrase)
			{
				PhraseSheet phraseSheet = entitySheet as PhraseSheet;
				mShortcutType = EntitySheet.SheetType.Sphrase;
				BrickSheet brickSheet = SheetManager.GetInstance().GetBrickSheet(phraseSheet.Bricks[0]);
				if (brickSheet != null)
					return brickSheet.AutoSkill;
			}
			
			return false;
		}
		
		/// <summary>
		/// Phrases always attack with the server slot and stamp LastSpringTime, so phrase
		/// activation has no interval limit. Items are refused with a message on PvP maps, ignored
		/// silently within the interval, refused with a message while the player is dead, and
		/// otherwise used by their current sheet.
		/// </summary>
		public void OnSpring(int level = 0, bool xpSkill = false)
		{
			UserEntity player = EntityManager.GetInstance().GetUserEntity();
			if (player == null)
			{
				return;
			}

			if (ShortcutType == EntitySheet.SheetType.Sphrase)
			{
				LastSpringTime = Time.time;
				if (player != null)
				{
					player.AttackImpl(Slot, level, xpSkill);
				}

			}
            
            // Example: last use at 10.0 and now 11.5 gives 1.5, which is not above 2.0, so the
            // press is ignored; at 12.1 it goes ahead.
            bool spriggTime = (Time.time - LastSpringTime) > mItemSpringLeastInterval ? true : false;
			if (ShortcutType == EntitySheet.SheetType.Item)
			{
				bool bPvpMap = DungeonManager.GetInstance().GetPvP();

                if (bPvpMap)
                {
                    MessageCodeMgr.GetInstance().ShowMessage("PVP_USE_DRUG_FORBID");
                }
                else if (spriggTime)
                {
                    if (player.EntityIsDead())
                    {
                        MessageCodeMgr.GetInstance().ShowMessage("OP_DENY_DEATH");
                    }
                    else
                    {
                        // The timestamp changes only when an item is actually used, so refused
                        // presses do not restart the interval.
                        LastSpringTime = Time.time;
                        int nSheetID = RSingleton<DBRoot>.GetInstance().GetValue32(mSheetID);
                        EntitySheet entitySheet = SheetManager.GetInstance().GetSheetByID((uint)nSheetID);
                        player.OnUseItemInBag(entitySheet as ItemSheet);									
                    }
                }
			}
            
		}
	};

	public class ShortcutManager : Singleton<ShortcutManager>
	{
		private List<Shortcut> mShortcutList = new List<Shortcut>();

        /// <summary>
        /// Item counts last seen in slots 6, 7 and 8, written by Shortcut.UpdateChanges.
        /// </summary>
        public short mHpNum;
        public short mMpNum;
        public short mHpMpNum;
        /// <summary>
        /// Stops Load from rebuilding the list until Clear resets this flag.
        /// </summary>
        private bool mIsLoad = false;

		public List<Shortcut> ShortcutList
		{
			get
			{
				return mShortcutList;
			}
		}

		/// <summary>
		/// If the SHORTCUT branch is missing, mIsLoad stays false and a later call tries again.
		/// Children are looked up by their decimal index as name, and missing ones are skipped, so
		/// when there are gaps a list position can differ from ShortcutIndex.
		/// </summary>
		public void Load()
		{
			if (mIsLoad)
			{
				return;	
			}
			const string branchPath = "SHORTCUT";
			int nServerBranch = RSingleton<DBRoot>.GetInstance().GetServerDBBranch(branchPath);
			if (!DBRoot.CheckBranchNode(nServerBranch))
			{
				return;
			}
			mShortcutList.Clear();
            for (int i = 0; i < DBNodeCount.SHORTCUT__COUNT; i++)
			{
				int nBranch = RSingleton<DBRoot>.GetInstance().GetBranch(nServerBranch, i.ToString());
				if (DBRoot.CheckBranchNode(nBranch))
				{
					Shortcut shortCut = new Shortcut();
					shortCut.Build(nBranch, i);
					mShortcutList.Add(shortCut);
				}

			}

			mIsLoad = true;
		}

        public void Init()
        {
            Clear();
        }

		/// <summary>
		/// The branch is cleared and the buttons and entries are reset before the list is emptied,
		/// because ResetShortCut walks mShortcutList.
		/// </summary>
		public void Clear()
		{
			ClearShortCutDB();
			ResetShortCut();

			mShortcutList.Clear();
			mIsLoad = false;
		}

		private void ClearShortCutDB()
		{
			const string branchPath = "SHORTCUT";
			
			int nServerBranch = RSingleton<DBRoot>.GetInstance().GetServerDBBranch(branchPath);
			if ( ! DBRoot.CheckBranchNode(nServerBranch) )
			{
				return;
			}
			RSingleton<DBRoot>.GetInstance().ClearBranch(nServerBranch, true);
		}

		/// <summary>
		/// Returns false without touching any entry when the UI manager or the PSB_SkillBar window
		/// is missing; otherwise it empties each button and clears each entry.
		/// </summary>
		public bool ResetShortCut()
		{
			if (GameUIManager.instance == null)
				return false;
            GameUIPanelBase temp = GameUIManager.instance.GetWindow("PSB_SkillBar");

            UISkillBar skillBar = temp as UISkillBar;
			if ( null == skillBar ) 
				return false;

			if ( skillBar.shortcutButtons != null )
			{
				for ( int i = 0; i < skillBar.shortcutButtons.Length; i++ )
				{
					if ( skillBar.shortcutButtons[i] != null )
					{
						skillBar.shortcutButtons[i].ClearItem();
					}				
				}
			}
			for (int i = 0; i < mShortcutList.Count; i++)
			{
				mShortcutList[i].Clear();
			}

			return true;
		}
        /// <summary>
        /// Passes bOpen to SetRunSpring on every skill bar button, and returns false when the skill
        /// bar window is not found.
        /// </summary>
        public bool OpenShortCut(bool bOpen)
        {
            GameUIPanelBase temp = GameUIManager.instance.GetWindow("PSB_SkillBar");

            UISkillBar skillBar = temp as UISkillBar;
            if (null == skillBar)
                return false;

            if (skillBar.shortcutButtons != null)
            {
                for (int i = 0; i < skillBar.shortcutButtons.Length; i++)
                {
                    if (skillBar.shortcutButtons[i] != null)
                    {
                        skillBar.shortcutButtons[i].SetRunSpring(bOpen);
                    }
                }
            }

            return true;
        }

		/// <summary>
		/// Index is the list position, not the server slot or ShortcutIndex; an index out of range
		/// returns null.
		/// </summary>
		public Shortcut GetShotcut(int index)
		{
			if (index >= 0 && mShortcutList != null && index < mShortcutList.Count)
			{
				return mShortcutList[index];
			}
			
			return null;
		}
		
		/// <summary>
		/// Only a drag from the skill list sends anything: the phrase in source slot srcIndex goes
		/// to destIndex, cast to byte, which keeps only its low 8 bits. Any other source only logs
		/// an error, and the destination type is not checked.
		/// </summary>
		public void OnReplace(TInventory srcGridType, int srcIndex, TInventory destGridType, int destIndex)
		{
			if (srcGridType == TInventory.SkillList)
			{
				Phrase phrase = PhraseManager.GetInstance().GetPhraseBySlot(srcIndex);
				if (phrase != null)
				{
					T3MsgHandle.MsgShortcut.SendUpdateShortcut((byte)destIndex, 0, 1, phrase.SheetID, (ushort)srcIndex);
				}
			}
			else
			{
				Debug.LogError("Only skill list can put into shortcut");
			}
		}
		
		/// <summary>
		/// Sends 2 where OnReplace sends 1, with zero sheet and slot; the inventory argument is not
		/// used.
		/// </summary>
		public void OnDiscard(TInventory inventory, int index)
		{
			T3MsgHandle.MsgShortcut.SendUpdateShortcut((byte)index, 0, 2, 0, 0);
		}
		
		/// <summary>
		/// Stops at the first phrase shortcut with a matching slot, even if it has no listener, and
		/// returns early when the phrase for the slot is missing.
		/// </summary>
		public void SetPhraseCDTime(Int16 slot)
		{
            for (int i = 0; i < mShortcutList.Count; i++)
			{
				Shortcut shortCut = mShortcutList[i];
				if (shortCut == null || shortCut.ShortcutType != EntitySheet.SheetType.Sphrase || shortCut.Slot != slot)
				{
					continue;
				}
				if (shortCut.OnCDTimeChanged == null)
				{
					break;
				}

				Phrase phrase = PhraseManager.GetInstance().GetPhraseBySlot(slot);
				if (phrase == null)
				{
					return;
				}
				shortCut.OnCDTimeChanged(phrase.MaxCDTime, phrase.CDTime);
				break;
			}	
		}
		
		/// <summary>
		/// Only slot 0 is handled. The loop does not stop at the first match, so every phrase
		/// shortcut on slot 0 posts its own GESpecialSkillEffect event with the slot, 0 and the
		/// phrase's activation flag.
		/// </summary>
		public void SetSpecialSkillEffect(int slot)
		{
            if (slot != 0)
                return;
            for (int i = 0; i < mShortcutList.Count; i++)
            {
                Shortcut shortCut = mShortcutList[i];
                if (shortCut == null || shortCut.ShortcutType != EntitySheet.SheetType.Sphrase || shortCut.Slot != slot)
                {
                    continue;
                }
                Phrase phrase = PhraseManager.GetInstance().GetPhraseBySlot(slot);
                if (phrase == null)
                {
                    return;
                }
                ClientEvent e = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                if (e != null)
                {
                    e.SetID(GameEventID.GESpecialSkillEffect);
                    e.AddParameter(slot);
                    e.AddParameter(0);
                    e.AddParameter(phrase.ActiviateFlag);
                    RealSingleton<ClientEventManager>.Instance.PushEvent(e);
                }
            }	
		}

		/// <summary>
		/// The listener receives the opposite of disable, so disable set to true reports invalid;
		/// only the first matching shortcut is considered.
		/// </summary>
		public void SetPhrasValidate(Int16 slot, bool disable)
		{
            for (int i = 0; i < mShortcutList.Count; i++)
			{
				Shortcut shortCut = mShortcutList[i];
				
				if (shortCut == null || shortCut.ShortcutType != EntitySheet.SheetType.Sphrase || shortCut.Slot != slot)
				{
					continue;
				}
				
				if (shortCut.OnCostValidate == null)
				{
					break;
				}
				
				shortCut.OnCostValidate( ! disable);
				
				break;
			}
		}

		public void SetPhraseClientCD(float ctime, short slot)
		{
		}

		/// <summary>
		/// Runs only when list positions 2 to 5 all have an empty atlas. It then fills them in
		/// order with learned initiative phrases that are draggable, not passive and above level 0,
		/// leaving out the phrase in slot 1. Example: three such phrases fill positions 2, 3 and 4
		/// and leave 5 empty. Each fill is a server request, so icons change only when the branches
		/// update. The list needs at least six entries.
		/// </summary>
		public void FillSkillShortcut()
		{
			bool bEmpty = true;
			Shortcut shortCut = null;

            for (int i = 2; i <= 5; i++)
			{
                shortCut = mShortcutList[i];
				if (shortCut == null)
				{
					continue;
				}

				if (shortCut.Atlas != string.Empty)
				{
					bEmpty = false;
				}
			}

			if (bEmpty == true)
			{
				List<Phrase> phrases = PhraseManager.GetInstance().GetInitiativePhraseList();
				List<Phrase> learnedPhrases = new List<Phrase>();
				
				for (int i = 0, count = phrases.Count; i < count; ++i) 
				{
					Phrase phraseItem = phrases[i];
					Phrase phraseTemp = null;
					if (phraseItem == null || phraseItem.GetSkillInfo() == null || !phraseItem.GetSkillInfo().IsDrag 
					    || phraseItem.GetSkillInfo().IsPassive)
					{
						continue;
					}
					
					phraseTemp = PhraseManager.GetInstance().GetLearnedPhraseBySkillID(phraseItem.GetSkillInfo().ID);
					if (phraseTemp == null || phraseTemp == PhraseManager.GetInstance().GetPhraseBySlot(1) 
						|| phraseTemp.GetSkillLevel() <= 0)
					{
						continue;
					}
					learnedPhrases.Add(phraseTemp);
				}

				int phraseCount = learnedPhrases.Count;
				int have = 0;
				
                for (int num = 2; num <= 5; num++)
				{
					shortCut = mShortcutList[num];
					if (shortCut == null)
					{
						continue;
					}
					
					if (have < phraseCount) 
					{
						// The source is the phrase's own slot, and the destination is the
						// shortcut's server index, not its list position.
						ShortcutManager.GetInstance().OnReplace(
							Common.TInventory.SkillList, learnedPhrases[have].Slot, 
							Common.TInventory.ShortcutList, shortCut.ShortcutIndex);
						
						++have;
					}

				}
			}
		}
	};

    /// <summary>
    /// Forwards every update to OnUpdateChanges, whichever node changed, and does nothing while the
    /// callback is unset.
    /// </summary>
    public class SpecialPropertyDBObserver : IPropertyObserver
    {
        public delegate void UpdateChanges();
        public UpdateChanges OnUpdateChanges;
        public override void Update(int node)
        {
            if (OnUpdateChanges != null)
                OnUpdateChanges();
        }
    };

	/// <summary>
	/// Value reads the database on every access through the leaf handle stored by Init, so it
	/// always reflects the leaf's current contents.
	/// </summary>
	public class SpecialProperty
	{
		public int Value
		{
			get
			{
				return RSingleton<DBRoot>.GetInstance().GetValue32(mValueLeaf);
			}
		}

		int mValueLeaf;

		public SpecialPropertyType mPropertyType;
		public SpecialPropertyStateType mEffectType;
		
		public string mShowName;

		public SpecialProperty()
		{
			// The NB_ enum values mark a property that has not been initialised yet.
			mPropertyType = SpecialPropertyType.NB_SpecialPropertyType;
			mEffectType = SpecialPropertyStateType.NB_SpecialProperty;

			mShowName = string.Empty;
		}

		public void Init(SpecialPropertyType propertyType, SpecialPropertyStateType propertyEffectType, int valueBranch)
		{
			mEffectType = propertyEffectType;
			mPropertyType = propertyType;

			// The name key is the two enum names joined by an underscore.
			mShowName = GalsaTix.StringManagerParser.instance().GetStaticStringVal(string.Format("{0}_{1}", propertyType, propertyEffectType));
			mValueLeaf = RSingleton<DBRoot>.GetInstance().GetLeaf(valueBranch, ":VALUE");
		}
	}
}

/*
 * Keeps the client's view of the player's team, fed by observers on the server data tree under the
 * GROUP and USER branches. Load runs once after login. It creates fixed-size slot lists for mates
 * and applicants, then registers per-slot observers that write member, HP/MP and position values
 * into TeamElement entries and push UI events. Leaf observers track own identity, in-team state,
 * leader index and own index, and TeamManager caches these values. TeamVisualInfo builds a preview
 * model for one slot from packed appearance values and attaches any weapon before signalling the
 * UI.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Common;
using ZenraLix;
using T3Sheets;
using GalsaTix;
using UnityEngine;
namespace FenteDex
{
	/// <summary>
	/// Lazily created single instance; the observers below reach the slot lists through
	/// GetInstance.
	/// </summary>
	class TeamManager
	{
		//单件
		static TeamManager mInstance = null;
		//自己在队伍中的索引
		private byte mIndex = 0;
		//队长在数据中的索引(0-7)
		private byte mLeaderIndex = 0;
		//自己是否是队长
		private bool mIsLeader = false;
		
		//队伍中队友的信息
		public List<TeamElement> TeamMates = new List<TeamElement>();
		//申请入队人员信息
		public List<TeamElement> TeamApplyers = new List<TeamElement>();
		//用于队友形象显示
		public List<TeamVisualInfo> TeamMatesVisual = new List<TeamVisualInfo>();
		//用于申请入队人员形象显示
		public List<TeamVisualInfo> TeamApplyersVisual = new List<TeamVisualInfo>();

		/// <summary>
		/// The observer objects are fields so that Load can set their callbacks and register these
		/// same instances.
		/// </summary>
		IndenttiyObserver mIdentityObserver = new IndenttiyObserver();
		TeamStateObserver mTeamStateObserver = new TeamStateObserver();
        TeamIndexObserver mTeamLeaderObserver = new TeamIndexObserver();
        TeamIndexObserver mTeamMyIndexObserver = new TeamIndexObserver();

		/// <summary>
		/// Leaf and node handles from the data tree; 0 means Load has not looked them up, which
		/// InTeam checks.
		/// </summary>
		int mIdentity	= 0;
		int mTeamState	= 0;
        int mLeaderLeaf = 0;
        int mMyIndex	= 0;

		StringBuilder mStrBuilder = new StringBuilder(32);
		bool mIsLoad = false;

		public TeamManager()
		{ }

		public static TeamManager GetInstance()
		{
			if (mInstance == null)
			{
				mInstance = new TeamManager();
			}
			return mInstance;
		}

		public void Init()
		{
			Clear();
		}

		//初始化清除所有的数据
		public void Clear()
		{
			// Resets cached state, the slot lists and the server GROUP branch, and clears mIsLoad
			// so that Load will rebuild the lists.
			mIndex = 0;
			mLeaderIndex = 0;
			mIsLeader = false;

			TeamMates.Clear();
			TeamApplyers.Clear();
			TeamMatesVisual.Clear();
			TeamApplyersVisual.Clear();

			mIdentity = 0;
			mTeamState = 0;
            mLeaderLeaf = 0;
			mMyIndex = 0;
			mIsLoad = false;

			ClearDB();
		}

		private void ClearDB()
		{
			//组队数据
			int node = RSingleton<DBRoot>.GetInstance().GetServerDBBranch("GROUP");
			RSingleton<DBRoot>.GetInstance().ClearBranch(node, true);
		}

		//在游戏登陆的时候调用加载所有的内存数据观察者接口类
		public void Load()
		{
			// This guard makes Load run once until Clear; without it, a second call would double
			// the slot lists and the observer registrations.
			if (mIsLoad == true)
			{
				return;
			}

			// The observers index these lists by slot number, so the slots must exist before the
			// observers are registered below; both lists get GROUP_MEMBER_COUNT slots.
			for (byte i = 0; i < DBNodeCount.GROUP_MEMBER_COUNT; ++i)
			{
				TeamVisualInfo visual = new TeamVisualInfo(i, TeamPersonType.Mate);
				TeamMatesVisual.Add(visual);

				TeamVisualInfo applyVisual = new TeamVisualInfo(i, TeamPersonType.Applyer);
				TeamApplyersVisual.Add(applyVisual);

				TeamMates.Add(new TeamElement());
				TeamApplyers.Add(new TeamElement());
			}

			//注册组队数据回调
			DBRoot dbRoot = RSingleton<DBRoot>.GetInstance();

			// Update in each observer calls its delegate without a null check, so the callbacks
			// are set before any observer is registered.
			mTeamStateObserver.StateUpdate = OnUpdateMyState;
			mTeamLeaderObserver.OnIndexChanged = OnLeaderChanged;
			mTeamMyIndexObserver.OnIndexChanged = OnMyIndexChanged;
            mIdentityObserver.OnMyIndentityChanged = OnMyIdentityChanged;

			int node = RSingleton<DBRoot>.GetInstance().GetServerDBBranch("GROUP");
			for (byte i = 0; i < DBNodeCount.GROUP_MEMBER_COUNT; ++i)
			{
				// Resetting Length reuses the builder, giving branch names such as GROUP_MEMBER0
				// and GROUP_MEMBER1.
				mStrBuilder.Length = 0;
				mStrBuilder.AppendFormat("GROUP_MEMBER{0}", i.ToString());

				int memberNode = dbRoot.GetBranch(node, mStrBuilder.ToString());
                TeamMemberObserver observer = new TeamMemberObserver(i, TeamPersonType.Mate);
				dbRoot.AddBranchObserver(memberNode, observer);
			}

			for (byte i = 0; i < DBNodeCount.GROUP_APPLYER_COUNT; ++i)
			{
				mStrBuilder.Length = 0;
				mStrBuilder.AppendFormat("GROUP_APPLYER{0}", i.ToString());

				int memberNode = dbRoot.GetBranch(node, mStrBuilder.ToString());
				TeamMemberObserver observer = new TeamMemberObserver(i, TeamPersonType.Applyer);
				dbRoot.AddBranchObserver(memberNode, observer);
			}

			// Each dynamic slot has HPMP and POS sub-branches, each with its own observer that
			// writes into TeamMates at that slot.
			for (byte i = 0; i < DBNodeCount.GROUP_MEM_DYN_COUNT; ++i)
			{
				mStrBuilder.Length = 0;
				mStrBuilder.AppendFormat("GROUP_MEM_DYN{0}", i.ToString());

				int memberNode = dbRoot.GetBranch(node, mStrBuilder.ToString());
                
                //注册HPMP队友动态数据改变的观察者
                int hpmpNode = dbRoot.GetBranch(memberNode, "HPMP");
                TeamHPMPObserver hpmpObserver = new TeamHPMPObserver(i);
                dbRoot.AddBranchObserver(hpmpNode, hpmpObserver);

                //注册位置观察者
                int posNode = dbRoot.GetBranch(memberNode, "POS");
                TeamPostionObserver posObserver = new TeamPostionObserver(i);
                dbRoot.AddBranchObserver(posNode, posObserver);
			}

			//设置自己身份的接口
			int node2 = dbRoot.GetServerDBBranch("USER");
			// Identity and in-team flags are leaves on the USER branch; the leader index and own
			// index are leaves on GROUP.
			mIdentity = dbRoot.GetLeaf(node2, ":TEAM_LEADER");
			dbRoot.AddLeafObserver(mIdentity, mIdentityObserver);


			//队伍状态
			mTeamState = dbRoot.GetLeaf(node2, ":TEAM_MEMBER");
			dbRoot.AddLeafObserver(mTeamState, mTeamStateObserver);

			//队长索引注册回调
			mLeaderLeaf = dbRoot.GetLeaf(node, ":LEADER_INDEX");
			dbRoot.AddLeafObserver(mLeaderLeaf, mTeamLeaderObserver);
            //自己的索引
			mMyIndex = dbRoot.GetLeaf(node, ":MY_INDEX");
            dbRoot.AddLeafObserver(mMyIndex, mTeamMyIndexObserver);

			// Team menu requests come through the event system, not through the data tree.
			RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIShowTeamMenu, OnShowTeamMenu);

			mIsLoad = true;
        }

		/// <summary>
		/// The first event parameter is the data set index as text; Convert.ToUInt32 throws on
		/// non-numeric text. The menu window opens, then the panel's static index is set.
		/// </summary>
		private void OnShowTeamMenu(ClientEvent eve)
		{
			string strId = string.Empty;
			eve.GetParameter<string>(ref strId, 0);
			uint dataid = Convert.ToUInt32(strId);

			GameUIManager.instance.ShowWindow("PME_Menu", true);
			TeamMenuPanel.DataSetIndex = dataid;
		}

		// In a team the mates' heads show; out of it they close.
		private void OnUpdateMyState()
		{
			bool inTeam = RSingleton<DBRoot>.GetInstance().GetValueBool(mTeamState);
			GameUIManager.instance.ShowWindow("PTH_TeamHead", inTeam);
		}

		public bool InTeam()
		{
			// Checking the handle for 0 first makes calls made before Load return false instead of
			// reading an unset leaf.
			return mTeamState != 0 && RSingleton<DBRoot>.GetInstance().GetValueBool(mTeamState);
		}

		private void OnLeaderChanged()
		{
			// The leaf's 8-bit value is cached for GetLeaderIndex before the event is pushed, so
			// listeners read the new value.
			mLeaderIndex = (byte)RSingleton<DBRoot>.GetInstance().GetValue8(mLeaderLeaf);

			ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
			if (eve != null)
			{
				eve.SetID(GameEventID.GEUITeamLeaderChanged);
				RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
			}
		}

        private void OnMyIndexChanged()
        {
            // The value is only cached; unlike a leader change, a change of own index raises no
            // event.
            mIndex = (byte)RSingleton<DBRoot>.GetInstance().GetValue8(mMyIndex);
        }

		//当自己身份发生变化的时候
		private void OnMyIdentityChanged()
		{
			// Cached before the event so that listeners calling IsLeader see the new value.
			mIsLeader = RSingleton<DBRoot>.GetInstance().GetValueBool(mIdentity);

			ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
			if (eve != null)
			{
				eve.SetID(GameEventID.GEUITeamIdentityChanged);
				RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
			}
		}

		//判断自己是不是队长
		public bool IsLeader()
		{
			return mIsLeader;
		}

		//获得自己的索引
		public byte GetMIndex()
		{
			return mIndex;
		}

		//获得队长的索引值
		public byte GetLeaderIndex()
		{
			return mLeaderIndex;
		}
	}

	//存储队友以及申请入队人员的形象
	class TeamVisualInfo
    {
        private PlayerSpawn playerSpawn = new PlayerSpawn();
        private byte mIndex;

        private TeamPersonType mPersonType = TeamPersonType.Invalid;

        private VisualPropertyInfo visualInfo = new VisualPropertyInfo();

        /// <summary>
        /// Previous packed appearance values, passed to UpdateVPA and UpdateVPC alongside the new
        /// ones; they start at 0.
        /// </summary>
        private VisualPropertyInfo.UnionVPA oldVpa = new VisualPropertyInfo.UnionVPA();
        private VisualPropertyInfo.UnionVPC oldVpc = new VisualPropertyInfo.UnionVPC();

        private GameObject obj = null;

        ExStaticWeapon mWeapon;
        Camera FullAvatarCam = null;
        Material mHeadMaterial = null;
        Material mFullMaterial = null;

        public TeamVisualInfo(byte i, TeamPersonType type)
        {
			mIndex = i;
            mPersonType = type;

            oldVpa.VProperty64 = 0;
            oldVpc.VProperty64 = 0;
        }

        //每当玩家队友属性发生改变的时候需要更新外形
        public void updateVisualInfo(ulong vpa, ulong vpc)
        {
            // Both values 0 means the slot is empty. The model is destroyed and the visual-ok
            // event still fires so the UI can clear the slot. The previous values are left as they
            // were.
            if (vpa == 0 && vpc == 0)
            {
                GameObject.Destroy(obj);
                mHeadMaterial = null;
                mFullMaterial = null;

				ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
				if (eve != null)
				{
							eve.SetID(GameEventID.GEUITeamMatesVisualOk);
							eve.AddParameter(mIndex);
							eve.AddParameter(mPersonType);
					RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
				}
                return;
            }

            VisualPropertyInfo.UnionVPC vpcInfo;
            vpcInfo = new VisualPropertyInfo.UnionVPC();
            VisualPropertyInfo.UnionVPA vpaInfo;
            vpaInfo = new VisualPropertyInfo.UnionVPA();

            vpaInfo.VProperty64 = vpa;
            vpcInfo.VProperty64 = vpc;
            visualInfo.Head = null;

            // New and previous values go in together; the previous ones are replaced only at the
            // end.
            visualInfo.UpdateVPA(vpaInfo, oldVpa, true);
            visualInfo.UpdateVPC(vpcInfo, oldVpc, false);

			// Default clothing comes from the character sheet for the race packed in the VPC
			// value; with no sheet, this step is skipped.
			CharacterSheet sheet = SheetManager.GetInstance().GetSheetByRace((ERace)vpcInfo.Race);
			if (sheet != null)
			{
				visualInfo.SetDefaultClothe(sheet.mMeshName, sheet.mColorName);
			}

            playerSpawn.ClearObj();
			// Building continues in OnPlayerCreated, registered here as the spawn's load-complete
			// handler.
			playerSpawn.RegisterLoadCompleteEvent(OnPlayerCreated);

            oldVpa = vpaInfo;
            oldVpc = vpcInfo;
        }

        private void OnPlayerCreated()
        {
			// Unregisters at once, so each registration yields one callback.
			playerSpawn.UnRegisterLoadCompleteEvent(OnPlayerCreated);

            // The first build creates, places and poses the model; later builds regenerate into
            // the existing object.
            if (obj == null)
            {
                //重新载入
                obj = playerSpawn.Generate();

                //位置
                Vector3 scale = obj.transform.localScale;
				// Each slot gets its own vertical offset: slot 0 goes to -5000 and slot 2 to
				// (2+5)*-1000 = -7000.
				int index = (mIndex + 5) * -1000;
				obj.transform.localPosition = new Vector3(0, index, 0);
                obj.transform.localScale = scale;
    
                //角度
                obj.transform.localRotation = Quaternion.identity;
                obj.transform.Rotate(Vector3.up, 90);
                
                // Mates and applicants are put on different layers; any other type keeps the
                // layers it was generated with.
                switch (mPersonType)
                {
                    case TeamPersonType.Mate:
                        ObjectCommon.SetObjAllChildLayer(obj, (byte)LayerMask.NameToLayer("SPC"));
                        break;
                    case TeamPersonType.Applyer:
                        ObjectCommon.SetObjAllChildLayer(obj, (byte)LayerMask.NameToLayer("User"));
                        break;
                    default:
                        break;
                }

                // The stand clip is looped only when the model has one.
                if (obj.animation["stand"] != null)
                {
                    obj.animation["stand"].wrapMode = WrapMode.Loop;
                    obj.animation.Play("stand");
                }
            }
            else
            {
                //重新刷新外形
                obj = playerSpawn.Generate(obj);
            }

            // The weapon step ends the chain; OnEveryThingOk runs only after it.
            OnWeaponCreated(visualInfo.AttachItemSheet, visualInfo.FX);
        }

        private void OnWeaponCreated(T3Sheets.ItemSheet itemSheet, ItemSheet.S_StaticFX fx)
        {
            // With no weapon sheet: if none is equipped, finish at once; otherwise unequip the old
            // weapon and finish from its load-complete callback.
            if (itemSheet == null)
            {
                if (mWeapon == null)
                {
                    OnEveryThingOk();
                    return;
                }
                else
                {
                    mWeapon.RegisterLoadCompleteHanle(OnEveryThingOk);
                    mWeapon.UnEquip(false);
                    mWeapon = null;
                }
                return;
            }

            // The weapon object is reused across updates and equipped onto the model's transform.
            if (mWeapon == null)
            {
                mWeapon = new ExStaticWeapon();
            }

            mWeapon.RegisterLoadCompleteHanle(OnEveryThingOk);
            mWeapon.EquipInstance(itemSheet, obj.transform, true);
        }

        private void OnEveryThingOk()
        {
			// Both person types raise the same event with slot and type; any other type raises
			// nothing.
			switch (mPersonType)
			{
				case TeamPersonType.Mate:
					{
						ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
						if (eve != null)
						{
									eve.SetID(GameEventID.GEUITeamMatesVisualOk);
									eve.AddParameter(mIndex);
									eve.AddParameter(mPersonType);
							RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
						}
					}
					break;

				case TeamPersonType.Applyer:
					{
						ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
						if (eve != null)
						{
									eve.SetID(GameEventID.GEUITeamMatesVisualOk);
									eve.AddParameter(mIndex);
									eve.AddParameter(mPersonType);
							RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
						}
					}
					break;
				default:
					break;
			}
        }
        
        public Material getFullMaterial()
        {
            return mFullMaterial;
        }

        public Material getHeadMateria()
        {
            return mHeadMaterial;
        }        
    }

	/// <summary>
	/// Per-slot snapshot for a mate or applicant. TeamMemberObserver fills the identity fields,
	/// while the HP/MP and position observers fill the rest.
	/// </summary>
	class TeamElement
	{
		public byte 	Level;
		public int 		NameId;
		public ERole	Role;
		
		public int 		curHp;
		public int 		maxHp;
		public int 		curMp;
		public int 		maxMp;

		public uint 	DataSetIndex;
		public int		posX;
		public int		posY;
		public ushort	mapId;
	}

    /// <summary>
    /// One observer per slot and person type; on any change under its branch, it rereads name id,
    /// level, role and data set index by name and narrows the 64-bit values.
    /// </summary>
    public class TeamMemberObserver : IPropertyObserver
	{
		private byte mIndex;
		private TeamPersonType mType;

		public TeamMemberObserver(byte i, TeamPersonType type)
		{
			mIndex = i;
			mType = type;
		}

        public override void Update(int node)
        {
            DBRoot dbRoot = RSingleton<DBRoot>.GetInstance();
            // The type picks the list, and the slot must already exist from Load or the indexer
            // throws.
            List<TeamElement> list = mType == TeamPersonType.Mate ? TeamManager.GetInstance().TeamMates : TeamManager.GetInstance().TeamApplyers;
            TeamElement element = list[mIndex];
            element.NameId = (int)dbRoot.GetValue64ByName(node, ":NAMEID");
            element.Level = (byte)dbRoot.GetValue64ByName(node, ":LEVEL");
            element.Role = (ERole)dbRoot.GetValue64ByName(node, ":ROLE");
            element.DataSetIndex = (uint)dbRoot.GetValue64ByName(node, ":DATASETINDEX");

            ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (eve != null)
            {
                // Carries slot and type, the same parameters TeamVisualInfo sends with this event
                // id.
                eve.SetID(GameEventID.GEUITeamMatesVisualOk);
                eve.AddParameter(mIndex);
                eve.AddParameter(mType);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
            }
        }
    }

    /// <summary>
    /// Forwards any change of its leaf to the delegate set in TeamManager.Load.
    /// </summary>
    public class IndenttiyObserver : IPropertyObserver
	{
		public delegate void Change();
		public Change OnMyIndentityChanged;

		public IndenttiyObserver()
		{ }

		public override void Update(int node)
		{
			OnMyIndentityChanged();
		}
	}

	//当队伍状态发生变化的时候
	public class TeamStateObserver : IPropertyObserver
	{
		public delegate void Change();
		public Change StateUpdate;
		public TeamStateObserver()
		{}

		public override void Update(int node)
		{
			StateUpdate();
		}
	}

	//队伍索引改变
	public class TeamIndexObserver : IPropertyObserver
	{
		public delegate void Change();
		public Change OnIndexChanged;
		public TeamIndexObserver()
		{}

		public override void Update(int node)
		{
			OnIndexChanged();
		}
	}

    //变量更新接口
    public class TeamHPMPObserver : IPropertyObserver
    {
        private byte mIndex;

        public TeamHPMPObserver(byte i)
        {
            mIndex = i;
        }

        /// <summary>
        /// Writes only into TeamMates, at this observer's slot.
        /// </summary>
        public override void Update(int node)
        {
            DBRoot dbRoot = RSingleton<DBRoot>.GetInstance();
            
            TeamElement element = TeamManager.GetInstance().TeamMates[mIndex];
            if (element == null)
            {
                return;
            }

            // Current and max values are all reread on any change in the branch, then one event
            // carries the slot index.
            element.curHp = (int)dbRoot.GetValue64ByName(node, ":CHP");
            element.curMp = (int)dbRoot.GetValue64ByName(node, ":CMP");
            element.maxHp = (int)dbRoot.GetValue64ByName(node, ":MHP");
            element.maxMp = (int)dbRoot.GetValue64ByName(node, ":MMP");

            UpdateData();

        }

        private void UpdateData()
        {
            ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (eve != null)
            {
                eve.SetID(GameEventID.GEUITeamMemHPMPChanged);
                eve.AddParameter(mIndex);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
            }
        }
    }

    //变量更新接口
    public class TeamPostionObserver : IPropertyObserver
    {
        private byte mIndex;

        public TeamPostionObserver(byte i)
        {
            mIndex = i;
        }

        public override void Update(int node)
        {
            DBRoot dbRoot = RSingleton<DBRoot>.GetInstance();

            TeamElement element = TeamManager.GetInstance().TeamMates[mIndex];
            if (element == null)
            {
                return;
            }

            // Coordinates are narrowed from 64-bit values to int and the map id to ushort before
            // the position event is pushed.
            element.posX = (int)dbRoot.GetValue64ByName(node, ":X");
            element.posY = (int)dbRoot.GetValue64ByName(node, ":Y");
            element.mapId = (ushort)dbRoot.GetValue64ByName(node, ":MAPID");
            UpdateData();
        }

        private void UpdateData()
        {
            ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (eve != null)
            {
                eve.SetID(GameEventID.GEUITeamMemPositionChanged);
                eve.AddParameter(mIndex);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
            }
        }
    }
}

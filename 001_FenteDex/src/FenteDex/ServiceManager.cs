/*
 * Keeps the server list decoded from JSON and the shard the player picked, and answers queries
 * with defaults (0, empty string, false) until a list is loaded. DecodeShardsFromJson must succeed
 * before selection works. Assigning ActiveServerID then finds the shard by virtual_id, builds the
 * resource path from its address and version, calls StreamingLoader and stores the ID in
 * PlayerPrefs. Per-shard addresses and versions are optional: empty or zero values fall back to
 * the list-wide unified ones. ChangeRecomSrv picks the two recommended server IDs from shard
 * states.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace FenteDex
{
	public class ServiceManager:Singleton<ServiceManager>
	{
		/// <summary>
		/// Compared with ShardInfo.srd_state by ordinal, so the member order fixes the integer
		/// values: 0 normal, 1 hot, 2 new, 3 recommended.
		/// </summary>
		public enum EShardState
		{
			SS_Normal,
			SS_Hot,
			SS_New,
			SS_Recommended,
		}
		
		/// <summary>
		/// AppForceUpgrade casts DomainInfo.result_code straight to this enum, so 0 reads as
		/// CC_UpdateList and 3 as CC_None; reordering members changes how codes are read.
		/// </summary>
		public enum EControlCode
		{
			CC_UpdateList,
			CC_AppCanUpgrade,
			CC_AppForceUpgrade,
			CC_None,
		}
		
		/// <summary>
		/// JsonMapper fills these by field name, so names must match the JSON keys. An empty
		/// data_addr or login_addr, or a data_version of 0 or less, means the DomainInfo unified
		/// value applies.
		/// </summary>
		public class ShardInfo
		{
			public int virtual_id;
			public int srd_id;
			public string srd_name;
			public int srd_state;
			public bool srd_opened;
			public string data_addr;
			public int data_version;
	
			public string login_addr;
		}
		
		public class DomainInfo
		{
			public int result_code;
			public int list_version;
			public string unified_data_addr;
	
			public string unified_login_addr;
			public int data_version;
	
			public string app_upgrade_addr;
			public bool all_closed;
	
			public List<ShardInfo> shards;
		}
		DomainInfo mShardsList;
		int mActiveServerID;
		ShardInfo mActiveShard;
		string mDataPath = string.Empty;
		int[] mRecommendSrv = new int[2];
		
		public string DataPath
		{
			get
			{
				return mDataPath;
			}
		}
		
		/// <summary>
		/// Example: shard data_version 0 and list data_version 10203004 give 10203004, while a
		/// shard value of 10300000 would win. Returns 0 until a list is loaded and a shard is
		/// chosen.
		/// </summary>
		public int GetVersionToInt32
		{
			get
			{
				if(null == mShardsList)
				{
					return 0;
				}
				if(null == mActiveShard)
				{
					return 0;
				}
				if(mActiveShard.data_version > 0)
				{
					return mActiveShard.data_version;
				}
				
				return mShardsList.data_version;
			}
		}
		
		public string GetVersionToString
		{
			get
			{
				if(null == mActiveShard)
				{
					return "V0.0.0.0";
				}
				string ver = ChangeInt2Text(GetVersionToInt32);
				return string.Format("V{0}",ver);
			}
		}
		
		public static string ChangeInt2Text(int vs)
		{
			if (vs <10000000)
			{
				return "0.0.0.0";
			}
			int version = Convert.ToInt32(vs);
			int dev = version / 10000000;
			version = version - dev * 10000000;
			int bb = version / 100000;
			version = version - bb * 100000;
			int ccc = version / 1000;
			version = version - ccc * 1000;
			//组合起来转换为文本返回
			return string.Format("{0}.{1}.{2}.{3}", dev, bb, ccc, version);
		}
		
		public int FirstServerID
		{
			get
			{
				if(null == mRecommendSrv || mRecommendSrv.Length < 1)
				{
					return 0;
				}
				return mRecommendSrv[0];
			}
		}
		
		public int SecondServerID
		{
			get
			{
				if(null == mRecommendSrv || mRecommendSrv.Length < 2)
				{
					return 0;
				}
				return mRecommendSrv[1];
			}
		}
		
		public int ActiveShardID
		{
			get
			{
				if(null == mActiveShard)
				{
					return 0;
				}
				return mActiveShard.srd_id;
			}
		}
		
		public int ActiveGatewayID
		{
			get
			{
				if(null == mActiveShard)
				{
					return 0;
				}
				return mActiveShard.virtual_id;
			}
		}
		
		public string ActiveLoginAddr
		{
			get
			{
				if(null == mShardsList)
				{
					return string.Empty;
				}
				if(null == mActiveShard)
				{
					return string.Empty;
				}
				string ret = mActiveShard.login_addr;
				if(string.IsNullOrEmpty(ret))
				{
					ret = mShardsList.unified_login_addr;
				}
				return ret;
			}
		}
		
		public string AppUpgradeAddr
		{
			get
			{
				if(null == mShardsList)
				{
					return string.Empty;
				}
				return mShardsList.app_upgrade_addr;
			}
		}
		
		public int SListVersion
		{
			get
			{
				if(null == mShardsList)
				{
					return 0;
				}
				return mShardsList.list_version;
			}
		}
		
		public EControlCode AppForceUpgrade
		{
			get
			{
				if(null == mShardsList)
				{
					return EControlCode.CC_None;
				}
				return (EControlCode)mShardsList.result_code;
			}
		}
		
		public bool AppCanUpgrade
		{
			get
			{
				if(null == mShardsList)
				{
					return false;
				}
				// An address shorter than four characters, including the empty string, counts as
				// no upgrade available.
				if(null == mShardsList.app_upgrade_addr || mShardsList.app_upgrade_addr.Length < 4)
				{
					return false;
				}
				return true;
			}
		}
		
		public int ActiveServerID
		{
			get
			{
				return mActiveServerID;
			}
			
			// Only a value matching some shard's virtual_id takes effect; an unknown ID, or no
			// list loaded, leaves the previous selection, path and saved ID as they were.
			set
			{
				if(null == mShardsList)
				{
					return;
				}
				if(null == mShardsList.shards)
				{
					return;
				}
				ShardInfo si = null;
				for(int i = 0; i < mShardsList.shards.Count; ++i)
				{
					si = mShardsList.shards[i];
					if(null == si)
					{
						continue;
					}
					if(si.virtual_id == value)
					{
						// mActiveShard is set before the path is built so that GetVersionToInt32
						// below reads the new shard's version.
						mActiveShard = si;
						mActiveServerID = value;
						string addr = si.data_addr;
						if(string.IsNullOrEmpty(addr))
						{
							addr = mShardsList.unified_data_addr;
						}
						// Ensures one slash before the version folder. Example: addr "res" and
						// version 10203004 give DataPath "res/10203004/".
						if(addr.LastIndexOf("/") != (addr.Length - 1))
						{
							addr += "/";
						}
						mDataPath = string.Format("{0}{1}/",addr,GetVersionToInt32);
                        global::StreamingLoader.Instance().SetAssetbundlePath();
						PlayerPrefs.SetInt("T3.SERVERID",mActiveServerID);
						PlayerPrefs.Save();
						
						return;
					}
				}
			}
		}

		public int GetVersionFromServerID(int serverID)
		{
			ShardInfo si = null;
			// si is reset to null at the end of each non-matching pass, so after the loop it is
			// non-null only when a shard with that virtual_id was found; an unknown ID returns the
			// active shard's version.
			for (int i = 0; i < mShardsList.shards.Count; ++i)
			{
				si = mShardsList.shards[i];
				if(null == si)
				{
					continue;
				}
				if(si.virtual_id == serverID)
				{
					break;
				}
				si = null;
			}

			if (si != null)
            {
                return si.data_version > 0 ? si.data_version : mShardsList.data_version;
            }
            return GetVersionToInt32;
		}
		
		public void ChangeRecomSrv()
		{
			if(null == mShardsList)
			{
				return;
			}
			if(null == mShardsList.shards)
			{
				return;
			}
			// Clearing first means a list with fewer than two new or recommended shards leaves 0
			// in the unused slots, which FirstServerID and SecondServerID then return. Matches are
			// taken in list order.
			Array.Clear(mRecommendSrv, 0, mRecommendSrv.Length);
			int index = 0;
			ShardInfo si = null;
			for(int i = 0; i < mShardsList.shards.Count; ++i)
			{
				si = mShardsList.shards[i];
				if(null == si)
				{
					continue;
				}
				if(index >= mRecommendSrv.Length)
				{
					return;
				}
				if(si.srd_state == (int)EShardState.SS_Recommended || si.srd_state == (int)EShardState.SS_New)
				{
					mRecommendSrv[index] = si.virtual_id;
					index += 1;
				}
				
			}
		}
		
		/// <summary>
		/// Parse errors are swallowed. Returns true when the JSON held a shard list, or when it did
		/// not but an earlier list exists to keep using; false only when neither is available.
		/// </summary>
		public bool DecodeShardsFromJson(string json)
		{
			DomainInfo domain = null;
			try
			{
				domain = JsonMapper.ToObject<DomainInfo>(json);
			}
			catch(Exception)
			{}
			
			if(null != domain && null != domain.shards)
			{
				// mActiveShard is not touched, so it keeps pointing at the old list's entry until
				// ActiveServerID is set again.
				mShardsList = domain;
				//载入成功写入本地
				PlayerPrefs.SetString("serverlist",json);
				return true;
			}
			else
			{
				//解析出错 利用上次数据
				if(null != mShardsList)
				{
					//只要好的字段，服务器列表信息不变
					if(null != domain)
					{
						// The old shard entries and list_version are kept; only these top-level
						// fields come from the new document.
						mShardsList.result_code = domain.result_code;
						mShardsList.unified_data_addr = domain.unified_data_addr;
						mShardsList.unified_login_addr = domain.unified_login_addr;
						mShardsList.data_version = domain.data_version;
						mShardsList.app_upgrade_addr = domain.app_upgrade_addr;
						mShardsList.all_closed = domain.all_closed;
					}
					return true;
				}
			}
			return false;
		}
		
		public List<ShardInfo> GetShardList()
		{
			if(null == mShardsList)
			{
				return null;
			}
			return mShardsList.shards;
		}
		
		public string GetActiveSrvName()
		{
			if(null == mActiveShard)
			{
				return string.Empty;
			}
			return mActiveShard.srd_name;
		}
		
		public string GetServerNameByID(int id)
		{
			if(null == mShardsList)
			{
				return string.Empty;
			}
			ShardInfo si = null;
			if(null == mShardsList.shards)
			{
				return string.Empty;
			}
			for(int i = 0; i < mShardsList.shards.Count; ++i)
			{
				si = mShardsList.shards[i];
				if(null == si)
				{
					continue;
				}
				if(si.virtual_id == id)
				{
					return si.srd_name;
				}
			}
			return string.Empty;
		}
	}
}

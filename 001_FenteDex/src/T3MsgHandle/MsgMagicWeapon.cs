/*
 * Builds outgoing magic weapon and pet house requests in the shared MsgClient.mOutMsg stream, and
 * routes named server replies to MagicWeaponManager and PetHouseManager. Each Send method resets
 * that one buffer, writes the message name through GenericXmlMsgHeaderManager, and only if the
 * name is written adds its fields and pushes the message. Each send therefore overwrites whatever
 * the stream held before. The borrowed list request sets a static flag and queues a timeout event,
 * and the list reply is accepted only while that flag is set.
 */
using Common;
using ZenraLix;
using FenteDex;

namespace T3MsgHandle
{
	public class MsgMagicWeapon : MsgSuperFather
	{
		public MsgMagicWeapon()
		{
		}
		/// <summary>
		/// SendRequirHelp sets this, and ImpulseRecieveFakeMWList clears it on the first list it
		/// accepts. A list that arrives with no request pending, or a second copy of one, is
		/// ignored.
		/// </summary>
		public static bool mWaitingForHelpRequest = false;
		/// <summary>
		/// Each message name is bound to the static Impulse method that reads that reply's payload
		/// from the incoming stream.
		/// </summary>
		public override void RegisterMessageImpulsions()
		{
			base.AddMessageHandler("MAGIC_WEAPON:ADVANCE_PRE_VIEW", new MsgHeaderDelegate(MsgMagicWeapon.ImpulseAdvancePreview));
			base.AddMessageHandler("MAGIC_WEAPON:SWALLOW_PRE_VIEW", new MsgHeaderDelegate(MsgMagicWeapon.ImpulseSwallowPreview));
			base.AddMessageHandler("MAGIC_WEAPON:FAKEMWLIST", new MsgHeaderDelegate(MsgMagicWeapon.ImpulseRecieveFakeMWList));
			base.AddMessageHandler("MAGIC_WEAPON:SENDINFO", new MsgHeaderDelegate(MsgMagicWeapon.ImpulseRecieveInfo));
			base.AddMessageHandler("MAGIC_WEAPON:INFOS", new MsgHeaderDelegate(MsgMagicWeapon.ImpulsePetHouseInfo));
			base.AddMessageHandler("MAGIC_WEAPON:HATCHFINISH", new MsgHeaderDelegate(MsgMagicWeapon.ImpulseHatchFinish));
			base.AddMessageHandler("MAGIC_WEAPON:ADD_PET", new MsgHeaderDelegate(MsgMagicWeapon.ImpulseAddPet));
			base.AddMessageHandler("MAGIC_WEAPON:REMOVE_PET", new MsgHeaderDelegate(MsgMagicWeapon.ImpulseRemovePet));
		}

		public static void SendActive(ulong magicWeaponId)
		{
			BitMemStream OutStream = MsgClient.mOutMsg;
			// Clears bytes left by the previous send, so the header name is written at the start
			// of the buffer instead of after old data.
			OutStream.Reset();
			// When the name can't be pushed, nothing is serialized and nothing is sent.
			if (FenteDex.Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("MAGIC_WEAPON:ACTIVE", ref OutStream))
			{
				OutStream.SerialUInt64(ref magicWeaponId);
				MsgSuperFather.PushToServer(OutStream, false);
			}
		}

		public static void SendDeactive()
		{
			BitMemStream OutStream = MsgClient.mOutMsg;
			OutStream.Reset();
			if (FenteDex.Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("MAGIC_WEAPON:DEACTIVE", ref OutStream))
			{
				MsgSuperFather.PushToServer(OutStream, false);
			}
		}

		public static void SendRemove(ulong magicWeaponId)
		{
			BitMemStream OutStream = MsgClient.mOutMsg;
			OutStream.Reset();
			if (FenteDex.Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("MAGIC_WEAPON:REMOVE", ref OutStream))
			{
				OutStream.SerialUInt64(ref magicWeaponId);
				MsgSuperFather.PushToServer(OutStream, false);
			}
		}

		public static void SendSwallow(ulong magicWeaponId, ulong[] viceMWs)
		{
			BitMemStream OutStream = MsgClient.mOutMsg;
			OutStream.Reset();
			if (FenteDex.Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("MAGIC_WEAPON:SWALLOW", ref OutStream))
			{
				OutStream.SerialUInt64(ref magicWeaponId);
				// The vice ids follow the main id with no count in front, so their number is set
				// only by the message length. For example, a main id and two vice ids make three
				// 64-bit values. A null array throws here after the header and main id are already
				// written.
				for (uint i = 0u; i < (ulong)((long)viceMWs.Length); i += 1u)
				{
					OutStream.SerialUInt64(ref viceMWs[(int)i]);
				}
				MsgSuperFather.PushToServer(OutStream, false);
			}
		}

		/// <summary>
		/// Writes the same layout as SendSwallow and differs only in the message name.
		/// </summary>
		public static void SendTrySwallow(ulong magicWeaponId, ulong[] viceMWs)
		{
			BitMemStream OutStream = MsgClient.mOutMsg;
			OutStream.Reset();
			if (FenteDex.Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("MAGIC_WEAPON:TRY_SWALLOW", ref OutStream))
			{
				OutStream.SerialUInt64(ref magicWeaponId);
				for (uint i = 0u; i < (ulong)((long)viceMWs.Length); i += 1u)
				{
					OutStream.SerialUInt64(ref viceMWs[(int)i]);
				}
				MsgSuperFather.PushToServer(OutStream, false);
			}
		}

		public static void SendRecast(ulong magicWeaponId)
		{
			BitMemStream OutStream = MsgClient.mOutMsg;
			OutStream.Reset();
			if (FenteDex.Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("MAGIC_WEAPON:RECAST", ref OutStream))
			{
				OutStream.SerialUInt64(ref magicWeaponId);
				MsgSuperFather.PushToServer(OutStream, false);
			}
		}

		public static void SendAdvance(ulong magicWeaponId)
		{
			BitMemStream OutStream = MsgClient.mOutMsg;
			OutStream.Reset();
			if (FenteDex.Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("MAGIC_WEAPON:ADVANCE", ref OutStream))
			{
				OutStream.SerialUInt64(ref magicWeaponId);
				MsgSuperFather.PushToServer(OutStream, false);
			}
		}

		/// <summary>
		/// Same payload as SendAdvance, under the TRY_ADVANCE name.
		/// </summary>
		public static void SendTryAdvance(ulong magicWeaponId)
		{
			BitMemStream OutStream = MsgClient.mOutMsg;
			OutStream.Reset();
			if (FenteDex.Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("MAGIC_WEAPON:TRY_ADVANCE", ref OutStream))
			{
				OutStream.SerialUInt64(ref magicWeaponId);
				MsgSuperFather.PushToServer(OutStream, false);
			}
		}

		/// <summary>
		/// SendRequirHelp passes the literal 3f, not this constant, so changing this value alone
		/// leaves that delay unchanged.
		/// </summary>
		public const float waitTimeOut = 3f;

		public static void SendRequirHelp()
		{
			BitMemStream OutStream = MsgClient.mOutMsg;
			OutStream.Reset();
			if (FenteDex.Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("MAGIC_WEAPON:REQUIRE_FAKEMWLIST", ref OutStream))
			{
				MsgSuperFather.PushToServer(OutStream, false);
				// The flag is set only after the request has been pushed. If the header fails,
				// neither the flag nor the timeout event is set.
				mWaitingForHelpRequest = true;
				ClientEvent pEvt = FenteDex.RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
				if (pEvt != null)
				{
					pEvt.SetID(GameEventID.GEBorrowPetTimeOut);
					// Queues GEBorrowPetTimeOut with a 3-second time lapse, so listeners are told
					// about the outstanding borrowed list request later.
					pEvt.SetTimeLapse(3f);
					FenteDex.RealSingleton<ClientEventManager>.GetInstance().PushEvent(pEvt);
				}
			}
		}

		public static void SendRequirInfo(uint sheetId, byte level, ulong owner)
		{
			BitMemStream OutStream = MsgClient.mOutMsg;
			OutStream.Reset();
			if (FenteDex.Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("MAGIC_WEAPON:REQUIRINFO", ref OutStream))
			{
				// The fields go out in order: 32-bit sheet id, one-byte level, then the 64-bit
				// owner.
				OutStream.Serial(ref sheetId);
				OutStream.Serial(ref level);
				OutStream.SerialUInt64(ref owner);
				MsgSuperFather.PushToServer(OutStream, false);
			}
		}

		public static void SendEnterPetHouse(ulong charId)
		{
			BitMemStream OutStream = MsgClient.mOutMsg;
			OutStream.Reset();
			if (FenteDex.Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("MAGIC_WEAPON:ENTER_PET_HOUSE", ref OutStream))
			{
				OutStream.SerialUInt64(ref charId);
				MsgSuperFather.PushToServer(OutStream, false);
			}
		}

		public static void SendKillHatchCDTime(ulong petId)
		{
			BitMemStream OutStream = MsgClient.mOutMsg;
			OutStream.Reset();
			if (FenteDex.Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("MAGIC_WEAPON:KILL_HATCH_CD", ref OutStream))
			{
				OutStream.SerialUInt64(ref petId);
				MsgSuperFather.PushToServer(OutStream, false);
			}
		}

		public static void ImpulseAdvancePreview(ref BitMemStream impulse)
		{
			// Overwrites indices 0 to 4 of mPropertyPrevie in place, so that array must hold at
			// least five entries.
			for (byte i = 0; i < 5; i += 1)
			{
				impulse.Serial(ref FenteDex.Singleton<MagicWeaponManager>.GetInstance().mPropertyPrevie[i]);
			}
			// The event is raised only after the array is filled, so listeners see the new preview
			// values.
			ClientEvent pEvt = FenteDex.RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
			if (pEvt != null)
			{
				pEvt.SetID(GameEventID.GEMWAdvancePrevie);
				FenteDex.RealSingleton<ClientEventManager>.GetInstance().PushEvent(pEvt);
			}
		}

		public static void ImpulseSwallowPreview(ref BitMemStream impulse)
		{
			// The read order is level, exp, max exp, money needed, then five property values. It
			// must match the order in which the server wrote them, or every later value is
			// misread.
			impulse.Serial(ref FenteDex.Singleton<MagicWeaponManager>.GetInstance().mLevelPreview);
			impulse.Serial(ref FenteDex.Singleton<MagicWeaponManager>.GetInstance().mPreViewExp);
			impulse.Serial(ref FenteDex.Singleton<MagicWeaponManager>.GetInstance().mPreViewMaxExp);
			impulse.Serial(ref FenteDex.Singleton<MagicWeaponManager>.GetInstance().mPreViewMoneyNeed);
			for (byte i = 0; i < 5; i += 1)
			{
				impulse.Serial(ref FenteDex.Singleton<MagicWeaponManager>.GetInstance().mPropertyPrevie[i]);
			}
			ClientEvent pEvt = FenteDex.RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
			if (pEvt != null)
			{
				pEvt.SetID(GameEventID.GEMWSwallowPreview);
				FenteDex.RealSingleton<ClientEventManager>.GetInstance().PushEvent(pEvt);
			}
		}

		public static void ImpulseRecieveFakeMWList(ref BitMemStream impulse)
		{
			// When no request is pending, the payload is left unread and the list is dropped.
			if (mWaitingForHelpRequest)
			{
				mWaitingForHelpRequest = false;
				FenteDex.Singleton<MagicWeaponManager>.GetInstance().BuildFakeMWList(ref impulse);
			}
		}

		public static void ImpulseRecieveInfo(ref BitMemStream impluse)
		{
			// The whole stream is handed to MagicWeaponManager, which reads the property data
			// itself.
			FenteDex.Singleton<MagicWeaponManager>.GetInstance().getMagicWaponProperty(ref impluse);
		}

		public static void ImpulseAddPet(ref BitMemStream impulse)
		{
			// Pet add, remove, list and hatch replies are forwarded unread to PetHouseManager,
			// which parses each payload itself.
			FenteDex.Singleton<PetHouseManager>.GetInstance().OnRecvAddPetInfo(ref impulse);
		}

		public static void ImpulseRemovePet(ref BitMemStream impulse)
		{
			FenteDex.Singleton<PetHouseManager>.GetInstance().OnRecvRemovePetInfo(ref impulse);
		}

		public static void ImpulsePetHouseInfo(ref BitMemStream impulse)
		{
			FenteDex.Singleton<PetHouseManager>.GetInstance().getPetListInfo(ref impulse);
		}

		public static void ImpulseHatchFinish(ref BitMemStream impulse)
		{
			FenteDex.Singleton<PetHouseManager>.GetInstance().OnHatchFinish(ref impulse);
		}
	}
}

/*
 * Settings containers for the game client. GameSetting gathers UI unloading timings, head-number
 * colour strings, ping thresholds, chat channels, newbie content, device limits, network timeouts,
 * group creation costs and pet, invite and activation-code options, and GMCommands lists GM
 * command descriptions. Neither class has behaviour; fields without an initializer start at the C#
 * default (null, 0 or false).
 */
#region using

using System.Collections.Generic;

using UnityEngine;

#endregion

namespace FenteDex
{
    public class GameSetting
    {
        /// <summary>
        /// Timing and threshold values for unloading UI resources; a new instance starts with the
        /// numbers given here.
        /// </summary>
        public class UnLoadUIInfo
        {
            public float AutoRepeatrate = 10f;
            public float OverTime = 50f;
            public float AtlasRemoveTime = 60f;
            public float AtlasRemoveRepeatrate = 10f;
            public int UnLoadResouceThreshod = 50;
        }

        public bool DebugFlg;
        public string DefaultItemMesh;
        public string DefaultItemTexture;
        /// <summary>
        /// Starts as null, like every nested-class field here, until an instance is assigned.
        /// </summary>
        public UnLoadUIInfo UnLoadUI;
        public class OutputColor
        {
            public string AttackDamage;
            public string AttackCriticalHit;
            public string AttackDamageSPC;
            public string AttackCriticalHitSPC;
            public string AttackDodge;
            public string AttackParry;
            public string AttackShieldDamage;
            public string AttackHP;
            public string AttackMP;
            public string AttackAP;
            public string GetExp;
            public string GetExp1;
        };

        /// <summary>
        /// One string per kind of damage, heal or gain shown above a head.
        /// </summary>
        public OutputColor HeadOutputColor;

        public class PingElement
        {
            public int PingFastValue;
            public int PingNormalValue;
            public float RefreshPingRate;
        }
        /// <summary>
        /// Fast and normal ping thresholds plus a refresh rate; the class gives them no starting
        /// values.
        /// </summary>
        public PingElement Ping;

        public class MsgCodeChannel
        {
            public string Chanel;
        };
        public List<MsgCodeChannel> Channels;

        public int Platform;
        public int ValuableItem;

        public class LandElement
        {
            public int LandId;
        };
        /// <summary>
        /// Newbie lands are held as plain ints.
        /// </summary>
        public List<int> NewbieLand;
        public int NewbieDungeon;
        public float DeltaChatInfoTime;
        public float MedicationFlashRate;
        public float MedicationBeginFlashValue;
        public bool UseStringCache;
        public int GameId;
        public string CanAccFx;
        public string CanCommitFx;
        public string CanNotCommitFx;
        /// <summary>
        /// Both platforms use the DeviceLimitSetting shape, holding an OS version, a memory figure
        /// and lists of banned OS versions and device models.
        /// </summary>
        public DeviceLimitSetting IOSLimitSetting;
        public DeviceLimitSetting AndroidLimitSetting;
        public string ScreenBlendAudio;
        public int ViewScope;
        public string GMUrl;
        public string PayUrl;

        public class NetWork
        {
            public int PingInterval;
            public int NetTimeout;
            public bool ReportSendError;
            public int HttpSvlTimeout;
            public int HttpLoginTimeout;
            public int HttpCheckTimeout;
        }

        /// <summary>
        /// Groups the ping interval, the general network timeout, the send-error flag and three
        /// HTTP timeouts.
        /// </summary>
        public NetWork NetConfig;
        public string ChannelCD = string.Empty;

        public bool UseVItemConsume = true;
        public bool ForceConsume = true;
        public uint ConsignRequestNb;
        public uint HighLevel;

        /// <summary>
        /// The three group creation costs are kept as strings.
        /// </summary>
        public string GroupCreateMoney;
        public string GroupCreateHornour;
        public string GroupCreateUbyb;

        /// <summary>
        /// The two chat-related counts start at 10 and 20.
        /// </summary>
        public int GMREPLYCOUNT = 10;
        public int MaxLinePerChannel = 20;

        public string PetActiveFx;
        public string PetBornFx;
        public string PetAdvancedFx;

        /// <summary>
        /// Pet hatching cost per minute starts at 5; the auto-select level and quality start at 0.
        /// </summary>
        public uint PetHatchCostPerMinute = 5;
        public uint PetAutoSelectLevel;
        public int PetAutoQuality;
        public float PvPCalcDelay = 1;
        public float GuideRemainTime = 1;

        public string InviteUrl = string.Empty;
        public string InviteMD5Key = string.Empty;
        /// <summary>
        /// Invite codes default to a length of 10; the URL and key start empty.
        /// </summary>
        public int InviteCodeLen = 10;

        public class ActivationCodeInfo
        {
            public string ActivationCodeURL;
            public int ActivationCodeLength1;
            public int ActivationCodeLength2;
        }

        /// <summary>
        /// Holds the activation-code URL and two separate code lengths.
        /// </summary>
        public ActivationCodeInfo ActivationCode;
        public float ItemSellFactor = 10f;
        public float PetAutoSelectProtectTime = 0.8f;
    }

    public class GMCommands
    {
        /// <summary>
        /// Each entry pairs a command name with what to send, where to send it, whether an entity
        /// is added, and a description.
        /// </summary>
        public class GMCommand
        {
            public string CommandName;
            public string SendName;
            public string SendTo;
            public bool AddEntity;
            public string Description;
        }
        public List<GMCommand> Commands;
    }
}

/*
 * Plain data holders for client settings: the server-list address, version numbers, channel
 * identifiers, charge, share and contact settings, download and update options, login-scene camera
 * and player placement, device limits and login URLs. Only ResVersion computes anything, packing
 * its four numbers into integers and dotted strings; the other classes are fields with their
 * starting values.
 */
using System;
using System.Collections.Generic;


namespace FenteDex
{
    public class SrvListSetting
    {
        public string SrvListUrl;
    }

    public class ResVersion
    {
        /// <summary>
        /// Major starts at 1 and the other three at 0 on a new instance.
        /// </summary>
        public int Major = 1;
        public int Minor;
        public int Binary;
        public int Resource;

        public int ResVersionInt
        {
            get
            {
                // Packs as Major*10000000 + Minor*100000 + Binary*1000 + Resource; with 1, 2, 3, 4
                // that gives 10000000 + 200000 + 3000 + 4 = 10203004. Each part stays in its own
                // digits only while Resource is below 1000 and Binary and Minor are below 100, and
                // the int overflows once Major reaches 215.
                return Major * 10000000 + Minor * 100000 + Binary * 1000 + Resource;
            }
        }

        public int AppVersionInt
        {
            get
            {
                // Same packing without Resource: 1, 2, 3 gives 10000 + 200 + 3 = 10203, with the
                // parts distinct only while Minor and Binary stay below 100.
                return Major * 10000 + Minor * 100 + Binary;
            }
        }

        public string ResVersionTxt
        {
            get
            {
                return string.Format("{0}.{1}.{2}.{3}", Major, Minor, Binary, Resource);
            }
        }
        public string SysVersionTxt
        {
            get
            {
                return string.Format("{0}.{1}.{2}", Major, Minor, Binary);
            }
        }
    }

    public class ADIDConfg
    {
        public string ADID = string.Empty;
        public string CHID = string.Empty;
        public string GameID = string.Empty;
        public string ProductID = string.Empty;
        public string AppID = string.Empty;
        public string AppKey = string.Empty;
        public bool LKUser = true;
    }

    public class ChargeInfo
    {
        public int BlueDiamond = 0;
        public int RMB = 0;
        public string Info;
        public string DouDou;
    }

    /// <summary>
    /// Groups charge, share and contact settings in nested classes; all three references, and
    /// ChargeCfg's list, start as null.
    /// </summary>
    public class PlatFormCfg
    {
        public class ChargeCfg
        {
            /// <summary>
            /// The default charge value is kept as the string "60", not a number.
            /// </summary>
            public string DefaultVal = "60";
            public bool UseUI;
            public bool OpenPay;
            public List<ChargeInfo> mChargeList = null;
        }

        public class ShareCfg
        {
            public string Url = string.Empty;
            public string Title = string.Empty;
            public string Desc = string.Empty;
            public string Icon = string.Empty;
        }

        public class ContactCfg
        {
            public string Weixin = string.Empty;
            public string QQGroup = string.Empty;
            public string BBS = string.Empty;
        }

        public ChargeCfg mChargeCfg = null;
        public ShareCfg mShareCfg = null;
        public ContactCfg mContact = null;
    }

    public class StaticConfigSetting
    {
        public uint DonwLoadCudeOn;
        public int MaxDownloadCount = 1;
        public string InstallBack = string.Empty;
        public string Client = string.Empty;
        public string Resource = string.Empty;
        public bool MustUpdate= true;
        public bool UseUM   = true;
    }

    public class LoginSceneSetting
    {
        /// <summary>
        /// Each scene entry stores camera and player position and rotation as separate X, Y and Z
        /// floats, not as vectors.
        /// </summary>
        public class LoginSceneInfo
        {
            public bool SceneEnable;
            public string SceneName;

            public float CamPosX;
            public float CamPosY;
            public float CamPosZ;

            public float CamRotX;
            public float CamRotY;
            public float CamRotZ;

            public float PlayerPosX;
            public float PlayerPosY;
            public float PlayerPosZ;

            public float PlayerRotX;
            public float PlayerRotY;
            public float PlayerRotZ;
        }

        public LoginSceneSetting.LoginSceneInfo LoginScene;
        public LoginSceneSetting.LoginSceneInfo CreateScene;
        public LoginSceneSetting.LoginSceneInfo SelectScene;
    }

    /// <summary>
    /// The ban lists start as null, not empty.
    /// </summary>
    public class DeviceLimitSetting
    {
        public string OSVersion;
        public int Memory;
        public List<string> BanOSVersion = null;
        public List<string> BanDeviceModel = null;
    }


    public class LoginConfig
    {
        public string LoginURL = string.Empty;
        public string RegisterURL = string.Empty;
        public string QuickRegisterURL = string.Empty;
        public string AnnouceURL = string.Empty;
        public string UpdateLogURL = string.Empty;
    }
}

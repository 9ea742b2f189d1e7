/*
 * Turns localized message codes and server texts into on-screen output. Load builds a table from
 * the configured channel strings, keyed by the clause type named before each string's first '['.
 * ShowMessage takes every clause of a key's phrase in the current language. ShowClauseText reads
 * the clause's "&TYPE#option#option&content" prefix, finds that type's channel string, and, for
 * each bracket group in it, wraps the content in a style tag and hands it to ShowMessageByLoc,
 * which sends it to the panel, event or notice manager for that location. Optional AD and FX
 * options play a sound and attach an effect after routing; Init must run before Load and
 * ShowMessage.
 */
using System;
using System.Text;
using System.Collections.Generic;
using GalsaTix;
using UnityEngine;

namespace Common
{
    internal class MessageCodeMgr : FenteDex.RSingleton<MessageCodeMgr>
    {
        /// <summary>
        /// ClauseType names come from clause prefixes and channel strings; TextLocation names come
        /// from the first label inside a channel's brackets. Both are parsed by name, ignoring
        /// case, and this class never casts one to the other, so their member orders (GMMSG and
        /// AROUND are swapped) need not match.
        /// </summary>
        public enum ClauseType
        {
            DEFAULT = 0,

            SCRSYS,

            CREERR,

            WINTIP,
            
            CHAT,

            LINGXU,

            FBTALK,

            FBINFO,

            SYSPROMPT,

            GMMSG,

            AROUND,     //聊天环境筛选的匹配字符串

            MIDSTORY,   //剧场字幕
            PLYMSG,     //世界传闻
            HORNMSG,    //世界传闻
            QUESTMSG,   //任务信息

            SELLMSG,    //出售物品反馈信息
        }
        /// <summary>
        /// 文本信息显示方式
        /// </summary>
        public enum TextLocation
        {
            DEFAULT = 0,

            SCRSYS,         //系统消息滚动面板

            CREERR,         //创建人物错误信息

            WINTIP,         //窗口提示(带确认)
            
            CHAT,           //聊天窗口
            
            LINGXU,         //玲珑问答

            FBTALK,         //进入副本引导对话

            FBINFO,         //副本战斗信息

            SYSPROMPT,      //系统提示(带确认)

            AROUND, //聊天环境筛选的匹配字符串
            GMMSG,

            MIDSTORY,       //剧场字幕
            PLYMSG,         //世界传闻
            HORNMSG,        //世界传闻
            QUESTMSG,       //任务信息

            SELLMSG,        //出售物品消息通知
        }

        /// <summary>
        /// Channel strings by clause type, filled by Load; null until Init runs, and Load and
        /// ShowMessage return early while it is null.
        /// </summary>
        private Dictionary<ClauseType, string> mChanelMap;
        /// <summary>
        /// Sound named by the AD option of the clause being shown; reset at the start of each
        /// ShowClauseText.
        /// </summary>
        private string mAudioFile = string.Empty;
        /// <summary>
        /// Shared scratch buffer reused by Load, ShowMessage and ShowClauseText; each use resets
        /// its length first.
        /// </summary>
        private StringBuilder mSB = new StringBuilder();
        public void Init()
        {
            mChanelMap = new Dictionary<ClauseType, string>();
            mAudioFile = string.Empty;   
        }

        public void Clear()
        {
            mChanelMap.Clear();
            mAudioFile = string.Empty;
        }

        public void Load()
        {
            if (null == mChanelMap) return;

            //将xml文件的系统信息放到显示频道map中
            for (int i = 0; i < xyjClient.Setting.Channels.Count; i++)
            {
                mSB.Length = 0;
                mSB.Append(xyjClient.Setting.Channels[i].Chanel);
                StringBuilder ChanelSB = new StringBuilder();
                ClauseType ct = ClauseType.DEFAULT;
                bool bTypeParse = true;
                for (int j = 0, count = mSB.Length; j < count; j++)
                {
                    // Only the first '[' ends the type name; bTypeParse keeps later brackets in
                    // the stored text.
                    if (mSB[j] == '[' && bTypeParse)
                    {
                        try
                        {
                            // Trimmed and parsed ignoring case, so " scrsys" matches SCRSYS; an
                            // empty or unknown name throws and falls back to DEFAULT.
                            ct = (ClauseType)Enum.Parse(typeof(ClauseType), ChanelSB.ToString().Trim(), true);
                        }
                        catch (Exception e)
                        {
                            Debug.LogWarning(e);
                            ct = ClauseType.DEFAULT;
                        }
                        // Cleared before the '[' is appended, so the stored value starts at the
                        // bracket: "SCRSYS[SCRSYS X]" is stored under SCRSYS as "[SCRSYS X]". A
                        // string with no '[' is stored whole under DEFAULT.
                        ChanelSB.Length = 0;
                        bTypeParse = false;
                    }
                    ChanelSB.Append(mSB[j]);
                }

                // The first channel for a type wins; later ones with the same type are ignored.
                if (!mChanelMap.ContainsKey(ct))
                {
                    mChanelMap.Add(ct, ChanelSB.ToString());
                }
            }
        }

        public void ShowMessage(string key)
        {
            if (null == mChanelMap) return;

            StringManagerParser.LangType type = StringManagerParser.instance().CurrentLangType;

			if(! StringManagerParser._AllPhrases.ContainsKey(type))
			{
				Debug.LogWarning("language type error!" + key);
				return;
			}

            Dictionary<string, StringManagerParser.CPhrase> phrases = StringManagerParser._AllPhrases[type];

            //子句显示
            if (phrases.ContainsKey(key))
            {
                List<StringManagerParser.CClause> clauses = phrases[key].Clauses;
                for (int i = 0; i < clauses.Count; i++)
                {
                    //如果语句为空，则显示键值，否则显示消息内容
                    ShowClauseText(string.IsNullOrEmpty(clauses[i].String) ? key : clauses[i].String);
                }
            }
            else//没有查询到code码
            { 
                mSB.Length = 0;
                // The &SCRSYS& prefix sends this notice through the SCRSYS channel entry; if Load
                // added none, the notice is not shown either.
                mSB.AppendFormat("&SCRSYS&[Msg Code Not Find!!! key : {0}]", key);
                ShowClauseText(mSB.ToString());
            }
        }

        /// <summary>
        /// 接受服务器端响应信息码响应
        /// </summary>
        /// <param name="clause"></param>
        public void ShowServerMessageCode(string clause)
        {
            // The server text goes through the same parsing as local phrases, so it needs the same
            // "&TYPE...&" prefix to be routed.
            ShowClauseText(clause);
        }

        /// <summary>
        /// 系统消息滚动面板
        /// </summary>
        /// <param name="msgText"></param>
        private void ShowMsgText(string msgText)
        {
            MsgPanelManager.GetInstance().ShowMsgPanel(TMsgType.MsgString, msgText);
        }

        private void ShowCreatePlayerMsgText(string msgText)
        {
            ClientEvent evt = FenteDex.ClientEventManager.GetInstance().CreateEvent();
            if (evt != null)
            {
                evt.SetID(GameEventID.GECreateCharError);
                evt.AddParameter(msgText);
                FenteDex.ClientEventManager.GetInstance().PushEvent(evt);
            }
        }
        
        private void ShowDungeonMsgText(string msgText)
        {
            // If the PFP_FBPrompt window is already open, the text is sent by the GEUIFBInfo
            // event. Otherwise the window is opened and given the text directly.
            var obj = GameUIManager.instance.GetWindow("PFP_FBPrompt");
            if (obj)
            {
                //通知界面显示信息
                ClientEvent evt = FenteDex.ClientEventManager.GetInstance().CreateEvent();
                if (evt != null)
                {
                    evt.SetID(GameEventID.GEUIFBInfo);
                    evt.AddParameter(msgText);
                    FenteDex.ClientEventManager.Instance.PushEvent(evt);
                }
            }   
            else
            {    //显示副本提示界面
                GameUIManager.instance.ShowWindow("PFP_FBPrompt");
                DungeonMsgPanel.InitContext(msgText);
            }
        }
        
        //根据信息显示的位置获取信息显示方式
        private void ShowMessageByLoc(TextLocation location, ref string output, ref string outputNoStyle)
        {
            switch (location)
            {
                case TextLocation.SCRSYS: 
                    ShowMsgText(output);
                    break;
                case TextLocation.CREERR: 
                    ShowCreatePlayerMsgText(output);
                    break;
                case TextLocation.WINTIP: 
                    {
                        ClientEvent evt = FenteDex.ClientEventManager.GetInstance().CreateEvent();
                        if (evt != null)
                        {
                            // Parameters are added in this order: prompt type, a false flag, then
                            // the styled text; SYSPROMPT differs only in using PromptUIType.Login.
                            evt.SetID(GameEventID.GEUIPromptMsgShow);
                            evt.AddParameter(PromptUIType.UnKnown);
                            evt.AddParameter(false);
                            evt.AddParameter(output);
                            FenteDex.ClientEventManager.GetInstance().PushEvent(evt);
                        }
                    }
                    break;
                case TextLocation.CHAT:
                    break;
                case TextLocation.FBTALK:
                    {
                        // Splits the styled text on '|' and needs at least three parts: the second
                        // is the NPC id, and the first and third are joined as the content.
                        // Example: "<S=X>Hi|42|there</S>" gives id 42 and content
                        // "<S=X>Hithere</S>", so the style tag survives. If the id is not an
                        // unsigned number, nothing is shown; parts after the third are dropped.
                        string[] data = output.Split('|');
                        if (data.Length >= 3)
                        {
                            uint npcDbid = 0;
                            string content = data[0] + data[2];

                            if (uint.TryParse(data[1], out npcDbid))
                                T3MsgHandle.MsgClient.FBTalk(npcDbid, ref content);
                        }
                    }
                    break;
                case TextLocation.FBINFO:
                    ShowDungeonMsgText(output);
                    break;
                case TextLocation.SYSPROMPT:
                    {
                        ClientEvent evt = FenteDex.ClientEventManager.GetInstance().CreateEvent();
                        if (evt != null)
                        {
                            evt.SetID(GameEventID.GEUIPromptMsgShow);
                            evt.AddParameter(PromptUIType.Login);
                            evt.AddParameter(false);
                            evt.AddParameter(output);
                            FenteDex.ClientEventManager.GetInstance().PushEvent(evt);
                        }
                    }
                    break;
                case TextLocation.GMMSG:
                    FenteDex.Singleton<AnnounceNoticeManagerEx>.GetInstance().PushNotice(output);
                    break;

                case TextLocation.MIDSTORY:
                    // The words are set on the static field before the window is shown, so they
                    // are in place when it opens.
                    StoryMessagePanel.mWords = output;
                    GameUIManager.instance.ShowWindow("PGM_GuideMessage");
                    break;
                case TextLocation.PLYMSG:
                    FenteDex.Singleton<PlayerMsgNoticeManager>.GetInstance().PushNotice(output);
                    break;
                case TextLocation.HORNMSG:
                    FenteDex.Singleton<HornMsgManager>.GetInstance().PushNotice(true, output, string.Empty, 0);
                    break;
                case TextLocation.QUESTMSG:
                    // Uses the unstyled text, trimmed and split on ':'. Exactly two parts are
                    // needed, so "A:B" shows the panel with "A" and "B", while text with no colon
                    // or with more than one shows nothing.
                    string[] tempArray = outputNoStyle.Trim().Split(':');
                    if (tempArray.Length == 2)
                    {
                        FenteDex.Singleton<FenteDex.UIGoalsDoneManager>.GetInstance().ShowGoalsDonePanel(tempArray[0], tempArray[1]);
                    }
                    break;
                case TextLocation.SELLMSG:
                    if (!string.IsNullOrEmpty(output))
                    {
                        FenteDex.Singleton<FenteDex.UIDragBagSellSuccessPanelManager>.GetInstance().ShowDragBagSellPrompt(output, true);
                    }
                    break;
                // LINGXU and AROUND have no case of their own and land here, so nothing is shown
                // for them.
                default:
                    break;
            }
        }

        //显示子句文本
        private void ShowClauseText(string text)
        {
            // Reset first so that a sound from the previous clause is not played again.
            mAudioFile = string.Empty;
            string specialFxPack = string.Empty;
            string specialFxName = string.Empty; 
            ClauseType ct = ClauseType.DEFAULT;
            bool startType = false;

            mSB.Length = 0;
            mSB.Append(text);

            StringBuilder contentSB = new StringBuilder();
            for (int i = 0, count = mSB.Length; i < count; i++)
            {
                // A leading '&' is skipped; the clause type and options are the text up to the
                // next '&'.
                if (mSB[i] == '&' && i == 0)
                {
                    continue;
                }
                
                // Only the second '&' closes the prefix; startType then stays true, so any later
                // '&' is kept as content. If there is no second '&', the whole text is content and
                // the type stays DEFAULT.
                if (mSB[i] == '&' && i != 0 && !startType)
                {
                    startType = true;
                    // Split on '#': the first part is the clause type name and the rest are
                    // options. Example: "&FBINFO#AD:hit#FX:pk:nm&Boss down" gives type FBINFO,
                    // sound "hit", effect pack "pk", effect name "nm" and content "Boss down".
                    string[] startTypeArray = contentSB.ToString().Split('#');
                    if (startTypeArray.Length >= 1)
                    {
                        try
                        {
                            ct = (ClauseType)Enum.Parse(typeof(ClauseType), startTypeArray[0].Trim(), true);
                        }
                        catch (Exception e)
                        {
                            Debug.LogWarning(e);
                            ct = ClauseType.DEFAULT;
                        }
                    }
                    else
                    {
                        Debug.LogWarning("Parse Error!!!");
                        return;
                    }

                    for (int k = 1; k < startTypeArray.Length; k++)
                    {
                        // Only the first two options are read; a third and later ones are ignored.
                        if (k == 3)
                        {
                            //显示样式个数大于等于3，直接返回
                            break;
                        }

                        string[] tempArray = startTypeArray[k].Split(':');
                        // Option keys are trimmed and compared in upper case, so "ad:" and "fx:"
                        // also match; a token without ':' is ignored.
                        if (tempArray.Length >= 2 && "AD" == tempArray[0].Trim().ToUpper())
                        {
                            //表示是音乐类型
                            mAudioFile = tempArray[1].Trim();
                        }
                        else if (tempArray.Length >= 2 && "FX" == tempArray[0].Trim().ToUpper())
                        {
                            //表示是特效
                            specialFxPack = tempArray[1].Trim();
                            if (tempArray.Length >= 3)
                            {
                                specialFxName = tempArray[2].Trim();
                            }
                        }
                    }
                    contentSB.Length = 0;
                }
                else
                {
                    contentSB.Append(mSB[i]);
                }
            }

            string chanelstr = string.Empty;
            // A type with no channel entry, or with an empty channel string, ends here before any
            // display, effect or sound.
            if (mChanelMap.ContainsKey(ct))
            {
                chanelstr = mChanelMap[ct];
            }
            else
            {
                return;
            }
            if (string.Empty == chanelstr) return;

           
            StringBuilder SB = new StringBuilder(chanelstr);
            int pos = 0;
            int end = SB.Length;
            while (pos != end)
            {
                // Each bracket group in the channel string routes the same content once more. For
                // example, "[SCRSYS X][GMMSG Y]" shows it in the scroll panel and also as a
                // notice.
                if (SB[pos] == '[')
                {
                    ++pos;
                    // An empty group "[]" stops at once, so no later group, effect or sound runs.
                    if (SB[pos] == ']')
                    {
                        return;
                    }

                    //得到样式
                    StringBuilder localesb = new StringBuilder();
                    StringBuilder loc = new StringBuilder();
                    CI18N.skipWhiteSpace(ref SB, ref pos, ref end, null);

                    // The first label is the location name; if it cannot be read, routing, effect
                    // and sound all stop.
                    if (!CI18N.parseLabel(ref SB, ref pos, ref end, ref loc))
                    {
                        return;
                    }

                    CI18N.skipWhiteSpace(ref SB, ref pos, ref end, null);

                    // The second label is the style; if it cannot be read, the style stays empty
                    // and the text is wrapped as "<S=>...</S>".
                    if (!CI18N.parseLabel(ref SB, ref pos, ref end, ref localesb))
                    {
                    }

                    //使用样式标签封装
                    string tempS = contentSB.ToString();
                    
                    //加色彩的文本
                    mSB.Length = 0;
                    // The styled text goes to most locations, while the plain content in tempS is
                    // kept for locations that need it without the tag.
                    mSB.AppendFormat("<S={0}>{1}</S>", localesb.ToString(), tempS);
                    string textStyleOne = mSB.ToString();
                    
                    //枚举判定信息
                    TextLocation tl = TextLocation.DEFAULT;
                    try
                    {
                        // An unknown location name becomes DEFAULT, which is skipped; scanning
                        // goes on with the next group.
                        tl = (TextLocation)Enum.Parse(typeof(TextLocation), loc.ToString().Trim(), true);
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning(e);
                        tl = TextLocation.DEFAULT;
                    }

                    //将消息加到消息框中
                    if (tl != TextLocation.DEFAULT && string.Empty != mSB.ToString())
                    {
                        ShowMessageByLoc(tl,ref textStyleOne, ref tempS);
                    }

                }//if (SB[pos] == '[')
                else { ++pos; } //解析一遍要跳过的
            }//while (pos != end)

            //显示特效
            if (string.Empty != specialFxPack && string.Empty != specialFxName)
            {
                // Reached only when the scan ends without an early return; an effect needs both
                // its pack and its name.
                GameUIManager.instance.AttachStaticFxOnWindow(specialFxPack, specialFxName);
            }
            //播放音频
            if (string.Empty != mAudioFile)
            {
                FenteDex.Singleton<AudioManager>.GetInstance().PlayAudioSimple(mAudioFile);
            }
        }
    }
}

/*
 * Keeps a list of NPC functions read from UTF-8 XML, each with a key, a minimum level and a link
 * string. NpcFunctionFire finds a function by key, checks the user's level and turns the link into
 * a client event: the number before the colon is the event ID, and the comma-separated text after
 * it becomes string parameters. Init and Clear also add and remove the handler that answers
 * GEEnterPetHouse by sending an enter-pet-house message.
 */
using System.Collections.Generic;
using Assets.Scripts.Logic.Utility;
using System.Text;
using System.Xml.Serialization;

public class NpcFuncManager : FenteDex.Singleton<NpcFuncManager>
{
    public class NpcFunction
    {
        public string mKey;
        public string mLevel;
        public string mLinkInfo;
        public NpcFunction() { }
    }
    /// <summary>
    /// 当前NPC功能列表
    /// </summary>
    public List<NpcFunction> mNpcFunction = new List<NpcFunction>();
    /// <summary>
    /// 当前选取NPC功能
    /// </summary>
    private NpcFunction currentNpcFunction;
    /// <summary>
    /// npc连接，用冒号和逗号分割
    /// </summary>
    private string[] strs;

    public void Init()
    {
        // Clear runs first and removes any earlier registration of the handler before it is added
        // again.
        Clear();
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction( Common.GameEventID.GEEnterPetHouse, OnEnterPetHouse );
    }

    public void OnEnterPetHouse( ClientEvent eve )
    {
        T3MsgHandle.MsgMagicWeapon.SendEnterPetHouse(0);
    }

    public void Clear()
    {
        mNpcFunction.Clear();
        currentNpcFunction = null;
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().RemoveProcessFunction( Common.GameEventID.GEEnterPetHouse, OnEnterPetHouse );
    }

    /// <summary>
    /// 加载NPC功能列表
    /// </summary>
    /// <param name="npcFunction"></param>
    public void Load(byte[] npcFunction)
    {
        // A null payload keeps the current list; any other payload replaces the list instead of
        // merging into it.
        if (npcFunction == null)
        {
            return;
        }
        string xmldata = Encoding.UTF8.GetString(npcFunction);
		mNpcFunction = GenericXmlSerializer.ReadFromXmlString<List<NpcFunction>>(xmldata);
    }

    /// <summary>
    /// 获取当前NPC功能
    /// </summary>
    /// <returns></returns>
    public NpcFunction GetCurrentNpcFunction()
    {
        return this.currentNpcFunction;
    }

    /// <summary>
    /// 根据ID获取NPC功能
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public NpcFunction GetNpcFunctionById(string key)
    {
        for (int i = 0; i < mNpcFunction.Count; i++)
        {
            if (this.mNpcFunction[i].mKey == key)
            {
                return this.mNpcFunction[i];
            }
        }
        return null;
    }

    public void NpcFunctionFire(string key)
    {
        // The match is stored as current before any check, so it stays selected even if a later
        // level or link check fails.
        currentNpcFunction = GetNpcFunctionById( key );
        if ( currentNpcFunction == null )
        {
            return;
        }
        FenteDex.UserEntity le_User = FenteDex.Singleton<FenteDex.EntityManager>.GetInstance().GetUserEntity();
        if (le_User == null)
        {
            return;
        }
        string required_level = this.currentNpcFunction.mLevel;
        if ( required_level == null )
        {
            return;
        }

        // The user's level must be at least the required level; int.Parse throws if the text is
        // not a number.
        if (le_User.GetLevelValue() < int.Parse(required_level))
        {
            FenteDex.RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("Function_IsOpen");
            return;
        }

        string link = this.currentNpcFunction.mLinkInfo;
        if ( link == null )
        {
            return;
        }
        // Example: "12:a,b" fires event 12 with string parameters "a" and "b"; "12" fires event 12
        // with none; any text after a second colon is ignored.
        strs = link.Split(new char[] { ':' });
        if (strs == null || strs.Length < 1)
        {
            return;
        }
        ClientEvent ce = FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().CreateEvent();
        ce.SetID((Common.GameEventID)(int.Parse(strs[0])));
        if (strs.Length < 2)
        {
            FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().PushEvent(ce);
            return;
        }

        string[] param = strs[1].Split(new char[] { ',' });
        if (param != null)
        {
            for (int i = 0; i < param.Length; i++)
            {
                ce.AddParameter(param[i]);
            }
        }
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().PushEvent(ce);
    }
}

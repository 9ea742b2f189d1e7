/*
 * Runs GM commands typed as a name followed by a space and arguments. ExecuteCommand looks the
 * name up case-insensitively in a table loaded from configuration, which it loads on first use.
 * Entries whose destination is "LOCAL" run a function from the local Commands table, matched
 * exactly against the entry's SendName. Every other entry is sent to the server through MsgDebug.
 * The local functions drive debug views, camera settings, UI windows and the extra client
 * instances selected through Global indices.
 */
using System;
using Common;
using UnityEngine;
using FenteDex;
using T3MsgHandle;
class GMCommandManager
{
    private delegate void CommandFunc(string args);

    struct Command
    {
        public string CommandName;
        public CommandFunc Func;
        public Command(string commandName,CommandFunc func)
        {
            CommandName = commandName;
            Func = func;
        }
    }

    /// <summary>
    /// Toggle state for ShowNpcSheetName: false means head info currently shows the normal display.
    /// </summary>
    static bool sNpcNameFlag = false;

    /// <summary>
    /// Local command table keyed by SendName from configuration, compared case-sensitively in
    /// ExecuteLocalCommand.
    /// </summary>
    private  static Command[] Commands = {
	     new Command("showSheetName", 	ShowNpcSheetName),
             new Command("log",				SetLogState),
             new Command("showmethecube",		DrawObsAsCube),
             new Command("camera",			ChangeCameraParam),
             new Command("notice",			SendNotice),
             new Command("setcm",			SetCameraCullingMask),
             new Command("addch",			AddBot),
             new Command("setmainch",			Heroics),
             new Command("ed",				VisitMyFriend),
             new Command("shwin",			ShowWindow),
             new Command("ufo",				DontLimitFrameRate),
             new Command("msg",                 ShowMsgInfo),
    };

    /// <summary>
    /// Toggles NPC and monster head labels between their sheet ID and their normal info for entity
    /// IDs 0 to 254, skipping entities that are not NPCEntity.
    /// </summary>
    static private void ShowNpcSheetName(string args)
    {
        if (!sNpcNameFlag)
        {
            for (byte i = 0; i < 255; i++)
            {
                EntityCL entity = EntityManager.Instance.GetEntity(i);
                if (entity != null && (entity.IsNPC() || entity.IsMonster()))
                {
                    NPCEntity npc = entity as NPCEntity;
                    if (npc == null)
                        continue;

                    npc.SetRefurbishTick(ClientTime.GetInstance().TickTime);
                    npc.SetHeadInfo(entity.getSheetID().GetSheetID());
                }
            }
            sNpcNameFlag = true;
        }
        else
        {
            for (byte i = 0; i < 255; i++)
            {
                EntityCL entity = EntityManager.Instance.GetEntity(i);
                if (entity != null && (entity.IsNPC() || entity.IsMonster()))
                {
                    NPCEntity npc = entity as NPCEntity;
                    if (npc == null)
                        continue;

                    npc.OnUpdateHeadInfo();
                }
            }
            sNpcNameFlag = false;
        }
    }

    /// <summary>
    /// Accepts only "on" or "off"; any other value leaves the flag unchanged but still refreshes
    /// all entity head info.
    /// </summary>
    static private void SetLogState(string args)
    {
        if (args == "on")
        {
            xyjClient.Setting.DebugFlg = true;
        }
        else if (args == "off")
        {
            xyjClient.Setting.DebugFlg = false;
        }
        else
        {
            Debug.Log("only on or off is allowed");
        }

        EntityManager.Instance.UpdateAllEntityHeadInfo();
    }

    private static void DrawObsAsCube(string args)
    {
        MarkObs.DrawMapCube();
    }

    private static void ChangeCameraParam(string args)
    {
        SmoothCameraAdvanced.Instance.changeCameraData(args);
    }

    private static void SendNotice(string args)
    {
        ChatManager.Instance.SendChannelChat(TChatChannel.clientChannelCount, args);
    }

    /// <summary>
    /// Expects "LayerName true|false". Example: a layer with index 8 sets or clears bit 256 in the
    /// main camera's culling mask.
    /// </summary>
    private static void SetCameraCullingMask(string args)
    {
        string[] cmds = args.Split(' ');
        if (cmds.Length < 2)
        {
            return;
        }

        int mask = LayerMask.NameToLayer(cmds[0]);
        if (mask == -1)
        {
            Debug.Log("sorry, but we don't have such a layer " + cmds[0]);
            return;
        }
        if (cmds[1] == "true")
        {
            int bit = 1 << mask;
            Camera.main.cullingMask |= bit;
        }
        else if (cmds[1] == "false")
        {
            int bit = ~(1 << mask);
            Camera.main.cullingMask &= bit;
        }
        else
        {
            Debug.Log("sorry, but we don't have such a param " + cmds[1]);
        }
    }

    /// <summary>
    /// Convert.ToInt32 throws on non-numeric text. A request is rejected when the resulting client
    /// count would exceed 1.
    /// </summary>
    private static void AddBot(string args)
    {
        int count = Convert.ToInt32(args);
        if (count < 1)
        {
            ClientCommon.Log("Are you kiding me,sir? Why would you let me add no bot by pressing such a command?");
            return;
        }
        else if (Global.g_clientCount + count > 1)
        {
            ClientCommon.Log("Wow, i can't provide so many bots.Please forgive me, sir. %>_<%");
            return;
        }

        // Each new client index is made current while its database and messages are initialized
        // and it enters login; the main index is restored afterwards.
        int temp = Global.g_clientCount;
        Global.g_clientCount += count;
        for (int i = temp; i < Global.g_clientCount; i++)
        {
            Global.g_index = i;
            ScriptsLoader.InitDbAndMsg();
            GameStateManager.Instance.SetActiveState(GameStateType.ELogin);
        }
        Global.g_index = Global.g_mainIndex;
    }

    /// <summary>
    /// Makes another client index the main one: tears down the old main client's entities, then
    /// rebuilds entities and visual properties under the new index and reloads the scene.
    /// </summary>
    private static void Heroics(string args)
    {
        int index = Convert.ToInt32(args);
        if (index < 0 || index >= Global.g_clientCount)
        {
            ClientCommon.Log("Hey,man.I can't possessed a bot that is not excisiting.");
            return;
        }

        Global.g_index = Global.g_mainIndex; //set the global index because we should remove entities one by one
        EntityManager.Instance.EngineRemoveAll();

        Global.g_mainIndex = index; //change the value of Global.g_mainIndex
        Global.g_index = Global.g_mainIndex;
        CustomManager.Instance.OnInit();
        EntityManager.Instance.EngineBuildAll();
        EntityManager.Instance.ReSetVisualProperty();
        GameStateManager.Instance.SetActiveState(GameStateType.ELoadScene);
    }

    /// <summary>
    /// Looks up that client's user entity and asks the "EGS" server target to enter the dungeon
    /// with its dataset ID.
    /// </summary>
    private static void VisitMyFriend(string args)
    {
        int index = Convert.ToInt32(args);
        if (index < 0 || index >= Global.g_clientCount)
        {
            ClientCommon.Log("Hum, what's the hell you want me visit?");
            return;
        }
        if (EntityManager.GetInstance(index).GetUserEntity() == null)
        {
            ClientCommon.Log("Some strange things happend, i can't find my freind's bot");
            return;
        }

        uint datasetId = EntityManager.GetInstance(index).GetUserEntity().GetDatasetId();
        MsgDebug.command2Server(true, "EGS", "enterDungeon", datasetId.ToString());
    }

    /// <summary>
    /// Logs the instance object name of every NPC in the current entity list and changes nothing
    /// else.
    /// </summary>
    private static void DontLimitFrameRate(string args)
    {
        EntityCL[] entityList = EntityManager.Instance.entityList;
        for (int i = 0; i < entityList.Length; i++)
        {
            if (entityList[i] != null && entityList[i].IsNPC())
            {
                UnityEngine.Debug.Log("i am npc-----" + entityList[i].GetInstance().InstanceObject.name + "+++++++++++++++++++++++++++++++++++++++++++++");
            }
        }
    }

    /// <summary>
    /// Expects "PanelName on|off"; anything other than "on", or a missing second word, hides. The
    /// name "all" shows or hides the whole UI.
    /// </summary>
    private static void ShowWindow(string args)
    {
		if(string.IsNullOrEmpty(args)) return;
				
		string[] arr = args.Split(' ');
		string panelName = string.Empty;
		bool show = false;
		
		if(arr == null || arr.Length == 0) return;
		
		panelName = arr[0];
		if(arr.Length > 1) {
			if(arr[1].ToLower() == "on") show = true;
			else show = false;
		}
		else show = false;
		
		if(panelName.ToLower() == "all") {
			GameUIManager.instance.ShowUI(show);
	    }
		else 
			GameUIManager.instance.ShowWindow(panelName, show, null);        
    }

    private static void ShowMsgInfo(string args)
    {
        ClientEvent ce = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (ce != null)
        {
            ce.SetID(Common.GameEventID.GEMessageStatus);

            RealSingleton<ClientEventManager>.GetInstance().PushEvent(ce);
        }
    }

    /// <summary>
    /// Uses a byte counter, which assumes the table stays under 256 entries.
    /// </summary>
    private static void ExecuteLocalCommand(string command,string args)
    {

        for (byte i = 0; i != Commands.Length; ++i)
        {
            if (Commands[i].CommandName == command)
            {
                Commands[i].Func(args);
                return;
            }
        }

        Debug.Log("can't find the command " + command);
    }

    /// <summary>
    /// Splits at the first space only: "shwin PAN_Bag on" yields name "shwin" and args "PAN_Bag
    /// on".
    /// </summary>
    public static void ExecuteCommand(string command)
    {
        string tName = string.Empty;
        string args = string.Empty;

        string sendName=string.Empty;
        string sendTo = string.Empty;
        bool addEntity=false;

        int i = command.IndexOf(' ');

        if (i == -1)
        {
            tName = command;
            args = string.Empty;
        }
        else 
        {
            tName = command.Substring(0,i);
            args = command.Substring(i + 1,command.Length-i-1);
        }

        // The GM command configuration is loaded on first use, before the lookup reads it.
        if (xyjClient.Commands.Commands == null)
        {
            ScriptsLoader.LoadGMCommands(ScriptsLoader.getGameURL("config","config"));
        }

        for (byte k = 0; k < xyjClient.Commands.Commands.Count; ++k)
        {
            //先Ignore大小写
            if (xyjClient.Commands.Commands[k].CommandName.ToLower() == tName.ToLower())
            {
                sendName = xyjClient.Commands.Commands[k].SendName;
                sendTo = xyjClient.Commands.Commands[k].SendTo;
                addEntity = xyjClient.Commands.Commands[k].AddEntity;

                if (sendTo == "LOCAL")
                {
                    ExecuteLocalCommand(sendName, args);
                }
                else
                {
                    MsgDebug.command2Server(addEntity, sendTo, sendName, args);
                }

                // Only the first matching configured entry runs.
                return;
            }
        }

        Debug.Log("we don't support such a command" + tName);
    }
}

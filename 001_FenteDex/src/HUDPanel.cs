/*
 * Wires the HUD panel's buttons to their actions in Awake and keeps an achievement display
 * refreshed. Buttons b1, b5, b6 and b7 show a service-not-open message. b2 asks the client event
 * system to show the magic weapon window, b4 opens the dungeon map and b8 goes to the achievement
 * click handler. The achievement-state subscription made in Awake is dropped in OnRemove, and both
 * OnShow and that event route to ShowAchieveState.
 */
using UnityEngine;
using Common;

class HUDPanel : GameUIPanelBase
{
    public HUDPanel()
    {
    }

    void Awake()
    {
        // Each button is looked up by child name and skipped quietly if the child or its
        // ExUIButton component is absent, so a missing button never stops the rest from being
        // wired.
        GameObject child = ObjectCommon.GetChild(gameObject, "b1", true);
        if (child != null)
        {
            ExUIButton b = child.GetComponent<ExUIButton>();
            if (b != null)
                b.OnButtonClick += this.OnNotOpenClick;
        }

        child = ObjectCommon.GetChild(gameObject, "b2", true);
        if (child != null)
        {
            ExUIButton b = child.GetComponent<ExUIButton>();
            // Plain assignment here replaces any handler already on the button. The += used for
            // b1, b5, b6, b7 and b8 adds to it instead.
            if (b != null)
                b.OnButtonClick = this.OnMWClick;
        }

        child = ObjectCommon.GetChild(gameObject, "b4", true);
        if (child != null)
        {
            ExUIButton b = child.GetComponent<ExUIButton>();
            if (b != null)
                b.OnButtonClick = this.OnDungeonClick;
        }

        child = ObjectCommon.GetChild(gameObject, "b5", true);
        if (child != null)
        {
            ExUIButton b = child.GetComponent<ExUIButton>();
            if (b != null)
                b.OnButtonClick += this.OnNotOpenClick;
        }

        child = ObjectCommon.GetChild(gameObject, "b6", true);
        if (child != null)
        {
            ExUIButton b = child.GetComponent<ExUIButton>();
            if (b != null)
                b.OnButtonClick += this.OnNotOpenClick;
        }

        child = ObjectCommon.GetChild(gameObject, "b7", true);
        if (child != null)
        {
            ExUIButton b = child.GetComponent<ExUIButton>();
            if (b != null)
                b.OnButtonClick += this.OnNotOpenClick;
        }

        child = ObjectCommon.GetChild(gameObject, "b8", true);
        if (child != null)
        {
            ExUIButton b = child.GetComponent<ExUIButton>();
            if (b != null)
                b.OnButtonClick += this.OnAchieveClick;
        }

        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEAhievementStateChange, OnAchieveStateChanged);
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
        // Must match the registration in Awake with the same event ID and method, or the manager
        // keeps this handler registered after the panel is removed.
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEAhievementStateChange, OnAchieveStateChanged);
    }

    public override void OnShow()
    {
        ShowAchieveState();
    }

    void OnTMClick()
    {
    }

    void OnNotOpenClick()
    {
        FenteDex.RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("SERVICE_NOT_OPEN");
    }

    void OnMWClick()
    {
        // Shows the window indirectly by pushing a GEShowWindow event that carries the window name
        // to the manager. Nothing is pushed if CreateEvent returns null.
        ClientEvent clientEvent = FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().CreateEvent();
        if (clientEvent != null)
        {
            clientEvent.SetID(GameEventID.GEShowWindow);
            clientEvent.AddParameter("PMW_MagicWeapon");
            FenteDex.RealSingleton<FenteDex.ClientEventManager>.Instance.PushEvent(clientEvent);
        }
    }

    void OnDungeonClick()
    {
         FenteDex.DungeonManager.GetInstance().ShowMapWindow();
    }

    void OnAchieveClick()
    {
    }

    void OnAchieveStateChanged(ClientEvent eve)
    {
        ShowAchieveState();
    }

    void ShowAchieveState()
    {
    }
}

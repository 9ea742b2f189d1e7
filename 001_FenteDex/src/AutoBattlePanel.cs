/*
 * A panel that hides itself while a dungeon is playing and shows itself otherwise. The
 * GEUIDungeonRunChanged event drives this; Awake registers for it and OnRemove unregisters. Button
 * b1 toggles an auto-fight flag that Update checks, and child s2 gets a drag listener.
 */
using UnityEngine;
using FenteDex;
using Common;

class AutoBattlePanel : GameUIPanelBase
{
    private GameObject mPicObj;
    private bool mIsAutoFighting = false;

    void Awake()
    {
        GameObject anchorObj = ObjectCommon.GetChild(gameObject, "Anchor/Window");

        ExUIButton btn = ObjectCommon.GetChildComponent<ExUIButton>(anchorObj, "b1");
        if (btn != null)
        {
            btn.OnButtonClick = OnChangeModeClicked;
        }

        mPicObj = ObjectCommon.GetChild(anchorObj, "s2");
        if(mPicObj != null)
        {
            UIEventListener listener = mPicObj.AddComponent<UIEventListener>();
            listener.onDrag = OnDraged;
        }

        // OnRemove must remove this same delegate, or the event manager keeps calling into the
        // panel after it is removed.
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEUIDungeonRunChanged, OnDungeonRunChanged);
    }


    void OnChangeModeClicked()
    {
        mIsAutoFighting = !mIsAutoFighting;

        ClientCommon.Log("mIsAutoFighting: " + mIsAutoFighting);
    }

    void OnDraged(GameObject go, Vector2 delta)
    {

    }


    void Update()
    {
        // Update returns at once unless the auto-fight mode has been switched on through b1.
        if (mIsAutoFighting == false)
            return;


    }

  
    void OnDungeonRunChanged(ClientEvent eve)
    {

        bool isPlaying = DungeonManager.GetInstance().DungeonPlaying();

        if (gameObject != null)
        {
            // Visibility is the inverse of DungeonPlaying: true hides the panel, and false shows
            // it.
            if (isPlaying == true)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
        }
    }
    
    public override void OnShow()
    {

    }

    public override void OnClose()
    {

    }

    public override void OnRemove()
    {
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEUIDungeonRunChanged, OnDungeonRunChanged);
        mPicObj = null;
        mIsAutoFighting = false;
    }
}

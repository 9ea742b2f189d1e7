/*
 * Shows the item at the front of EquipSuggestionManager's queue as an icon bound to its bag slot
 * with its weight as text, plus close and equip buttons. Awake finds the child widgets and
 * subscribes to the suggestion-change and bag-disappear events, and OnRemove unsubscribes. The
 * manager opens and hides the window. OnShow and Refresh or Remove events redraw from
 * GetRefreshedItem, Move events rebind to the item's new index, and equip pops the queue and
 * redraws. Closing clears the manager's lists.
 */
using UnityEngine;
using System.Collections.Generic;
using Common;
using ZenraLix;
using FenteDex;

class UIEquipSuggestionPanel : GameUIPanelBase
{
    private GameObject mWindow;
    private GameUIItem mUIItem;
    private UILabel mLabel;
    private GameItem mGameItem;
    private AudioSource mShowAudio;

    public UIEquipSuggestionPanel()
    {

    }

    void Awake()
    {
        GameUIManager.SetUILayer(gameObject, Common.UILayerLevel.Level_8);
        mWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);
        GameObject go = ObjectCommon.GetChild(mWindow, "b1", true);
        UIEventListener listener = UIEventListener.Get(go);
        listener.onClick = OnBtnCloseClick;     

		go = ObjectCommon.GetChild(mWindow, "b2", true);
		listener = UIEventListener.Get(go);
		listener.onClick = OnBtnEquipClick;

		GameObject goIcon = ObjectCommon.GetChild(mWindow, "it1", true);
		if(null != goIcon)
		{
			// The icon component is added at runtime. Its "b1" child gets a SendEventBase with no
			// delegate, which only forwards tooltip, drag, press and drop to the icon.
			mUIItem = goIcon.AddComponent<GameUIItem>();
			go = ObjectCommon.GetChild(goIcon, "b1", true);
			if(null != go)
			{
				go.AddComponent<SendEventBase>();
			}
        }

        if (null != mUIItem)
        {
            go = ObjectCommon.GetChild(goIcon, "ss3", true);
            if (null != go)
            {
                mUIItem.spirteIcon = go.GetComponent<UISlicedSprite>();
            }
            go = ObjectCommon.GetChild(goIcon, "ss2", true);
            if (null != go)
            {
                mUIItem.qualityIcon = go.GetComponent<UISlicedSprite>();
                Vector3 vecPos = go.transform.localPosition;
                // Puts the quality frame one unit below the icon's z. This reads spirteIcon, which
                // comes from the "ss3" child.
                vecPos.z = mUIItem.spirteIcon.transform.localPosition.z - 1;
                go.transform.localPosition = vecPos;
            }
            // The icon can't be dragged out of the window.
            mUIItem.SetDragLock(true);
        }

        go = ObjectCommon.GetDirectChild(mWindow, "rl1");
        if (null != go)
        {
            mLabel = go.GetComponent<UILabel>();
        }

        mShowAudio = ObjectCommon.GetChildComponent<AudioSource>(mWindow, "Audio");

        // Both subscriptions are removed in OnRemove.
        ClientEventManager.Instance.AddProcessFunction(GameEventID.GEChangeEquipSuggestionIndex,
            OnEquipSuggestionChange);
        ClientEventManager.Instance.AddProcessFunction(GameEventID.GEBagItemDisappear,
           OnEquipSuggestionHide);
    }

    public override void OnRemove()
    {
        mWindow = null;
        mUIItem = null;
        mLabel = null;
        mGameItem = null;
        mShowAudio = null;

        ClientEventManager.Instance.RemoveProcessFunction(GameEventID.GEChangeEquipSuggestionIndex,
            OnEquipSuggestionChange);
        ClientEventManager.Instance.RemoveProcessFunction(GameEventID.GEBagItemDisappear,
            OnEquipSuggestionHide);
    }

	/// <summary>
	/// Stops the sound first so each opening plays it from the start.
	/// </summary>
	public override void OnShow ()
	{
        RefreshPanelInfo();

        if (null != mShowAudio)
        {
            if (mShowAudio.isPlaying)
            {
                mShowAudio.Stop();
            }
            mShowAudio.Play();         
        }
	}

    void OnEquipSuggestionChange(ClientEvent eve)
    {
        if (null == mUIItem)
        {
            return;
        }      
        
        TEquipSuggest etype = TEquipSuggest.None;
        // Parameter 0 holds the change kind and parameter 1 the item.
        eve.GetParameter<TEquipSuggest>(ref etype, 0);

        if (etype == TEquipSuggest.Remove)
        {
            RefreshPanelInfo();
        }
        else if (etype == TEquipSuggest.Move)
        {
            GameItem gameItem = eve.GetParameter<GameItem>(1);
            // Move matters only for the item on display, compared by reference. A result of
            // INVENTORY_BAG_INDEX__COUNT means the item has no bag index, so the move is ignored.
            if (mGameItem == gameItem)
            {
                int index = InventoriesManager.instance.GetBagIndex(gameItem);
                if (ZenraLix.DBNodeCount.INVENTORY_BAG_INDEX__COUNT != index)
                {
                    mUIItem.ChangeIndex(TInventory.Bag, index);
                    if (mLabel != null)
                    {
                        mLabel.text = (gameItem == null) ? string.Empty : gameItem.GetWeight().ToString();
                    }
                }
            }
        }
        else if (etype == TEquipSuggest.Refresh)
        {
            RefreshPanelInfo();
        }
    }

    /// <summary>
    /// GEBagItemDisappear is received but has no effect here.
    /// </summary>
    void OnEquipSuggestionHide(ClientEvent eve)
    {
    }

    /// <summary>
    /// Looks up the label again if it is missing. If a widget or the front item is missing, it
    /// logs, pushes GEShowWindow with this window's name, and returns without drawing. Otherwise it
    /// shows the weight and binds the icon to the item's bag index.
    /// </summary>
    void RefreshPanelInfo()
    {
        if (mLabel == null)
        {
            mLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "rl1");
        }
        if (mLabel == null || mUIItem == null)
        {
            Debug.Log("Resource is null !!!");
            ClientEvent clientEvent = ClientEventManager.Instance.CreateEvent();
            if (clientEvent != null)
            {
                clientEvent.SetID(GameEventID.GEShowWindow);
                clientEvent.AddParameter("PES_EquipSuggestion");
                ClientEventManager.Instance.PushEvent(clientEvent);
            }
            return;
        }

        mGameItem = EquipSuggestionManager.GetInstance().GetRefreshedItem();
        int index = InventoriesManager.instance.GetBagIndex(mGameItem);
        if (ZenraLix.DBNodeCount.INVENTORY_BAG_INDEX__COUNT == index
            || mGameItem == null || mGameItem.baseItem == null)
        {
            Debug.Log("EquipSuggestion refresh : GameItem structure late");
            ClientEvent clientEvent = ClientEventManager.Instance.CreateEvent();
            if (clientEvent != null)
            {
                clientEvent.SetID(GameEventID.GEShowWindow);
                clientEvent.AddParameter("PES_EquipSuggestion");
                ClientEventManager.Instance.PushEvent(clientEvent);
            }
            return;
        }

        mLabel.text = mGameItem.GetWeight().ToString();
        mUIItem.ChangeIndex(TInventory.Bag, index);      
    }

    void OnBtnCloseClick(GameObject go)
    {
        GameUIManager.instance.ShowWindow("PES_EquipSuggestion", false);
    }

    /// <summary>
    /// ClearList leaves the window state to whoever closed it.
    /// </summary>
    public override void OnClose()
    {
        EquipSuggestionManager.GetInstance().ClearList();
        if (mUIItem != null)
        {
            mUIItem.ClearResource();
        }
    }

    /// <summary>
    /// Uses the item at the bound slot, then removes it from the queue and redraws with the next
    /// entry. When it was the last entry, the manager hides the window before the refresh runs.
    /// </summary>
    void OnBtnEquipClick(GameObject go)
    {
        if (null != mUIItem)
        {
            mUIItem.UseItem();
        }

        EquipSuggestionManager.GetInstance().PopFrontSiftedEquipList();
        RefreshPanelInfo();
    }
}

/*
 * Shows the main player's Force and FendForce special property values in a window of labels and
 * keeps them current. Awake finds sixteen label slots per type from the two name tables, fills
 * them once from entity 0's special property manager and subscribes to the
 * special-property-changed client event. OnShow and the event handler refill both sets the same
 * way through UpdateSpecialPropertiesLabel. OnRemove drops the subscription and the label arrays.
 */
using Common;
using System;
using System.Text;
using FenteDex;
using T3MsgHandle;
using GalsaTix;
using UnityEngine;
public class UICharacterSpecialPropertyPanel : GameUIPanelBase
{
    /// <summary>
    /// Child label names under lv1/at3, indexed by SpecialPropertyStateType value. The first eight
    /// entries hold the placeholder name NULL, so only indices 8 to 15 name real labels; for
    /// example, index 8 resolves to lv1/at3/l2.
    /// </summary>
    static public string[] NameUIEquip_Lab_Force_SpecialProperty = new string[]{ "NULL","NULL","NULL","NULL","NULL","NULL","NULL","NULL","l2","l3","l5",
                                                                                 "l1","l4","l7","l8","l6"};
    /// <summary>
    /// Indexed the same way as the Force table but for the FendForce labels, so index 8 resolves to
    /// lv1/at3/l10.
    /// </summary>
    static public string[] NameUIEquip_Lab_FendForce_SpecialProperty = new string[]{ "NULL","NULL","NULL","NULL","NULL","NULL","NULL","NULL","l10","l11","l13",
                                                                                    "l9","l12","l15","l16","l14"};
    //力量护甲属性名
    UILabel[] mForceSpecialPropertyLabel = null;
    //防御护甲属性名
    UILabel[] mFendForceSpecialPropertyLabel = null;
    private GameObject mWindow;
    /// <summary>
    /// Scratch builder for child paths; its Length is reset to 0 before each path is built so
    /// earlier text never leaks into the next lookup.
    /// </summary>
    private StringBuilder mSB = new StringBuilder();
    void Awake()
    {
        GameUIManager.SetUILayer(this.gameObject, UILayerLevel.Level_2);
        mWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window");
        GameObject closeButton = ObjectCommon.GetChild(mWindow, "lv0/bquit");
        if (closeButton != null)
        {
            UIEventListener handler = UIEventListener.Get(closeButton);
            handler.onClick = this.OnClickCloseButton;
        }
        // Sized 16 to match both name tables; a slot stays null when its path finds no label.
        mForceSpecialPropertyLabel = new UILabel[16];
        uint i;
        for (i = 0; i < (uint)mForceSpecialPropertyLabel.Length; ++i)
        {
            mSB.Length = 0;
            mSB.AppendFormat("lv1/at3/{0}", NameUIEquip_Lab_Force_SpecialProperty[i]);
            mForceSpecialPropertyLabel[i] = ObjectCommon.GetChildComponent<UILabel>(mWindow, mSB.ToString());
            if (mForceSpecialPropertyLabel[i] != null)
            {
                // Force labels start at 0 until a value arrives, while the FendForce labels below
                // keep whatever text they already had.
                mForceSpecialPropertyLabel[i].text = "0";
            }
        }

        mFendForceSpecialPropertyLabel = new UILabel[16];
        for (i = 0; i < (uint)mFendForceSpecialPropertyLabel.Length; ++i)
        {
            mSB.Length = 0;
            mSB.AppendFormat("lv1/at3/{0}", NameUIEquip_Lab_FendForce_SpecialProperty[i]);
            mFendForceSpecialPropertyLabel[i] = ObjectCommon.GetChildComponent<UILabel>(mWindow, mSB.ToString());
        }

        // Entity 0 is taken as the main player; if it is not a UserEntity, nothing is filled here
        // and the labels keep their starting text.
        UserEntity mainPlayer = EntityManager.GetInstance().GetEntity(0) as UserEntity;

        if (mainPlayer != null)
        {
            SpecialPropertyManager manager = mainPlayer.GetSpecialPropertyManager();
            UpdateSpecialPropertiesLabel(manager.GetSpecialPropertyList(SpecialPropertyType.Force));
            UpdateSpecialPropertiesLabel(manager.GetSpecialPropertyList(SpecialPropertyType.FendForce));
        }
        //消息注册
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(GameEventID.GESpecialPropertistChanged, new ClientEventManager.VoidDelegate(UpdateSpecialProperties));


    }
    /// <summary>
    /// Chooses the label array by the list's type and writes each property's Value into the label
    /// at the same index, cast to SpecialPropertyStateType. A list of any other type changes
    /// nothing, and an index with no label or no property keeps its current text.
    /// </summary>
    private void UpdateSpecialPropertiesLabel(SpecialPropertyList specialPropertyList)
    {

        if (specialPropertyList == null)
        {
            Debug.LogWarning("###################### specialPropertyList is null");

            return;
        }
        if (specialPropertyList.type == SpecialPropertyType.Force)
        {
            // Both the fixed 16 and the array length cap i, so a shorter array is never overrun.
            for (int i = 0; i < 16 && i < mForceSpecialPropertyLabel.Length; ++i)
            {
                if (mForceSpecialPropertyLabel[i] != null && specialPropertyList.GetProperty((SpecialPropertyStateType)i) != null)
                {
                    mForceSpecialPropertyLabel[i].text = specialPropertyList.GetProperty((SpecialPropertyStateType)i).Value.ToString();
                }
            }
        }
        else if (specialPropertyList.type == SpecialPropertyType.FendForce)
        {
            for (int i = 0; i < 16 && i < mFendForceSpecialPropertyLabel.Length; ++i)
            {
                if (mFendForceSpecialPropertyLabel[i] != null && specialPropertyList.GetProperty((SpecialPropertyStateType)i) != null)
                {
                    mFendForceSpecialPropertyLabel[i].text = specialPropertyList.GetProperty((SpecialPropertyStateType)i).Value.ToString();
                }
            }
        }
    }

    public override void OnClose()
    {
    }
    public override void OnShow()
    {
        // Refills both label sets every time the panel is shown, so values that changed while it
        // was hidden appear.
        var player = EntityManager.GetInstance().GetUserEntity();

        if (player != null)
        {
            SpecialPropertyManager manager = player.GetSpecialPropertyManager();
            UpdateSpecialPropertiesLabel(manager.GetSpecialPropertyList(SpecialPropertyType.Force));
            UpdateSpecialPropertiesLabel(manager.GetSpecialPropertyList(SpecialPropertyType.FendForce));
        }
    }

    void OnClickCloseButton(GameObject go)
    {
        // Closing only hides the window registered under this name through the UI manager.
        GameUIManager.instance.ShowWindow("PEm_Element",false);
    }
    public override void OnRemove()
    {
        // Undoes the registration made in Awake, before the label arrays are dropped.
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(GameEventID.GESpecialPropertistChanged, new ClientEventManager.VoidDelegate(UpdateSpecialProperties));
        mForceSpecialPropertyLabel = null;
		mFendForceSpecialPropertyLabel = null;
    }
    /// <summary>
    /// Handler for the special-property-changed event. It ignores the event data, rereads both
    /// lists from entity 0, and skips the update if the player or its manager is missing.
    /// </summary>
    void UpdateSpecialProperties(ClientEvent eve)
    {
        var player = EntityManager.GetInstance().GetEntity(0) as UserEntity;
        if(player != null )
        {
            SpecialPropertyManager manager = player.GetSpecialPropertyManager();
            if (manager != null)
            {
                UpdateSpecialPropertiesLabel(manager.GetSpecialPropertyList(SpecialPropertyType.Force));
                UpdateSpecialPropertiesLabel(manager.GetSpecialPropertyList(SpecialPropertyType.FendForce));
            }
        }
    
    }
}

/*
 * Gives an inventory icon drag-and-drop behaviour. Dragging a selected icon makes it the static
 * draggedIcon and turns the cursor into its sprite. Releasing the press moves it to
 * draggedIconCopy and restores the cursor, and the icon that then receives the drop passes the
 * source's inventory index to OnReplace, which subclasses override to carry out the move. Both
 * static fields are shared by all icons, so only one drag is tracked at a time.
 */
using System.Diagnostics;
using System.Collections.Generic;
using UnityEngine;
using SLOTTYPE;
using FenteDex;

public class UIDragableIcon : UIIconBase
{
	/// <summary>
	/// The icon just released from a drag, kept until an OnItemDrop consumes it.
	/// </summary>
	public static UIDragableIcon draggedIconCopy;
	protected bool mDragLock = false;
	public bool mSelected = false;
    public ExUIDraggablePanel mDragPanel;
    public UIInventoryIndex mIndex = UIInventoryIndex.DefaultValue;
    protected UIInventoryIndex mOldIndex = UIInventoryIndex.DefaultValue;
	
    public static UIDragableIcon draggedIcon = null;
    /// <summary>
    /// Keeps the previous slot in mOldIndex before switching. Setting the default index also clears
    /// the item and its resources, which is how OnIconDestroy empties the icon.
    /// </summary>
    public void ChangeIndex(Common.TInventory invType, int index)
    {
        mOldIndex.gridtype = mIndex.gridtype;
        mOldIndex.index = mIndex.index;
        
        mIndex.gridtype = invType;
        mIndex.index = index;
        OnSetIndex();

        if(invType == UIInventoryIndex.DefaultValue.gridtype && index == UIInventoryIndex.DefaultValue.index)
        {
            ClearItem();
            ClearResource();
        }
    }
    public UIInventoryIndex GetInvInfo()
    {
        return mIndex;
    }


    protected virtual void OnSetIndex()
    {
        
    }

    void Awake()
    {
        
    }

    protected override void OnIconDestroy()
    {
        ChangeIndex(UIInventoryIndex.DefaultValue.gridtype ,UIInventoryIndex.DefaultValue.index);
        mDragLock = false;
        mSelected = false;
        mDragPanel = null;
        base.OnIconDestroy();
    }
    public void OnClickIcon(SendEventBase.Trigger triger)
    {
		OnSpring();
    }

    protected override void OnMouseClick(List<object> parameters)
    {
        // parameters[1] must hold the trigger as an int, and shorter lists are ignored. Left and
        // right clicks both end in OnSpring.
        if (parameters.Count < 2)
            return;

        SendEventBase.Trigger triger = (SendEventBase.Trigger)(int)parameters[1];
        if (triger == SendEventBase.Trigger.OnLeftClick)
        {
            this.OnClickIcon(SendEventBase.Trigger.OnLeftClick);
        }
        else if (triger == SendEventBase.Trigger.OnRightClick)
        {
            this.OnClickIcon(SendEventBase.Trigger.OnRightClick);
        }
		
    }

    public virtual void OnDiscardItem()
    {
    }

    public virtual void OnDiscardIcon()
    {
        if (draggedIcon != null)
        {
            draggedIcon = null;
            UpdateCursor();
        }
    }
    protected virtual void OnReplace(UIInventoryIndex targetIconInverntoryInfo)
    {
        
    }

    void GameUICurrsorLoadComplete(AssetCollectDepEx assetDep)
    {
        UpdateCursor();
    }
    /// <summary>
    /// Atlas loading may finish later, so GameUICurrsorLoadComplete reruns this method. If the
    /// atlas or sprite is missing, the cursor falls back to "moren_circle" only when this icon
    /// already uses that sprite; otherwise it logs a warning and leaves the collider state as it
    /// was. While a drag is active, this icon's collider is disabled.
    /// </summary>
    void UpdateCursor()
    {
        if (draggedIcon != null)
        {
			UIAtlas resourceAtlas = UIResourceManager.instance.GetResource<UIAtlas>(draggedIcon.atlasName, new AssetCollectDepEx.AssetCollectDepComplete(GameUICurrsorLoadComplete));
			if(null == resourceAtlas || resourceAtlas.GetSprite(draggedIcon.iconName) == null)
			{
				if(spirteIcon.spriteName == "moren_circle")
				{
					resourceAtlas = UIResourceManager.instance.GetResource<UIAtlas>("moren_circle", new AssetCollectDepEx.AssetCollectDepComplete(GameUICurrsorLoadComplete));
					GameUICursor.Set(resourceAtlas, "moren_circle");
				}
				else
				{
					UnityEngine.Debug.LogWarning("UIDragableIcon.UpdateCursor()：spriteName error");
					return;
				}
            }
			else
			{
				GameUICursor.Set(resourceAtlas, draggedIcon.iconName);
                GameUICursor.SetQuality(qualityAtlas, qualityIconName);
			}

			this.SetIconDisableCol(true);
        }
        else
        {
			this.SetIconDisableCol(false);
            GameUICursor.Clear();
        }
    }
    public void SetDragLock(bool b)
    {
		mDragLock = b;
    }

    protected virtual void OnItemDrag(Vector2 delta)
    {
        if (!this.mSelected)
        {
            return;
        }
        if (mDragPanel !=null)
        {
            mDragPanel.mEnableDrag = false;
        }
        // A drag starts only for NGUI touch ID -1, on an icon that is enabled and unlocked, and
        // only when no other icon is already being dragged. The drag panel is stopped first so it
        // does not scroll along.
        if (UICamera.currentTouchID == -1 && !this.IconColIsDisable() && !mDragLock)
        {
            if (draggedIcon == null)
            {
                draggedIcon = this;
                UpdateCursor();
            }
        }
    }

    protected virtual void OnItemDrop(GameObject go)
    {
        if (mDragPanel != null)
        {
            mDragPanel.mEnableDrag = true;
        }
        // OnReplace runs only if a Drop has already moved an icon into draggedIconCopy. The copy
        // is then cleared so that one drag causes only one replace.
        if(null != draggedIconCopy)
        {
            OnReplace(draggedIconCopy.mIndex);
            draggedIconCopy = null;
        }
    }

	void Drop()
	{
        if (mDragPanel != null)
        {
            mDragPanel.mEnableDrag = true;
        }
        if (draggedIcon != null)
        {
            draggedIconCopy = draggedIcon;

            draggedIcon = null;
            UpdateCursor();
        }
        else
        {
            // No drag under way: a copy left by an earlier drop outside any icon is stale.
            draggedIconCopy = null;
        }
	}

    protected virtual void OnItemPress(bool isPressed)
    {
        if (!isPressed)
        {
           Drop();
        }
    }

    void Update()
    {
        
    }
}

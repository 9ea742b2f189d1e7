/*
 * Base of the icon widgets (items, skills, buffs, gems ...). An icon has a sprite showing
 * iconName from the atlas atlasName and an optional quality frame sprite. FlushIcon loads the
 * atlas through UIResourceManager, which may finish later and then calls FlushIcon again; a
 * disabled icon (disableIcon) is drawn with the grey copy of the atlas. SetClickDelegate routes
 * the clicks of a button object to OnMouseClick, which subclasses override; OnSpring is the
 * icon's action. SetIconDisableCol switches the colliders of the click object off or on, for
 * example while an icon is dragged or a cost cannot be paid.
 */
using System.Collections.Generic;
using UnityEngine;
using Common;

public class UIIconBase : MonoBehaviour
{
    public const string DefaultQualityAtlasName = "icon_ui";
    private static UIAtlas sDefaultQualityAtlas = null;

    public UISprite spirteIcon;
    public UISprite qualityIcon;
    public ExUIButton mIconBaseButton;

    protected string mAtlasName = string.Empty;
    protected string mIconName = string.Empty;
    protected string mQualityAtlasName = string.Empty;
    protected string mQualityIconName = string.Empty;
    protected UIAtlas mQualityAtlas;
    protected bool mDisableIcon = false;
    protected bool mIconColDisable = false;
    protected GameObject mClickObj;

    #region properties
    public string atlasName
    {
        get { return mAtlasName; }
        set { mAtlasName = value == null ? string.Empty : value; }
    }

    public string iconName
    {
        get { return mIconName; }
        set { mIconName = value == null ? string.Empty : value; }
    }

    public UIAtlas qualityAtlas
    {
        get { return mQualityAtlas; }
    }

    public string qualityIconName
    {
        get { return mQualityIconName; }
    }

    /// <summary>
    /// Switching the grey look redraws the icon at once.
    /// </summary>
    public bool disableIcon
    {
        get { return mDisableIcon; }
        set
        {
            if (mDisableIcon != value)
            {
                mDisableIcon = value;
                FlushIcon();
            }
        }
    }

    public static UIAtlas DefaultQualityAtlas
    {
        get { return sDefaultQualityAtlas; }
    }
    #endregion

    #region statics
    /// <summary>
    /// Loads the atlas of the quality frames once the UI resources are ready.
    /// </summary>
    public static void InitDefaultIcon()
    {
        sDefaultQualityAtlas = UIResourceManager.instance.GetResource<UIAtlas>(DefaultQualityAtlasName, new AssetCollectDepEx.AssetCollectDepComplete(OnDefaultQualityAtlasLoaded));
    }

    private static void OnDefaultQualityAtlasLoaded(AssetCollectDepEx assetDep)
    {
        sDefaultQualityAtlas = UIResourceManager.instance.GetResource<UIAtlas>(DefaultQualityAtlasName, null);
    }

    public static string GetQualitySpriteName(TItemClass itemClass)
    {
        switch (itemClass)
        {
            case TItemClass.Green:
                return "Quality_g_01";
            case TItemClass.Blue:
                return "Quality_b_01";
            case TItemClass.Purple:
                return "Quality_p_01";
            case TItemClass.Orange:
                return "Quality_o_01";
            default:
                return string.Empty;
        }
    }
    #endregion

    public string GetQualityIconName(TItemClass itemClass)
    {
        return GetQualitySpriteName(itemClass);
    }

    #region icon
    public void FlushItemIcon(string atlas, string icon, bool isGray = false)
    {
        atlasName = atlas;
        iconName = icon;
        mDisableIcon = isGray;
        FlushIcon();
    }

    public void FlushIcon()
    {
        if (spirteIcon == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(mAtlasName) || string.IsNullOrEmpty(mIconName))
        {
            ClearSprite(spirteIcon);
            return;
        }

        UIAtlas atlas = UIResourceManager.instance.GetAtlasResource(mAtlasName, spirteIcon, new AssetCollectDepEx.AssetCollectDepComplete(OnIconAtlasLoaded));
        if (atlas == null)
        {
            return;
        }

        if (mDisableIcon)
        {
            UIAtlas grayAtlas = UIResourceManager.instance.GetGrayAtlas(atlas);
            if (grayAtlas != null)
            {
                atlas = grayAtlas;
            }
        }

        spirteIcon.atlas = atlas;
        spirteIcon.spriteName = mIconName;
        spirteIcon.enabled = true;
    }

    private void OnIconAtlasLoaded(AssetCollectDepEx assetDep)
    {
        if (this != null && !string.IsNullOrEmpty(mAtlasName))
        {
            FlushIcon();
        }
    }

    public void FlushQualityIcon(string atlas, string spriteName, bool isGray)
    {
        mQualityAtlasName = atlas == null ? string.Empty : atlas;
        mQualityIconName = spriteName == null ? string.Empty : spriteName;
        if (qualityIcon == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(mQualityAtlasName) || string.IsNullOrEmpty(mQualityIconName))
        {
            mQualityAtlas = null;
            ClearSprite(qualityIcon);
            return;
        }

        UIAtlas qAtlas = UIResourceManager.instance.GetAtlasResource(mQualityAtlasName, qualityIcon, new AssetCollectDepEx.AssetCollectDepComplete(OnQualityAtlasLoaded));
        if (qAtlas == null)
        {
            return;
        }

        if (isGray)
        {
            UIAtlas grayAtlas = UIResourceManager.instance.GetGrayAtlas(qAtlas);
            if (grayAtlas != null)
            {
                qAtlas = grayAtlas;
            }
        }

        mQualityAtlas = qAtlas;
        qualityIcon.atlas = qAtlas;
        qualityIcon.spriteName = mQualityIconName;
        qualityIcon.enabled = true;
    }

    private void OnQualityAtlasLoaded(AssetCollectDepEx assetDep)
    {
        if (this != null && !string.IsNullOrEmpty(mQualityIconName))
        {
            FlushQualityIcon(mQualityAtlasName, mQualityIconName, false);
        }
    }

    private void ClearSprite(UISprite sprite)
    {
        if (sprite == null)
        {
            return;
        }

        if (UIExFrameASprite.ReduceAtlasCountHandler != null && sprite.atlas != null)
        {
            UIExFrameASprite.ReduceAtlasCountHandler(sprite, sprite.atlas.name);
        }
        sprite.atlas = null;
        sprite.spriteName = string.Empty;
        sprite.enabled = false;
    }

    /// <summary>
    /// Empties both sprites and forgets the names.
    /// </summary>
    public void ClearResource()
    {
        mAtlasName = string.Empty;
        mIconName = string.Empty;
        mQualityAtlasName = string.Empty;
        mQualityIconName = string.Empty;
        mQualityAtlas = null;
        ClearSprite(spirteIcon);
        ClearSprite(qualityIcon);
    }

    public virtual void ClearItem()
    {
        mAtlasName = string.Empty;
        mIconName = string.Empty;
    }

    protected virtual void UpdateIcon()
    {
        FlushIcon();
    }
    #endregion

    #region click
    public void SetClickDelegate(GameObject clickObj)
    {
        if (clickObj == null)
        {
            return;
        }

        mClickObj = clickObj;
        SendEventBase sendEvent = clickObj.GetComponent<SendEventBase>();
        if (sendEvent == null)
        {
            sendEvent = clickObj.AddComponent<SendEventBase>();
        }
        sendEvent.SetDelegate(OnMouseClick);
    }

    protected virtual void OnMouseClick(List<object> parameters)
    {
        OnSpring();
    }

    public virtual void OnSpring()
    {
    }

    /// <summary>
    /// True switches the colliders of the click object (or of this icon when none was given)
    /// off, false switches them back on.
    /// </summary>
    public void SetIconDisableCol(bool disable)
    {
        mIconColDisable = disable;
        GameObject target = mClickObj != null ? mClickObj : gameObject;
        Collider[] colliders = target.GetComponentsInChildren<Collider>(true);
        for (int i = 0; i < colliders.Length; ++i)
        {
            colliders[i].enabled = !disable;
        }
    }

    public bool IconColIsDisable()
    {
        return mIconColDisable;
    }
    #endregion

    protected virtual void OnIconDestroy()
    {
        mClickObj = null;
        mIconBaseButton = null;
        spirteIcon = null;
        qualityIcon = null;
        mQualityAtlas = null;
    }

    void OnDestroy()
    {
        OnIconDestroy();
    }
}

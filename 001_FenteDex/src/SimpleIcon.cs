/*
 * Shows one sprite from an atlas that UIResourceManager loads and counts by reference. The atlas
 * is requested on enable and released on disable, so only active icons hold a count. SetIcon and
 * ClearIcon go through the same two steps, and the load callback finishes the assignment.
 */
using UnityEngine;

class SimpleIcon : MonoBehaviour
{
    public UISprite mSprite;                //显示Icon的UISprite   

    private string mAtlasName = string.Empty;           //在Atlas资源管理器中注册的Atlas Name
    private string mSpriteName = string.Empty;          //Icon 的名称

    void Awake()
    {
        if (mSprite == null)
        {
            mSprite = gameObject.GetComponent<UISprite>();
        }
    }

    void OnEnable()
    {
        if (mSprite == null)
            return;

        // Nothing is loaded until SetIcon has supplied both names.
        if (string.IsNullOrEmpty(mAtlasName) || string.IsNullOrEmpty(mSpriteName))
            return;

        //加载Icon
        UIAtlas uiAtlas = UIResourceManager.instance.GetAtlasResource(mAtlasName, mSprite, IconLoadComplete);
        // A non-null result means the atlas is ready now; otherwise IconLoadComplete assigns it
        // once loading ends.
        if (uiAtlas != null)
        {
            mSprite.atlas = uiAtlas;
            mSprite.spriteName = mSpriteName;
        }
    }

    void OnDisable()
    {
        if (mSprite == null || mSprite.atlas == null)
            return;

        if (string.IsNullOrEmpty(mAtlasName) || string.IsNullOrEmpty(mSpriteName))
            return;

        UIResourceManager.instance.ReduceAtlasCount(mSprite, mSprite.atlas.name);
    }

    /// <summary>
    /// 设置icon
    /// </summary>
    public void SetIcon(string atlas, string sprite)
    {
        // Unchanged names are ignored, so the same atlas is not released and requested again.
        if (mAtlasName != atlas || mSpriteName != sprite)
        {
            ClearIcon();
            mAtlasName = atlas;
            mSpriteName = sprite;
            if (this.gameObject.activeInHierarchy)
            {
                OnEnable();
            }
        }
    }

    public void ClearIcon()
    {
        if (this.gameObject.activeInHierarchy)
        {
            OnDisable();
        }
        mAtlasName = string.Empty;
        mSpriteName = string.Empty;
        if (mSprite != null)
        {
            mSprite.atlas = null;
            mSprite.spriteName = string.Empty;
        }
    }

    void IconLoadComplete(AssetCollectDepEx assetDep)
    {
        UIAtlas uiAtlas = UIResourceManager.instance.GetAtlasResource(mAtlasName, mSprite, null);
        if (uiAtlas != null && mSprite != null)
        {
            mSprite.atlas = uiAtlas;
            mSprite.spriteName = mSpriteName;
        }

        // OnDisable skips while the atlas is unset, so an object turned off during loading
        // releases its count here once the atlas arrives.
        if (this != null && this.gameObject != null && !this.gameObject.activeInHierarchy)
        {
            OnDisable();
        }
    }
}

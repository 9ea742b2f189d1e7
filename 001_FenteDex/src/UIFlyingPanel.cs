/*
 * Keeps a hidden template window and clones it into icons that fly between two world positions.
 * ReadyFly copies the template next to itself and fills the copy's two sprites from a given icon.
 * It then attaches a UIFlyingWin holding the offset and per-second velocity and starts it, and
 * UIFlyingWin moves the clone and destroys it on arrival.
 */
using UnityEngine;
using Common;

public class UIFlyingPanel : GameUIPanelBase
{
    GameObject mWindow;
    Transform mTrans;

    public UIFlyingPanel()
    {

    }

    void Awake()
    {
        mWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);
        mTrans = mWindow.transform;
        // The template stays inactive, and clones are activated one by one in ReadyFly.
        mWindow.SetActive(false);
    }

    /// <summary>
    /// Adds a new child under the inactive template and returns it.
    /// </summary>
    public GameObject GetObjTemplate()
    {
        GameObject go = NGUITools.AddChild(mWindow);
        return go;
    }

    void Update()
    {
    }

    public override void OnShow()
    {
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
        mWindow = null;
        mTrans = null;
    }

    /// <summary>
    /// Returns null and destroys the clone when the start and end match in x and y, or when
    /// flyingTime is at most 0.0001. For example, to - from = (300, -100, 5) with a time of 0.5
    /// gives an offset of (300, -100, 0) and a velocity of (600, -200, 0) per second.
    /// </summary>
    public UIFlyingWin ReadyFly(Vector3 from, Vector3 to, float flyingTime, UIIconBase iconBase)
    {
        GameObject go = GameObject.Instantiate(mWindow) as GameObject;
        // The clone sits beside the template rather than under it, so it is not hidden with the
        // template.
        go.transform.parent = mTrans.parent;
        go.transform.localScale = Vector3.one;

        UIIconBase iBase = go.AddComponent<UIIconBase>();
        if (null != iBase)
        {
            Vector3 vec = Vector3.zero;
            GameObject gotBase = ObjectCommon.GetChild(go, "ss1", true);
            if (null != gotBase)
            {
                iBase.spirteIcon = gotBase.GetComponent<UISlicedSprite>();
                gotBase.transform.localScale = PkgSetting.UIIconScale;
                vec = gotBase.transform.localPosition;
                vec.z = 0;
                gotBase.transform.localPosition = vec;
                // The icon has depth 8 and the quality frame depth 6, so the icon draws above the
                // frame.
                iBase.spirteIcon.depth = 8;
            }
            gotBase = ObjectCommon.GetChild(go, "ss2", true);
            if (null != gotBase)
            {
                iBase.qualityIcon = gotBase.GetComponent<UISlicedSprite>();
                gotBase.transform.localScale = PkgSetting.UIIconScale;
                vec = gotBase.transform.localPosition;
                vec.z = 0;
                gotBase.transform.localPosition = vec;
                iBase.qualityIcon.depth = 6;
                // Sprites are copied by atlas and sprite name, so iconBase must have both its
                // sprites set.
                iBase.FlushItemIcon(iconBase.spirteIcon.atlas.name, iconBase.spirteIcon.spriteName, false);
                iBase.FlushQualityIcon(iconBase.qualityIcon.atlas.name, iconBase.qualityIcon.spriteName, false);
            }
        }

        UIFlyingWin flyWin = go.AddComponent<UIFlyingWin>();
        if (null != flyWin)
        {
            flyWin.mWindow = go;
            flyWin.mTrans = go.transform;
            flyWin.mOffset = to - from;
            flyWin.mOffset.z = 0;
            if (Vector3.zero == flyWin.mOffset)
            {
                GameObject.Destroy(go);
                return null;
            }
            if (flyingTime > 0.0001f)
            {
                flyWin.mPosPerSec = flyWin.mOffset / flyingTime;
            }
            else
            {
                GameObject.Destroy(go);
                return null;
            }

            flyWin.mToPos = to;
            Vector3 vec = flyWin.mTrans.localPosition;
            // Local z is forced to -200 here and again on every frame in UIFlyingWin.
            vec.z = -200;
            flyWin.mTrans.localPosition = vec;
            flyWin.mTrans.position = from;
            flyWin.mWindow.SetActive(true);
            // Set last so that Update starts moving only a fully set-up clone.
            flyWin.mCanFly = true;
        }

        return flyWin;
    }
}

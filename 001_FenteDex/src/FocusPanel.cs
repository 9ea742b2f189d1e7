/*
 * Guide highlight that frames the object the guide manager currently points at and, for forced
 * guides, passes the same rectangle to the mask panel. OnShow places and sizes the sliced sprite
 * once and opens the guide window. Update repeats this layout whenever the guider's screen
 * position or the target's widget bounds change.
 */
using FenteDex;
using UnityEngine;

internal class FocusPanel : GameUIPanelBase
{
    GameObject mWinObj;
	UISlicedSprite mSlicedSprite;
	Vector3 mTempVector3;

    /// <summary>
    /// Half the frame's width and height, shared statically and set on each layout pass.
    /// </summary>
    public static float mXOffset = 0;
    public static float mYOffset;
    private Vector3 mLastPos = new Vector3();
    private Bounds mLastBounds = new Bounds();
    void Awake()
    {
        mWinObj = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);
        mSlicedSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(mWinObj, "box/ss1");
	}

	public override void OnClose()
	{
	}

	public override void OnRemove()
	{
	}

	public override void OnShow()
	{
	    if (mSlicedSprite == null)
	    {
	        return;
	    }
	    GuideManager guideManager = GuideManager.GetInstance();
	    if (guideManager == null)
	    {
	        return;
	    }
        GameObject obj = guideManager.mActionObj;
        if (obj == null)
        {
            return;
        }


        mLastPos = guideManager.GetGuiderScreenPos();
	    Vector3 pos = guideManager.GetGuiderScreenPos();
	    mTempVector3 = pos;
	    // Screen positions count y from the bottom, so subtracting the screen height measures y
	    // down from the top edge. For example, y 600 on a 720-pixel screen becomes -120 before the
	    // UI scale is applied.
	    pos.y = pos.y - UnityEngine.Screen.height;
	    pos.z = -100;
	    pos *= UIRoot.mScale;
        pos.z = -900;
        mSlicedSprite.transform.localPosition = pos;
	    
	    Bounds bound = NGUIMath.CalculateRelativeWidgetBounds(obj.transform);
        mLastBounds = bound;
        pos = bound.size;

        // For these two guide ids the frame is 180 units narrower; a 200 by 80 target then gives
        // offsets 10 and 40.
        if (FenteDex.GuideManager.GetInstance().mCurGuideId == "clickzhulingitem" || FenteDex.GuideManager.GetInstance().mCurGuideId == "clickItem")
        {
            pos.x -= 180;
        }
        mXOffset = pos.x / 2;
        mYOffset = pos.y / 2;
        mSlicedSprite.gameObject.transform.localScale = pos;

        if (guideManager.mIsForce)
        {
            Vector4 v4;
            v4 = new Vector4();
            // The mask rectangle uses the unscaled screen position: left is x minus half the
            // width, bottom is y minus half the height, followed by the full width and height.
            v4.Set(mTempVector3.x - mXOffset, mTempVector3.y - mYOffset, mXOffset * 2, mYOffset * 2);
            MaskPanel.dong = v4;
            GameUIManager.instance.ShowWindow("PMa_mask", true, null);

        }

        // Opened for both forced and unforced guides, after the mask when there is one.
        GameUIManager.instance.ShowWindow("PGu_Guide", true, null);
	}

    void Update()
    {
        GuideManager guideManager = GuideManager.GetInstance();
        if (guideManager == null)
        {
            return;
        }
        GameObject obj = guideManager.mActionObj;
        if (obj == null)
        {
            return;
        }

        Bounds bound = NGUIMath.CalculateRelativeWidgetBounds(obj.transform);

        // Lays out again only when the target moved or resized, so a still target costs one bounds
        // calculation per frame.
        if (mLastPos != guideManager.GetGuiderScreenPos() || mLastBounds != bound)
        {

            mLastPos = guideManager.GetGuiderScreenPos();
            Vector3 pos = guideManager.GetGuiderScreenPos();
            mTempVector3 = pos;
            pos.y = pos.y - UnityEngine.Screen.height;
            pos.z = -100;
            pos *= UIRoot.mScale;
            pos.z = -900;

            mSlicedSprite.transform.localPosition = pos;
            bound = NGUIMath.CalculateRelativeWidgetBounds(obj.transform);
            mLastBounds = bound;


            pos = bound.size;

            if (FenteDex.GuideManager.GetInstance().mCurGuideId == "clickzhulingitem" || FenteDex.GuideManager.GetInstance().mCurGuideId == "clickItem")
            {
                pos.x -= 180;
            }
            mXOffset = pos.x / 2;
            mYOffset = pos.y / 2;
            mSlicedSprite.gameObject.transform.localScale = pos;

            if (guideManager.mIsForce)
            {
                Vector4 v4;
                v4 = new Vector4();
                v4.Set(mTempVector3.x - mXOffset, mTempVector3.y - mYOffset, mXOffset * 2, mYOffset * 2);
                MaskPanel.dong = v4;
            }
        }
    }
}

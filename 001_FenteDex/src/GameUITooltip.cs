/*
 * A single NGUI tooltip panel that copies a hidden template window once per tip shown. It sizes
 * each copy's background from its rich-label text, places it beside the hovered button or the last
 * touch, and opens the "PTo_Tooltips" window with a collider-backed mask. The static Show methods
 * call HideTooltip to destroy earlier copies, build a copy through SetText, then position and show
 * it. The compare variants skip the reset so extra copies sit beside the first, placed from the
 * data SetTooltipPos saved in mFirstTipInfo. ShowWindow subscribes a touch handler that closes the
 * window when a touch lands outside it, and OnClose removes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;


public class GameUITooltip : GameUIPanelBase
{
    /// <summary>
    /// Set in Awake and cleared in OnRemove. Every static entry point does nothing while it is
    /// null.
    /// </summary>
    private static GameUITooltip mInstance;

    public static GameUITooltip Instance
    {
        get
        {
            return mInstance;
        }
    }

    /// <summary>
    /// Holds the screen position, size and copy of the primary tip as SetTooltipPos left them, so
    /// the compare layouts can place later copies relative to it.
    /// </summary>
    private class FirstTipInfo
    {
        public Vector3 screenPos;
        public Vector3 size;
        public GameObject toolTipObj;
    }

    /// <summary>
    /// Shared by ShowCmpText and emptied before each use.
    /// </summary>
    private static StringBuilder S_SB;
    /// <summary>
    /// Localized header looked up once in Awake and put in front of every compare tip's text.
    /// </summary>
    private static string S_CurEquipStr;
    
    public Camera uiCamera;
    private UIRoot uiRoot;
    /// <summary>
    /// These component fields are rebound by InitCloneGameObject to the children of the newest
    /// copy, so they always refer to the last tip created.
    /// </summary>
    public ExUIRichLabel mUIRichLabel;
    public UISlicedSprite mBackground;
    public ExUIRichLabel mUIRichLabelTopRight;
    public UISlicedSprite mEquipIconFrame;

    private Transform mTrans;
    private Vector3 mPos;
    /// <summary>
    /// Size of the current tip's background. SetText and SetELabelText write it, and the
    /// positioning methods read it. SetTooltipPos may divide it in place by UIRoot.mScale.
    /// </summary>
    private Vector3 mSize;
    //cache
    private Vector3 mCacheVec3;
    
    private GameObject mTooltipObj;
    /// <summary>
    /// Newest copy of the template.
    /// </summary>
    private GameObject mTooltipObjClone;
    /// <summary>
    /// Copies currently alive, in creation order. Index 0 is the primary tip and later entries are
    /// compare tips, which is the order SetDoubleTooltipPos relies on.
    /// </summary>
    private List<GameObject> mCloneObjList;
    private GameObject mMask;
    private FirstTipInfo mFirstTipInfo;
    /// <summary>
    /// Sum of the widths of the tips built by SetText since the last HideTooltip.
    /// </summary>
    private float mAllTipWidth;

    /// <summary>
    /// Maps an item class to the sprite name of its quality frame. Awake fills it for the class
    /// values 0 to 4.
    /// </summary>
    Dictionary<Common.TItemClass, string> mFrameIndexNameMap;

    private void Awake()
    {
        S_SB = new StringBuilder();
        mCloneObjList = new List<GameObject>();
        mFirstTipInfo = new FirstTipInfo();
        mFrameIndexNameMap = new Dictionary<Common.TItemClass, string>();

        mInstance = this;
        uiCamera = UICamera.currentCamera;
        UICamera uiCameraPanel = UICamera.FindCameraForLayer(gameObject.layer);
        if (null != uiCameraPanel)
        {
            // A zero delay stops NGUI from waiting before it raises tooltip events for this layer.
            uiCameraPanel.tooltipDelay = 0.0f;
        }
        uiRoot = GameUIManager.instance.uiRootComponent;
        // The window transform. Every copy is parented under it, and moving it places the whole
        // group of tips.
        mTrans = ObjectCommon.GetChild(gameObject, "Anchor/Window", true).transform;
        mPos = mTrans.localPosition;
        mSize = mTrans.localScale;

        mTooltipObj = ObjectCommon.GetChild(gameObject, "Anchor/Window/ob", true);
        string frameIndex = string.Empty;
        // Casts each value 0 to 4 to an item class. Green, Blue, Purple and Orange get their own
        // frame sprite, and any other of these five values maps to "none".
        for (int i = 0; i < 5; i++)
        {
            switch ((Common.TItemClass)i)
            {
                case Common.TItemClass.Green:
                    frameIndex = "Quality_g_01";
                    break;
                case Common.TItemClass.Blue:
                    frameIndex = "Quality_b_01";
                    break;
                case Common.TItemClass.Purple:
                    frameIndex = "Quality_p_01";
                    break;
                case Common.TItemClass.Orange:
                    frameIndex = "Quality_o_01";
                    break;
                default:
                    frameIndex = "none";
                    break;
            }
            mFrameIndexNameMap.Add((Common.TItemClass)i, frameIndex);
        }

        S_CurEquipStr = GalsaTix.StringManagerParser.instance().GetStaticStringVal("CurrentEquip");

        // The template stays inactive. Only its copies are shown, and ShowWindow activates them.
        if (mTooltipObj != null)
        {
            mTooltipObj.SetActive(false);
        }

        mMask = ObjectCommon.GetChild(gameObject, "Anchor/mask", true);
        ObjectCommon.SetObjActive(mMask, false);
        // The BoxCollider lets the mask receive raycasts. On_TouchDown treats a hit on it as a
        // touch outside the tip, because the mask is not under mTrans.
        if (mMask != null)
        {
            mMask.AddComponent<BoxCollider>();
            Vector3 maskPos = new Vector3(0, 0, -1100);
            mMask.transform.localPosition = maskPos;
        }


        // At this point the list is empty, so this only resets the accumulated width.
        HideTooltip();
    }
      


    /// <summary>
    /// Removes the handler that ShowWindow registered, so touches stop being tested once the panel
    /// closes.
    /// </summary>
    public override void OnClose()
    {
        EasyTouch.On_TouchDown -= On_TouchDown;
    }


    public override void OnShow()
    {
        
    }

    public override void OnRemove()
    {
        // Drops every reference and clears the singleton. After this, the static Show and Hide
        // calls return without doing anything.
        S_SB.Length = 0;
        S_SB = null;
        S_CurEquipStr = null;
        uiCamera = null;
        uiRoot = null;
        mUIRichLabel = null;
        mBackground = null;
        mUIRichLabelTopRight = null;
        mEquipIconFrame = null;
        mTrans = null;
        mTooltipObj = null;
        mTooltipObjClone = null;
        mCloneObjList = null;
        mFirstTipInfo = null;
        mFrameIndexNameMap = null;
        mInstance = null;
    }
    
    private void InitCloneGameObject()
    {
        // Each call adds one more copy. Callers that want a single tip call HideTooltip first.
        mTooltipObjClone = NGUITools.AddChild(mTrans.gameObject, mTooltipObj);

        mCloneObjList.Add(mTooltipObjClone);

        // "rl1", "rl2", "ss1" and "ss2" are the child paths inside the template that these fields
        // bind to.
        mUIRichLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mTooltipObjClone, "rl1");
        mUIRichLabelTopRight = ObjectCommon.GetChildComponent<ExUIRichLabel>(mTooltipObjClone, "rl2");
        mEquipIconFrame = ObjectCommon.GetChildComponent<UISlicedSprite>(mTooltipObjClone, "ss1");
        mBackground = ObjectCommon.GetChildComponent<UISlicedSprite>(mTooltipObjClone, "ss2");
    }

    private void ShowWindow(Common.TItemClass itemClass = Common.TItemClass.White)
    {
        // Activates the newest copy, places its quality frame, opens the panel, shows the mask and
        // registers the touch handler.
        if (mTooltipObjClone != null)
        {
            mTooltipObjClone.SetActive(true);
        }

        if (mEquipIconFrame != null && mEquipIconFrame.gameObject != null)
        {
            // If the class is missing from the map or there is no label, the frame is blanked with
            // "none" instead of being placed.
            if (mUIRichLabel != null && mFrameIndexNameMap.ContainsKey(itemClass))
            {
                ExUIRichLineList list = mUIRichLabel.GetRichLineList();
                mCacheVec3 = mUIRichLabel.transform.localPosition;
                mCacheVec3.y -= list.GetHeight(0, 2);
                mCacheVec3.z -= 2;
                mEquipIconFrame.transform.localPosition = mCacheVec3;
                mEquipIconFrame.spriteName = mFrameIndexNameMap[itemClass];
                mCacheVec3 = mEquipIconFrame.transform.localScale;
                mCacheVec3.x = PkgSetting.UIIconSize.x;
                mCacheVec3.y = PkgSetting.UIIconSize.y;
                mEquipIconFrame.transform.localScale = mCacheVec3;
            }
            else
            {
                mEquipIconFrame.spriteName = "none";
            }
        }

        GameUIManager.instance.ShowWindow("PTo_Tooltips", true, null);
        ObjectCommon.SetObjActive(mMask, true);
        // Removing before adding keeps exactly one subscription however many times ShowWindow
        // runs.
        EasyTouch.On_TouchDown -= On_TouchDown;
        EasyTouch.On_TouchDown += On_TouchDown;
    }

    private void On_TouchDown(Gesture gesture)
    {
        if (gesture == null || UICamera.currentCamera==null || UICamera.eventHandler==null)
        {
            return;
        }
        Vector2 pos = gesture.position;
        Vector3 screen = UICamera.currentCamera.ScreenToViewportPoint(pos);
        // Ignores touches that fall outside this camera's viewport, meaning normalized coordinates
        // outside 0 to 1.
        if (screen.x < 0f || screen.x > 1f || screen.y < 0f || screen.y > 1f)	
        {
            return;			
        }	

        Camera cam = UICamera.currentCamera;
        UICamera ev = UICamera.eventHandler;

        Ray ray = cam.ScreenPointToRay( pos );
        int m = cam.cullingMask & (int)ev.eventReceiverMask;
        // Uses the event handler's range when it is positive, else the camera's clip span. For
        // example, near 0.3 and far 1000 gives 999.7.
        float dist = ev.rangeDistance > 0f ? ev.rangeDistance : cam.farClipPlane - cam.nearClipPlane;
        RaycastHit rayHit;
        Physics.Raycast(ray, out rayHit, dist, m);

        // A touch that hits nothing leaves the tip open.
        if (null == rayHit.collider || null == mTrans)
        {
            return;
        }
        // A hit on any object under the window keeps it open. Any other collider, including the
        // mask, closes the panel.
        if (NGUITools.IsChild(mTrans, rayHit.collider.transform))
        {
            return;
        }
        GameUIManager.instance.ShowWindow("PTo_Tooltips", false, null);
    }
    
    
    //Tips
    private void HideTooltip()
    {
        // Clears the newest copy's top-right text, then destroys every copy and empties the list.
        // Unity's Destroy is deferred to the end of the frame, so copies created in the same frame
        // briefly coexist with the old ones.
        if (mUIRichLabelTopRight != null)
        {
            mUIRichLabelTopRight.text = string.Empty;
        }
        for (int i = 0; i < mCloneObjList.Count; i++)
        {
            Destroy(mCloneObjList[i]);
        }
        mCloneObjList.Clear();
        mAllTipWidth = 0;
    }

    public static void HideUITooltip()
    {
        if ((mInstance != null))
        {
            mInstance.HideTooltip();
        }
    }

    private void HideTopRightLabel()
    {
        if (mUIRichLabelTopRight != null)
        {
            mUIRichLabelTopRight.text = string.Empty;
        }
    }

    /// <summary>
    /// Anchors the tip to the hovered object, or to the selected object when none is passed.
    /// </summary>
    private void SetTooltipPos(GameObject hoveredObj = null)
    {
        uiCamera = UICamera.currentCamera;
        if (uiCamera != null)
        {
            if (hoveredObj == null)
            {
                hoveredObj = UICamera.selectedObject;
            }
            Vector3 screenMousePos = Vector3.zero;
            Vector2 screenButtonDis = Vector2.zero;
            // With an ExUIButton, the anchor is the button's screen centre offset by half its
            // size. Without one, the last touch position is used with no offset.
            if (null != hoveredObj && null != hoveredObj.GetComponent<ExUIButton>() && null != mTrans)
            {
                ExUIButton exUIButton = hoveredObj.GetComponent<ExUIButton>();
                screenButtonDis = exUIButton.size;
                screenButtonDis.x = screenButtonDis.x / 2.0f;
                screenButtonDis.y = screenButtonDis.y / 2.0f;
                screenMousePos = uiCamera.WorldToScreenPoint(hoveredObj.transform.position);
            }
            else
            {
                screenMousePos = UICamera.lastTouchPosition;
            }

            // When the root does not scale automatically, the offsets and mSize are divided by the
            // root scale. mSize is changed in place, so the compare layouts later see the scaled
            // value.
            if (uiRoot != null && !uiRoot.automatic)
            {
                screenButtonDis /= UIRoot.mScale;
                mSize.x /= UIRoot.mScale;
                mSize.y /= UIRoot.mScale;
            }
            // Puts the tip at the button's right edge if the tip fits there, else left of the
            // button. For example, with width 1280, centre x 1200, half width 40 and tip width
            // 300: 1280-1200-40=40 is less than 300, so x becomes 1200-340=860.
            if (Screen.width - screenMousePos.x - screenButtonDis.x >= mSize.x)
            {
                screenMousePos.x += screenButtonDis.x;
            }
            else
            {
                screenMousePos.x -= (screenButtonDis.x + mSize.x);
            }

            // Uses the top edge if the tip fits below that point. Failing that, it tries the
            // second test. If both fail, it pins y to the screen top.
            if (screenMousePos.y + screenButtonDis.y >= mSize.y)
            {
                screenMousePos.y = screenMousePos.y + screenButtonDis.y;
            }
            else if (Screen.height - screenMousePos.y + screenButtonDis.y >= mSize.y )
            {
                screenMousePos.y = screenMousePos.y - (screenButtonDis.y - mSize.y);
            }
            else
            {
                screenMousePos.y = Screen.height;
            }

            // Saved for SetCompareTooltipsPos and SetDoubleTooltipPos. The copy recorded here
            // becomes the "first" tip of a compare layout.
            mFirstTipInfo.screenPos = screenMousePos;
            mFirstTipInfo.size = mSize;
            mFirstTipInfo.toolTipObj = mTooltipObjClone;
            mTrans.position = uiCamera.ScreenToWorldPoint(screenMousePos);
          

            // Local x and y are rounded to whole units, and z is forced to the UI's maximum depth
            // value.
            mPos = mTrans.localPosition;
            mPos.x = Mathf.Round(mPos.x);
            mPos.y = Mathf.Round(mPos.y);
            mPos.z = PkgSetting.UIMaxZValue;
            
            mTrans.localPosition = mPos;
        }
        else
        {
            // Without a camera, the mouse position is clamped so the tip fits right and bottom,
            // then shifted to centre-origin coordinates. For example, width 1280, x 1200 and tip
            // 300 give x=980, then 980-640=340.
            mPos = Input.mousePosition;

            if (mPos.x + mSize.x > Screen.width)
            {
                mPos.x = Screen.width - mSize.x;
            }

            if (mPos.y - mSize.y < 0f)
            {
                mPos.y = mSize.y;
            }

            mPos.x -= Screen.width * 0.5f;
            mPos.y -= Screen.height * 0.5f;
            mTrans.localPosition = mPos;
        }
    }

    /// <summary>
    /// Places the newest copy in mTrans local space, relative to the primary tip saved by
    /// SetTooltipPos.
    /// </summary>
    private void SetCompareTooltipsPos()
    {
        if (uiCamera == null || mTooltipObjClone == null)
        {
            return;
        }
        Vector3 localPos = mTooltipObjClone.transform.localPosition;
        // If at least one tip width of screen lies left of the primary tip, the compare tip goes
        // exactly one tip width to its left.
        if (mFirstTipInfo.screenPos.x >= mSize.x)
        {
            localPos.x = Mathf.Round(-1.0f * mFirstTipInfo.size.x);
        }
        else
        {
            // Otherwise both tips shift right. For example, with screen x 200 and width 300, the
            // compare tip goes to -200 and the primary to 100, still one width apart.
            localPos.x = Mathf.Round(-1.0f * mFirstTipInfo.screenPos.x);
            Vector3 firstTooltipPos = mFirstTipInfo.toolTipObj.transform.localPosition;
            firstTooltipPos.x = Mathf.Round(mSize.x - mFirstTipInfo.screenPos.x); 
            mFirstTipInfo.toolTipObj.transform.localPosition = firstTooltipPos;
        }
        mTooltipObjClone.transform.localPosition = localPos; 
    }

    /// <summary>
    /// Needs the primary tip plus two compare copies. With fewer than three copies it leaves every
    /// position as it was.
    /// </summary>
    private void SetDoubleTooltipPos()
    {
        if (uiCamera == null || mTrans == null||mCloneObjList.Count < 3)
        {
            return;
        }
        Vector3 firstTip = mCloneObjList[0].transform.localPosition;
        Vector3 secTip = mCloneObjList[1].transform.localPosition;
        Vector3 thridTip = mCloneObjList[2].transform.localPosition;

        // With room for two widths, the copies sit at -w and -2w. Otherwise all three shift right.
        // For example, screen x 250 and w 300 give -250, 50 and 350, each 300 apart.
        if (mFirstTipInfo.screenPos.x >= 2.0f * mSize.x)
        {
            mCloneObjList[1].transform.localPosition = new Vector3(Mathf.Round(-1.0f * mFirstTipInfo.size.x), secTip.y, secTip.z); 
            mCloneObjList[2].transform.localPosition = new Vector3(Mathf.Round(-2.0f * mFirstTipInfo.size.x),thridTip.y, thridTip.z);
        }
        else
        {
            mCloneObjList[2].transform.localPosition = new Vector3(Mathf.Round(-1.0f * mFirstTipInfo.screenPos.x),thridTip.y, thridTip.z);
            mCloneObjList[1].transform.localPosition = new Vector3(Mathf.Round(mSize.x - mFirstTipInfo.screenPos.x),secTip.y, secTip.z); 
            mCloneObjList[0].transform.localPosition = new Vector3(Mathf.Round(2.0f * mSize.x - mFirstTipInfo.screenPos.x), firstTip.y, firstTip.z);
        }
    }

    private void SetText(string tooltipText, bool maxWidth = true)
    {
        // A copy is created even when the text is empty. In that case mSize keeps its previous
        // value.
        InitCloneGameObject();

        if (mUIRichLabel != null && !string.IsNullOrEmpty(tooltipText))
        {
            mUIRichLabel.text = tooltipText;
            ExUIRichLineList list = mUIRichLabel.GetRichLineList();
            
            if (mBackground != null)
            {
                Transform backgroundTrans = mBackground.transform;
                Transform textTransform = mUIRichLabel.transform;
                Vector3 mLabelPos = textTransform.localPosition;

                int mLabelHeight = list.GetHeight(0, list.GetLineCount() - 1);
                // Height is the text of all lines, plus the top and bottom borders, plus twice the
                // gap between the label's offset and border.y. For example, label (10,-12),
                // borders 8 and text 100 give 100+16+(12-8)*2=124.
                mSize.y = mLabelHeight + mBackground.border.y + mBackground.border.w + (-mLabelPos.y - mBackground.border.y) * 2f;
                // Width uses either the label's maximum width or its actual shown width. For
                // example, maxWidth 200 with the same borders gives 200+16+(10-8)*2=220.
                if (maxWidth)
                {
                    mSize.x = mUIRichLabel.maxWidth + mBackground.border.x + mBackground.border.z + (mLabelPos.x - mBackground.border.x) * 2f;
                }
                else
                {
                    mSize.x = mUIRichLabel.GetShowWidth() + mBackground.border.x + mBackground.border.z + (mLabelPos.x - mBackground.border.x) * 2f;
                }
                mSize.z = 1f;
                backgroundTrans.localScale = mSize;
                mAllTipWidth += mSize.x;
            }
        }
    }

    private void SetTopRightText(string topRightText)
    {
        if (mUIRichLabelTopRight != null && !string.IsNullOrEmpty(topRightText))
        {
            mUIRichLabelTopRight.text = topRightText;
            ExUIRichLineList list = mUIRichLabel.GetRichLineList();
            if (mBackground != null && mUIRichLabel != null && list != null)
            {
                mCacheVec3 = mUIRichLabel.transform.localPosition;
                // Puts the top-right label at three times the label's x plus the icon width, so x
                // 10 with a 64 icon gives 94. It sits one line below the label's top.
                mCacheVec3.x = 3 * mCacheVec3.x + PkgSetting.UIIconSize.x;
                mCacheVec3.y -= list.GetHeight(0, 0);
                mCacheVec3.z = -2;
                mUIRichLabelTopRight.transform.localPosition = mCacheVec3;
            }
        }
        else
        {
            // Empty top-right text clears the label rather than leaving old text showing.
            HideTopRightLabel();
        }
    }

    public static void ShowTextSimple(string tooltipText, bool maxWidth = true)
    {
        if (mInstance != null)
        {
            mInstance.HideTooltip();
            // Empty text still builds a copy, which the else branch then destroys, and the window
            // is not opened.
            mInstance.SetText(tooltipText, maxWidth);
            if (!string.IsNullOrEmpty(tooltipText))
            {
                mInstance.SetTooltipPos();
                mInstance.ShowWindow();
                // Uses the default item class and always clears the top-right text.
                mInstance.HideTopRightLabel();
            }
            else
            {
                mInstance.HideTooltip();
            }
        }
    }

    public static void ShowTextEx(string tooltipText, string topRightText = "", Common.TItemClass itemClass = Common.TItemClass.White,GameObject hoverObject = null)
    {
        if (mInstance != null)
        {
            mInstance.HideTooltip();
            // Same flow as ShowTextSimple, but with a top-right text, a quality frame for the item
            // class, and an explicit hover object.
            mInstance.SetText(tooltipText);
            mInstance.SetTopRightText(topRightText);
            if (!string.IsNullOrEmpty(tooltipText))
            {
                mInstance.SetTooltipPos(hoverObject);
                mInstance.ShowWindow(itemClass);
            }
            else
            {
                mInstance.HideTooltip();
            }
        }
    }

    /// <summary>
    /// Skips HideTooltip, so the new copy is added beside the tips already shown. It expects a
    /// primary tip to have been positioned first.
    /// </summary>
    public static void ShowCmpText(string tooltipText,string topRightText = "", Common.TItemClass itemClass = Common.TItemClass.White) 
    {
        if (mInstance != null)
        {
            S_SB.Remove(0, S_SB.Length);
            // The formatted header is always present, so the emptiness check below always passes.
            S_SB.AppendFormat("<S=TextEmphasized1>{0}</S>\n{1}", S_CurEquipStr,tooltipText);
            tooltipText = S_SB.ToString();
            mInstance.SetText(tooltipText);
            mInstance.SetTopRightText(topRightText);
            if (!string.IsNullOrEmpty(tooltipText))
            {
                mInstance.SetCompareTooltipsPos();
                mInstance.ShowWindow(itemClass);
            }
        }
    }

    public static void ShowDoubleCmpText(string text1,string text2,string text1TopRight = "",string text2TopRight = "",
        Common.TItemClass itemClass1 = Common.TItemClass.White, Common.TItemClass itemClass2 = Common.TItemClass.White)
    {
        if (mInstance != null)
        {
            // Each ShowCmpText call first places its copy one width left of the primary tip.
            // SetDoubleTooltipPos then repositions all three together.
            ShowCmpText(text1, text1TopRight, itemClass1);
            ShowCmpText(text2, text2TopRight, itemClass2);
            mInstance.SetDoubleTooltipPos();
        }
    }

    
    //LinkLabel
    private void SetELabelText(string tooltipText)
    {
        // Builds a copy whose label has a collider enabled. It is sized from the shown width and
        // placed at the mouse through viewport coordinates.
        InitCloneGameObject();

        if (mUIRichLabel != null && !string.IsNullOrEmpty(tooltipText))
        {
            mUIRichLabel.hasCollider = true;     
            mUIRichLabel.text = tooltipText;
            ExUIRichLineList list = mUIRichLabel.GetRichLineList();
            
            if (mBackground != null && list != null)
            {
                Transform backgroundTrans = mBackground.transform;
                Transform textTransform = mUIRichLabel.transform;
                Vector3 mLabelPos = textTransform.localPosition;

                int mLabelHeight = list.GetHeight(0, list.GetLineCount() - 1);
                mSize.y = mLabelHeight + mBackground.border.y + mBackground.border.w + (-mLabelPos.y - mBackground.border.y) * 2f;
                mSize.x = mUIRichLabel.GetShowWidth() + mBackground.border.x + mBackground.border.z + (mLabelPos.x - mBackground.border.x) * 2f;
                mSize.z = 1f;
                backgroundTrans.localScale = mSize;
            }

            mPos = Input.mousePosition;
            if (uiCamera != null)
            {
                mPos.x = Mathf.Clamp01(mPos.x / Screen.width);
                mPos.y = Mathf.Clamp01(mPos.y / Screen.height);
                // Turns the tip size into viewport fractions. For example, orthographic size 1
                // with parent scale y 1/360 gives 360, and height 720 gives an adjustment of 1. On
                // a 1280x720 screen, a 320x144 tip gives 0.25 and 0.2.
                float dpi = uiCamera.orthographicSize / mTrans.parent.lossyScale.y;
                float pixelSizeAdjustment = Screen.height * 0.5f / dpi;
                Vector2 translateVector = new Vector2(pixelSizeAdjustment * mSize.x / Screen.width, pixelSizeAdjustment * mSize.y / Screen.height);
                // Caps x at 1 minus the width fraction and lifts y to at least the height
                // fraction, keeping the tip inside the right and bottom edges.
                mPos.x = Mathf.Min(mPos.x, 1.0f - translateVector.x);
                mPos.y = Mathf.Max(mPos.y, translateVector.y);
                mTrans.position = uiCamera.ViewportToWorldPoint(mPos);
              
                
                mPos = mTrans.localPosition;
                mPos.x = Mathf.Round(mPos.x);
                mPos.y = Mathf.Round(mPos.y);
                mPos.z = PkgSetting.UIMaxZValue;
                mTrans.localPosition = mPos;
            }
            else
            {
                if (mPos.x + mSize.x > Screen.width)
                {
                    mPos.x = Screen.width - mSize.x;
                }

                if (mPos.y - mSize.y < 0f)
                {
                    mPos.y = mSize.y;
                }
                mPos.x -= Screen.width * 0.5f;
                mPos.y -= Screen.height * 0.5f;
                mPos.z = PkgSetting.UIMaxZValue;
                mTrans.localPosition = mPos;
            }
        }
    }

    /// <summary>
    /// Empty text is ignored entirely, leaving any current tip and window state unchanged. Shown
    /// tips use the UnKnown item class.
    /// </summary>
    public static void ShowELabelTooltip(string tooltipText)
    {
        if (mInstance != null && !string.IsNullOrEmpty(tooltipText))
        {
            mInstance.HideTooltip();
            mInstance.HideTopRightLabel();
            mInstance.SetELabelText(tooltipText);
            mInstance.ShowWindow(Common.TItemClass.UnKnown);
        }
    }

    
}

/*
 * Shows short-lived floating text above character entities. The panel listens for
 * GEUIAddHeadDynamicPanel events. For each event it either reuses a hidden pooled label or clones
 * a zero-scale template, fills it with slot, text, motion data and font style, and adds it to the
 * live list. Update drives every live UIHeadDynamicInfo, which moves its label relative to the
 * entity's head bar. When its time runs out or its entity is gone, the item calls
 * RemoveHeadDynamic, which pools it (at most 20) or destroys it. The pool is emptied on
 * GELoadSceneEnd, and OnRemove destroys everything and unregisters the handlers that Start
 * registered.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using FenteDex;
using Common;

public class UIHeadBarPanel : GameUIPanelBase
{
    /// <summary>
    /// Cap on pooled hidden items; RemoveHeadDynamic destroys any item that arrives once the pool
    /// already holds this many.
    /// </summary>
    const int MAX_REMOVECOUNT = 20;

    /// <summary>
    /// Default font and color, copied in Start from the label named l; used when an event's style
    /// id yields no style.
    /// </summary>
    public UIFont mFont = null;
    public Color mColor;

    GameObject mWindow = null;
    GameObject mLabelObj = null;
    UILabel mLabel = null;

	/// <summary>
	/// Hidden template, built on first need; its zero local scale keeps it invisible while clones
	/// are made from it.
	/// </summary>
	GameObject mHeadDynTemObj = null;
    /// <summary>
    /// Live items, driven every frame by Update.
    /// </summary>
    protected List<UIHeadDynamicInfo> mUIHeadDynamicWindows = new List<UIHeadDynamicInfo>();
    /// <summary>
    /// Released, deactivated items waiting for reuse; GetHeadDynamicInfoTemplate takes them from
    /// the front.
    /// </summary>
    protected List<UIHeadDynamicInfo> mRemoveUIHeadDynamics = new List<UIHeadDynamicInfo>();

    /// <summary>
    /// Scratch values kept to avoid per-call allocation; TempVector is overwritten before each use.
    /// </summary>
    Vector3 TempVector = Vector3.zero;
    StringBuilder TempString = new StringBuilder(32);

    /// <summary>
    /// Resolves Anchor_TL/Window and its label l, and registers the two event handlers only if both
    /// exist. A panel missing either never receives head text events.
    /// </summary>
    void Start()
    {
        if (gameObject == null)
        {
            return;
        }

        mWindow = ObjectCommon.GetChild(gameObject, "Anchor_TL/Window", true);
        if (mWindow == null)
        {
            return;
        }

        mLabelObj = ObjectCommon.GetChild(mWindow, "l", true);
        if (mLabelObj != null)
        {
            mLabel = mLabelObj.GetComponent<UILabel>();
        }

        if (mLabel == null)
        {
            return;
        }

        //获取建筑UI的字体和颜色
        mFont = mLabel.font;
        mColor = mLabel.color;

        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GEUIAddHeadDynamicPanel, AddHeadDynamicInfo);
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GELoadSceneEnd, ClearRemoveList);
    }

    /// <summary>
    /// Announces through GEUIHeadBarOk that the panel exists; this runs in Awake, before Start
    /// registers the panel's own handlers.
    /// </summary>
    void Awake()
    {
        ClientEvent pEvent = ClientEventManager.GetInstance().CreateEvent();

        if (null != pEvent)
        {
            pEvent.SetID(GameEventID.GEUIHeadBarOk);

            ClientEventManager.GetInstance().PushEvent(pEvent);
        }
    }

    public override void OnShow()
    {
    }

    public override void OnClose()
    {
    }

    /// <summary>
    /// Destroys the game objects of both live and pooled items, drops both lists and unregisters
    /// the handlers added in Start.
    /// </summary>
    public override void OnRemove()
    {
        mFont = null;

        if (mUIHeadDynamicWindows != null)
        {
            for (int i = 0; i < mUIHeadDynamicWindows.Count; i++)
            {
                UIHeadDynamicInfo info = mUIHeadDynamicWindows[i];
                if (info != null)
                {
                    GameObject.Destroy(info.gameObject);
                }

                mUIHeadDynamicWindows[i] = null;
            }

            mUIHeadDynamicWindows.Clear();
        }

        mUIHeadDynamicWindows = null;

        if (mRemoveUIHeadDynamics != null)
        {
            for (int i = 0; i < mRemoveUIHeadDynamics.Count; i++)
            {
                UIHeadDynamicInfo info = mRemoveUIHeadDynamics[i];
                if (info != null)
                {
                    GameObject.Destroy(info.gameObject);
                }

                mRemoveUIHeadDynamics[i] = null;
            }

            mRemoveUIHeadDynamics.Clear();
        }

        mRemoveUIHeadDynamics = null;

        mWindow = null;
        mLabelObj = null;
        mLabel = null;
		mHeadDynTemObj = null;
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GEUIAddHeadDynamicPanel, AddHeadDynamicInfo);
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GELoadSceneEnd, ClearRemoveList);
    }

    void Update()
    {
        if (Camera.main == null)
        {
            return;
        }

        // Walks backwards because OnUpdate can call RemoveHeadDynamic, which removes the current
        // item; going from the end keeps the indices still to be visited valid.
        for (int i = mUIHeadDynamicWindows.Count; i > 0; --i)
        {
            UIHeadDynamicInfo info = mUIHeadDynamicWindows[i - 1];
            info.OnUpdate();
        }
    }

    /// <summary>
    /// Returns a pooled item reactivated as it was, or else a clone of the template. The template
    /// is built once with a bottom-pivoted outlined label, effect color at 0.3 alpha, and a
    /// UIHeadDynamicInfo whose mLabel points at that label. Clones start at zero scale and are
    /// sized by AddHeadDynamicInfo.
    /// </summary>
    public GameObject GetHeadDynamicInfoTemplate()
    {
		GameObject obj = null;

        if (mRemoveUIHeadDynamics.Count > 0)
        {
			obj = mRemoveUIHeadDynamics[0].gameObject;;
			obj.SetActive(true);
            mRemoveUIHeadDynamics.RemoveAt(0);

            return obj;
        }

		if( mHeadDynTemObj == null)
		{
			mHeadDynTemObj= NGUITools.AddChild(mWindow);
			mHeadDynTemObj.name = "DynamicTemplate";
			mHeadDynTemObj.layer = NGUIExTools.mUILayer;
			
			UILabel templabel = mHeadDynTemObj.AddComponent<UILabel>();
			templabel.pivot = UIWidget.Pivot.Bottom;
			// Starts from the local position of label l, so clones appear where that label sits.
			mHeadDynTemObj.transform.localPosition = mLabel.transform.localPosition;
			
			TempVector.Set(0.0f, 0.0f, 0.0f);
			mHeadDynTemObj.transform.localScale = TempVector;

            templabel.symbolStyle = UIFont.SymbolStyle.Colored;

            Color color = templabel.effectColor;
            color.a = 0.3f;

            templabel.effectColor = color;
            templabel.effectStyle  = UILabel.Effect.Outline;

            UIHeadDynamicInfo info=  mHeadDynTemObj.AddComponent<UIHeadDynamicInfo>();
            info.mLabel = templabel;
		}
		
		if( mHeadDynTemObj != null)
		{
			// Instantiate copies the component and remaps its mLabel to the clone's own label.
			return GameObject.Instantiate(mHeadDynTemObj) as GameObject;
		}
		
		return null;

    }

	/// <summary>
	/// Destroys every pooled item, walking from the end so RemoveAt never shifts entries still to
	/// be visited; live items are untouched.
	/// </summary>
	public void ClearRemoveList(ClientEvent eve)
	{
		for (int i = mRemoveUIHeadDynamics.Count; i > 0; --i)
		{
			GameObject obj = mRemoveUIHeadDynamics[i - 1].gameObject;
			mRemoveUIHeadDynamics.RemoveAt(i - 1);
			GameObject.Destroy(obj);
		}
	}
    /// <summary>
    /// Handler for GEUIAddHeadDynamicPanel. Does nothing while the window is missing or inactive in
    /// the hierarchy, so no items pile up while the panel is hidden.
    /// </summary>
    public void AddHeadDynamicInfo(ClientEvent eve)
    {
        if (mWindow == null)
        {
            return;
        }

        if (!mWindow.activeInHierarchy)
        {
            return;
        }

        GameObject obj = GetHeadDynamicInfoTemplate();
        if (obj == null)
        {
            return;
        }

        byte slotID = 0xff;
        string text = string.Empty;
        string infoID = string.Empty;
        string styleID = string.Empty;

        // Parameters by index: 0 slot id, 1 text, 2 head bar info data id, 3 rich font style id.
        eve.GetParameter<byte>(ref slotID, 0);
        eve.GetParameter<string>(ref text, 1);
        eve.GetParameter<string>(ref infoID, 2);
        eve.GetParameter<string>(ref styleID, 3);

        // When no style matches styleID, the panel's own mColor and mFont are used.
        ExUIRichFontStyle style = ExUIRichStyle.GetFontStyle(styleID);
        Color col = style != null?style.GetFontInfo().mFontColor:mColor;
        UIFont font = style != null ? style.GetFont() : mFont;

        obj.transform.parent = mWindow.transform;
        obj.layer = NGUIExTools.mUILayer;

        obj.name = TempString.ToString();

        // Restores unit scale, since fresh clones come from the zero-scale template.
        TempVector.Set(1.0f, 1.0f, 1.0f);
        obj.transform.localScale = TempVector;

        UIHeadDynamicInfo headDynamicInfo = obj.GetComponent<UIHeadDynamicInfo>();
        if (headDynamicInfo != null)
        {
            // slotID and text are set before infoData because assigning infoData runs Init. Init
            // reads the slot to find the entity and copies the text to the label.
            headDynamicInfo.slotID = slotID;
            headDynamicInfo.text = text;
            // Release clears this callback when an item is pooled, so it is assigned again on
            // every reuse.
            headDynamicInfo.DelegateDestoryHandler = RemoveHeadDynamic;
            headDynamicInfo.infoData = HeadBarInfoDataManager.instance.GetHeadBarInfoData(infoID);

            if (headDynamicInfo.mLabel != null)
            {
                headDynamicInfo.mLabel.font = (font != null) ? font : mFont;
                headDynamicInfo.mLabel.color = col;

            }
            mUIHeadDynamicWindows.Add(headDynamicInfo);
        }

    }

    /// <summary>
    /// Collects the live items for one slot; returns null, not an empty list, when none match.
    /// </summary>
    protected List<UIHeadDynamicInfo> GetDynamicInfoAtSlot(byte slotID)
    {
        List<UIHeadDynamicInfo> dynamicInfoList = null;

        foreach (UIHeadDynamicInfo info in mUIHeadDynamicWindows)
        {
            if (info.slotID == slotID)
            {
                if (dynamicInfoList == null)
                {
                    dynamicInfoList = new List<UIHeadDynamicInfo>();
                }

                dynamicInfoList.Add(info);
            }
        }

        return dynamicInfoList;
    }

    /// <summary>
    /// Callback from UIHeadDynamicInfo.OnUpdate once an item has expired. Items not in the live
    /// list are ignored, so repeated calls for one item have no further effect. Otherwise the item
    /// is destroyed if the pool already holds MAX_REMOVECOUNT, or else released, hidden and pooled.
    /// </summary>
    public void RemoveHeadDynamic(UIHeadDynamicInfo headDynamicInfo)
    {
        if (!mUIHeadDynamicWindows.Contains(headDynamicInfo))
        {
            return;
        }

        if (mUIHeadDynamicWindows.Contains(headDynamicInfo))
        {
            mUIHeadDynamicWindows.Remove(headDynamicInfo);
        }

        if (mRemoveUIHeadDynamics.Count >= MAX_REMOVECOUNT)
        {
            GameObject.Destroy(headDynamicInfo.gameObject);
            return;
        }

        if (!mRemoveUIHeadDynamics.Contains(headDynamicInfo))
        {
            headDynamicInfo.Release();
            headDynamicInfo.gameObject.SetActive(false);
            mRemoveUIHeadDynamics.Add(headDynamicInfo);
        }
    }
}

/// <summary>
/// One floating label: holds its slot, text and HeadBarInfoData. On each OnUpdate from the panel it
/// moves along a path of initial speed plus acceleration over elapsed seconds and steps through a
/// scale and alpha sequence.
/// </summary>
public class UIHeadDynamicInfo : MonoBehaviour
{
    public delegate void DelegateDestory(UIHeadDynamicInfo headDynamicInfo);

    /// <summary>
    /// Entity slot the label follows; 0xff is the value Release restores.
    /// </summary>
    protected byte mSlotID = 0xff;
    protected string mText = string.Empty;

    protected HeadBarInfoData mInfoData = null;

    /// <summary>
    /// Head bar position captured by Init, shifted down by UIRoot.mScreenHeight; used when the data
    /// does not follow the entity.
    /// </summary>
    protected Vector3 mOriginalPos = Vector3.zero;

    /// <summary>
    /// Seconds since the item began moving; the item expires once this exceeds mInfoData.mDuration.
    /// </summary>
    protected float mTick = 0;

    public UILabel mLabel = null;

    protected bool mIsVisible = true;

    public DelegateDestory DelegateDestoryHandler = null;


    /// <summary>
    /// Progress through mHeadScaleInfoList: -1 means not started, otherwise the current entry index
    /// and the seconds spent in it.
    /// </summary>
    protected float             mCurrentScaleTick = 0.0f;
    protected int               mCurrentScaleIndex = -1;

    /// <summary>
    /// Assigning a different data object reruns Init. Release nulls mInfoData, so a pooled item
    /// reused with the same data still reinitializes.
    /// </summary>
    public HeadBarInfoData infoData
    {
        set
        {
            if (mInfoData != value)
            {
                mInfoData = value;

                Init();
            }
        }
    }

    void OnDestroy()
    {
        Release();
    }

    /// <summary>
    /// Resets per-use state before pooling; mLabel is kept so a reused item still has its label.
    /// </summary>
    public void Release()
    {
        mInfoData = null;

        mSlotID = 0xff;

        mText = string.Empty;

        mOriginalPos = Vector3.zero;

        mTick = 0.0f;
        mIsVisible = true;
        DelegateDestoryHandler = null;


        mCurrentScaleIndex              = 0;
        mCurrentScaleIndex              = -1;
    }

    public byte slotID
    {
        get
        {
            return mSlotID;
        }

        set
        {
            if (mSlotID != value)
            {
                mSlotID = value;
            }
        }
    }

    public string text
    {
        set
        {
            if (mText != value)
            {
                mText = value;

                if (mLabel != null)
                {
                    mLabel.text = mText;
                }
            }
        }
    }

    /// <summary>
    /// Writes the text to the label and, if the slot holds a character entity, records its shifted
    /// head bar position for the non-following case.
    /// </summary>
    protected void Init()
    {
        if (mLabel == null)
        {
            mLabel = gameObject.GetComponent<UILabel>();
        }

        if (mLabel != null)
        {
            mLabel.text = mText;
        }

        FenteDex.CharacterEntity entity = EntityManager.Instance.GetEntity(mSlotID) as FenteDex.CharacterEntity;
        if (entity != null)
        {
			bool dirt =true;
            mOriginalPos = entity.GetHeadBarPos(ref dirt);
            mOriginalPos.y = mOriginalPos.y - UIRoot.mScreenHeight;
        }
    }

    /// <summary>
    /// Without auto scaling or entries, scale equals the font size. Otherwise the first call
    /// applies entry 0; later calls add frame time until that entry's mDuration is reached, then
    /// apply the next entry's scale times font size and its alpha. With durations 0.1 and 0.2,
    /// entry 0 holds about 0.1 s and entry 1 about 0.2 s; then the index equals the count and the
    /// last scale stays.
    /// </summary>
    private void UpdateScale()
    {
        int nCount = mInfoData.mHeadScaleInfoList.Count;
        if (!mInfoData.mAutoScale || nCount < 1)
        {
            if (mLabel.font != null)
            {
                transform.localScale = new Vector3(mLabel.font.size, mLabel.font.size, 1.0f);
            }
            return;
        }

        if (mCurrentScaleIndex >= nCount)
        {
            return;
        }

        Vector3 v3 = transform.localScale;
        if (mCurrentScaleIndex == -1)
        {
            mCurrentScaleTick = 0.0f;
            mCurrentScaleIndex = 0;
            HeadBarScaleInfoData info = mInfoData.mHeadScaleInfoList[mCurrentScaleIndex];
            SetAlpha(info.mAlpha);

            if (v3.x != info.mXScale
                || v3.y != info.mYScale)
            {
                v3.x = info.mXScale * mLabel.font.size;
                v3.y = info.mYScale * mLabel.font.size;
                transform.localScale = v3;
            }
            return;
        }

        HeadBarScaleInfoData infoData = mInfoData.mHeadScaleInfoList[mCurrentScaleIndex];

        if (mCurrentScaleTick >= infoData.mDuration)
        {
            mCurrentScaleTick = 0;
            ++mCurrentScaleIndex;

            if (mCurrentScaleIndex < nCount)
            {
                infoData = mInfoData.mHeadScaleInfoList[mCurrentScaleIndex];

                if (v3.x != infoData.mXScale
                || v3.y != infoData.mYScale)
                {
                    v3.x = infoData.mXScale * mLabel.font.size;
                    v3.y = infoData.mYScale * mLabel.font.size;
                    transform.localScale = v3;
                    SetAlpha(infoData.mAlpha);
                }
            }
        }
        else
        {
            mCurrentScaleTick += Time.deltaTime;
        }
    }

    public void OnUpdate()
    {
        // Expired or dataless items hand themselves back through the callback on every call until
        // removed.
        if (mInfoData == null || mTick > mInfoData.mDuration)
        {
            if (DelegateDestoryHandler != null)
            {
                DelegateDestoryHandler(this);
            }

            return;
        }

         FenteDex.CharacterEntity entity = EntityManager.Instance.GetEntity(mSlotID) as FenteDex.CharacterEntity;
        if (entity == null)
        {
            // A vanished entity pushes the tick past the duration, so the next call hands the item
            // back.
            mTick = mInfoData.mDuration + 1;
            return;
        }

        UpdateScale();

        // Offset is speed times time plus half acceleration times time squared. With speed 10,
        // acceleration 4 and 0.5 s, the x offset is 5 + 0.5 = 5.5.
        float xOffset = mInfoData.mXInitSpeed * mTick;
        float yOffset = mInfoData.mYInitSpeed * mTick;

        if (mInfoData.mXAcceleration != 0)
        {
            xOffset += 0.5f * mInfoData.mXAcceleration * mTick * mTick;
        }

        if (mInfoData.mYAcceleration != 0)
        {
            yOffset += 0.5f * mInfoData.mYAcceleration * mTick * mTick;
        }

        Vector3 followPos = Vector3.zero;
        // 根据参数配置，决定是原地运动还是跟随实体运动.
        if (mInfoData.mFollowUser)
        {
            bool dirt = true;
            // Uses the entity's current head bar position, shifted like mOriginalPos, with a fixed
            // z of 50.
            followPos = entity.GetHeadBarPos(ref dirt);
            followPos.x += xOffset;
            followPos.y = followPos.y - UIRoot.mScreenHeight + yOffset;
            followPos.z = 50;

        }
        else
        {
            followPos.x = mOriginalPos.x + xOffset;
            followPos.y = mOriginalPos.y + yOffset;
        }

        // Converts to UI units by UIRoot.mScale, then truncates toward zero so the label lands on
        // whole units.
        followPos *= UIRoot.mScale;
        followPos.x = (int)followPos.x;
        followPos.y = (int)followPos.y;
        transform.localPosition = followPos;

        mTick += Time.deltaTime;
    }
    /// <summary>
    /// Applies the alpha to every widget on this object and its children.
    /// </summary>
    protected void SetAlpha(float alpha)
    {
        UIWidget[] widgets = gameObject.GetComponentsInChildren<UIWidget>();

        foreach (UIWidget w in widgets)
        {
            w.alpha = alpha;
        }
    }

    /// <summary>
    /// Activates or deactivates only when the value actually changes.
    /// </summary>
    public void SetVisible(bool visible)
    {
        if (mIsVisible != visible)
        {
            mIsVisible = visible;
            gameObject.SetActive(mIsVisible);
        }
    }
}

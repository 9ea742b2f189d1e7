/*
 * Shows a timed speech bubble made of a head icon and a line of text. A shout comes either from
 * the GEUINpcNpcShout client event (sheet id, content, and a flag for whether content is a string
 * key) or from HelperManager's stored sheet id and content when OnShow runs and mShoutAlreadySet
 * is still false. ShowShout looks up the sheet, fills both labels, resizes the background sprite
 * around the text, sets HelperManager's flag, opens "PNT_NpcTalk" and raises mBDisplayFlag. Update
 * then turns that flag into a deadline and hides the window once TickTime passes it. Awake
 * registers the event handler, and OnRemove unregisters it.
 */
using Common;
using FenteDex;
using T3Sheets;
using GalsaTix;
using UnityEngine;

#region show

public class NpcShoutPanel : GameUIPanelBase
{
    #region members
    private ExUIRichLabel mNpcHead;
    private ExUIRichLabel mTalkText;
    private UISlicedSprite mBackContent;
    private Transform mBackTrans;
    /// <summary>
    /// Offset of the background sprite from the talk label, measured once in Awake. ShowShout uses
    /// only its y, doubled, as vertical padding.
    /// </summary>
    private Vector3 mOffset;

    #endregion
    #region functions
    public NpcShoutPanel() { }

    ~NpcShoutPanel() { }

    private void Awake()
    {
        mTalkText = ObjectCommon.GetChildComponent<ExUIRichLabel>(gameObject, "Anchor/Window/lv1/r_talk");
        if (null != mTalkText)
        { mTalkText.text = string.Empty; }
        mNpcHead = ObjectCommon.GetChildComponent<ExUIRichLabel>(gameObject, "Anchor/Window/lv1/r_face");
        if (null != mNpcHead)
        { mNpcHead.text = string.Empty; }

        GameObject tObj = ObjectCommon.GetChild(gameObject, "Anchor/Window/lv0/ss1", true);
        if (null != tObj)
        {
            mBackContent = tObj.GetComponent<UISlicedSprite>();
            // The offset needs both objects, so mBackTrans and mOffset stay unset if either one is
            // missing.
            if (null != mTalkText && null != mBackContent)
            {
                mBackTrans = mBackContent.transform;
                mOffset = tObj.transform.localPosition -
                    mTalkText.transform.localPosition;
            }
        }

        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUINpcNpcShout, OnNpcShout);

        tObj = ObjectCommon.GetChild(gameObject, "Anchor/Window/lv0/s1", true);
        Object.DestroyImmediate(tObj);
    }

    /// <summary>
    /// Set by ShowShout; the next Update turns it into a deadline and clears it.
    /// </summary>
    private bool mBDisplayFlag = false;
    private uint mDisplayTime = 0;
    /// <summary>
    /// Display length in TickTime units. Update takes its absolute value, so -5000 lasts as long as
    /// 5000.
    /// </summary>
    public int mDisplayDeltaTime = 5000;

    private void Update()
    {
        if (mBDisplayFlag)
        {
            // The countdown starts on the first Update after the shout. Example: TickTime 10000
            // plus 5000 hides the window once TickTime exceeds 15000.
            mDisplayTime = ClientTime.GetInstance().TickTime + (uint)Mathf.Abs(mDisplayDeltaTime);
            mBDisplayFlag = false;
        }
        else
        {
            // After a hide, mDisplayTime is 0, so this branch calls ShowWindow(false) again on
            // every later Update until a new shout sets a deadline.
            if (ClientTime.GetInstance().TickTime > mDisplayTime)
            {
                mDisplayTime = 0;
                GameUIManager.instance.ShowWindow("PNT_NpcTalk", false);
            }
        }
    }

    public override void OnShow()
    {
        // ShowShout sets this flag, so the stored shout is shown only if nothing else has filled
        // the panel yet.
        if (!Singleton<HelperManager>.GetInstance().mShoutAlreadySet)
        {
            ShowShout(Singleton<HelperManager>.GetInstance().mSheetid,
                Singleton<HelperManager>.GetInstance().mContentId);
        }
    }

    public override void OnClose()
    {

    }

    public override void OnRemove()
    {
        mNpcHead = null;
        mTalkText = null;
        mBackContent = null;
        mBackTrans = null;

        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUINpcNpcShout, OnNpcShout);
    }

    private void OnNpcShout(ClientEvent eve)
    {
        uint tSheetid = 0;
        string tContent = string.Empty;
        bool bNeedTrans = true;

        // Parameter slots 0, 1 and 2 are the sheet id, the content, and the flag passed to
        // ShowShout as bOldInterface.
        eve.GetParameter<uint>(ref tSheetid, 0);
        eve.GetParameter<string>(ref tContent, 1);
        eve.GetParameter<bool>(ref bNeedTrans, 2);

        ShowShout(tSheetid, tContent, bNeedTrans);
    }

    /// <summary>
    /// When bOldInterface is true, content is a key resolved through StringManagerParser; when it
    /// is false, content is shown as given.
    /// </summary>
    private void ShowShout(uint sheetid, string content, bool bOldInterface = true)
    {
        EntitySheet tTempEntitySheet = SheetManager.GetInstance().GetSheetByID(sheetid);
        NpcSheet tTempNpcSheet = tTempEntitySheet as NpcSheet;
        CharacterSheet tTempCharSheet = tTempEntitySheet as CharacterSheet;

        // Only NPC and character sheets have head icons. A missing id or any other sheet type
        // leaves the panel unchanged.
        if (null == tTempNpcSheet && null == tTempCharSheet)
        { return; }

        //show npc head
        string tHeadIcon = string.Empty;
        if (null != tTempNpcSheet)
        {
            // The icon name is wrapped in the rich label's image markup, so the head label renders
            // it as an image.
            tHeadIcon = string.Format("<I=0,64,64,0>{0}</I>", tTempNpcSheet.mHeadIcon);
        }
        else if (null != tTempCharSheet)
        {
            UserEntity user = Singleton<EntityManager>.GetInstance().GetUserEntity();
            string tIcon = string.Empty;
            // A character sheet's icon is picked by the local user's sex: 0 gives the male icon
            // and any other value the female icon.
            if (user.mPlayerSex == 0)
            { tIcon = tTempCharSheet.mMaleHeadIcon; }
            else
            { tIcon = tTempCharSheet.mFemaleHeadIcon; }

            tHeadIcon = string.Format("<I=0,64,64,0>{0}</I>", tIcon);
        }
        if (null != mNpcHead)
        { mNpcHead.text = tHeadIcon; }

        //show npc content
        if (null != mTalkText)
        {
            if (bOldInterface)
            {
                string tTalk = StringManagerParser.instance().GetStaticStringVal(content);
                mTalkText.text = tTalk;

            }
            else
            {
                mTalkText.text = content;
            }

            //modify talk ss1 size
            Vector3 tScale = mBackTrans.localScale;
            // Width is the text width plus the sprite's left and right borders (x and z). Example:
            // text 200 with borders 10 and 12 gives 222.
            tScale.x = mTalkText.GetShowWidth() + mBackContent.border.x + mBackContent.border.z;
            // Height is the text height plus twice the measured y offset. Example: text 40 with
            // offset 8 gives 56.
            tScale.y = mTalkText.GetShowHeight() + mOffset.y * 2;
            mBackTrans.localScale = tScale;

            // The window opens and the timer arms only when the talk label exists; a missing label
            // shows nothing.
            Singleton<HelperManager>.GetInstance().mShoutAlreadySet = true;
            GameUIManager.instance.ShowWindow("PNT_NpcTalk", true);

            mBDisplayFlag = true;
        }
    }
    #endregion
}
#endregion

/*
 * Keeps a pool of overhead info bars, one per entity slot, driven by client events. Awake finds a
 * hidden template under the window, and Start registers the event handlers and then asks every
 * existing entity to push its add event, so bars also appear for entities already present. Add
 * events rent a bar by slot, reusing a matching or deleted bar before cloning the template. Remove
 * events only flag bars as deleted, and Update ticks every bar not flagged. Pet bars use slot plus
 * 256 for slots below 255, which keeps them apart from entity bars.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using FenteDex;
using Common;

public class UIHeadInfoPanelEx : GameUIPanelBase
{
    public UIFont mFont;

    private GameObject mWindow = null;

    private GameObject mLabelObj = null;
    private ExUIRichLabel mLabel = null;

    private GameObject mHeadTemObj = null;

    /// <summary>
    /// Bars stay in this list while the panel lives; deleted ones remain in place, flagged, for
    /// RentHeadInfo to reuse.
    /// </summary>
    protected List<UIHeadInfoEx> mUIHeadBarWindows = new List<UIHeadInfoEx>();

    private Vector3 TempVector = Vector3.zero;
    private StringBuilder TempString = new StringBuilder(32);


    void Start()
    {
        if (gameObject == null)
        {
            return;
        }
        // Without the label found in Awake no handlers are registered, so no bars are ever
        // created.
        if (mLabel == null)
        {
            return;
        }

        ClientEventManager.Instance.AddProcessFunction(GameEventID.GEUIPetAddHeadPanel, AddPetHeadBar);
        ClientEventManager.Instance.AddProcessFunction(GameEventID.GEUIAddHeadPanel, AddHeadBar);
        ClientEventManager.Instance.AddProcessFunction(GameEventID.GEUIRemoveHeadPanel, RemoveHeadBar);
        ClientEventManager.Instance.AddProcessFunction(GameEventID.GEUIPetRemoveHeadPanel, RemovePetHeadBar);
        ClientEventManager.Instance.AddProcessFunction(GameEventID.GEUIHideHeadPanel, HideHeadBar);
        ClientEventManager.Instance.AddProcessFunction(GameEventID.GEUIShowHeadPanel, ShowHeadBar);
        ClientEventManager.Instance.AddProcessFunction(GameEventID.GELoadSceneStar, OnRemoveAll);
        ClientEventManager.Instance.AddProcessFunction(GameEventID.GEUIHeadBarChanged, OnHeadBarChanged);
        ClientEventManager.Instance.AddProcessFunction(GameEventID.GEADDHEADFX, AddHeadFX);
        ClientEventManager.Instance.AddProcessFunction(GameEventID.GEDELETEHEADFX, DeleteHeadFX);

        // The handlers are already registered when each entity pushes GEUIAddHeadPanel, so
        // AddHeadBar can receive these events.
        foreach (EntityCL entity in Singleton<EntityManager>.GetInstance().entityList)
        {
            if (entity == null)
            {
                continue;
            }

            entity.PushHeadPanelEvent(GameEventID.GEUIAddHeadPanel);
        }
    }

    public override void OnClose()
    {
    }

    /// <summary>
    /// Drops the bar list and the cached references and unregisters every handler Start added; the
    /// bar objects themselves are not destroyed here.
    /// </summary>
    public override void OnRemove()
    {
        if(mUIHeadBarWindows != null)
        {
            mUIHeadBarWindows.Clear();
        }
        mUIHeadBarWindows = null;
        mFont = null;
        mWindow = null;
        mLabelObj = null;
        mLabel = null;
        mHeadTemObj = null;
        ClientEventManager.Instance.RemoveProcessFunction(GameEventID.GEUIPetAddHeadPanel, AddPetHeadBar);
        ClientEventManager.Instance.RemoveProcessFunction(GameEventID.GEUIAddHeadPanel, AddHeadBar);
        ClientEventManager.Instance.RemoveProcessFunction(GameEventID.GEADDHEADFX, AddHeadFX);
        ClientEventManager.Instance.RemoveProcessFunction(GameEventID.GEDELETEHEADFX, DeleteHeadFX);
        ClientEventManager.Instance.RemoveProcessFunction(GameEventID.GEUIRemoveHeadPanel, RemoveHeadBar);
        ClientEventManager.Instance.RemoveProcessFunction(GameEventID.GEUIPetRemoveHeadPanel, RemovePetHeadBar);
        ClientEventManager.Instance.RemoveProcessFunction(GameEventID.GEUIHideHeadPanel, HideHeadBar);
        ClientEventManager.Instance.RemoveProcessFunction(GameEventID.GEUIShowHeadPanel, ShowHeadBar);
        ClientEventManager.Instance.RemoveProcessFunction(GameEventID.GELoadSceneStar, OnRemoveAll);
        ClientEventManager.Instance.RemoveProcessFunction(GameEventID.GEUIHeadBarChanged, OnHeadBarChanged);
    }

    public override void OnShow()
    {
        // Keeps the template hidden on every show, since clones are made from it.
        if (mHeadTemObj != null)
        {
            mHeadTemObj.SetActive(false);
        }
    }

    void Awake()
    {
        mWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window");
        if (mWindow == null)
        {
            return;
        }

        // The template gets a UIHeadInfoEx and is deactivated, so each Instantiate copy already
        // carries the component and starts inactive.
        mHeadTemObj = ObjectCommon.GetChild(mWindow, "node");
        if (mHeadTemObj != null)
        {
            mHeadTemObj.layer = NGUIExTools.mUILayer;
            UIHeadInfoEx headEx = mHeadTemObj.AddComponent<UIHeadInfoEx>();
            mHeadTemObj.SetActive(false);
        }

        mLabelObj = ObjectCommon.GetChild(mHeadTemObj, "r1");
        if (mLabelObj != null)
        {
            mLabel = mLabelObj.GetComponent<ExUIRichLabel>();
        }

        if (mLabel != null)
        {
            mLabel.lineInterval = 8;
            mLabel.maxHeight =0;
            TempVector.Set(0.0f, 0.0f, -2.0f);
            mLabel.transform.localPosition = TempVector;
            mLabel.text = string.Empty;            
        }

        GameObject ssN = ObjectCommon.GetChild(mHeadTemObj, "ss1");
        if (ssN != null)
        {
            ssN.transform.localScale = Vector3.zero;
        }        

        // GEUIHeadBarOk is pushed at the end of Awake, whether or not the template and label were
        // found.
        ClientEvent eve = ClientEventManager.Instance.CreateEvent();
        if (eve != null)
        {
            eve.SetID(GameEventID.GEUIHeadBarOk);
            ClientEventManager.Instance.PushEvent(eve);
        }
    }

    void Update()
    {       
        // No bar is updated while there is no main camera.
        if (Camera.main == null)
        {
            return;
        }

        int nCount = mUIHeadBarWindows.Count;
        for (int i = 0; i < nCount; i++)
        {                     
            UIHeadInfoEx headBar = mUIHeadBarWindows[i];
            if (!headBar.bDeleted)
            {
                headBar.OnUpdate();
            }            
        }
    }
    /// <summary>
    /// If Awake found no template, this looks it up again by paths relative to this object and
    /// configures it the same way, then returns a fresh clone.
    /// </summary>
    public GameObject GetHeadBarTemplate()
    {
        if (mHeadTemObj == null)
        {
            mHeadTemObj = ObjectCommon.GetChild(gameObject, "Window/node");
            mLabelObj = ObjectCommon.GetChild(gameObject, "Window/node/r1");
            if (mLabelObj != null)
            {
                mLabel = mLabelObj.GetComponent<ExUIRichLabel>();                
            }
            if (mLabel != null)
            {
                mLabel.lineInterval = 8;
                mLabel.maxHeight = 0;
                TempVector.Set(0.0f, 0.0f, -2.0f);
                mLabel.transform.localPosition = TempVector;                
            }

            if (mHeadTemObj != null)
            {
                mHeadTemObj.layer = NGUIExTools.mUILayer;
                UIHeadInfoEx headEx = mHeadTemObj.AddComponent<UIHeadInfoEx>();
                mHeadTemObj.SetActive(false);
            }
        }

        return Instantiate(mHeadTemObj) as GameObject;
    }
    public void AddPetHeadBar(ClientEvent eve)
    {
        // nSlot keeps 255 unless GetParameter writes a value.
        byte nSlot = 255;
        eve.GetParameter<byte>(ref nSlot, 0);

        if (mWindow == null)
        {
            return;
        }
        
        // Pet bars are keyed apart from entity bars: slot 3 becomes 259, while slot 255 stays 255.
        int nLogicId = nSlot;
        if (nLogicId < 255)
        {
            nLogicId += 256;
        }
        EntityCL entityCL = Singleton<EntityManager>.GetInstance().GetObjEntity(nLogicId);
        if (entityCL == null)
        {
            return;
        }
        PetEntity entity = entityCL as PetEntity;
        if (entity == null)
        {
            return;
        }

        UIHeadInfoEx headBar = RentHeadInfo(nLogicId);
        if (headBar == null)
        {
            return;
        }

        headBar.mSlotID = nLogicId;
        // Only pets whose mPlayerSlot is 0 keep their bar across a scene load; OnRemoveAll flags
        // the bars of all other pets.
        headBar.mIsChangeSceneClear = entity.mPlayerSlot != 0;
        headBar.Attach(entityCL);
    }
    public void AddHeadBar(ClientEvent eve)
    {
        byte nSlot = 255;
        eve.GetParameter<byte>(ref nSlot, 0);

        if (mWindow == null)
        {
            return;
        }
        
        //头顶血条
        EntityCL entityCL = Singleton<EntityManager>.GetInstance().GetEntity(nSlot);
        if (entityCL == null)
        {
            return;
        }
        UIHeadInfoEx headBar = RentHeadInfo(nSlot);
        if (headBar == null)
        {
            return;
        }
        headBar.mSlotID = nSlot;        
        // Slot 0 keeps its bar across scene loads; OnRemoveAll clears the bar of every other slot.
        headBar.mIsChangeSceneClear = nSlot != 0;
        headBar.Attach(entityCL);
    }

    /// <summary>
    /// Returns the first live bar with this slot id, or null. Deleted bars are skipped, so a second
    /// removal of the same slot does nothing.
    /// </summary>
    public UIHeadInfoEx FindHeadBar(int nSlot)
    {
        UIHeadInfoEx headBar = null;

        int nCount = mUIHeadBarWindows.Count;
        for (int i = 0; i < nCount; i++)
        {
            headBar = mUIHeadBarWindows[i];
            if (headBar.bDeleted)
            {
                continue;
            }
            if (headBar.mSlotID == nSlot)
            {
                return headBar;
            }
        }

        return null;
    }

    /// <summary>
    /// Reuses first any bar already holding this slot id, even one flagged deleted, then the first
    /// deleted bar, and only then clones a new one. The delete flag is not cleared here; callers
    /// set mSlotID and call Attach.
    /// </summary>
    public UIHeadInfoEx RentHeadInfo(int nSlot)
    {
        UIHeadInfoEx headBar = null;
        int nCount = mUIHeadBarWindows.Count;
        for (int i = 0; i < nCount; i++)
        {
            headBar = mUIHeadBarWindows[i];
            if (headBar.mSlotID == nSlot)
            {
                return headBar;
            }
        }
        for (int i = 0; i < nCount; i++)
        {
            headBar = mUIHeadBarWindows[i];
            if (headBar.bDeleted)
            {
                return headBar;
            }
        }

        GameObject newObj = null;
        newObj = GetHeadBarTemplate();

        TempString.Length = 0;
        // The name records the slot at creation; a reused bar keeps its old name.
        TempString.AppendFormat("HeadBar_{0}", nSlot);
        newObj.name = TempString.ToString();
        // mWindow must be set before this line runs; AddHeadBar and AddPetHeadBar check it before
        // renting.
        newObj.transform.parent = mWindow.transform;
        TempVector.Set(1.0f, 1.0f, 1.0f);
        newObj.transform.localScale = TempVector;
        headBar = newObj.GetComponent<UIHeadInfoEx>();
        mUIHeadBarWindows.Add(headBar);
        return headBar;
    }
    
    /// <summary>
    /// Runs on GELoadSceneStar. It flags and strips effects only from bars marked
    /// mIsChangeSceneClear, so the bar for slot 0 and the bars of its pets survive.
    /// </summary>
    public void OnRemoveAll(ClientEvent eve)
    {
        UIHeadInfoEx headBar = null;
        int nCount = mUIHeadBarWindows.Count;
        for (int i = 0; i < nCount; i++)
        {
            headBar = mUIHeadBarWindows[i];
            if (headBar.mIsChangeSceneClear)
            {
                headBar.SetDeleteFlag(true);
                headBar.DeleteHeadFx();
            }
        }
    }

    public void RemoveHeadBar(ClientEvent eve)
    {
        byte nSlot = 255;
        eve.GetParameter<byte>(ref nSlot, 0);
        UIHeadInfoEx headBar = FindHeadBar(nSlot);
        if (headBar == null)
        {
            return;
        }
        headBar.SetDeleteFlag(true);
        headBar.DeleteHeadFx();
    }

    /// <summary>
    /// Uses the same +256 mapping as AddPetHeadBar; unlike RemoveHeadBar it only sets the delete
    /// flag and leaves head effects alone.
    /// </summary>
    public void RemovePetHeadBar(ClientEvent eve)
    {
        byte nSlot = 255;
        eve.GetParameter<byte>(ref nSlot, 0);
        
        int nLogicId = nSlot;
        if (nLogicId < 255)
        {
            nLogicId += 256;
        }
        UIHeadInfoEx headBar = FindHeadBar(nLogicId);
        if (headBar == null)
        {
            return;
        }
        
        headBar.SetDeleteFlag(true);
    }

    /// <summary>
    /// This handler and the ones below look up the raw byte slot, so a pet bar with an id of 256 or
    /// more is never found by them.
    /// </summary>
    public void OnHeadBarChanged(ClientEvent eve)
    {
        byte nSlot = 255;
        eve.GetParameter<byte>(ref nSlot, 0);
        
        UIHeadInfoEx headBar = FindHeadBar(nSlot);
        if (headBar == null)
        {
            return;
        }

        headBar.UpdateHeadText();
    }

    public void HideHeadBar(ClientEvent eve)
    {
        byte nSlot = 255;
        eve.GetParameter<byte>(ref nSlot, 0);

        UIHeadInfoEx headBar = FindHeadBar(nSlot);
        if (headBar == null)
        {
            return;
        }
        // Switches the bar to auto-hide with a zero delay.
        headBar.mAutoHide = true;
        headBar.mTimeToHide = 0;
    }

    public void ShowHeadBar(ClientEvent eve)
    {
        byte nSlot = 255;
        eve.GetParameter<byte>(ref nSlot, 0);

        UIHeadInfoEx headBar = FindHeadBar(nSlot);
        if (headBar == null)
        {
            return;
        }
        // Turns auto-hide off, shows the bar at once and restarts its tick count.
        headBar.mAutoHide = false;
        headBar.Show(true);
        headBar.mTick = 0;
    }

    public void AddHeadFX(ClientEvent eve)
    {
        byte nSlot = 255;
        eve.GetParameter<byte>(ref nSlot, 0);
        string strFxName = string.Empty;
        // Parameter 1 carries the effect name; it stays empty unless GetParameter writes it.
        eve.GetParameter<string>(ref strFxName, 1);


        UIHeadInfoEx headBar = FindHeadBar(nSlot);
        if (headBar == null)
        {
            return;
        }

        headBar.AddHeadFx(strFxName);
    }

    public void DeleteHeadFX(ClientEvent eve)
    {
        byte nSlot = 255;
        eve.GetParameter<byte>(ref nSlot, 0);


        UIHeadInfoEx headBar = FindHeadBar(nSlot);
        if (headBar == null)
        {
            return;
        }

        headBar.DeleteHeadFx();
    }
}

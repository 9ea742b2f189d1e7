/*
 * Panel that shows one queued guide entry at a time from GuideExManager, with its text and one of
 * two icons, and runs the entry's links. OnShow takes the next entry, fills the label, and fires
 * its auto-play links (strings starting "1:") one second apart. Clicking the ss1 child fires its
 * manual links (strings starting "0:") and closes the panel. Each frame the panel closes itself
 * once GuideRemainTime has passed since GuideExManager.beginTime. Closing reopens the window while
 * the manager still holds entries, so the queue is shown in sequence. A link string is
 * colon-separated: prefix, numeric event id, then one or two parameters.
 */
using System.Collections.Generic;
using UnityEngine;

class GuideExPanel : GameUIPanelBase
{
    private ExUIRichLabel mLabel;
    private UIIconBase uiIconFang;
    private UIIconBase uiIconYuan;
    private GameObject gameObj1;
    private GameObject gameObj2;
    private GameObject mWindow;
    /// <summary>
    /// Result of the last link split, shared by notAutoPlay and playEventList. playEventList keeps
    /// the previous value when mLinkIndex is past the end of the list.
    /// </summary>
    private string[] strs;
    /// <summary>
    /// Entry currently shown, taken from the manager's queue in OnShow.
    /// </summary>
    private GuideExInfo mGuideExInfo;

    private void Awake()
    {

        // Sets the panel to layer Level_5, adds a UIIconBase to it1 and to it2 (each drawing its
        // own ss2 sprite), and makes a click on ss1 run the manual links.
        GameUIManager.SetUILayer(gameObject, Common.UILayerLevel.Level_5);
        mWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window");
        mLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "rl1");
        gameObj1 = ObjectCommon.GetChild(mWindow, "it1");
        gameObj2 = ObjectCommon.GetChild(mWindow, "it2");
        uiIconFang = gameObj1.AddComponent<UIIconBase>();
        uiIconFang.spirteIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(gameObj1, "ss2");
        uiIconYuan = gameObj2.AddComponent<UIIconBase>();
        uiIconYuan.spirteIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(gameObj2, "ss2");
        GameObject game=ObjectCommon.GetChild(mWindow, "ss1");
        UIEventListener eventListener = game.AddComponent<UIEventListener>();
        eventListener.onClick = ShowGuideExPanel;
    }
    public override void OnClose()
    {
    }

    public override void OnShow()
    {
        // Takes one entry off the shared queue. If the queue is empty, the panel keeps whatever it
        // showed before.
        mGuideExInfo = FenteDex.Singleton<GuideExManager>.GetInstance().getCurrentData();
        if (mGuideExInfo == null)
        {
            return;
        }
        if (mGuideExInfo == null)
        {
            return;
        }
        mLabel.text = mGuideExInfo.mContent;
        // Shape "fang" uses the it1 icon; any other value uses it2. Only the chosen one is left
        // active.
        if(mGuideExInfo.mShape.Equals("fang"))
        {
            uiIconFang.FlushItemIcon(mGuideExInfo.mAtlas, mGuideExInfo.mSprite);
            gameObj2.SetActive(false);
            gameObj1.SetActive(true);
        }
        else
        {
            uiIconYuan.FlushItemIcon(mGuideExInfo.mAtlas, mGuideExInfo.mSprite);
            gameObj1.SetActive(false);
            gameObj2.SetActive(true);
        }
        autoPlay(getAutoPlayList(mGuideExInfo));
    }

    void Update()
    {
        // The timeout is measured from the static beginTime, which showWindow resets on every new
        // trigger, so later triggers keep the panel up longer.
        if (Time.time - GuideExManager.beginTime > xyjClient.Setting.GuideRemainTime)
        {
            OnRemove();
        }
    }
    private void ShowGuideExPanel(GameObject obj)
    {
        // Manual links fire before the panel closes, and therefore before the next queued entry is
        // shown.
        notAutoPlay(getNotAutoPlayList(mGuideExInfo));
        OnRemove();
    }
    public override void OnRemove()
    {
        // Hides the panel and, if entries remain, asks the manager to show it again for the next
        // one.
        GameUIManager.instance.ShowWindow("PNF_NewFunction", false);
        if (FenteDex.Singleton<GuideExManager>.GetInstance().hasData())
        {
            FenteDex.Singleton<GuideExManager>.GetInstance().showWindow();
        }
    }


    /// <summary>
    /// Only links whose event id is GEOpenNewFunction or GEPlayStory are pushed. GEOpenNewFunction
    /// sends strs[2] when the link has 3 parts and strs[2] and strs[3] when it has 4; any other
    /// length sends nothing. GEPlayStory needs at least 3 parts and passes only strs[2]. Example:
    /// "0:&lt;GEOpenNewFunction id&gt;:&lt;window name&gt;" pushes GEOpenNewFunction with that
    /// name, which GuideExManager.OnNewFunctionOpen parses into a Common.Window.
    /// </summary>
    private void notAutoPlay(List<LinkInfo> list)//0:type,1:key,2:mPage,3:mLabel
    {
        if (list == null)
        {
            return;
        }
        for (int i = 0; i < list.Count; i++)
        {
            strs = list[i].mLinkInfo.Split(':');
            if (strs[1].Equals(((int)Common.GameEventID.GEOpenNewFunction).ToString()))
            {
                if (strs.Length == 3)
                {
                    ClientEvent eve = FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().CreateEvent();
                    if (eve != null)
                    {
                        eve.SetID((Common.GameEventID)(int.Parse(strs[1])));
                        eve.AddParameter(strs[2]);
                        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().PushEvent(eve);
                    }

                }
                else if (strs.Length == 4)
                {
                    ClientEvent eve = FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().CreateEvent();
                    if (eve != null)
                    {
                        eve.SetID((Common.GameEventID)(int.Parse(strs[1])));
                        eve.AddParameter(strs[2]);
                        eve.AddParameter(strs[3]);
                        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().PushEvent(eve);
                    }
                }
            }
            if (strs.Length >= 3)
            {
                if (strs[1].Equals(((int)Common.GameEventID.GEPlayStory).ToString()))
                {
                    ClientEvent eve = FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().CreateEvent();
                    if (eve != null)
                    {
                        eve.SetID((Common.GameEventID)(int.Parse(strs[1])));
                        eve.AddParameter(strs[2]);
                        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().PushEvent(eve);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Calls playEventList once per link: immediately for the first and after i seconds for the
    /// i-th. Each call plays the link at mLinkIndex and then advances it. Example with 3 links and
    /// mLinkIndex 0: links 0, 1 and 2 play at 0 s, 1 s and 2 s, then the index wraps back to 0.
    /// </summary>
    private void autoPlay(List<LinkInfo> list)//0:type,1:key,2:mPage,3:mLabel
    {
        if (list == null)
        {
            return;
        }
        for (int i = 0; i < list.Count; i++)
        {
            if (i > 0)
            {
                FenteDex.Singleton<CountDownManager>.GetInstance().RegisterCountDown(1f * i, null, playEventList);
            }
            else
            {
                playEventList();
            }
        }
    }
    private void playEventList()
    {
        // The list is rebuilt from mGuideExInfo when each delayed call runs. If the panel has
        // moved to another entry by then, that entry's links are used.
        List<LinkInfo> linkInfos = getAutoPlayList(mGuideExInfo);
        if (linkInfos == null)
        {
            return;
        }
        if (FenteDex.Singleton<GuideExManager>.GetInstance().mLinkIndex < linkInfos.Count)
        {
            string info=linkInfos[FenteDex.Singleton<GuideExManager>.GetInstance().mLinkIndex].mLinkInfo;
            if (info == null)
            {
                return;
            }
            strs = info.Split(':');
        }
        if (strs == null||strs.Length==0)
        {
            return;
        }

        // Same dispatch rules as notAutoPlay, applied to the single link at mLinkIndex.
        if (strs[1].Equals(((int)Common.GameEventID.GEOpenNewFunction).ToString()))
        {
            if (strs.Length == 3)
            {
                ClientEvent eve = FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().CreateEvent();
                if (eve != null)
                {
                    eve.SetID((Common.GameEventID)(int.Parse(strs[1])));
                    eve.AddParameter(strs[2]);
                    FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().PushEvent(eve);
                }
                
            }
            else if (strs.Length == 4)
            {
                ClientEvent eve = FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().CreateEvent();
                if (eve != null)
                {
                    eve.SetID((Common.GameEventID)(int.Parse(strs[1])));
                    eve.AddParameter(strs[2]);
                    eve.AddParameter(strs[3]);
                    FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().PushEvent(eve);
                }
            }
        }
        if (strs.Length >= 3)
        {
            if (strs[1].Equals(((int)Common.GameEventID.GEPlayStory).ToString()))
            {
                ClientEvent eve = FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().CreateEvent();
                if (eve != null)
                {
                    eve.SetID((Common.GameEventID)(int.Parse(strs[1])));
                    eve.AddParameter(strs[2]);
                    FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().PushEvent(eve);
                }
            }
        }
        // Wrapping to 0 after the last link means the next entry's auto-play starts from its first
        // link.
        if (FenteDex.Singleton<GuideExManager>.GetInstance().mLinkIndex == linkInfos.Count-1)
        {
            FenteDex.Singleton<GuideExManager>.GetInstance().mLinkIndex = 0;
        }
        else
        {
            FenteDex.Singleton<GuideExManager>.GetInstance().mLinkIndex++;
        }
    }
    /// <summary>
    /// Returns the links whose string starts with "1:", in their original order. Null info gives
    /// null; info.mLinkList must be non-null.
    /// </summary>
    private List<LinkInfo> getAutoPlayList(GuideExInfo info)
    {
        if (info == null)
        {
            return null;
        }
        List<LinkInfo> list = new List<LinkInfo>();
        for (int i = 0; i < info.mLinkList.Count; i++)
        {
            if (info.mLinkList[i].mLinkInfo.StartsWith("1:"))
            {
                list.Add(info.mLinkList[i]);
            }
        }
        return list;
    }
    /// <summary>
    /// Returns the links whose string starts with "0:", in their original order.
    /// </summary>
    private List<LinkInfo> getNotAutoPlayList(GuideExInfo info)
    {
        if (info == null)
        {
            return null;
        }
        List<LinkInfo> list = new List<LinkInfo>();
        for (int i = 0; i < info.mLinkList.Count; i++)
        {
            if (info.mLinkList[i].mLinkInfo.StartsWith("0:"))
            {
                list.Add(info.mLinkList[i]);
            }
        }
        return list;
    }

}

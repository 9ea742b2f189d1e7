/*
 * Runs the server selection window. Awake builds LABLE_SIZE (27) UIServerElement entries, one for
 * each child "it0" to "it26" under "sv/ExUIGrid/article", each hidden and wired to OnButtonClick.
 * OnShow fills the entries in order from ServiceManager's shard list, shows each one it fills, and
 * sets the current-server label. Clicking an entry pushes a GEChangeSelectedServer event with that
 * entry's serverId. It then hides the window named "PZo_Zone", as the close buttons also do.
 */
using UnityEngine;
using FenteDex;

public class UISelectServer : GameUIPanelBase
{
    /// <summary>
    /// 滚动区域地址
    /// </summary>
    private const string path = "sv/ExUIGrid/ExUIDragPanelContents/article/";
    /// <summary>
    /// 标签数
    /// </summary>
    private const uint LABLE_SIZE = 27;

    /// <summary>
    /// 用户列表
    /// </summary>
    System.Collections.Generic.List<UIServerElement> mServerList;
    /// <summary>
    /// 当前服务器指示
    /// </summary>
    ExUIRichLabel mCurServerName;

    /// <summary>
    /// 服务器用户列表
    /// </summary>
    public class UIServerElement
    {  
        /// <summary>
        /// 文字标签
        /// </summary>
        public ExUIRichLabel exUilabel;
        /// <summary>
        /// 选择按钮
        /// </summary>
        public GameObject button;
        /// <summary>
        /// 服务器ID
        /// </summary>
        public int serverId;
    }
    private void Awake()
    {
        mServerList = new System.Collections.Generic.List<UIServerElement>();
        //init values
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

        GameUIManager.SetUILayer(this.gameObject, Common.UILayerLevel.Level_3);

        GameObject tempObj = null;
        UIEventListener listener = null;

        GameObject parent = ObjectCommon.GetChild(this.gameObject, "Anchor/Window", true);

        //close button
        tempObj = ObjectCommon.GetChild(parent, "b1", true);
        if (tempObj != null)
        {
            listener = UIEventListener.Get(tempObj);
            listener.onClick = OnCloseBtnClick;
        }

        // "b2" and the "it0" below use the same close handler as "b1", so all three hide the
        // "PZo_Zone" window.
        tempObj = ObjectCommon.GetChild(parent, "b2", true);
        if (tempObj != null)
        {
            listener = UIEventListener.Get(tempObj);
            listener.onClick = OnCloseBtnClick;
        }

        tempObj = ObjectCommon.GetChild(parent, "it0", true);
        if (tempObj != null)
        {
            listener = UIEventListener.Get(tempObj);
            listener.onClick = OnCloseBtnClick;
        }
        // The current-server label is looked up under the "it0" object found just above.
        tempObj = ObjectCommon.GetChild(tempObj, "ExUIRichLabel", true);
        if (tempObj != null)
        {
            mCurServerName = tempObj.GetComponent<ExUIRichLabel>();
            if (mCurServerName != null)
            {
                mCurServerName.text = string.Empty;
            }
        }
        //select server scroll view
        tempObj = ObjectCommon.GetChild(parent, "sv/ExUIGrid/article", true);
        if (tempObj == null)
        {
            return;
        }

        if (null == mServerList)
        {
            return;
        }
        // An entry is added for every i even when its child is missing, so entry i always stands
        // for child "it{i}" and for shard i.
        for (uint i = 0; i < LABLE_SIZE; i++)
        {
            //fill server info
            stringBuilder.Length = 0;
            // For example, i = 5 looks up child "it5".
            stringBuilder.AppendFormat("it{0}", i);
            UIServerElement serverElement = new UIServerElement();
            serverElement.button = ObjectCommon.GetChild(tempObj, stringBuilder.ToString(), true);
            // Each entry starts hidden, and OnShow shows only the ones it fills.
            if (serverElement.button != null)
            {
                // 先禁用
                serverElement.button.SetActive(false);

                //set area button delegate
                listener = UIEventListener.Get(serverElement.button);
                listener.onClick = OnButtonClick;
            }
            serverElement.exUilabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(serverElement.button, "ExUIRichLabel");
            mServerList.Add(serverElement);
        }
    }
    /// <summary>
    /// 窗口关闭的时候调用情况函数
    /// </summary>
    public override void OnClose()
    {
        
    }

    /// <summary>
    /// 窗口打开的刷新函数，在Manager中直接调用
    /// </summary>
    public override void OnShow()
    {
        if (null == mServerList || mServerList.Count <= 0)
        {
            return;
        }
        System.Collections.Generic.List<ServiceManager.ShardInfo> shardInfoList = Singleton<ServiceManager>.GetInstance().GetShardList();
        if (null == shardInfoList)
        {
            return;
        }

        //显示服务器列表
        for (int i = 0, count = shardInfoList.Count; i < count && i < mServerList.Count; i++ )
        {
            // Shard i goes to entry i, and the loop stops at the shorter of the two lists. So 30
            // shards show only the first 27, and 10 shards leave entries 10 to 26 untouched.
            ServiceManager.ShardInfo serverInfo = shardInfoList[i];
            if (null == serverInfo)
            {
                // A null shard skips its entry, which keeps its earlier content, so later shards
                // still line up by index.
                continue;
            }
            UIServerElement serverElement = mServerList[i];
            if (null == serverElement )
            {
                continue;
            }
            mServerList[i].exUilabel.text = serverInfo.srd_name;
            // This id is what a later click sends as the selected server.
            mServerList[i].serverId = serverInfo.virtual_id;
            ObjectCommon.SetObjActive(mServerList[i].button, true);
        }

        //显示当前服务器名称
        if (mCurServerName != null)
        {
            string text = Singleton<ServiceManager>.GetInstance().GetServerNameByID(Singleton<ServiceManager>.GetInstance().ActiveServerID);
            string v = text;
            // Debug builds add the version after a dash. For example, name "S1" and version "1.2"
            // display "S1-1.2".
            if (UnityEngine.Debug.isDebugBuild)
            {
                v = string.Format("{0}-{1}", text, Singleton<ServiceManager>.GetInstance().GetVersionToString);
            }
            mCurServerName.text = v;
            
        }
       
    }
    /// <summary>
    /// 窗口移除的时候调用情况函,用于清理内存
    /// </summary>
    public override void OnRemove()
    {
        // After this, OnShow returns at its null check.
        mServerList = null;
    }

    private void OnCloseBtnClick(GameObject go)
    {
        GameUIManager.instance.ShowWindow("PZo_Zone", false);
    }

    //按钮点击事件
    private void OnButtonClick(GameObject go)
    {
        // Searches the entries in order, comparing each button to the clicked object by reference.
        // The first match sends its server id and closes the window. A click that matches no entry
        // does nothing.
        for (int i=0; i<mServerList.Count;i++)
        {
            if (go == mServerList[i].button)
            {
                ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                if (clientEvent != null)
                {
                    clientEvent.SetID(Common.GameEventID.GEChangeSelectedServer);
                    clientEvent.AddParameter(mServerList[i].serverId);
                    RealSingleton<ClientEventManager>.Instance.PushEvent(clientEvent);
                }
                // 关闭窗口
                GameUIManager.instance.ShowWindow("PZo_Zone", false);
                break;
            }
        }
    }
}

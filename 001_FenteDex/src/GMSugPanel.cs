/*
 * Collects a typed suggestion and posts it, together with the player's short name, as a
 * form-encoded HTTP POST to a "sug.php" path on the host that ServerInfo reports, then closes the
 * window and shows a thank-you message. Awake hooks up the send and cancel buttons, builds the
 * endpoint URL and caches the name a single time. Both Awake and OnShow clear the input, so every
 * opening starts empty. The body is written synchronously, while the response is awaited
 * asynchronously and thrown away.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using FenteDex;
class GMSugPanel : GameUIPanelBase
{
    private UIInput mInupt;
    StringBuilder mStrBuilder = new StringBuilder(32);
    private string mServerPath = string.Empty;
    string userName = string.Empty;
    void Awake()
    {
        GameUIManager.SetUILayer(this.gameObject, Common.UILayerLevel.Level_2);
        UnityEngine.GameObject Anchor = ObjectCommon.GetChild(this.gameObject, "Anchor/Window", true);
        mInupt = ObjectCommon.GetChildComponent<UIInput>(Anchor, "input/ss1");
        ExUIButton mBtn1 = ObjectCommon.GetChildComponent<ExUIButton>(Anchor, "b1");
        if (mBtn1 != null)
        {
            mBtn1.OnButtonClick = OnSendClicked;
        }
        ExUIButton mBtn2 = ObjectCommon.GetChildComponent<ExUIButton>(Anchor, "b2");
        if (mBtn2 != null)
        {
            mBtn2.OnButtonClick = OnCancelClicked;
        }
        mInupt.text = string.Empty;
        mServerPath = string.Format("http://{0}/sug.php", FenteDex.Singleton<ServerInfo>.GetInstance().GetApacheIp());
        UserEntity player = EntityManager.GetInstance().GetUserEntity();
        userName = player.GetShortName();
    }

    public override void OnClose()
    {

    }

    public override void OnRemove()
    {

    }

    public override void OnShow()
    {
        mInupt.text = string.Empty;
    }

    void OnSendClicked()
    {
        string strMsg = mInupt.text;
        mStrBuilder.Length = 0;
        // Both fields are percent-escaped so an '&' or '=' in the text cannot split the form, and
        // null becomes empty; for example, name "Li" with text "a&b" gives "name=Li&sug=a%26b".
        mStrBuilder.AppendFormat("name={0}&sug={1}", Uri.EscapeDataString(userName ?? string.Empty), Uri.EscapeDataString(strMsg ?? string.Empty));
        // 生成字节文本
        byte[] byteMessage = (new ASCIIEncoding()).GetBytes(mStrBuilder.ToString());
        // 创建 http
        HttpWebRequest http = WebRequest.Create(mServerPath) as HttpWebRequest;
        http.Method = "POST";
        http.ContentLength = byteMessage.Length;
        http.ContentType = "application/x-www-form-urlencoded";

        // 写请求流
        Stream stream = http.GetRequestStream();
        try
        {
            stream.Write(byteMessage, 0, byteMessage.Length);
        }
        finally
        {
            stream.Close();
        }
        // 获取响应结果
        http.BeginGetResponse(ar =>
        {
            try
            {
                // The response is only closed to release the connection, and any exception in the
                // callback is swallowed.
                http.EndGetResponse(ar).Close();
            }
            catch (Exception)
            {
            }
        }, null);
        // The window closes and the thanks appear at once, without waiting for the server's reply.
        GameUIManager.instance.ShowWindow("PCI_CommitInformation", false);
        FenteDex.RSingleton<Common.MessageCodeMgr>.GetInstance()
                .ShowMessage("SUGGESTION_THANK");
    }

    void OnCancelClicked()
    {
        GameUIManager.instance.ShowWindow("PCI_CommitInformation", false);
    }


}

/*
 * Shows the invite rules panel on the top UI layer and closes it through the UI manager when its
 * quit button is clicked; its show, close and remove hooks are empty.
 */
using UnityEngine;

public class UIInviteRulePanel : GameUIPanelBase
{

    #region 继承方法
    private void Awake()
    {
        GameUIManager.SetUILayer(this.gameObject, Common.UILayerLevel.MaxLevel);
        GameObject Window = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);

        //关闭按钮
        ExUIButton Bquit = ObjectCommon.GetChildComponent<ExUIButton>(Window, "bquit");
        // If no bquit button exists under Anchor/Window, no close handler is attached.
        if (Bquit != null)
            Bquit.OnButtonClick = OnCloseClick;

    }
    #endregion

    #region 其他方法

    /// <summary>
    /// 关闭界面
    /// </summary>
    public override void OnClose() 
    {
    }

    /// <summary>
    /// 打开界面
    /// </summary>
    public override void OnShow() 
    {
    }

    /// <summary>
    /// 移除界面
    /// </summary>
    public override void OnRemove()
    {
    }

    #endregion

    #region 交互事件
    /// <summary>
    /// 关闭界面
    /// </summary>
    private void OnCloseClick()
    {
        // Passes false with the key PIR_InviteRule to ShowWindow to close the panel.
        GameUIManager.instance.ShowWindow("PIR_InviteRule", false, null);
    }
    #endregion

}

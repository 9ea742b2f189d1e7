/*
 * Ask-the-GM window (PAG_AskGM), opened from the help hub: showing it opens the GM service page in the in-game web view
 * (T3GMManager.WantT3GM, the signed GMUrl of the settings); the page's own back link closes the web view. Close
 * ("lv0/bquit") hides the window.
 */
using UnityEngine;

public class UIGMPanel : GameUIPanelBase
{
    void Awake()
    {
        InitGameUIPanelBase();
        GameObject close = ObjectCommon.GetChild(gameObject, "Anchor/Window/lv0/bquit", true);
        if (close != null)
        {
            UIEventListener.Get(close).onClick = OnCloseClicked;
        }
    }

    public override void OnShow()
    {
        FenteDex.Singleton<T3GMManager>.GetInstance().WantT3GM();
    }

    void OnCloseClicked(GameObject go)
    {
        GameUIManager.instance.ShowWindow("PAG_AskGM", false);
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
    }
}

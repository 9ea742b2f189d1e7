/*
 * Keeps the text and the two button callbacks of one shared message box. ShowMessageBox stores
 * them in public fields and then opens the "PMB_MessageBox" window, and Clear resets them.
 */
namespace FenteDex
{
    public class MessageBoxManager : Singleton<MessageBoxManager>
    {
        public string title;
        public string content;
        public string ensureBtnText;
        public string cancelBtnText;

        public Common.VoidDelegate OnEnsureBtnClick;
        public Common.VoidDelegate OnCanceleBtnClick;
        
        /// <summary>
        /// Each call overwrites the values from the previous call, so only the latest box's text
        /// and callbacks are held.
        /// </summary>
        public void ShowMessageBox(string boxTitle, string boxContent, string boxEnsureBtnText, string boxCancelBtnText, Common.VoidDelegate ClickEnsureBtn, Common.VoidDelegate ClickCancelBtn) {
            this.title = boxTitle;
            this.content = boxContent;
            this.ensureBtnText = boxEnsureBtnText;
            this.cancelBtnText = boxCancelBtnText;

            this.OnEnsureBtnClick = ClickEnsureBtn;
            this.OnCanceleBtnClick = ClickCancelBtn;


            // The window is opened only after every field has been assigned.
            global::GameUIManager.instance.ShowWindow("PMB_MessageBox", true, null);
        }


        /// <summary>
        /// Sets all four strings to empty and both callbacks to null, so no earlier callback stays
        /// referenced.
        /// </summary>
        public void Clear()
        {
            this.title = string.Empty;
            this.content = string.Empty;
            this.ensureBtnText = string.Empty;
            this.cancelBtnText = string.Empty;

            this.OnEnsureBtnClick = null;
            this.OnCanceleBtnClick = null;

        }
    }
}

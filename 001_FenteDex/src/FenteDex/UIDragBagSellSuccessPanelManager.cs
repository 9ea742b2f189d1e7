/*
 * Prepares the text for the sale-success popup and then opens "PCt_Congratulations". A
 * message-code string is used as it is. Otherwise a localized format string is filled with
 * UIDragBagManager's sellMoney and the icon for moneyType is appended. content is set before
 * ShowWindow, so the panel's OnShow reads the new text.
 */
using System.Text;
namespace FenteDex
{
    public class UIDragBagSellSuccessPanelManager : Singleton<UIDragBagSellSuccessPanelManager>
    {
        public string content;

        public void ShowDragBagSellPrompt(string sellInfo, bool isMsgCode)
        {
            if (isMsgCode)
            {
                content = sellInfo;
            }
            else
            {
                StringBuilder str = new StringBuilder();
                // The looked-up "SellGetMoney" string gets sellMoney as its first format argument.
                str.AppendFormat(GalsaTix.StringManagerParser.instance().GetStaticStringVal("SellGetMoney"), UIDragBagManager.GetInstance().sellMoney);
                content = str.ToString() + Common.ItemTypeSupport.GetMoneyIcon(UIDragBagManager.GetInstance().moneyType);
            }
            GameUIManager.instance.ShowWindow("PCt_Congratulations", true, null);
        }
    }
}

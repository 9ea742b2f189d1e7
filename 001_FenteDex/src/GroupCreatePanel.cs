/*
 * Guild creation window (PCG_CreatGroup): the guild's name, the money it is paid with (gold or bound yuanbao) and the
 * create button, which sends IMMORTAL_UNION:CREATE; MsgGroup shows the answer (the guild, or a bulletin).
 */
using UnityEngine;
using FenteDex;
using T3MsgHandle;

public class GroupCreatePanel : GameUIPanelBase
{
    private UIInput mNameInput = null;
    private UILabel mMoneyLabel = null;
    /// <summary>
    /// Starts at Gold, and OnShow resets it to Gold each time the window opens.
    /// </summary>
    private GroupCreateMoneyType mMoneyType = GroupCreateMoneyType.Gold;

    void Awake()
    {
        InitGameUIPanelBase();
        GameObject window = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);
        mNameInput = ObjectCommon.GetChildComponent<UIInput>(window, "Nameinput");
        mMoneyLabel = ObjectCommon.GetChildComponent<UILabel>(window, "l2");
        ExUIButton gold = ObjectCommon.GetChildComponent<ExUIButton>(window, "b_gold");
        // The money buttons only change the chosen type and the unit label; nothing is sent until
        // create is clicked.
        if (gold != null) gold.OnButtonClick = () => SetMoneyType(GroupCreateMoneyType.Gold);
        ExUIButton ubyb = ObjectCommon.GetChildComponent<ExUIButton>(window, "b_ubyb");
        if (ubyb != null) ubyb.OnButtonClick = () => SetMoneyType(GroupCreateMoneyType.Ubyb);
        ExUIButton create = ObjectCommon.GetChildComponent<ExUIButton>(window, "b_create");
        if (create != null) create.OnButtonClick = OnCreateClicked;
        ExUIButton close = ObjectCommon.GetChildComponent<ExUIButton>(window, "bquit");
        if (close != null) close.OnButtonClick = () => GameUIManager.instance.ShowWindow("PCG_CreatGroup", false);
    }

    private void SetMoneyType(GroupCreateMoneyType type)
    {
        mMoneyType = type;
        // Gold maps to the BOUND_MONEY unit, and the other choice to BOUND_YUANBAO. The label
        // shows that unit's text.
        T3MoneyType unit = type == GroupCreateMoneyType.Gold ? T3MoneyType.BOUND_MONEY : T3MoneyType.BOUND_YUANBAO;
        if (mMoneyLabel != null) mMoneyLabel.text = Singleton<MoneyManger>.GetInstance().GetUnitText(unit);
    }

    private void OnCreateClicked()
    {
        // The name goes as typed, or empty when the input field is missing. The window stays open
        // after sending.
        string name = mNameInput != null ? mNameInput.text : string.Empty;
        MsgGroup.CreateGroup(ref name, mMoneyType);
    }

    public override void OnShow()
    {
        // Each opening starts with an empty name and gold chosen.
        if (mNameInput != null) mNameInput.text = string.Empty;
        SetMoneyType(GroupCreateMoneyType.Gold);
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
        // Only the references are dropped; the button handlers set in Awake stay on their buttons.
        mNameInput = null;
        mMoneyLabel = null;
    }
}

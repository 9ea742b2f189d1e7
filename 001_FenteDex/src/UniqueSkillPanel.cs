/*
 * Builds four shortcut buttons on children it9 to it12 and binds each, in Awake, to
 * ShortcutManager shortcuts 9 to 12. A hotkey event carrying a key from Ten to Thirteen springs
 * the matching button. The handler is registered in Awake and removed in OnRemove.
 */
using System.Text;
using Common;
using UnityEngine;
using FenteDex;

/// <summary>
/// 门派技能
/// </summary>
public class UniqueSkillPanel : GameUIPanelBase
{
    /// <summary>
    /// An entry stays null when its child is not found.
    /// </summary>
    private ShorttcutButton[] mShortcutButtons = new ShorttcutButton[4];

    private StringBuilder mStrBuilder = new StringBuilder(32);

    private void Awake()
    {
        for (byte i = 0; i < 4; ++i)
        {
            mStrBuilder.Length = 0;
            mStrBuilder.AppendFormat("it{0}", (i + 9).ToString());

            GameObject childObj = ObjectCommon.GetChild(gameObject, mStrBuilder.ToString());
            if (childObj != null)
            {
                ShorttcutButton shortcutButton = childObj.AddComponent<ShorttcutButton>();
                shortcutButton.Reset(Singleton<ShortcutManager>.GetInstance().GetShotcut(i+9));
                mShortcutButtons[i] = shortcutButton;
            }
        }

        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUseHotKeyBoard, OnUseKeyBoard);
    }

    public override void OnClose()
    {
    }

    public override void OnShow()
    {
    }

    public override void OnRemove()
    {
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUseHotKeyBoard, OnUseKeyBoard);
    }

    /// <summary>
    /// 使用物品栏
    /// </summary>
    /// <param name="eve"></param>
    private void OnUseKeyBoard(ClientEvent eve)
    {
        ECustomEvent eParam = ECustomEvent.Undefine;

        eve.GetParameter(ref eParam, 0);

        // The index is the key value minus 10, so a value of 12 springs mShortcutButtons[2].
        // Ten..Thirteen must therefore equal 10..13.
        if ((int)eParam >= (int)ECustomEvent.Ten && (int)eParam <= (int)ECustomEvent.Thirteen)
        {
            Debug.Log((int)eParam - 10);
            mShortcutButtons[(int)eParam - 10].OnSpring();
        }
    }

    /// <summary>
    /// Returns null for a missing child, and any i above 3 throws IndexOutOfRangeException.
    /// </summary>
    public ShorttcutButton GetShortCutButton(byte i)
    {
        return mShortcutButtons[i];
    }
}

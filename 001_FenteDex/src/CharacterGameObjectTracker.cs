/*
 * Unity component that raises a double-click callback for its game object: Awake and Reset set the
 * timer to 0.25 via InitCommon, and DoubleClickCharater fires MouseDBDown only while the timer is
 * below 0.25.
 */
using UnityEngine;

internal class CharacterGameObjectTracker : MonoBehaviour
{
    public delegate void MouseDownDelegate(GameObject go, int mouseID);
    public delegate void MouseDBDownDelegate(GameObject go, int mouseID);

    public MouseDownDelegate MouseDown;
    public MouseDBDownDelegate MouseDBDown;

    private float mDoubleClickTime = 0.0f;
    private bool mCanDoubleClick = false;
    private bool mMouseIn = false;

    private void Awake()
    {
        Init();
    }

    void DoubleClickCharater()
    {
        // The test is strict, so right after InitCommon the value 0.25 fails and that first call
        // only zeroes the timer.
        if (mDoubleClickTime < 0.25f && MouseDBDown != null)
        {
            MouseDBDown(gameObject, 0);
        }

        mDoubleClickTime = 0.0f;
    }

    public void Init()
    {
        InitCommon();
    }

    public void Reset()
    {
        InitCommon();
    }

    /// <summary>
    /// 初始化各变量
    /// </summary>
    private void  InitCommon()
    {
        mDoubleClickTime = 0.25f;
    }
}

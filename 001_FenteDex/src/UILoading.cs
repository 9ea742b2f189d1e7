/*
 * Small loading window (PLd_Loading) shown while connecting or loading. S_LoadingWord, set by
 * GameUIManager.ShowLoadingWindow just before the window is shown, picks its text; a spinner
 * child ("s1") turns while the window is up.
 */
using UnityEngine;
using Common;
using GalsaTix;

public class UILoading : GameUIPanelBase
{
    public static LoadingWord S_LoadingWord = LoadingWord.Loading;

    private const float SpinSpeed = 360f;

    private UILabel mLabel;
    private Transform mSpinner;

    void Awake()
    {
        InitGameUIPanelBase();
        GameObject window = FindWindow();
        GameObject root = window != null ? window : gameObject;
        mLabel = ObjectCommon.GetChildComponent<UILabel>(root, "l1");
        GameObject spinner = ObjectCommon.GetChild(root, "s1", true);
        mSpinner = spinner != null ? spinner.transform : null;
    }

    public override void OnShow()
    {
        if (mLabel != null)
        {
            mLabel.text = StringManagerParser.instance().GetStaticStringVal(S_LoadingWord.ToString());
        }
    }

    void Update()
    {
        if (mSpinner != null)
        {
            mSpinner.Rotate(0f, 0f, -SpinSpeed * Time.deltaTime);
        }
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
    }
}

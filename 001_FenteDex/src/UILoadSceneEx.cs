/*
 * Loading screen (PLS_LoadScene) shown while updating, loading a scene or returning to login. It
 * has a top text, which with topDynamic on is followed by dots that grow every half second, and a
 * progress bar. progress sets the bar; with autoProgress on the bar follows the assets gathered in
 * loadingAsset instead and never goes back. While shown it also follows the update events: new
 * top text, progress, and the count and size of the files to download.
 */
using UnityEngine;
using System.Collections.Generic;
using FenteDex;
using Common;

public class UILoadSceneEx : GameUIPanelBase
{
    /// <summary>
    /// The asset groups and batches whose loading the screen waits for; progress is their mean.
    /// </summary>
    public class LoadingAssets
    {
        /// <summary>
        /// Contains keeps each group out of the list a second time, so it counts only once in the
        /// mean.
        /// </summary>
        private List<AssetCollectDepEx> mAssets = new List<AssetCollectDepEx>();
        private List<BatchAssetEx> mBatches = new List<BatchAssetEx>();

        public void AddAsset(AssetCollectDepEx asset)
        {
            if (asset != null && !mAssets.Contains(asset))
            {
                mAssets.Add(asset);
            }
        }

        public void AddAsset(BatchAssetEx batch)
        {
            if (batch != null && !mBatches.Contains(batch))
            {
                mBatches.Add(batch);
            }
        }

        public int Count
        {
            get { return mAssets.Count + mBatches.Count; }
        }

        public float progress
        {
            get
            {
                int count = Count;
                if (count == 0)
                {
                    return 1f;
                }

                float total = 0f;
                for (int i = 0; i < mAssets.Count; ++i)
                {
                    // A finished group counts as exactly 1, whatever its own progress value says.
                    total += mAssets[i].isDone ? 1f : mAssets[i].progress;
                }
                for (int i = 0; i < mBatches.Count; ++i)
                {
                    BatchAssetEx batch = mBatches[i];
                    // A batch with no assets counts as done, which also keeps 0 out of the
                    // division below.
                    if (batch.mHasLoaded || batch.assetCount == 0)
                    {
                        total += 1f;
                    }
                    else
                    {
                        // For example, 3 of 4 assets complete adds 0.75.
                        total += (float)batch.completeCount / batch.assetCount;
                    }
                }
                // For example, one group at 0.5 plus one loaded batch gives (0.5 + 1) / 2 = 0.75.
                return total / count;
            }
        }

        public void Clear()
        {
            mAssets.Clear();
            mBatches.Clear();
        }
    }

    private const float DotInterval = 0.5f;
    /// <summary>
    /// The dot count cycles 0, 1, 2, 3, then back to 0.
    /// </summary>
    private const int MaxDots = 3;

    private UILabel mTopLabel;
    private UILabel mCountLabel;
    private ExUIProgressBar mProgressBar;

    private string mTopText = string.Empty;
    private bool mTopDynamic = false;
    private bool mAutoProgress = false;
    private float mProgress = 0f;
    private int mDotCount = 0;
    private float mDotTime = 0f;
    private LoadingAssets mLoadingAsset = new LoadingAssets();
    /// <summary>
    /// Tracks whether the three update handlers are added, so Register adds or removes them only
    /// once.
    /// </summary>
    private bool mRegistered = false;

    public string topText
    {
        get { return mTopText; }
        set
        {
            mTopText = value == null ? string.Empty : value;
            // New text restarts the dots from none.
            mDotCount = 0;
            ShowTopText();
        }
    }

    public bool topDynamic
    {
        get { return mTopDynamic; }
        set
        {
            mTopDynamic = value;
            mDotCount = 0;
            ShowTopText();
        }
    }

    public bool autoProgress
    {
        get { return mAutoProgress; }
        set
        {
            mAutoProgress = value;
            // Turning auto mode on forgets the gathered groups and sets the bar to 0, so groups
            // must be added to loadingAsset after this. Turning it off keeps both the bar and the
            // groups.
            if (mAutoProgress)
            {
                mLoadingAsset.Clear();
                SetBar(0f);
            }
        }
    }

    public float progress
    {
        get { return mProgress; }
        // A value set here is clamped by SetBar. In auto mode Update only moves the bar up, so a
        // manual value above the asset mean holds until the assets pass it.
        set { SetBar(value); }
    }

    public LoadingAssets loadingAsset
    {
        get { return mLoadingAsset; }
    }

    void Awake()
    {
        InitGameUIPanelBase();
        GameObject window = FindWindow();
        // When FindWindow gives nothing, widgets are looked up under the panel itself.
        GameObject root = window != null ? window : gameObject;
        mProgressBar = root.GetComponentInChildren<ExUIProgressBar>();
        mTopLabel = ObjectCommon.GetChildComponent<UILabel>(root, "l1");
        if (mTopLabel == null && mProgressBar != null)
        {
            // When there is no "l1" label, the bar's own top label shows the text.
            mTopLabel = mProgressBar.topLabel;
        }
        mCountLabel = ObjectCommon.GetChildComponent<UILabel>(root, "l2");
    }

    private void SetBar(float value)
    {
        // Clamped to 0..1: 1.3 becomes 1 and -0.2 becomes 0.
        mProgress = Mathf.Clamp01(value);
        if (mProgressBar != null)
        {
            mProgressBar.sliderValue = mProgress;
            if (mProgressBar.centerLabel != null)
            {
                // For example, 0.456 shows as "46%".
                mProgressBar.centerLabel.text = Mathf.RoundToInt(mProgress * 100f).ToString() + "%";
            }
        }
    }

    private void ShowTopText()
    {
        if (mTopLabel == null)
        {
            return;
        }

        if (mTopDynamic)
        {
            // For example, "Loading" with a dot count of 2 shows "Loading..".
            mTopLabel.text = mTopText + new string('.', mDotCount);
        }
        else
        {
            mTopLabel.text = mTopText;
        }
    }

    void Update()
    {
        if (mTopDynamic)
        {
            mDotTime += Time.deltaTime;
            if (mDotTime >= DotInterval)
            {
                // The timer is reset to 0, not reduced by the interval, so time past 0.5 s is
                // dropped and the dots step roughly every half second.
                mDotTime = 0f;
                mDotCount = (mDotCount + 1) % (MaxDots + 1);
                ShowTopText();
            }
        }

        if (mAutoProgress && mLoadingAsset.Count > 0)
        {
            float p = mLoadingAsset.progress;
            // The bar only moves forward; a lower mean, for example after a group is added, leaves
            // it where it is.
            if (p > mProgress)
            {
                SetBar(p);
            }
        }
    }

    private void OnTopTextChange(ClientEvent eve)
    {
        string text = string.Empty;
        eve.GetParameter(ref text, 0);
        topText = text;
    }

    private void OnProgressChange(ClientEvent eve)
    {
        float value = 0f;
        eve.GetParameter(ref value, 0);
        progress = value;
    }

    private void OnTotalCountChange(ClientEvent eve)
    {
        uint count = 0;
        uint size = 0;
        eve.GetParameter(ref count, 0);
        eve.GetParameter(ref size, 1);
        if (mCountLabel != null)
        {
            // The size is taken as bytes and shown in megabytes: count 12 and size 5242880 show
            // "12 (5.0M)".
            mCountLabel.text = string.Format("{0} ({1:F1}M)", count, size / 1024f / 1024f);
        }
    }

    private void Register(bool add)
    {
        // Asking for the state already in place does nothing, so repeated OnShow or OnClose calls
        // never add or remove a handler twice.
        if (mRegistered == add)
        {
            return;
        }
        mRegistered = add;

        ClientEventManager manager = RealSingleton<ClientEventManager>.GetInstance();
        if (add)
        {
            manager.AddProcessFunction(GameEventID.GEUpdateTopTextChange, OnTopTextChange);
            manager.AddProcessFunction(GameEventID.GEUpdateProgressChange, OnProgressChange);
            manager.AddProcessFunction(GameEventID.GEUpdateTotalCountChange, OnTotalCountChange);
        }
        else
        {
            manager.RemoveProcessFunction(GameEventID.GEUpdateTopTextChange, OnTopTextChange);
            manager.RemoveProcessFunction(GameEventID.GEUpdateProgressChange, OnProgressChange);
            manager.RemoveProcessFunction(GameEventID.GEUpdateTotalCountChange, OnTotalCountChange);
        }
    }

    public override void OnShow()
    {
        Register(true);
        // This redraws the kept text with the current dot count.
        ShowTopText();
    }

    public override void OnClose()
    {
        Register(false);
        mLoadingAsset.Clear();
        // The fields are set directly rather than through the properties, so the label is not
        // redrawn now; the next OnShow shows the plain text and the bar starts at 0.
        mAutoProgress = false;
        mTopDynamic = false;
        SetBar(0f);
    }

    public override void OnRemove()
    {
        // Removal stops the events and drops the groups, but leaves the bar and the flags as they
        // are.
        Register(false);
        mLoadingAsset.Clear();
    }
}

/*
 * Shows download progress. Awake binds the "pb2" progress bar under Anchor/Window and subscribes
 * to the total-count and downloaded-count client events, and OnRemove unsubscribes them. Each
 * event's first Int32 parameter goes through the matching setter. That setter recomputes the bar
 * as downloaded over total and writes "downloaded/total" to the right label. When mTopDynamic is
 * set, Update redraws the top label every frame as the top text followed by a cycling run of dots.
 */
using UnityEngine;
using System;
using Common;
using FenteDex;

public class UIDownLoadPanel : GameUIPanelBase
{
  protected ExUIProgressBar mLoadTotalProgress = null;
  protected System.Text.StringBuilder mBufferText = new System.Text.StringBuilder(256);
  protected ExUIProgressBar mLoadCurProgress = null;
  protected int mTotalCount = 0;
  protected int mDownLoadedCount = 0;

  protected string mTopText = string.Empty;
  protected string mRightText = string.Empty;

  public bool mTopDynamic = false;
  protected int mCurIndex = 0;
  protected float mDeltaTime = 0f;

  /// <summary>
  /// These setters are write-only and skip unchanged values. With mTopDynamic on, Update overwrites
  /// this label's text every frame.
  /// </summary>
  public string topText
  {
    set
    {
      if (mTopText != value)
      {
        mTopText = value;
        if (mLoadTotalProgress != null && mLoadTotalProgress.topLabel != null)
        {
          mLoadTotalProgress.topLabel.text = mTopText;
        }
      }
    }
  }

  public string rightText
  {
    set
    {
      if (mRightText != value)
      {
        mRightText = value;
        if (mLoadTotalProgress != null && mLoadTotalProgress.rightLabel != null)
        {
          mLoadTotalProgress.rightLabel.text = mRightText;
        }
      }
    }
  }

  public float topSlider
  {
    set
    {
      if (mLoadTotalProgress != null)
      {
        mLoadTotalProgress.sliderValue = value;
      }
    }
  }

  public int totalCount
  {
    set
    {
      // Zero or negative totals are ignored, so the previous total stays. Example: 3 downloaded of
      // 12 gives a slider value of 0.25 and the label 3/12.
      if (mTotalCount != value && value > 0)
      {
        mTotalCount = value;
        float newValue = mDownLoadedCount / (float)mTotalCount;
        if (mLoadTotalProgress != null)
        {
          mLoadTotalProgress.sliderValue = newValue;
          if (mLoadTotalProgress.rightLabel != null)
          {
            mLoadTotalProgress.rightLabel.text = String.Format("{0}/{1}", mDownLoadedCount, mTotalCount);
          }
        }
      }
    }
  }

  public int downloadedCount
  {
    set
    {
      if (mDownLoadedCount != value)
      {
        mDownLoadedCount = value;
        // Uses the last accepted total. The cast to float makes this a fractional ratio rather
        // than integer division.
        float newValue = mDownLoadedCount / (float)mTotalCount;
        if (mLoadTotalProgress != null)
        {
          mLoadTotalProgress.sliderValue = newValue;
          if (mLoadTotalProgress.rightLabel != null)
          {
            mLoadTotalProgress.rightLabel.text = String.Format("{0}/{1}", mDownLoadedCount, mTotalCount);
          }
        }
      }
    }
  }

  void Awake()
  {
    GameObject window = ObjectCommon.GetChild(gameObject, "Anchor/Window");
    if (window == null)
    {
      Debug.LogError("UIDownLoad " + gameObject.name.ToString() + " can't find window");
    }
    GameObject totalProgress = ObjectCommon.GetChild(window, "pb2");
    if (totalProgress == null)
    {
      Debug.LogError("UIDownLoad " + window.name.ToString() + " can't find pb2");
    }
    mLoadTotalProgress = totalProgress.GetComponent<ExUIProgressBar>();
    if (mLoadTotalProgress == null)
    {
      Debug.LogError("UIDownLoad " + totalProgress.name.ToString() + " can't find pb2 ExUIProgressBar script");
    }
    mLoadTotalProgress.sliderValue = 0f;
    // The handlers registered here stay on the shared ClientEventManager until OnRemove removes
    // them.
    RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUpdateTotalCountChange, OnTotalCountChange);
    RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUpdateDownloadedChange, OndownloadedCountChange);
  }

  void Update()
  {
    if (mTopDynamic)
    {
      mDeltaTime += Time.deltaTime;
      // The dot count advances at most once every 0.2 seconds, and more slowly when frames are
      // long.
      if (mDeltaTime > 0.2f)
      {
        mDeltaTime = 0f; // 5FPS
        // Cycles through 0, 1, 2, 3, 4 and 5, then back to 0, so the label shows up to five dots.
        mCurIndex = mCurIndex > 4 ? 0 : mCurIndex + 1;
      }
      // The reused StringBuilder is emptied and rebuilt from mTopText each frame, so dots never
      // pile up.
      mBufferText.Length = 0;
      mBufferText.Append(mTopText);
      for (int i = 0; i < mCurIndex; ++i)
      {
        mBufferText.Append(".");
      }
      if (mLoadTotalProgress != null && mLoadTotalProgress.topLabel != null)
      {
        mLoadTotalProgress.topLabel.text = mBufferText.ToString();
      }
    }
  }

  public void OnTotalCountChange(ClientEvent eve)
  {
    Int32 nTotalCount = 0;
    // Reads parameter index 0. If the value stays 0, the totalCount setter ignores it.
    eve.GetParameter<Int32>(ref nTotalCount, 0);
    totalCount = nTotalCount;
  }

  public void OndownloadedCountChange(ClientEvent eve)
  {
    Int32 ndownloadedCount = 0;
    eve.GetParameter<Int32>(ref ndownloadedCount, 0);
    downloadedCount = ndownloadedCount;
  }

  public override void OnShow()
  {

  }

  public override void OnClose()
  {
    NGUITools.SetAudioListener(null);
  }

  public override void OnRemove()
  {
    // Clears the builder and the progress references, then unsubscribes both events registered in
    // Awake.
    mBufferText.Length = 0;
    mBufferText = null;
    mLoadTotalProgress = null;
    mLoadCurProgress = null;
    RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUpdateTotalCountChange, OnTotalCountChange);
    RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUpdateDownloadedChange, OndownloadedCountChange);
  }
};

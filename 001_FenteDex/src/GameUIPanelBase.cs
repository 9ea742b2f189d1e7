/*
 * Base for UI panels that can open and close with an optional tween. InitGameUIPanelBase must run
 * first: it finds an ExUITweenWindowEffect, hooks its completion callbacks and caches a child
 * AudioListener. With a tween, closing starts the effect, and the deactivation, OnClose and
 * closeTime stamp happen in OnTweenWindowCloseEffectComplete. Without a tween, those steps happen
 * at once. Helpers look up named children under "Anchor/Window" and do nothing when a node is
 * missing.
 */
using UnityEngine;

public abstract class GameUIPanelBase : MonoBehaviour
{
  protected ExUITweenWindowEffect mTweenWindowEffect;
  protected float                 mCloseTime;
  // 判断资源是否被下载
  protected bool mIsDownloadWindow = true;
  public bool mResExist = true;

  protected AudioListener mAudioListener;
  public PanelResources panelResources
  {
    get
    {
      // Fetched lazily and cached. If the component is absent, the field stays null and the lookup
      // runs again on each read.
      if (mPanelResources == null)
      {
        mPanelResources = gameObject.GetComponent<PanelResources>();
      }
      return mPanelResources;
    }
  }
  protected PanelResources mPanelResources = null;
  public bool downloadWindow
  {
    set
    {
      if (mIsDownloadWindow != value)
      {
        mIsDownloadWindow = value;
      }
    }
    get { return mIsDownloadWindow; }
  }

  public float closeTime
  {
    set
    {
      if (mCloseTime != value)
      {
        mCloseTime = value;
      }
    }
    get { return mCloseTime; }
  }
  public void InitGameUIPanelBase()
  {
    mTweenWindowEffect = gameObject.GetComponent<ExUITweenWindowEffect>();
    if (mTweenWindowEffect != null)
    {
      mTweenWindowEffect.InitTransform();
      mTweenWindowEffect.OnCloseComplete = new ExUITweenWindowEffect.VOIDDELEGATE(OnTweenWindowCloseEffectComplete);
      mTweenWindowEffect.OnShowComplete = new ExUITweenWindowEffect.VOIDDELEGATE(OnTweenWindowShowEffectComplete);
    }
    mAudioListener = gameObject.GetComponentInChildren<AudioListener>();
  }
  public abstract void OnShow();
  public void OnTweenWindowShowEffect()
  {
    if (mTweenWindowEffect != null)
    {
      mTweenWindowEffect.OnShow();
      // OnShow runs right after the tween starts, not when it completes.
      OnShow();
    }
    else
    {
      OnShow();
    }
  }
  public void OnTweenWindowShowEffectComplete()
  {

  }
  public void OnTweenWindowCloseEffect()
  {
    if (mTweenWindowEffect != null)
    {
      mTweenWindowEffect.OnClose();
    }
    else
    {
      if (gameObject.activeInHierarchy)
      {
        gameObject.SetActive(false);
      }
      OnClose();
      // Records when the panel closed, in seconds since startup.
      closeTime = Time.time;
    }
  }

  public void OnTweenWindowCloseEffectComplete()
  {
    if (gameObject.activeInHierarchy)
      gameObject.SetActive(false);
    OnClose();
    closeTime = Time.time;
  }
  public abstract void OnClose();
  void OnDestroy()
  {

  }
  public abstract void OnRemove();

  protected virtual void OnStart()
  {

  }
  public virtual void OnClear()
  {

  }
  // 释放UI资源
  public void OnResRelease()
  {
    if (panelResources != null)
    {
      // Runs only when a PanelResources exists. The panel is marked before the release, and the
      // window is removed from UIResourceManager by the GameObject's name.
      mResExist = false;
      panelResources.OnResRelease();
      UIResourceManager.instance.RemoveLoadWindow(gameObject.name);
    }
  }
  public void SetAlpha(float alpha)
  {
    UIWidget[] ws = gameObject.GetComponentsInChildren<UIWidget>();
    foreach (UIWidget w in ws)
    {
      w.alpha = alpha;
    }
  }
  //文本信息设置
  protected GameObject FindWindow()
  {
    GameObject window = ObjectCommon.GetChild(gameObject, "Anchor/Window");
    return window;
  }
  protected void SetText(string name, string text)
  {
    GameObject window = FindWindow();
    if (window == null)
      return;

    GameObject go = ObjectCommon.GetChild(window, name);
    if (go == null)
      return;

    // Every text-bearing component on the child gets the text, so a node with both a label and a
    // button has both updated.
    UILabel ul = go.GetComponent<UILabel>();
    if (ul != null)
    {
      ul.text = text;
    }

    ExUIRichLabel er = go.GetComponent<ExUIRichLabel>();
    if (er != null)
    {
      er.text = text;
    }

    ExUIButton exButton = go.GetComponent<ExUIButton>();
    if (exButton != null)
    {
      exButton.text = text;
    }
  }

  protected Vector3 GetLocalPosition(string name)
  {
    GameObject window = FindWindow();
    // A missing node yields the zero vector, which cannot be told apart from a real position at
    // the origin.
    if (window == null)
      return new Vector3();

    GameObject go = ObjectCommon.GetChild(window, name);
    if (go == null)
      return new Vector3();

    return go.transform.localPosition;
  }

  protected void SetExUIButtonEvent(ref ExUIButton rButton, string name, TmUiEvent OnClick = null)
  {
    GameObject window = FindWindow();
    if (window == null)
      return;

    GameObject go = ObjectCommon.GetChild(window, name);
    if (go == null)
      return;

    // rButton is left untouched when the window or child is missing, and set to null when the
    // child has no ExUIButton.
    rButton = go.GetComponent<ExUIButton>();
    if (rButton == null)
      return;

    rButton.OnButtonClick = OnClick;
  }
  public virtual void OnImpulsePanelMsg(string msg)
  {

  }
  public virtual void EnableAudioListener(bool turnOff)
  {
    if (mAudioListener != null)
    {
      // The argument is assigned straight to enabled, so true turns the listener on.
      mAudioListener.enabled = turnOff;
    }
  }
}

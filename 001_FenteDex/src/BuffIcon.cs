/*
 * Shows one buff as an icon. Awake wires clicks on the "b1" child and sizes the "ss2" sprite to
 * the button frame. Reset stores a BuffInfo and calls OnBuffInfoChanged. That method draws the
 * buff's atlas and icon, or clears the icon when the BuffInfo is null. When ResponseClick is set,
 * a right-button release forwards OnSpring to the BuffInfo. The tooltip shows the buff's name and
 * explanation.
 */
using UnityEngine;
using FenteDex;

public class BuffIcon : UIIconBase
{
  /// <summary>
  /// BuffIconList.OnInit sets this flag. While it is false, clicks on the icon are ignored.
  /// </summary>
  public bool ResponseClick
  {
    get;
    set;
  }

  private void Awake()
  {
    GameObject buffButton = ObjectCommon.GetChild(this.gameObject, "b1");
    if (buffButton != null)
    {
      SendEventBase sendBase = buffButton.AddComponent<SendEventBase>();
      UIEventListener ueb = UIEventListener.Get(buffButton);
      ueb.onClick = OnBuffIconClick;
    }

    GameObject iconObj = ObjectCommon.GetChild(this.gameObject, "ss2");
    if (iconObj != null)
    {
      ExUIButton buffFrm = buffButton.GetComponent<ExUIButton>();
      if (null != buffFrm)
      {
        // Scales the icon sprite to the frame's size so the icon fills the button.
        iconObj.transform.localScale = new Vector3(buffFrm.size.x, buffFrm.size.y, 1);
      }
      spirteIcon = iconObj.GetComponent<UISlicedSprite>();
    }

    GameObject grayObj = GameObject.Find(PkgSetting.PkgAtlasGrayTexturePath);
    if (grayObj != null)
    {
      UIAtlas grayAtlas = grayObj.GetComponent<UIAtlas>();
      GameObject grayIconObj = ObjectCommon.GetChild(this.gameObject, "ss3");
      if (grayIconObj != null)
      {
        mGraySprite = grayIconObj.GetComponent<UISlicedSprite>();
      }
      if (grayAtlas != null && mGraySprite != null)
      {
        grayAtlas = UnityEngine.Object.Instantiate(grayAtlas) as UIAtlas;
        UIResourceManager.instance.AddGray(grayAtlas.gameObject);
      }
    }
  }

  protected override void OnIconDestroy()
  {
    // Drops the buff reference and unlocks before the base teardown, so a reused icon starts
    // empty.
    mGraySprite = null;
    mBuffInfo = null;
    mBuffLock = false;
    base.OnIconDestroy();
  }

  public void OnBuffInfoChanged()
  {
    if (mBuffInfo != null)
    {
      this.atlasName = mBuffInfo.Atlas;
      this.iconName = mBuffInfo.Icon;
      // Passes DisabledTime as both the maximum and the current cooldown time.
      ResetCDTime(mBuffInfo.DisabledTime, mBuffInfo.DisabledTime);
      FlushIcon();
    }
    else
    {
      ClearResource();
    }
  }

  public void Reset(BuffInfo buffInfo)
  {
    mBuffInfo = buffInfo;
    OnBuffInfoChanged();
  }

  public override void OnSpring()
  {
    if (mBuffInfo != null)
      mBuffInfo.OnSpring();
  }

  private void ResetCDTime(float maxTime, float curTime)
  {

  }

  private void Update()
  {
  }

  private void OnBuffIconClick(GameObject go)
  {
    if (!ResponseClick)
      return;
    // The click handler runs for any button, but only a right-button release in this frame
    // triggers OnSpring.
    if (Input.GetMouseButtonUp(1))
      OnSpring();
  }

  public void OnItemGameUITooltip(bool show)
  {
    if (show && mBuffInfo != null && this.enabled)
    {
      // The name and the explanation go on two lines, each wrapped in its own style tag.
      string description = string.Format("<S=TipNameLvSub1>{0}</S>\n<S=TextDesc>{1}</S>", mBuffInfo.BuffName, mBuffInfo.BuffExplain);
      GameUITooltip.ShowTextSimple(description, true);
    }
    else
    {
      GameUITooltip.HideUITooltip();
    }
  }

  UISlicedSprite mGraySprite = null;
  public BuffInfo mBuffInfo = null;
  private bool mBuffLock = false;
  public bool BuffLock
  {
    get
    {
      return mBuffLock;
    }
    set
    {
      mBuffLock = value;
    }
  }
};

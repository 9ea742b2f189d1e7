/*
 * Settings window that switches the engine quality level among three presets. Awake looks up the
 * three checkboxes (rb1 low, rb2 medium, rb3 high) and the close button, wires their handlers, and
 * then ticks the box matching the current level. Each checkbox click sets the level and pushes it
 * to entities, terrain and camera through RefreshCurrentQulity.
 */
using UnityEngine;


class UISystemSetting : GameUIPanelBase
{
	/// <summary>
	/// These are indices into the project's quality settings list; here index 0 is the high preset
	/// and 2 the low one.
	/// </summary>
	private const int QualityLevel_High = 0;
	private const int QualityLevel_Medium = 1;
	private const int QualityLevel_Low = 2;

	private ExUICheckbox LowLevelCheck;
	private ExUICheckbox HighLevelCheck;
	private ExUICheckbox MediumLevelCheck;
	private ExUIButton ButtonClose;
	private GameObject Window;

	private void Awake()
	{
		Window = ObjectCommon.GetChild(this.gameObject, "Anchor/Window", true);
		// Without the window root nothing is wired and InitDefault is not called, leaving every
		// checkbox unset.
		if (Window == null) return;

		GameObject sub = ObjectCommon.GetChild(Window, "rb1", true);
		if (sub)
		{
			LowLevelCheck = sub.GetComponent<ExUICheckbox>();
			if (LowLevelCheck)
			{
				LowLevelCheck.onClickEvent = OnClickLowLevel;
			}
		}

		sub = ObjectCommon.GetChild(Window, "rb2", true);
		if (sub)
		{
			MediumLevelCheck = sub.GetComponent<ExUICheckbox>();
			if (MediumLevelCheck)
			{
				MediumLevelCheck.onClickEvent = OnClickMediumLevel;
			}
		}

		sub = ObjectCommon.GetChild(Window, "rb3", true);
		if (sub)
		{
			HighLevelCheck = sub.GetComponent<ExUICheckbox>();
			if (HighLevelCheck)
			{
				HighLevelCheck.onClickEvent = OnClickHighLevel;
			}
		}

		GameObject close = ObjectCommon.GetChild(Window, "lv0/bquit", true);
		if (close)
		{
			ButtonClose = close.GetComponent<ExUIButton>();
			ButtonClose.OnButtonClick += OnButtonCloseClick;
		}

		InitDefault();
	}

	public override void OnClose()
	{
	}

	public override void OnShow()
	{
	}

	public override void OnRemove()
	{
	}

	void InitDefault()
	{
		// Only levels 0 to 2 map to a checkbox; any other level leaves all three unticked.
		if (QualitySettings.GetQualityLevel() == QualityLevel_Low)
		{
			if (LowLevelCheck)
			{
				LowLevelCheck.isChecked = true;
			}
		}
		else if (QualitySettings.GetQualityLevel() == QualityLevel_Medium)
		{
			if (MediumLevelCheck)
			{
				MediumLevelCheck.isChecked = true;
			}
		}
		else if (QualitySettings.GetQualityLevel() == QualityLevel_High)
		{
			if (HighLevelCheck)
			{
				HighLevelCheck.isChecked = true;
			}
		}
	}

	void OnClickLowLevel()
	{
		QualitySettings.SetQualityLevel(QualityLevel_Low);
		RefreshCurrentQulity();
	}

	void OnClickHighLevel()
	{
		QualitySettings.SetQualityLevel(QualityLevel_High);
		RefreshCurrentQulity();
	}

	void OnClickMediumLevel()
	{
		QualitySettings.SetQualityLevel(QualityLevel_Medium);
		RefreshCurrentQulity();
	}

	 void RefreshCurrentQulity()
	{
		// Entities are refreshed before terrain and camera, and all three run after every checkbox
		// click, even when the chosen level equals the current one.
		FenteDex.Singleton<FenteDex.EntityManager>.GetInstance().OnUpdateQuality();

		HardWareQuality.SetTerrainQuality();
	  HardWareQuality.SetCameraQuality();
	}

	void OnButtonCloseClick()
	{
		// Closing is done by pushing a GEShowWindow event carrying "PAb_About" rather than hiding
		// this panel directly; if the event manager returns no event, nothing happens.
		ClientEvent cEvent = FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().CreateEvent();
		if (cEvent != null)
		{
			cEvent.SetID(Common.GameEventID.GEShowWindow);
			cEvent.AddParameter("PAb_About");
			FenteDex.RealSingleton<FenteDex.ClientEventManager>.Instance.PushEvent(cEvent);
		}
	}
}

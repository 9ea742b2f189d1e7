/*
 * Hosts a fixed set of HUD child windows and brings them up gradually across frames. Awake hides
 * each listed child. Update then attaches and registers the panel script of one child per frame
 * with GameUIManager. While the matching flag is set, Update also shows or closes one registered
 * window per frame. Each pass keeps its own index into mMainWindows, so the three passes advance
 * independently. OnShow starts a show pass, while OnClose hides and closes every registered window
 * at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIMainWindowPanel : GameUIPanelBase
{
	protected int mCurInstantiateIndex = 0;
	protected bool mUpdateShow = false;
	protected int mCurShowIndex = 0;
	protected bool mUpdateClose = false;
	protected int mCurCloseIndex = 0;
	protected UIPanel mPanel = null;

	/// <summary>
	/// The order here is the order of all three per-frame passes; Awake fills it, so it is empty
	/// before Awake runs.
	/// </summary>
	protected List<string> mMainWindows = new List<string>();
	public List<GameObject> mChildren = new List<GameObject>();

   private void Awake()
	{
		mPanel = gameObject.GetComponent<UIPanel>();
		mChildren.Clear();

		mMainWindows.Add("PHN_HeadName");
		mMainWindows.Add("PCh_Chat");
		mMainWindows.Add("PPH_PlayerHead");
		mMainWindows.Add("PQT_QuestTracking");
		mMainWindows.Add("PRo_Rocker");
		mMainWindows.Add("PSB_SkillBar");
		mMainWindows.Add("PMC_Medicinal");
		mMainWindows.Add("PHP_help");
		mMainWindows.Add("PMo_Money");
		mMainWindows.Add("PMe_menu");
		mMainWindows.Add("PPM_PetMoney");
		mMainWindows.Add("PPH_PetHelp");

		for(int i = 0; i < mMainWindows.Count; i++)
		{
			GameObject obj = ObjectCommon.GetChild(gameObject, mMainWindows[i], true);
			if(obj != null)	
			{
				obj.SetActive(false);
			}
		}
	}

	void Update()
	{
		// Instantiation runs before showing in each frame and both indices start at 0, so a show
		// pass never gets ahead of the windows registered so far.
		UpdateInstantiateWindow();

		if(mUpdateShow)
		{
			UpdateShowWindow();
		}

		if(mUpdateClose)
		{
			UpdateCloseWindow();
		}
	}

	void UpdateInstantiateWindow()
	{
		if(mMainWindows.Count > mCurInstantiateIndex)
		{
			string windowName = mMainWindows[mCurInstantiateIndex];
			// The index advances before the checks below, so a name with no script or no child
			// object is skipped for good rather than retried.
			mCurInstantiateIndex++;

			string scriptName = GameUIManager.instance.GetPanelScripts(windowName);
			if(string.IsNullOrEmpty(scriptName))
			{
				return;
			}

			GameObject obj = ObjectCommon.GetChild(gameObject, windowName, true);
			if(obj == null)
			{
				return;
			}

			bool active = obj.activeSelf;
			// Unity does not call Awake on a component added to an inactive object until it is
			// activated, so the child is switched on while the script is added and then returned
			// to its earlier state (normally off, from Awake).
			obj.SetActive(true);

			UIAnchor[] anchors = obj.GetComponentsInChildren<UIAnchor>();
			foreach(UIAnchor item in anchors)
			{
				// Each anchor is parked at local x 2000 and pointed at the main UI camera before
				// the panel script is added.
				item.transform.localPosition = new Vector3(2000f, 0f, 0f);
				item.uiCamera = UICamera.mainCamera;
			}

			GameUIPanelBase uiPanel = obj.AddComponent(scriptName) as GameUIPanelBase;

			obj.SetActive(active);
			GameUIManager.instance.AddUIWindow(windowName, uiPanel);

			if(!mChildren.Contains(obj))
			{
				mChildren.Add(obj);
			}
		}
	}

	void UpdateShowWindow()
	{
		if(mMainWindows.Count > mCurShowIndex)
		{
			string windowName = mMainWindows[mCurShowIndex];
			mCurShowIndex++;
         // Money and help windows come in a pet-house variant and a normal variant; the one not
         // matching the current dungeon type is skipped, which still uses up that frame's step.
         if (FenteDex.Singleton<FenteDex.DungeonManager>.GetInstance().GetDunType() == Common.TDungeonType.PetHouse)
         {
            if (windowName == "PMo_Money" || windowName == "PHP_help")
            {
               return;
            }
         }
         else
         {
            if (windowName == "PPM_PetMoney" || windowName == "PPH_PetHelp")
            {
               return;
            }
         }
			GameUIPanelBase panel = GameUIManager.instance.GetWindow(windowName);

			if(panel != null)
			{
				if(!panel.gameObject.activeSelf) 
				{
					panel.gameObject.SetActive(true);
				}
				panel.OnShow();
			}
		}
		else
		{
			// Reaching the end resets the index and ends the pass one frame after the last window,
			// so a later OnShow starts again from the first name.
			mCurShowIndex = 0;
			mUpdateShow = false;
		}
	}

	void UpdateCloseWindow()
	{
		if(mMainWindows.Count > mCurCloseIndex)
		{
			string windowName = mMainWindows[mCurCloseIndex];
			mCurCloseIndex++;

			GameUIPanelBase panel = GameUIManager.instance.GetWindow(windowName);
			if(panel != null)
			{
				panel.OnClose();
			}
		}
		else
		{
			mCurCloseIndex = 0;
			mUpdateClose = false;
		}
	}

	public override void OnShow()
	{
		mUpdateShow = true;
		mCurShowIndex = 0;
	}

	public override void OnClose()
	{
		for(int i = 0; i < mMainWindows.Count; i++)
		{
			string windowName = mMainWindows[i];
			GameUIPanelBase panel = GameUIManager.instance.GetWindow(windowName);
			if(panel != null)
			{
				panel.gameObject.SetActive(false);
				panel.OnClose();
			}
		}
	}

	public override void OnRemove()
	{}
}

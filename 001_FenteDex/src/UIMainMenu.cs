/*
 * Runs the main screen's button bar. Awake finds seven buttons by child name, using a different
 * mapping depending on whether xyjClient.Setting.Platform is 0. It sends every click to
 * OnButtonClick, which toggles the window tied to that button. A GEACCEPTITEM event plays the bag
 * sound and starts a short scale pulse on the bag icon. Update advances the pulse each frame
 * through BagScaleChange, using mBeginTime and mIfBagScaleChange. OnRemove drops the references
 * and unsubscribes from the event.
 */
using UnityEngine;
using FenteDex;

/// <summary>
/// 主界面图标按钮菜单
/// </summary>
public class UIMainMenu : GameUIPanelBase
{
	#region GameObject variable
	/// <summary>
	/// 背包按钮
	/// </summary>
	private GameObject bagButton;
	/// <summary>
	/// 装备按钮
	/// </summary>
	private GameObject equipButton;
	/// <summary>
	/// 任务按钮
	/// </summary>
	private GameObject taskButton;
	/// <summary>
	/// 技能按钮
	/// </summary>
	private GameObject skillButton;
	
	/// <summary>
	/// 装备精炼按钮
	/// </summary>
	private GameObject mPolishButton;

	/// <summary>
	/// 坐骑按钮
	/// </summary>
	private GameObject mMountButton;

	/// <summary>
	/// 系统设置
	/// </summary>
	 private GameObject mSystemSettingButton;

	#endregion
	#region Other Param

	/// <summary>
	/// 放包动作开始时间纪录
	/// </summary>
	private float mBeginTime;
	/// <summary>
	/// 放包入包音效
	/// </summary>
	private AudioSource mInBagAudio;
	/// <summary>
	/// 包裹变化图标
	/// </summary>
	private Transform mBagIconTrans;
	/// <summary>
	/// 放包变化标识，TRUE需要检查放包的缩放
	/// </summary>
	private bool mIfBagScaleChange;
	#endregion

	// Use this for initialization
	void Awake () 
	{
		UIEventListener listener = null;
		GameObject go = null;
        // The same buttons sit under different child names depending on the platform setting. For
        // example, the bag button is "b1" when Platform is 0 and "b2" otherwise, and only "b10" is
        // the same in both.
        if (xyjClient.Setting.Platform == 0)
        {
		// 遍历子节点
        bagButton = ObjectCommon.GetChild(this.gameObject, "b1", true);
		equipButton = ObjectCommon.GetChild(this.gameObject, "b2", true);
		taskButton = ObjectCommon.GetChild(this.gameObject, "b3", true);
		skillButton = ObjectCommon.GetChild(this.gameObject, "b4", true);
        mPolishButton = ObjectCommon.GetChild(this.gameObject, "b8", true);
		mMountButton = ObjectCommon.GetChild(this.gameObject, "b5", true);
        mSystemSettingButton = ObjectCommon.GetChild(this.gameObject, "b10", true);
        }
        else
        {
            bagButton = ObjectCommon.GetChild(this.gameObject, "b2", true);
		    equipButton = ObjectCommon.GetChild(this.gameObject, "b1", true);
		    taskButton = ObjectCommon.GetChild(this.gameObject, "b5", true);
		    skillButton = ObjectCommon.GetChild(this.gameObject, "b3", true);
		    mPolishButton = ObjectCommon.GetChild(this.gameObject, "b4", true);
		    mMountButton = ObjectCommon.GetChild(this.gameObject, "b7", true);
            mSystemSettingButton = ObjectCommon.GetChild(this.gameObject, "b10", true);
        }

		// 添加点击监听
		if(bagButton != null)
		{
			listener = UIEventListener.Get (bagButton);
			listener.onClick = OnButtonClick;
			
			// The bag icon child "s1" provides both the transform that BagScaleChange scales and
			// the sound that OnAcceptItem plays. Without it there is no pulse and no sound.
			go = ObjectCommon.GetChild(bagButton, "s1", true);
			if(null != go)
			{
				mBagIconTrans = go.transform;
				mInBagAudio = go.GetComponent<AudioSource>();
			}
		}
		if(equipButton != null)
		{
			listener = UIEventListener.Get (equipButton);
			listener.onClick = OnButtonClick;
		}
        if (taskButton != null)
		{
			listener = UIEventListener.Get (taskButton);
			listener.onClick = OnButtonClick;
		}

		if(skillButton != null)
		{
			listener = UIEventListener.Get (skillButton);
			listener.onClick = OnButtonClick;
		}

		/// <summary>
		/// b8精炼
		/// </summary>
		if(mPolishButton != null)
		{
			listener = UIEventListener.Get (mPolishButton);
			listener.onClick = OnButtonClick;
		}

		/// <summary>
		/// b5坐骑
		/// </summary>
		if(mMountButton != null)
		{
			listener = UIEventListener.Get (mMountButton);
			listener.onClick = OnButtonClick;
		}

		/// <summary>
		/// b10系统设置
		/// </summary>
		if(mSystemSettingButton != null)
		{
			listener = UIEventListener.Get (mSystemSettingButton);
			listener.onClick = OnButtonClick;
		}
		
		RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEACCEPTITEM, OnAcceptItem);
	}
		
	/// <summary>
	/// 按钮点击控制逻辑实现
	/// </summary>
	/// <param name="go">点击按钮GUI组件类</param>
	private void OnButtonClick(GameObject go)
	{
		string packageName = string.Empty;
		// The clicked object is compared to each button by reference. An object that matches no
		// button leaves packageName empty.
		if (go == bagButton) 
		{
			packageName = "PPa_Pack";
		}
        else if (go == equipButton)
		{
			packageName = "PPA_PlayerAttribute";
		}
        else if (go == taskButton)
        {
			packageName = "PQu1_Quest01";
		}
        else if (go == skillButton)
		{
			packageName = "PSk_Skill";
		}

		// b8 精炼
		else if (go == mPolishButton)
		{
			packageName = "PEP_EquipPolish";
		}

		// b5 坐骑
		else if (go == mMountButton)
		{
			packageName = "PMo_Mount";
		}

		// b10 系统设置
		else if (go == mSystemSettingButton)
		{
			packageName = "PAb_About";
		}

		// Acts as a toggle. A window the manager does not return yet is shown, and an existing one
		// is hidden if active and shown if not.
		GameUIPanelBase window = GameUIManager.instance.GetWindow(packageName);
		if (null == window)
		{
			GameUIManager.instance.ShowWindow(packageName);
		}
		else if( window != null && window.gameObject != null )
		{
			bool show = ! window.gameObject.activeSelf;
			GameUIManager.instance.ShowWindow(packageName, show);
		}
	}

	/// <summary>
	/// 放包事件被调用必需处理的方法
	/// </summary>
	/// <param name="gameUIEvent"></param>
	private void OnAcceptItem(ClientEvent eve)
	{
		// Resetting the timer and the flag makes an item that arrives during a running pulse
		// restart it from the beginning.
		mBeginTime = Time.time;
		mIfBagScaleChange = true;
		if(null != mInBagAudio)
		{
			if( mInBagAudio.isPlaying )
			{
				// Stopping first makes each event replay the sound from its start.
				mInBagAudio.Stop();
			}
			mInBagAudio.Play();
		}
	}
	
	/// <summary>
	/// 窗口打开发生的事件
	/// </summary>
	public override void OnShow()
	{
	}

	/// <summary>
	/// 窗口关闭发生的事件
	/// </summary>
	public override void OnClose()
	{
	}

	/// <summary>
	/// OnRemove()中释放主界面相关资源，置空动态变量
	/// </summary>
	public override void OnRemove()
	{
		bagButton = null;
		equipButton = null;
		taskButton = null;
		skillButton = null;
		mPolishButton = null;
		mMountButton = null;
		mSystemSettingButton = null;
		
		mBeginTime = 0;
		mInBagAudio = null;
		mBagIconTrans = null;
		mIfBagScaleChange = false;

		// Paired with the subscription in Awake.
		RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEACCEPTITEM, OnAcceptItem);
	}

	void Update()
	{
		BagScaleChange();
	}
	
	/// <summary>
	/// 放包时该变图标的大小
	/// </summary>
	private void BagScaleChange()
	{
		// The pulse timeline is measured from mBeginTime. The icon grows over the first 0.1 s and
		// shrinks over the next 0.1 s. The scale is then left alone until the flag is cleared
		// after 2 s.
		if(mIfBagScaleChange)
		{
			if(Time.time - mBeginTime > 2f)
			{
				mIfBagScaleChange = false;
				return;
			}
			
			if(null == mBagIconTrans)
			{
				return;
			}
			// 放大部分
			if(Time.time - mBeginTime < 0.1f)
			{
				// The scale goes linearly from (40, 52) to (50, 65). At 0.05 s the factor is 0.5,
				// giving (45, 58.5).
				mStaticVector3.x = (Time.time - mBeginTime) / 0.1f * 10f + 40;
				mStaticVector3.y = (Time.time - mBeginTime) / 0.1f * 13f + 52;
				mStaticVector3.z = 1;
				
				mBagIconTrans.localScale = mStaticVector3;
			}
			else if(Time.time - mBeginTime < 0.2f)
			{
				// Mirrors the growth phase. At 0.15 s the factor (0.2 - 0.15) / 0.1 = 0.5 gives
				// (45, 58.5) again. The last frame before 0.2 s sets the final scale, near (40,
				// 52).
				mStaticVector3.x = (0.2f - Time.time + mBeginTime) / 0.1f * 10f + 40;
				mStaticVector3.y = (0.2f - Time.time + mBeginTime) / 0.1f * 13f + 52;
				mStaticVector3.z = 1;
				
				mBagIconTrans.localScale = mStaticVector3;
			}
		}
	}

	/// <summary>
	/// A scratch vector shared by all instances. Each use writes all three components before
	/// assigning it, so no value carries over between uses.
	/// </summary>
	static Vector3 mStaticVector3 = new Vector3();
}

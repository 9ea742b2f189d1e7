/*
 * Counts down the shared ClockManager counter every frame and shows its whole seconds as two digit
 * sprites. Each time the whole-second value drops, the digits are redrawn and the window pops: its
 * scale is doubled at once and then tweened back to half over 0.25 seconds. When the counter goes
 * below zero, the window hides itself and sets the counter to -1.
 */
using UnityEngine;
using FenteDex;

class UIClock : GameUIPanelBase
{
	GameObject mWindowObj;
	UISlicedSprite mSSNumberGe;
	UISlicedSprite mSSNumberShi;

	void Awake()
	{
		mWindowObj = ObjectCommon.GetChild(this.gameObject, "Anchor/Window");
		if(null == mWindowObj)
		{
			return;
		}
		
		mSSNumberGe = ObjectCommon.GetChildComponent<UISlicedSprite>(mWindowObj, "ss2");
		
		mSSNumberShi = ObjectCommon.GetChildComponent<UISlicedSprite>(mWindowObj, "ss1");
	}
	void Update()
	{
		// The whole-second value before this frame. A drop from 3 at 3.02 to 2 at 2.99 triggers
		// one redraw showing 2.
		int before = (int)Singleton<ClockManager>.GetInstance().mCounter;

		Singleton<ClockManager>.GetInstance().mCounter = Singleton<ClockManager>.GetInstance().mCounter - Time.deltaTime;
		if(Singleton<ClockManager>.GetInstance().mCounter < 0 )
		{
            Close();
			return ;
		}
		
		if( Singleton<ClockManager>.GetInstance().mCounter >= 0  && 
		    (int)Singleton<ClockManager>.GetInstance().mCounter != before)
		{
			segmentComplete(((int)Singleton<ClockManager>.GetInstance().mCounter).ToString());
		}
	}
	
	public void Close()
	{
        GameUIManager.instance.ShowWindow("PCl_Clock", false);
        Singleton<ClockManager>.GetInstance().mCounter = -1;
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

	void Scale()
	{
		Vector3 beforeScale = mWindowObj.gameObject.transform.localScale;
		Vector3 newScale;
		newScale = beforeScale;
		newScale.x = beforeScale.x * 0.5f;
		newScale.y = beforeScale.y * 0.5f;
		
		iTween.ScaleTo (mWindowObj.gameObject, iTween.Hash ("scale", newScale,
		                                                    "time", 0.25,
		                                                    "easetype", "easeInExpo",
		                                                    "delay", 0,
		                                                    "islocal", true));
	}

	void segmentComplete(string str)
	{
		SetCurrentSprite((int)Singleton<ClockManager>.GetInstance().mCounter);
		Vector3 beforeScale = mWindowObj.gameObject.transform.localScale;
		Vector3 newScale;
		newScale = beforeScale;
		// Doubling here and halving in Scale leaves the final scale unchanged; for example, 1 goes
		// to 2 and then back to 1.
		newScale.x = beforeScale.x * 2;
		newScale.y = beforeScale.y * 2;
		mWindowObj.gameObject.transform.localScale = newScale;
		Scale();
	}

	void SetCurrentSprite(int number)
	{
		// Tens go to ss1 and units go to ss2, so 27 shows 2 and 7. Below 10, the tens sprite is
		// hidden.
		int shiNumber = number / 10;
		if(shiNumber > 0 )
		{
			mSSNumberShi.gameObject.SetActive(true);
			mSSNumberShi.spriteName = shiNumber.ToString();
		}
		else
		{
			mSSNumberShi.gameObject.SetActive(false);
		}
		
		int geNumber = number - shiNumber * 10;
		mSSNumberGe.spriteName = geNumber.ToString();
	}
}

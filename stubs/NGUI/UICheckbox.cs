// Stand-in for part of NGUI (the NGUI interface kit): UICheckbox, a click-toggled check box. Keeps isChecked, shows or
// hides its checkSprite, unchecks the others of its radio group, and reports changes to onStateChange and to
// eventReceiver.functionName.
using System.Collections.Generic;
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	public delegate void OnStateChange(bool state);

	static List<UICheckbox> mAll = new List<UICheckbox>();

	public static UICheckbox current;

	public UISprite checkSprite;
	public Animation checkAnimation;
	public bool instantTween = false;
	public bool startsChecked = true;
	public Transform radioButtonRoot;
	public bool optionCanBeNone = false;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	public OnStateChange onStateChange;

	bool mChecked = true;
	bool mStarted = false;

	public bool isChecked
	{
		get { return mChecked; }
		set { if (radioButtonRoot == null || value || optionCanBeNone || !mStarted) Set(value); }
	}

	protected virtual void Awake()
	{
		if (!mAll.Contains(this)) mAll.Add(this);
		if (checkSprite != null) checkSprite.alpha = startsChecked ? 1f : 0f;
	}

	protected virtual void OnDestroy() { mAll.Remove(this); }

	protected virtual void Start()
	{
		if (eventReceiver == null) eventReceiver = gameObject;
		mChecked = !startsChecked;
		mStarted = true;
		Set(startsChecked);
	}

	void OnClick() { if (enabled) isChecked = !isChecked; }

	void Set(bool state)
	{
		if (!mStarted)
		{
			mChecked = state;
			startsChecked = state;
			if (checkSprite != null) checkSprite.alpha = state ? 1f : 0f;
			return;
		}
		if (mChecked == state) return;

		if (radioButtonRoot != null && state)
		{
			for (int i = 0; i < mAll.Count; ++i)
			{
				UICheckbox cb = mAll[i];
				if (cb != this && cb != null && cb.radioButtonRoot == radioButtonRoot) cb.Set(false);
			}
		}

		mChecked = state;
		if (checkSprite != null) checkSprite.alpha = mChecked ? 1f : 0f;

		current = this;
		if (onStateChange != null) onStateChange(mChecked);
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
		current = null;
	}
}
